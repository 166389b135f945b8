/*
 * Keeps the main form's group list, its left soft-key and the stored group collection in step with
 * group events. InitalGroupListBox rebuilds the list from PGGroupManager's stored groups when an
 * event carries groups, and it also wires the list's selection and gesture handlers. AddPGGroup
 * and DeleGroupSuccess add or remove one group in both the store and the list. After such changes,
 * SetPGGroupMenuEnabled decides whether the left soft-key is usable, based on the selected tab,
 * the list count, the connecting flag and the logon status. All of this works on shared UI state
 * reached through MainFormControlManager.
 */
namespace Imps.Client.Mobile.Sp.Refactoring
{
    using Imps.Client.IMCore;
    using Imps.Client.IMCore.CustomizeException;
    using Imps.Client.Mobile.Controls;
    using Imps.Client.Mobile.ControlsEx;
    using Imps.Client.Mobile.Sp;
    using Imps.Client.Mobile.Sp.Chatting;
    using Imps.Client.Mobile.Sp.CoreInterface;
    using Imps.Client.Mobile.Sp.ChatManage;
    using Imps.Client.Mobile.Sp.Managers;
    using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;
    using Imps.Client.Mobile.Sp.Settings;
    using Imps.Client.Mobile.Util;
    using Imps.Client.Mobile.Utility;
    using Imps.Client.Mobile.Utility.StringTable;
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Drawing;
    using System.Windows.Forms;

    public class GroupListBoxManager
    {
        /// <summary>
        /// When e is null or holds no groups, the list is not rebuilt and only the refresh and
        /// handler wiring below run. Otherwise the list is cleared before ListBoxItemManager
        /// appends an item for every stored group, so items are not doubled.
        /// </summary>
        public static void InitalGroupListBox(PGGroupEventArgs e)
        {
            if ((e != null) && (e.PGGroupArr.Count != 0))
            {
                ClearListBoxItem(MainFormControlManager.GetGroupListBoxPage.GroupListBox);
                ListBoxItemManager.InitGroupListBoxItem(false);
                PGGroupsManager._ReadGroupMessageConfigFile();
                PGGroupChatSessionManager.InitManager();
                SetPGGroupMenuEnabled(true);
            }
            RefreshListBox(MainFormControlManager.GetGroupListBoxPage.GroupListBox);
            // Each handler is removed before it is added, so calling this method again still
            // leaves a single subscription per event.
            MainFormControlManager.GetGroupListBoxPage.GroupListBox.SelectedChangedEvent -= new MyListBoxBase.SelectedChangedHandler(GroupListBoxManager.GroupListBox_SelectedChangedEvent);
            MainFormControlManager.GetGroupListBoxPage.GroupListBox.SelectedChangedEvent += new MyListBoxBase.SelectedChangedHandler(GroupListBoxManager.GroupListBox_SelectedChangedEvent);
            MainFormControlManager.GetGroupListBoxPage.GroupListBox.GestureEvent -= new ControlBase.GestureHandler(GroupListBoxManager.GroupListBox_GestureEvent);
            MainFormControlManager.GetGroupListBoxPage.GroupListBox.GestureEvent += new ControlBase.GestureHandler(GroupListBoxManager.GroupListBox_GestureEvent);
        }

        private static void RefreshListBox(MyGroupListBox lbExGroupInfo)
        {
            if (lbExGroupInfo != null)
            {
                lbExGroupInfo.Refresh();
            }
        }

        private static void ClearListBoxItem(MyGroupListBox lbExCroupInfo)
        {
            lbExCroupInfo.Clear();
        }

        /// <summary>
        /// Acts only while the group tab is selected. It first enables the left soft-key with the
        /// group label, then disables it again while connecting or when the logon status value is
        /// 3.
        /// </summary>
        private static void GroupListBox_SelectedChangedEvent()
        {
            if (MainFormControlManager.TabPageContainer.SelectedTab is GroupTabPage)
            {
                MainFormControlManager.GetMainformMainMenu.MenuItems[0].Enabled = true;
                MainFormControlManager.GetMainformMainMenu.MenuItems[0].Text = GroupMenu.GroupLeftMenuStr();
                if (MainFormControlManager.IsConnecting || (LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus == 3))
                {
                    MainFormControlManager.GetMainformMainMenu.MenuItems[0].Enabled = false;
                }
            }
        }

        /// <summary>
        /// The gesture point is not used for placement, because the popup always opens at screen
        /// centre.
        /// </summary>
        private static void GroupListBox_GestureEvent(Point pt)
        {
            Win32PopupMenu popupMenu = new Win32PopupMenu();
            GroupMenu menu = new GroupMenu(true);
            menu.GetPgGroupMenu(popupMenu);
            int nCmdID = popupMenu.ShowPopup_ScreenCenter();
            // A result of 0 means nothing was chosen, so only a non-zero ID reaches menuSelect on
            // the same GroupMenu that built the popup.
            if (nCmdID != 0)
            {
                menu.menuSelect(nCmdID);
            }
        }

        /// <summary>
        /// Nothing changes unless the group tab is selected, though the label is reset whenever it
        /// is. A false bIsShow always disables the soft-key. A true one enables it, then disables
        /// it again for an empty list, while connecting or at logon status 3. For example, true
        /// with zero list items leaves it disabled.
        /// </summary>
        private static void SetPGGroupMenuEnabled(bool bIsShow)
        {
            if (MainFormControlManager.TabPageContainer.SelectedTab is GroupTabPage)
            {
                MainFormControlManager.GetMainformMainMenu.MenuItems[0].Text = GroupMenu.GroupLeftMenuStr();
                if (!bIsShow)
                {
                    MainFormControlManager.GetMainformMainMenu.MenuItems[0].Enabled = false;
                }
                else
                {
                    MainFormControlManager.GetMainformMainMenu.MenuItems[0].Enabled = true;
                    if (MainFormControlManager.GetGroupListBoxPage.GroupListBox.Count == 0)
                    {
                        MainFormControlManager.GetMainformMainMenu.MenuItems[0].Enabled = false;
                    }
                    if (MainFormControlManager.IsConnecting || (LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus == 3))
                    {
                        MainFormControlManager.GetMainformMainMenu.MenuItems[0].Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the empty-list hint only in iMode login; in other modes the list's text is left as
        /// it was.
        /// </summary>
        private static void SetListBoxDefaultTipInfo(MyGroupListBox lbGroupInfo)
        {
            if (ToolsUtility._loginStatu == LoginModel.iMode)
            {
                lbGroupInfo.Text = "您还没有加入任何群，请点击“搜索”查找你喜爱的群。\r\n您可以查找群，加入群，向群发送消息和接收消息。";
            }
        }

        /// <summary>
        /// Only the first entry of pgGroupArr is handled, and an empty dictionary does nothing. If
        /// the store already holds a group with that URI, the search-result form, when open, is
        /// just told the join result. Otherwise the group is stored, a list item is appended and
        /// the form is told. For a Free validate type, the chatting item and group session are also
        /// updated.
        /// </summary>
        public static void AddPGGroup(HybridDictionary pgGroupArr)
        {
            IDictionaryEnumerator enumerator = pgGroupArr.GetEnumerator();
            if (enumerator.MoveNext())
            {
                RefreshListBox(MainFormControlManager.GetGroupListBoxPage.GroupListBox);
                SetPGGroupMenuEnabled(true);
                PGGroup group = enumerator.Value as PGGroup;
                // The default portrait is set before the branch, so a newly created list item
                // copies it.
                group.LargeThumbNail = BmpManager.Other.GroupDefaultPortraitBmp;
                FormGroupSearchResult showForm = ShowFormManager.CheckUpShowedForm(FormGroupSearchResult.GetKeyToString()) as FormGroupSearchResult;
                if (PGGroupManager._PGGroup.GetPGGroup(group.Uri) != null)
                {
                    if (showForm != null)
                    {
                        showForm.JoinPGGroupResult(group.ValidateType, group.Name);
                    }
                }
                else
                {
                    PGGroupManager._PGGroup.AddPGGroup(group);
                    MyGroupListBoxItem item = ListBoxItemManager.CreatePGGroupNode(group);
                    MainFormControlManager.GetGroupListBoxPage.GroupListBox.Push_Back(item);
                    RefreshListBox(MainFormControlManager.GetGroupListBoxPage.GroupListBox);
                    if (showForm != null)
                    {
                        showForm.JoinPGGroupResult(group.ValidateType, group.Name);
                    }
                    if (group.ValidateType == PGGroupValidateType.Free)
                    {
                        ChangePGGroupChattingItemStatus(group);
                    }
                    SetPGGroupMenuEnabled(true);
                }
            }
        }

        /// <summary>
        /// If the chatting list holds an item for this URI, its session is marked as a group
        /// friend. When the chat form is also open on that same URI, the chat form's first menu
        /// item is enabled. The URI is registered with PGGroupChatSessionManager whether or not
        /// such an item exists.
        /// </summary>
        public static void ChangePGGroupChattingItemStatus(PGGroup pg)
        {
            MyChatingListBoxItem item = ChattingListControlItems.CheckupExistChatListControlItemByUri(pg.Uri);
            if (item != null)
            {
                ChattingSessionBase chattingInfo = item.ChatingInfo as ChattingSessionBase;
                chattingInfo._FriendType = FriendsType.PGGroupFriends;
                if ((ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) != null) && ChatFrmManager.GetChatFrmManagerInstance().CheckUpCurrentSessionByUri(pg.Uri))
                {
                    ChatFrmManager.GetChatFrmManagerInstance()._chatFrm.Menu.MenuItems[0].Enabled = true;
                }
            }
            PGGroupChatSessionManager.AddPGGroupSession(pg.Uri);
        }

        public static void DeleGroupSuccess(PGGroup groupInfo)
        {
            // A null group, a null URI or an empty URI does nothing.
            if ((groupInfo != null) && ((groupInfo.Uri != null) && (groupInfo.Uri != string.Empty)))
            {
                // Scans for the first item with a matching URI. Removing it from the list and
                // deleting the group from the store happen together, and the loop then breaks
                // because the list has shrunk. When no item matches, the store is left untouched.
                for (int i = 0; i < MainFormControlManager.GetGroupListBoxPage.GroupListBox.Count; i++)
                {
                    MyGroupListBoxItem item = (MyGroupListBoxItem) MainFormControlManager.GetGroupListBoxPage.GroupListBox.GetItem(i);
                    if (item.PgGroupInfo.Uri == groupInfo.Uri)
                    {
                        if (MainFormControlManager.GetGroupListBoxPage.GroupListBox.Contains(item))
                        {
                            MainFormControlManager.GetGroupListBoxPage.GroupListBox.Remove(item);
                            PGGroupManager._PGGroup.DelePGGroup(groupInfo.Uri);
                            break;
                        }
                    }
                }
                RefreshListBox(MainFormControlManager.GetGroupListBoxPage.GroupListBox);
                // Soft-key state follows the stored group count rather than the list count, so
                // deleting the last group disables it.
                if (PGGroupManager._PGGroup.GetPGGroupCount == 0)
                {
                    SetPGGroupMenuEnabled(false);
                }
                else
                {
                    SetPGGroupMenuEnabled(true);
                }
            }
        }
    }
}
