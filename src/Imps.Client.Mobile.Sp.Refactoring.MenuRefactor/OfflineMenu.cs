/*
 * Builds the main menu shown while offline. The left key tries to log in. The right key opens
 * actions on the contact selected in the main contact tree: SMS, call, an address-book submenu,
 * history management and close. GetMainMenu creates the items in InitializeRightMenuItems before
 * AddRightMenuToBaseRM attaches them, so that order is required. On each popup,
 * _myRightMenuItem_Popup recalculates which items are enabled from the selected node's friend
 * type, relation status and phone numbers. Click handlers forward to static AddressListOperate,
 * CommonLogicLayerMethod and ProgramManager methods.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Poom;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    /// <summary>
    /// 离线菜单类定义
    /// </summary>
    public class OfflineMenu : MenuBase
    {
        #region NEW MENU
        /// <summary>
        /// All fields below stay null until InitializeRightMenuItems runs, and the popup handler
        /// reads them without null checks.
        /// </summary>
        protected MenuItem miOfflineSendSms;
        protected MenuItem miOfflineVoice;
        /// <summary>
        /// Has no Click handler; it only opens the four address-book items attached to it.
        /// </summary>
        protected MenuItem miAddressListManager;
        protected MenuItem miViewAddresslistUser;
        protected MenuItem miAddAddresslistUser;
        protected MenuItem miDeleteAddresslistUser;
        protected MenuItem miRefreshAddresslistUser;
        protected MenuItem miMessageHistoryManager;
        protected MenuItem miSetManager;
        protected MenuItem miOfflineLogout;
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// 构造函数
        /// </summary>
        public OfflineMenu():base()
        {          
            // Text and handlers for both soft keys are set once here, while the right key's
            // children are added by CreateMainMenu.
            _myLeftMenuItem.Text = StringTable.StringTable.MainForm.miOfflineLogin;
            _myLeftMenuItem.Click += new EventHandler(_myLeftMenuItem_Click);

            _myRightMenuItem.Text = StringTable.StringTable.MainForm.miOfflineOperator;
            _myRightMenuItem.Popup += new EventHandler(_myRightMenuItem_Popup);
        }
        #endregion

        #region PUBLIC FUNCTION
        /// <summary>
        /// 获取主菜单
        /// </summary>
        /// <returns>主菜单</returns>
        public override MainMenu GetMainMenu()
        {       
            // The items are created and attached on every call before the base menu is returned;
            // the tag is null because CreateMainMenu does not read it.
            CreateMainMenu(null);
            return base.GetMainMenu();
        }

        /// <summary>
        /// 离线菜单创建
        /// </summary>
        /// <param name="tag">标签类别</param>
        public override void CreateMainMenu(TabPageTag tag)
        {
            // This must come before AddRightMenuToBaseRM, which adds the fields; without it those
            // Adds would receive null.
            InitializeRightMenuItems();

            AddRightMenuToBaseRM();
            
            _myMainMenu.MenuItems.Add(_myLeftMenuItem);
            _myMainMenu.MenuItems.Add(_myRightMenuItem);
        }
        #endregion

        #region PRIVATE FUNCTION
        private void AddRightMenuToBaseRM()
        {
            _myRightMenuItem.MenuItems.Add(miOfflineSendSms);
            _myRightMenuItem.MenuItems.Add(miOfflineVoice);

            MenuItem miSplit1 = new MenuItem();
            // In Windows Forms menus an item whose text is "-" is drawn as a separator line.
            miSplit1.Text = "-";
            _myRightMenuItem.MenuItems.Add(miSplit1);

            // Only the parent is added here; its four children were attached in
            // InitializeAddressListManager.
            _myRightMenuItem.MenuItems.Add(miAddressListManager);
            _myRightMenuItem.MenuItems.Add(miMessageHistoryManager);

            MenuItem miSplit2 = new MenuItem();
            miSplit2.Text = "-";
            _myRightMenuItem.MenuItems.Add(miSplit2);

            _myRightMenuItem.MenuItems.Add(miOfflineLogout);
        }

        /// <summary>
        /// 初始化右键菜单项
        /// </summary>
        private void InitializeRightMenuItems()
        {         
            miOfflineSendSms = new MenuItem();
            miOfflineSendSms.Text = StringTable.StringTable.MainForm.miOfflineSendSms;
            miOfflineSendSms.Click += new EventHandler(miOfflineSendSms_Click);

            miOfflineVoice = new MenuItem();
            miOfflineVoice.Text = StringTable.MobileContactMenuText.MakeCallText;
            miOfflineVoice.Click += new EventHandler(miOfflineVoice_Click);

            miOfflineLogout = new MenuItem();
            miOfflineLogout.Text = StringTable.StringTable.MainForm.miOfflineClose;
            miOfflineLogout.Click += new EventHandler(miOfflineClose_Click);

            // Builds the address-book parent and its children before the history item, though
            // display order is set separately in AddRightMenuToBaseRM.
            InitializeAddressListManager();

            miMessageHistoryManager = new MenuItem();
            miMessageHistoryManager.Click += new EventHandler(miMessageHistoryManager_Click);
            miMessageHistoryManager.Text = StringTable.HistoryText.Message_History_Manager_Text;
        }

        /// <summary>
        /// 初始化通讯录操作
        /// </summary>
        private void InitializeAddressListManager()
        {
            miAddressListManager = new MenuItem();
            miAddressListManager.Text = StringTable.MobileContactMenuText.AddressListManager_Text;

            miViewAddresslistUser = new MenuItem();
            miViewAddresslistUser.Click += new EventHandler(miViewAddresslistUser_Click);
            miViewAddresslistUser.Text = StringTable.MobileContactMenuText.ModifyContactText;

            miAddAddresslistUser = new MenuItem();
            miAddAddresslistUser.Click += new EventHandler(miAddAddresslistUser_Click);
            miAddAddresslistUser.Text = StringTable.MobileContactMenuText.AddContact_Text;

            miDeleteAddresslistUser = new MenuItem();
            miDeleteAddresslistUser.Click += new EventHandler(miDeleteAddresslistUser_Click);
            miDeleteAddresslistUser.Text = StringTable.StringTable.Contact.DeleteBuddy;

            miRefreshAddresslistUser = new MenuItem();
            miRefreshAddresslistUser.Click += new EventHandler(miRefreshAddresslistUser_Click);
            miRefreshAddresslistUser.Text = StringTable.MobileContactMenuText.ManualRefreshContactList_Text;

            // The submenu shows edit, add, delete and refresh, in that order.
            miAddressListManager.MenuItems.Add(miViewAddresslistUser);
            miAddressListManager.MenuItems.Add(miAddAddresslistUser);
            miAddressListManager.MenuItems.Add(miDeleteAddresslistUser);
            miAddressListManager.MenuItems.Add(miRefreshAddresslistUser);
        }

        private void miMessageHistoryManager_Click(object sender, EventArgs e)
        {
            AddressListOperate.DoInfoManager();
        }

        private void miRefreshAddresslistUser_Click(object sender, EventArgs e)
        {
            AddressListOperate.UpdateAddressListUser();
        }

        private void miDeleteAddresslistUser_Click(object sender, EventArgs e)
        {
            AddressListOperate.DeleteAddressListUser();
        }

        private void miAddAddresslistUser_Click(object sender, EventArgs e)
        {
            AddressListOperate.AddAddressListUser();
        }

        private void miViewAddresslistUser_Click(object sender, EventArgs e)
        {
            AddressListOperate.EditAddressListUser();
        }

        private void miOfflineClose_Click(object sender, EventArgs e)
        {
            CommonLogicLayerMethod.Logout(true);
        }

        private void miOfflineVoice_Click(object sender, EventArgs e)
        {
            AddressListOperate.DoCall();
        }

        private void miOfflineSendSms_Click(object sender, EventArgs e)
        {
            AddressListOperate.SendSms();
        }
        private void _myRightMenuItem_Popup(object sender, EventArgs e)
        {
            // With no selection, only SMS and call are disabled, and the address-book items keep
            // whatever state the last popup left them in.
            if (MainFormControlManager.GetContactsTreeView.SelectedNode != null)
            {
                // The friend type for the first two branches is looked up by URI through
                // ContactsManager, while the later branches read the node's own _friendsType
                // field.
                FriendsType friendsType = ContactsManager.GetFriendType(MainFormControlManager.GetContactsTreeView.SelectedNode.Contact._Uri);

                if (friendsType == FriendsType.ContactList)
                {
                    // For a contact-list entry, a relation status other than Normal turns SMS and
                    // call off, and Normal turns both on.
                    if (MainFormControlManager.GetContactsTreeView.SelectedNode.Contact._relation_status != RelationStatus.Normal)
                    {
                        SetMenuItemsDisable();
                    }
                    else
                    {
                        miOfflineSendSms.Enabled = true;
                        miOfflineVoice.Enabled = true;
                    }
                    // Example: a Normal contact whose MobileNo is "" ends with SMS enabled and
                    // call disabled, because this check runs after the relation check.
                    if ((MainFormControlManager.GetContactsTreeView.SelectedNode.Contact.MobileNo == null) || (MainFormControlManager.GetContactsTreeView.SelectedNode.Contact.MobileNo == ""))
                    {
                        miOfflineVoice.Enabled = false;
                    }
                }
                else if (friendsType == FriendsType.Group)
                {
                    // For a group, SMS and call both follow the relation status.
                    if (MainFormControlManager.GetContactsTreeView.SelectedNode.Contact._relation_status == RelationStatus.Normal)
                    {
                        miOfflineSendSms.Enabled = true;
                        miOfflineVoice.Enabled = true;
                    }
                    else
                    {
                        miOfflineSendSms.Enabled = false;
                        miOfflineVoice.Enabled = false;
                    }
                }
                else if (MainFormControlManager.GetContactsTreeView.SelectedNode.Contact._friendsType == FriendsType.PC_AddressListPublic)
                {
                    // A public address-book entry starts with both enabled; the phone-number
                    // checks further down can still turn them off.
                    miOfflineSendSms.Enabled = true;
                    miOfflineVoice.Enabled = true;
                }
                else
                {
                    // Any other type disables SMS and call.
                    SetMenuItemsDisable();
                }

                if (MainFormControlManager.GetContactsTreeView.SelectedNode.Contact._friendsType == FriendsType.PC_AddressListPublic)
                {
                    // Turns on all four address-book items, which the next block then sets again.
                    SetMenuItemsEnable(true);
                }

                // Example: a public address-book entry enables all four address-book items, a
                // subgroup enables only add and refresh, and any other type disables all four.
                if (MainFormControlManager.GetContactsTreeView.SelectedNode.Contact._friendsType == FriendsType.PC_AddressListPublic)
                {
                    miAddAddresslistUser.Enabled = true;
                    miRefreshAddresslistUser.Enabled = true;
                    miViewAddresslistUser.Enabled = true;
                    miDeleteAddresslistUser.Enabled = true;
                }
                else if (MainFormControlManager.GetContactsTreeView.SelectedNode.Contact._friendsType == FriendsType.PC_SubGroup)
                {
                    miAddAddresslistUser.Enabled = true;
                    miRefreshAddresslistUser.Enabled = true;

                    miViewAddresslistUser.Enabled = false;
                    miDeleteAddresslistUser.Enabled = false;
                }
                else
                {
                    miAddAddresslistUser.Enabled = false;
                    miRefreshAddresslistUser.Enabled = false;

                    miViewAddresslistUser.Enabled = false;
                    miDeleteAddresslistUser.Enabled = false;
                }

                if ((MainFormControlManager.GetContactsTreeView.SelectedNode.Contact._friendsType == FriendsType.PC_SubGroup) ||
                    (MainFormControlManager.GetContactsTreeView.SelectedNode.Contact._friendsType == FriendsType.PC_AddressListPublic))
                {
                    // These checks run last, so they override the enabling above: SMS is turned
                    // off when PoomLogic returns a null or empty number dictionary for the URI.
                    System.Collections.Specialized.HybridDictionary dict = Imps.Client.Mobile.Poom.PoomLogic.GetPoomLogicInstance().GetContactAllPhoneNumberById(MainFormControlManager.SelectedTreeNode.Contact._Uri);
                    if ((dict == null) || (dict.Count == 0))
                    {
                        miOfflineSendSms.Enabled = false;
                    }

                    // Call is decided separately, by IsHadPhoneNumberById for the selected node's
                    // URI.
                    if (!Imps.Client.Mobile.Poom.PoomLogic.GetPoomLogicInstance().IsHadPhoneNumberById(MainFormControlManager.GetContactsTreeView.SelectedNode.Contact._Uri))
                    {
                        miOfflineVoice.Enabled = false;
                    }
                }
            }
            else
            {
                SetMenuItemsDisable();
            }
        }

        /// <summary>
        /// Affects only the four address-book children, never SMS or call.
        /// </summary>
        private void SetMenuItemsEnable(bool bEnable)
        {
            miViewAddresslistUser.Enabled = bEnable;
            miAddAddresslistUser.Enabled = bEnable;
            miDeleteAddresslistUser.Enabled = bEnable;
            miRefreshAddresslistUser.Enabled = bEnable;
        }

        private void SetMenuItemsDisable()
        {
            // Affects only SMS and call and never turns anything on.
            miOfflineSendSms.Enabled = false;
            miOfflineVoice.Enabled = false;
        }

        private void _myLeftMenuItem_Click(object sender, EventArgs e)
        {
            // A successful Login clears IsConnecting and reloads the main form; a failed one only
            // calls CheckLoginStatus.
            if (ProgramManager.Login())
            {
                MainFormControlManager.IsConnecting = false;
                ProgramManager.LoginSuccessAndReLoadMainForm();
            }
            else
            {
                ProgramManager.CheckLoginStatus();
            }
        }
        #endregion
    }
}
