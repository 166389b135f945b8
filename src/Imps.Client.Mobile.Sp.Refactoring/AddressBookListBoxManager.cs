/*
 * Sets up the address list tab: InitalAdressBooklist loads the items through
 * AddressBookItemManager without forcing a reload, refreshes the list, sets the menu state and
 * attaches the list's event handlers. Selection changes update the left main-menu item's text and
 * enabled state. A gesture or the OK key opens a popup context menu built by
 * AddressListContactMenu. SetAddressBookMenuEnabled is also called by AddressBookItemManager after
 * adds and deletes, so both classes share the rule for when the left menu item is usable.
 */
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.ControlsEx;
using Imps.Client.Mobile.Poom;
using System.Drawing;
using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;

namespace Imps.Client.Mobile.Sp.Refactoring
{
    public class AddressBookListBoxManager
    {

        #region 初始化联系人列表
        public static void InitalAdressBooklist()
        {
            AddressBookItemManager.InitAddressListItem(MainFormControlManager.GetAddressListTabPage.AddressList,false);
            RefreshListBox(MainFormControlManager.GetAddressListTabPage.AddressList);
            SetAddressBookMenuEnabled();

            // Each handler is removed before it is added, so calling InitalAdressBooklist again
            // does not subscribe the same handler twice.
            MainFormControlManager.GetAddressListTabPage.AddressList.SelectedChangedEvent -= Addresslist_SelectedChangeEvent;
            MainFormControlManager.GetAddressListTabPage.AddressList.SelectedChangedEvent += Addresslist_SelectedChangeEvent;

            MainFormControlManager.GetAddressListTabPage.AddressList.GestureEvent -= AddressList_GestureEvent;
            MainFormControlManager.GetAddressListTabPage.AddressList.GestureEvent += AddressList_GestureEvent;


            MainFormControlManager.GetAddressListTabPage.AddressList.OKKeyEvent -= AddressList_OKKeyEvent;
            MainFormControlManager.GetAddressListTabPage.AddressList.OKKeyEvent += AddressList_OKKeyEvent;
            
        }

        /// <summary>
        /// 刷新列表
        /// </summary>
        /// <param name="lbExAddressBookInfo"></param>
        private static void RefreshListBox(AddressListBox lbExAddressBookInfo)
        {
            if (lbExAddressBookInfo != null)
            {
                lbExAddressBookInfo.Refresh();
            }
        }

        /// <summary>
        /// 清除列表
        /// </summary>
        /// <param name="lbExAddressBookInfo"></param>
        private static void ClearListBoxItem(AddressListBox lbExAddressBookInfo)
        {
            // An already empty list is left untouched instead of being cleared again.
            if (lbExAddressBookInfo.Count != 0)
            {
                lbExAddressBookInfo.Clear();
            }
        }

        #endregion

        #region 地址列表菜单

        /// <summary>
        /// 地址列表选择改变事件
        /// </summary>
        private static void Addresslist_SelectedChangeEvent()
        {
            // While the tab is in search state, the menu text and enabled state are left as they
            // are.
            if (!MainFormControlManager.GetAddressListTabPage.SearchState)
            {
                MainFormControlManager.GetMainformMainMenu.MenuItems[0].Text = AddressListContactMenu.GetLeftMenuStr();
                SetAddressBookMenuEnabled();
            }
        }

        private static void AddressList_GestureEvent(Point pt)
        {
            Context_Event();
        }

        private static void AddressList_OKKeyEvent()
        {
            Context_Event();
        }

        private static void Context_Event()
        {
            Win32PopupMenu popMenu = new Win32PopupMenu();
            AddressListContactMenu addressListContactMenu = new AddressListContactMenu(true);
            addressListContactMenu.GetAddressListContactMenu(popMenu);
            // The popup returns the chosen command id; 0 is treated as no choice, and nothing is
            // dispatched.
            int cmd = popMenu.ShowPopup_ScreenCenter();
            if (cmd != 0)
            {
                addressListContactMenu.menuSelect(cmd);
            }
        }

        /// <summary>
        /// 设置地址列表菜单
        /// </summary>
        public static void SetAddressBookMenuEnabled()
        {
            // The method acts only while the address list tab is selected. For example, with 3
            // items, no search, and a selected contact that PoomLogic reports has no phone number,
            // the first branch enables menu item 0 and the last check disables it again.
            if (MainFormControlManager.TabPageContainer.SelectedTab is AddressListPage)
            {
                if (MainFormControlManager.GetAddressListTabPage.AddressList.Count == 0 && !MainFormControlManager.GetAddressListTabPage.SearchState)
                {
                    MainFormControlManager.GetMainformMainMenu.MenuItems[0].Enabled = false;
                    return;
                }
                else
                {
                    MainFormControlManager.GetMainformMainMenu.MenuItems[0].Enabled = true;
                }
                if (MainFormControlManager.GetAddressListTabPage.AddressList == null || MainFormControlManager.GetAddressListTabPage.AddressList.SelectedItem == null)
                {
                    // With nothing selected, the item stays enabled after the branch above.
                    return;
                }
                AddressListBoxItem node = MainFormControlManager.GetAddressListTabPage.AddressList.SelectedItem as AddressListBoxItem;
                // The selected contact's id is passed as a string to ask PoomLogic whether a local
                // phone number exists for it.
                bool isHaveAddress = PoomLogic.GetPoomLogicInstance().IsHadPhoneNumberById(node.AddressInfo.Id.ToString());
                if (!isHaveAddress)     //本地没有手机号码
                {
                    MainFormControlManager.GetMainformMainMenu.MenuItems[0].Enabled = false;
                }
            }
        }

        #endregion
    }
}
