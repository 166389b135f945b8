/*
 * Switches and fills the main form's menus. It picks the contacts, address-list or offline main
 * menu from the login state and the selected friend type, and rebuilds chat quick-input submenus
 * from phrase lists and the account's recent-message list. It also toggles the enabled state of
 * group and news tab menu items. Every member except the menu switch is static and works on menus
 * reached through MainFormControlManager, so all callers share the main form's current menu
 * objects. The group tab toggle keeps a snapshot of three Enabled flags in a static field between
 * a hide call and the next show call.
 */
#region

using System.Collections;
using System.Windows.Forms;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;

#endregion

namespace Imps.Client.Mobile.Sp
{
    public class MenuManager
    {
        /// <summary>
        /// Serializes LastMenuItem, so two callers cannot clear and refill the same submenu at the
        /// same time.
        /// </summary>
        private static readonly object _lastInputOjbLocker = new object();
        /// <summary>
        /// Snapshot of the three group menu flags taken on hide. Null means no snapshot is held,
        /// and show calls then do nothing.
        /// </summary>
        private static bool[] bPGGroupTabMenuEnabled;

       

        public MenuManager()
        {
        }

        public static MenuManager GetMenuManagerInstance()
        {
            // Creates a fresh instance on every call; nothing is cached, and the instance holds no
            // state of its own.
            return new MenuManager();
        }

        /// <summary>
        /// When online, Customer_Sevice and PublicGroup entries get the address-list menu and every
        /// other type gets the contacts menu; any other login state gets the offline menu. Each
        /// branch assigns only when the form's menu differs, so repeated calls with the same type
        /// leave the menu untouched.
        /// </summary>
        public void SwitchContactListMainMenu(FriendsType friendType)
        {
            //1、Onlien to ContactsModle
            if (Common._loginStatu == LoginModel.Online)
            {
                if (friendType == FriendsType.Customer_Sevice || friendType == FriendsType.PublicGroup)
                {
                    //set address list menu
                    if (MainFormControlManager.MyMainForm.Menu != MainFormControlManager.GetAddressListMainMenu)
                        MainFormControlManager.MyMainForm.Menu = MainFormControlManager.GetAddressListMainMenu;
                }
                else
                {
                    //set buddy contacts menu
                    if (MainFormControlManager.MyMainForm.Menu != MainFormControlManager.GetContactsMainMenu)
                        MainFormControlManager.MyMainForm.Menu = MainFormControlManager.GetContactsMainMenu;
                }
            }
            else //2、SmsModle to ContactsModle
            {
                if (MainFormControlManager.MyMainForm.Menu != MainFormControlManager.GetOfflineMainMenu)
                    MainFormControlManager.MyMainForm.Menu = MainFormControlManager.GetOfflineMainMenu;
            }
        }

        /// <summary>
        ///     此次處理 msg 信誇更改爲一 防止歷史備忘彈出信換後 點擊錯位問題
        /// </summary>
        /// <param name="phrases"></param>
        /// <param name="miChatInputPhrase"></param>
        public static void PhraseMenuManager(ArrayList phrases, MenuItem miChatInputPhrase)
        {
            if (miChatInputPhrase == null)
                return;
            var iPhraseCount = 0;
            // The submenu is cleared even when phrases is null or empty, which leaves it with no
            // children.
            miChatInputPhrase.MenuItems.Clear();
            if (phrases != null && phrases.Count != 0)
            {
                foreach (string tempPhrase in phrases)
                {
                    // Stops after ten iterations. Each iteration hands the phrase to LastMenuItem,
                    // which clears the submenu and rebuilds it from the recent-message list.
                    if (iPhraseCount >= 10) // limit 10 sentences
                    {
                        break;
                    }
                    LastMenuItem(tempPhrase, miChatInputPhrase);
                    iPhraseCount++;
                }
            }
        }

        public static void AddPhraseMenuItemes(ArrayList pharseColl, MenuItem miRootPharse)
        {
            if (miRootPharse == null)
                return;
            if (miRootPharse.MenuItems != null && miRootPharse.MenuItems.Count != 0)
                miRootPharse.MenuItems.Clear();
            if (pharseColl != null && pharseColl.Count != 0)
            {
                // Locks the list's SyncRoot during enumeration, so code that locks the same root
                // cannot change the list mid-loop. Every item shares the chat menu's fast-input
                // click handler.
                lock (pharseColl.SyncRoot)
                {
                    foreach (string tempPhrase in pharseColl)
                    {
                        var tempMenuItem = new MenuItem();
                        tempMenuItem.Text = tempPhrase;
                        tempMenuItem.Click += MainFormControlManager.GetChatMenuInstance.FastInputMenuItem_Click;
                        miRootPharse.MenuItems.Add(tempMenuItem);
                    }
                }
            }
        }

      

        public static void LastMenuItem(string msg, MenuItem miMenuItem)
        {
            if (miMenuItem == null || msg == null)
                return;
            lock (_lastInputOjbLocker)
            {
                if (miMenuItem.MenuItems.Count > 0)
                    miMenuItem.MenuItems.Clear();
                // Walks the recent-message list from its last element down, so the last entry
                // becomes the first submenu item. For example, a list [a, b, c] yields c, b, a.
                // The msg argument is only checked for null; the item texts come from the list.
                for (int index = AccountsManager._fastInputMessage.LastMsgList.Count - 1; index >= 0; index--)
                {
                    var tempiem = new MenuItem();
                    tempiem.Text = AccountsManager._fastInputMessage.LastMsgList[index].ToString();
                    tempiem.Click += MainFormControlManager.GetChatMenuInstance.FastInputMenuItem_Click;
                    miMenuItem.MenuItems.Add(tempiem);
                }
                // Enabled even when the list is empty and the submenu ends up with no children.
                miMenuItem.Enabled = true;
            }
        }

        /// <summary>
        /// Enables removal only when the contact's parent list id names at least two
        /// space-separated groups. For example, "1" or "1 " (which splits into ["1", ""]) disables
        /// it, while "1 2" or "1 2 3" enables it; null and empty ids also disable it.
        /// </summary>
        public static void SetDeleteFormGroupMIEnableByGroupNumber(Contact tag, MenuItem BuddyNewLmContactsRemove)
        {
            if (tag._parentContactListId == "")
            {
                BuddyNewLmContactsRemove.Enabled = false;
            }
            else if (tag._parentContactListId == null)
            {
                BuddyNewLmContactsRemove.Enabled = false;
            }
            else
            {
                string tgi = tag._parentContactListId;
                string[] tgigroup = tgi.Split(' ');
                if (tgigroup.Length <= 1)
                {
                    BuddyNewLmContactsRemove.Enabled = false;
                }
                else if (tgigroup.Length >= 3)
                {
                    BuddyNewLmContactsRemove.Enabled = true;
                }
                else
                {
                    // With exactly two parts, the second must be non-empty, because a trailing
                    // space yields an empty part.
                    if (tgigroup[1] != "")
                    {
                        BuddyNewLmContactsRemove.Enabled = true;
                    }
                    else
                    {
                        BuddyNewLmContactsRemove.Enabled = false;
                    }
                }
            }
        }

      

        /// <summary>
        /// False saves the three group menu flags and then disables those items, but only if no
        /// snapshot exists yet, so a second hide keeps the first saved state. True restores the
        /// saved flags and drops the snapshot; without a prior hide it does nothing. The items used
        /// are menu 0 and submenu items 0 and 2 of menu 1, so the menu must have that shape.
        /// </summary>
        public static void SetPGGroupTabMenuEnabled(bool bIsShow)
        {
            if (bIsShow)
            {
                if (bPGGroupTabMenuEnabled == null)
                    return;
                MainFormControlManager.GetGroupsMainMenu.MenuItems[0].Enabled = bPGGroupTabMenuEnabled[0];
                MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[0].Enabled = bPGGroupTabMenuEnabled[1];
                MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[2].Enabled = bPGGroupTabMenuEnabled[2];
                bPGGroupTabMenuEnabled = null;
            }
            else
            {
                if (bPGGroupTabMenuEnabled == null)
                {
                    bPGGroupTabMenuEnabled = new bool[] {
                                                            MainFormControlManager.GetGroupsMainMenu.MenuItems[0].
                                                                Enabled,
                                                            MainFormControlManager.GetGroupsMainMenu.MenuItems[1].
                                                                MenuItems[0].Enabled,
                                                            MainFormControlManager.GetGroupsMainMenu.MenuItems[1].
                                                                MenuItems[2].Enabled
                                                        };
                    MainFormControlManager.GetGroupsMainMenu.MenuItems[0].Enabled = false;
                    MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[0].Enabled = false;
                    MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[2].Enabled = false;
                }
            }
        }

        public static void SetNewsInfoTabMenuEnabled(bool bIsShow)
        {
            if (bIsShow)
            {
                //创建/删除 订阅提示按钮置为有效
                MainFormControlManager.GetNewsInfoMainMenu_Open.MenuItems[0].Enabled = true;
                // Both the opened and the default news menus get the same state on their first
                // item, so the two stay in step.
                MainFormControlManager.GetNewsInfoMainMenu.MenuItems[0].Enabled = true;
            }
            else
            {
                //创建/删除 订阅提示按钮置为无效
                MainFormControlManager.GetNewsInfoMainMenu_Open.MenuItems[0].Enabled = false;
                MainFormControlManager.GetNewsInfoMainMenu.MenuItems[0].Enabled = false;
            }
        }
    }
}
