/*
 * Builds the soft-key menus for the phone address-list tab. The left key gets send SMS, call,
 * edit, add-as-buddy and an address-list management submenu (add, delete, refresh and, when
 * allowed, backup and restore). The right key holds the options inherited from the base menu.
 * CreateMainMenu builds new item objects on each call, and both GetMainMenu and
 * GetAddressListContactMenu call it first. The Popup handlers are wired once in the constructor
 * and set enabled states from the selected tree node and the connection state just before a menu
 * opens. Clicks hand off to AddressListOperate or FormContactBackupRestore.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.Sp.ContactBackup;
using Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    public class AddressListContactMenu : AddressListContactContextMenu
    {
        #region 左键菜单
        /// <summary>
        /// Submenu holding the add, delete, refresh and optional backup and restore items;
        /// InitLeftMenuItems replaces every one of these fields whenever the menu is rebuilt.
        /// </summary>
        protected MenuItem miAddressListManager;
        protected MenuItem miAddContact;
        protected MenuItem miDeleteContact;
        protected MenuItem miManualRefresh;
        protected MenuItem miBackupAddressList;
        protected MenuItem miResumeAddressList;

        public AddressListContactMenu()
            : base()
        {
            _myLeftMenuItem.Text = StringTable.MainForm.miBuddyOperator;
            _myLeftMenuItem.Popup += new EventHandler(_myLeftMenuItem_Popup);
            _myRightMenuItem.Text = StringTable.MainForm.miBuddyOption;
            _myRightMenuItem.Popup += new EventHandler(_myRightMenuItem_Popup);
        }

        public AddressListContactMenu(bool isPopupMenu)
            : this()
        {
        }

        /// <summary>
        /// Gives the left soft-key caption without building a menu.
        /// </summary>
        public static string GetLeftMenuStr()
        {
            return StringTable.MainForm.miBuddyOperator;
        }

        //手机通讯录左键菜单放进弹出菜单
        public void GetAddressListContactMenu(Imps.Client.Mobile.Controls.Win32PopupMenu popup)
        {
            // Rebuilds the whole menu so the popup receives the current left items, then copies
            // them into the Win32 popup.
            CreateMainMenu(null);
            AppendPopupMenuItems(popup, _myLeftMenuItem.MenuItems);
        }

        void _myRightMenuItem_Popup(object sender, EventArgs e)
        {
            // Runs just before the right menu opens so its inherited items reflect the current
            // friend-match, address-book, search, display-mode and presence state.
            SetFriendMatchMenuItemProperties();
            SetAddressBookMenuItemProperties();

            // While the contacts tree is searching, this flag is handed to the display-mode items
            // (by status, group, device).
            bool _isSelect = MainFormControlManager.GetContactsTreeView.IsSearching;
            SetDisplayMenuItemProperty(_isSelect, miDisplayByStatu, miDisplayByGroup, miDisplayByDevice);

            SetTreeViewDisplayModelProperty(miDisplayDetailInfo, miDisplayImpresa);

            SetRightMenuItemsStatus(miStatusOnline, miStatusBusy, miStatusAway, miStatusOffline,
                miSetOwnerInfo, miSetAuth, miSetBlockManage, miServiceCloseFetion);
            StatusMenuItemChecked();
        }

        void _myLeftMenuItem_Popup(object sender, EventArgs e)
        {
            // With nothing selected, the else branch disables every item that acts on a contact;
            // add contact and manual refresh are not touched and stay usable.
            if (MainFormControlManager.SelectedTreeNode != null)
            {
                AddressListMenuItemCommon.SetSensSmsEnable(MainFormControlManager.SelectedTreeNode.Contact, miSendSms);
                // Calling is allowed exactly when sending SMS is, so both follow the same contact
                // check.
                miCall.Enabled = miSendSms.Enabled;
                AddressListMenuItemCommon.SetModifyContactInfoEnable(MainFormControlManager.SelectedTreeNode.Contact, miModifyContact);
                AddressListMenuItemCommon.SetAddToFetionBuddyEnabled(MainFormControlManager.SelectedTreeNode.Contact, miAddToFetionBuddy);
                // The address-list group node itself cannot be deleted, only the contacts under
                // it.
                miDeleteContact.Enabled = !AddressListMenuItemCommon.IsAddressListGroup(MainFormControlManager.SelectedTreeNode.Contact);
                // Backup and restore are disabled while connecting. Otherwise they need the
                // address-book account flag or IsAddress_Enabled; restore is then always on, and
                // backup also needs at least one address-list user.
                if (MainFormControlManager.IsConnecting)
                {
                    miBackupAddressList.Enabled = false;
                    miResumeAddressList.Enabled = false;
                }
                else if (AccountsManager.AddressBook || ToolsUtility.IsAddress_Enabled)
                {
                    miBackupAddressList.Enabled = AddressListMenuItemCommon.IsHadAddressListUsers();
                    miResumeAddressList.Enabled = true;
                }
                else
                {
                    miBackupAddressList.Enabled = false;
                    miResumeAddressList.Enabled = false;
                }
                // Runs last, so its check on the contact URI takes precedence over
                // SetAddToFetionBuddyEnabled.
                ContactPageContextMenuManager.CheckEnableMenu(miAddToFetionBuddy, MainFormControlManager.SelectedTreeNode.Contact._Uri);
            }
            else
            {
                miSendSms.Enabled = false;
                miCall.Enabled = false;
                miModifyContact.Enabled = false;
                miAddToFetionBuddy.Enabled = false;
                miDeleteContact.Enabled = false;
                miBackupAddressList.Enabled = false;
                miResumeAddressList.Enabled = false;
            }
        }

        public override void CreateMainMenu(Imps.Client.Mobile.Util.TabPageTag tag)
        {
            // The base step runs first, then the left items are assembled, then the inherited
            // right-menu builder runs.
            base.CreateMainMenu(tag);
            CreateLeftMenuItems();
            CreateRightMenuItems();
        }

        public override MainMenu GetMainMenu()
        {
            CreateMainMenu(null);
            return base.GetMainMenu();
        }

        private void CreateLeftMenuItems()
        {
            InitLeftMenuItems();
            AddBaseLeftMenu();
            // The left builder also attaches both soft keys to _myMainMenu, left before right.
            _myMainMenu.MenuItems.Add(_myLeftMenuItem);
            _myMainMenu.MenuItems.Add(_myRightMenuItem);
        }

        private void AddBaseLeftMenu()
        {
            _myLeftMenuItem.MenuItems.Add(miSendSms);
            _myLeftMenuItem.MenuItems.Add(miCall);
            _myLeftMenuItem.MenuItems.Add(miModifyContact);
            _myLeftMenuItem.MenuItems.Add(miAddToFetionBuddy);
            // A "-" caption makes this item a separator between the contact actions and the
            // management submenu.
            MenuItem backLine = new MenuItem();
            backLine.Text = "-";
            _myLeftMenuItem.MenuItems.Add(backLine);
            AddAddressListManage();
            _myLeftMenuItem.MenuItems.Add(miAddressListManager);
        }

        private void AddAddressListManage()
        {
            miAddressListManager.MenuItems.Add(miAddContact);
            miAddressListManager.MenuItems.Add(miDeleteContact);
            miAddressListManager.MenuItems.Add(miManualRefresh);
            // Checked only when the menu is built, so a config change affects the submenu only
            // after the next rebuild; the Popup handler merely enables or disables these items.
            if (IsEnableAddressBookMenu)
            {
                miAddressListManager.MenuItems.Add(miBackupAddressList);
                miAddressListManager.MenuItems.Add(miResumeAddressList);
            }
        }

        private void InitLeftMenuItems()
        {
            miAddressListManager = new MenuItem();
            miAddressListManager.Text = StringTable.MobileContactMenuText.AddressListManager_Text;

            miAddContact = new MenuItem();
            miAddContact.Text = StringTable.MobileContactMenuText.AddContact_Text;
            miAddContact.Click += new EventHandler(miAddContact_Click);

            miDeleteContact = new MenuItem();
            miDeleteContact.Text = StringTable.Contact.DeleteBuddy;
            miDeleteContact.Click += new EventHandler(miDeleteContact_Click);

            miManualRefresh = new MenuItem();
            miManualRefresh.Text = StringTable.MobileContactMenuText.ManualRefreshContactList_Text;
            miManualRefresh.Click += new EventHandler(miManualRefresh_Click);

            miBackupAddressList = new MenuItem();
            miBackupAddressList.Text = StringTable.MobileContactMenuText.BackupAddressList_Text;
            miBackupAddressList.Click += new EventHandler(miBackupAddressList_Click);

            miResumeAddressList = new MenuItem();
            miResumeAddressList.Text = StringTable.MobileContactMenuText.ResumeAddressList_Text;
            miResumeAddressList.Click += new EventHandler(miResumeAddressList_Click);
        }
        void miResumeAddressList_Click(object sender, EventArgs e)
        {
            FormContactBackupRestore.ShowRestore();
            // After the restore dialog returns, the group node's name is updated and its user
            // nodes are reloaded (true flag), so the tree shows the restored contacts.
            TreeNodeEx node = TreeNodesManager.GetAddressListGroupNode();
            if (node != null)
            {
                TreeNodesManager.UpdateAddressListGroupNodeName(node);
                TreeNodesManager.InitAddressListUserNode(node, true);
            }
            // Returns keyboard focus to the tab container's key handler after the dialog.
            MainFormControlManager.TabPageContainer.tbKeyDeal.Focus();
        }

        void miBackupAddressList_Click(object sender, EventArgs e)
        {
            FormContactBackupRestore.ShowBackup();
            MainFormControlManager.TabPageContainer.tbKeyDeal.Focus();
        }

        void miManualRefresh_Click(object sender, EventArgs e)
        {
            AddressListOperate.UpdateAddressListUser();
        }

        void miDeleteContact_Click(object sender, EventArgs e)
        {
            AddressListOperate.DeleteAddressListUser();
        }

        void miAddContact_Click(object sender, EventArgs e)
        {
            AddressListOperate.AddAddressListUser();
        }

        private static bool IsEnableAddressBookMenu
        {
            get
            {
                // Missing system or client config gives false. A value of "1" gives true. A value
                // of "0" gives true only when IsAddress_Enabled is set. Any other value gives
                // false. Example: "0" with IsAddress_Enabled false gives false, so backup and
                // restore are never added.
                if (ToolsUtility._systemConfig == null || ToolsUtility._systemConfig.clientConfig == null)
                    return false;
                else if (ToolsUtility._systemConfig.clientConfig.enable_addressbook == "1")
                    return true;
                else if (ToolsUtility._systemConfig.clientConfig.enable_addressbook == "0" && ToolsUtility.IsAddress_Enabled)
                    return true;
                else
                    return false;
            }
        }

        #endregion//左键菜单

    }
}
