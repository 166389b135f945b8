/*
 * Builds the contacts screen's main menu: a left menu of buddy and group operations and a right
 * menu of options. Their enabled states are refreshed each time either menu pops up. GetMainMenu
 * calls CreateMainMenu, which builds the shared context menu with no contact, creates the left
 * submenus, orders them, and then builds the right items. Click handlers read the contact selected
 * in MainFormControlManager.GetContactsTreeView. Dialog handlers follow one sequence:
 * AddShowedForm, ShowDialog, CloseShowedForm, DisposeForm. The static IsEnableSearchServiceMenu is
 * checked both when the friend-matching item is created and when it is added, so the two checks
 * must agree.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Imps.Client.Mobile.Utility.LogManager;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Utility;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility.UniversalChinessCodeUtil;
namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    /// <summary>
    /// Contacts-tab menu built on ContactContextMenu. Several items placed here, such as miSendMsg,
    /// miAddBuddy, miBuddyInfo and the miGroupManage* children, are not assigned in this class and
    /// are only arranged and enabled here.
    /// </summary>
    public class ContactsMenu : ContactContextMenu
    {
        #region Variables

        #region Left Menu Variables

        protected MenuItemEx miAddressBook;
        /// <summary>
        /// Stays null unless IsEnableSearchServiceMenu is true when InitializeLeftMenuItems runs;
        /// AddLeftMenuToBaseLM rechecks the property before adding it.
        /// </summary>
        protected MenuItemEx miFriendMatching;
        /// <summary>
        /// Buddy-management submenu and its children, recreated by InitializeBuddyManage on every
        /// build with Ids 120, 104–107, 110 and 103.
        /// </summary>
        protected MenuItemEx
          miBuddyManage,
          miBuddyManageAuth,
          miBuddyManageMove,
          miBuddyManageCopy,
          miBuddyManageRemoveFromGroup,
          miBuddyManageInviteRegisterFetion,
          miBuddyManageAddBuddy;

        protected MenuItemEx
          miGroupManage;

        /// <summary>
        /// Multi-operation submenu (Id 122) with message, SMS and phone children (Ids 115, 116,
        /// 117).
        /// </summary>
        protected MenuItemEx miMultiOperator;
        protected MenuItemEx miMultiOperatorMsg;
        protected MenuItemEx miMultiOperatorSms;
        protected MenuItemEx miMulteOperatorPhone;
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Only sets the two top-level captions and hooks their Popup events; no submenu items
        /// exist until CreateMainMenu runs.
        /// </summary>
        public ContactsMenu()
        {
            _myLeftMenuItem.Text = StringTable.MainForm.miBuddyOperator;
            _myLeftMenuItem.Popup += new EventHandler(_myLeftMenuItem_Popup);

            _myRightMenuItem.Text = StringTable.MainForm.miBuddyOption;
            _myRightMenuItem.Popup += new EventHandler(_myRightMenuItem_Popup);
        }


        /// <summary>
        /// The flag is ignored, so this behaves exactly like the parameterless constructor.
        /// </summary>
        public ContactsMenu(bool isPopupMenu)
            : this()
        {
        }

        /// <summary>
        /// Static so callers can read the left caption without an instance; it is the same string
        /// the constructor assigns.
        /// </summary>
        public static string GetLeftMenuStr()
        {
            return StringTable.MainForm.miBuddyOperator;
        }

        //联系人的上下文菜单放进弹出菜单
        public void getContextMenu(Imps.Client.Mobile.Controls.Win32PopupMenu popup, Contact contact)
        {
            // The context menu is rebuilt for this contact first, so the items copied into the
            // popup reflect that contact.
            CreateContextMenu(contact);
            AppendPopupMenuItems(popup, _myContextMenu.MenuItems);
        }

        public void menuSelect(int cmd, string text)
        {
            // The text argument is dropped; only the command id is forwarded to the one-argument
            // overload.
            menuSelect(cmd);
        }
        #endregion

        #region Create by Tab Method
        /// <summary>
        /// The tag is ignored. The left menu is added before the right one, so it becomes the first
        /// top-level item.
        /// </summary>
        public override void CreateMainMenu(TabPageTag tag)
        {
            CreateLeftMenuItems();
            CreateRightMenuItems();
            _myMainMenu.MenuItems.Add(_myLeftMenuItem);
            _myMainMenu.MenuItems.Add(_myRightMenuItem);
        }
        #endregion

        #region Create or Initialize Left Menu
        public override MainMenu GetMainMenu()
        {
            // The menu contents are built before the base call returns the main menu, so every
            // call repeats the whole build.
            CreateMainMenu(null);
            return base.GetMainMenu();
        }
        private void CreateLeftMenuItems()
        {
            // Builds the shared context menu with no contact before the steps that place items not
            // created in this class, such as miSendMsg and miGroupManageAddGroup, into the left
            // menu.
            CreateContextMenu((Contact)null);
            InitializeLeftMenuItems();
            AddLeftMenuToBaseLM();
        }

        /// <summary>
        /// Final left-menu order: send message, add buddy, separator, optional friend matching,
        /// buddy management, group management, message manager, separator, multi-operation, buddy
        /// info.
        /// </summary>
        private void AddLeftMenuToBaseLM()
        {
            _myLeftMenuItem.MenuItems.Add(miSendMsg);
            _myLeftMenuItem.MenuItems.Add(miAddBuddy);

            // Separators are plain MenuItems whose text is "-".
            MenuItem miDash = new MenuItem();
            miDash.Text = "-";
            _myLeftMenuItem.MenuItems.Add(miDash);

            if (IsEnableSearchServiceMenu)
            {
                _myLeftMenuItem.MenuItems.Add(miFriendMatching);
            }
            _myLeftMenuItem.MenuItems.Add(miBuddyManage);
            _myLeftMenuItem.MenuItems.Add(miGroupManage);

            // The message-manager item is created on each build and kept in no field, so neither
            // popup handler changes its enabled state.
            MenuItem miMessageManager = new MenuItem();
            miMessageManager.Text = HistoryText.Message_History_Manager_Text;
            miMessageManager.Click += miMessageManager_Click;
            _myLeftMenuItem.MenuItems.Add(miMessageManager);

            MenuItem md = new MenuItem();
            md.Text = "-";
            _myLeftMenuItem.MenuItems.Add(md);

            _myLeftMenuItem.MenuItems.Add(miMultiOperator);
            _myLeftMenuItem.MenuItems.Add(miBuddyInfo);
        }

        void miMessageManager_Click(object sender, EventArgs e)
        {
            // After the info manager returns, focus goes back to the contacts tree view.
            AddressListOperate.DoInfoManager();
            MainFormControlManager.GetContactsTreeView.Focus();
        }

        private void InitializeLeftMenuItems()
        {
            // Same condition as the check in AddLeftMenuToBaseLM; the item is only added when it
            // was also created.
            if (IsEnableSearchServiceMenu)
                InitializeFriendMatching();
            InitializeBuddyManage();
            InitializeGroupManage();
            InitializeMultiOprerator();
        }

        private void InitializeMultiOprerator()
        {
            miMultiOperator = new MenuItemEx();
            miMultiOperator.Id = 122;
            miMultiOperator.Text = StringTable.CommonClass.Multi_Operator;
            miMultiOperatorMsg = new MenuItemEx();
            miMultiOperatorMsg.Id = 115;
            miMultiOperatorMsg.Text = StringTable.CommonClass.Multi_Operator_Instant_Message;
            miMultiOperatorMsg.Click += miMultiOperatorMsg_Click;
            miMultiOperatorSms = new MenuItemEx();
            miMultiOperatorSms.Id = 116;
            miMultiOperatorSms.Text = StringTable.CommonClass.Multi_Operator_Sms;
            miMultiOperatorSms.Click += miMultiOperatorSms_Click;
            miMulteOperatorPhone = new MenuItemEx();
            miMulteOperatorPhone.Id = 117;
            // The phone item reuses the chat page's IVR send string as its caption.
            miMulteOperatorPhone.Text = StringTable.CommonClass.ChatPage_Buddy_IVR_Send_String;
            miMulteOperatorPhone.Click += miMulteOperatorPhone_Click;
            miMultiOperator.MenuItems.Add(miMultiOperatorMsg);
            miMultiOperator.MenuItems.Add(miMultiOperatorSms);
            miMultiOperator.MenuItems.Add(miMulteOperatorPhone);
        }

        private void InitializeGroupManage()
        {
            miGroupManage = new MenuItemEx();
            miGroupManage.Id = 121;
            // Caption is a literal string, not a StringTable entry.
            miGroupManage.Text = "组管理";

            // The three group items are not created here; _myLeftMenuItem_Popup and
            // SetAllLeftMenuItemsDisable set their enabled states.
            miGroupManage.MenuItems.Add(miGroupManageAddGroup);
            miGroupManage.MenuItems.Add(miGroupManageRenameGroup);
            miGroupManage.MenuItems.Add(miGroupManageDeleteGroup);
        }

        private void InitializeBuddyManage()
        {
            miBuddyManage = new MenuItemEx();
            miBuddyManage.Id = 120;
            miBuddyManage.Text = StringTable.LeftMenu.FriendManage;

            miBuddyManageAuth = new MenuItemEx();
            miBuddyManageAuth.Id = 104;
            miBuddyManageAuth.Text = StringTable.LeftMenu.PersonalAuth;
            miBuddyManageAuth.Click += miBuddyManageAuth_Click;
            // Dash1 and Dash2 are created early but added further down, after RemoveFromGroup and
            // after Delete; Dash3 is the separator after Auth.
            MenuItem miBuddyManageDash1 = new MenuItem();
            miBuddyManageDash1.Text = "-";
            miBuddyManageMove = new MenuItemEx();
            miBuddyManageMove.Id = 105;
            miBuddyManageMove.Text = StringTable.LeftMenu.MoveToGroup;
            miBuddyManageMove.Click += miBuddyManageMove_Click;
            miBuddyManageCopy = new MenuItemEx();
            miBuddyManageCopy.Id = 106;
            miBuddyManageCopy.Text = StringTable.LeftMenu.CopyToGroup;
            miBuddyManageCopy.Click += miBuddyManageCopy_Click;
            miBuddyManageRemoveFromGroup = new MenuItemEx();
            miBuddyManageRemoveFromGroup.Id = 107;
            miBuddyManageRemoveFromGroup.Text = StringTable.LeftMenu.DelFromGroup;
            miBuddyManageRemoveFromGroup.Click += miBuddyManageRemoveFromGroup_Click;
            // Runs before the submenu is filled, which later adds miBuddyManageDelete.
            CreateDeleteContact();
            MenuItem miBuddyManageDash2 = new MenuItem();
            miBuddyManageDash2.Text = "-";
            miBuddyManageInviteRegisterFetion = new MenuItemEx();
            miBuddyManageInviteRegisterFetion.Id = 110;
            miBuddyManageInviteRegisterFetion.Text = StringTable.LeftMenu.InviteToDredge;
            miBuddyManageInviteRegisterFetion.Click += miBuddyManageInviteRegisterFetion_Click;
            miBuddyManageAddBuddy = new MenuItemEx();
            miBuddyManageAddBuddy.Id = 103;
            miBuddyManageAddBuddy.Text = StringTable.LeftMenu.AddFriends;
            miBuddyManageAddBuddy.Click += miBuddyManageAddBuddy_Click;

            // Submenu order: location name, add buddy, auth, separator, move, copy, remove from
            // group, separator, blacklist, delete, separator, invite.
            miBuddyManage.MenuItems.Add(miBuddyModifyLocationName);
            miBuddyManage.MenuItems.Add(miBuddyManageAddBuddy);
            miBuddyManage.MenuItems.Add(miBuddyManageAuth);
            MenuItem miBuddyManageDash3 = new MenuItem();
            miBuddyManageDash3.Text = "-";
            miBuddyManage.MenuItems.Add(miBuddyManageDash3);
            miBuddyManage.MenuItems.Add(miBuddyManageMove);
            miBuddyManage.MenuItems.Add(miBuddyManageCopy);
            miBuddyManage.MenuItems.Add(miBuddyManageRemoveFromGroup);
            miBuddyManage.MenuItems.Add(miBuddyManageDash1);
            miBuddyManage.MenuItems.Add(miBuddyManageAddBlackList);
            miBuddyManage.MenuItems.Add(miBuddyManageDelete);
            miBuddyManage.MenuItems.Add(miBuddyManageDash2);
            miBuddyManage.MenuItems.Add(miBuddyManageInviteRegisterFetion);
        }

        private void InitializeFriendMatching()
        {
            miFriendMatching = new MenuItemEx();
            miFriendMatching.Id = 119;
            miFriendMatching.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.LeftMenu.Search;
            miFriendMatching.Click += miFriendMatching_Click;
        }

        #endregion

        #region Popup Event

        /// <summary>
        /// Sets left-menu states from the selected tree node each time the menu opens. With no
        /// node, SetAllLeftMenuItemsDisable turns most items off. Otherwise each item gets its
        /// state from a ContactsMenuLeftMenuItemOperator helper, and then two local overrides are
        /// applied.
        /// </summary>
        private void _myLeftMenuItem_Popup(object sender, EventArgs e)
        {
            if (MainFormControlManager.GetContactsTreeView.SelectedNode == null) 
                SetAllLeftMenuItemsDisable();
            else
            {
                // Search mode is passed to the move, copy, remove-from-group, add-group and
                // location-name helpers.
                bool isSearching = MainFormControlManager.GetContactsTreeView.IsSearching;
                Contact contact = MainFormControlManager.GetContactsTreeView.SelectedNode.Contact;
                // A node without a contact returns here, so every item keeps the state it had from
                // the previous popup.
                if (contact == null) return;
                ContactsMenuLeftMenuItemOperator.SetAddBuddyEnable(miAddBuddy);
                ContactsMenuLeftMenuItemOperator.SetMiSendMsgEnable(contact, miSendMsg);
                ContactsMenuLeftMenuItemOperator.SetBuddyAuthEnable(contact, miBuddyManageAuth);
                ContactsMenuLeftMenuItemOperator.SetAddBlackListEnable(contact, miBuddyManageAddBlackList);
                ContactsMenuLeftMenuItemOperator.SetMoveToGroupEnable(contact, miBuddyManageMove, isSearching);
                ContactsMenuLeftMenuItemOperator.SetCopyToGroupEnable(contact, miBuddyManageCopy, isSearching);
                ContactsMenuLeftMenuItemOperator.SetDeleteFromGroupEnable(contact, miBuddyManageRemoveFromGroup, isSearching);
                ContactsMenuLeftMenuItemOperator.SetDeleteBuddyEnable(contact, miBuddyManageDelete);
                ContactsMenuLeftMenuItemOperator.SetInviteRegisterFetionEnable(contact, miBuddyManageInviteRegisterFetion);
                ContactsMenuLeftMenuItemOperator.SetContinueAddBuddyEnable(contact, miBuddyManageAddBuddy);
                ContactsMenuLeftMenuItemOperator.SetAddGroupEnable(miGroupManageAddGroup, isSearching);
                ContactsMenuLeftMenuItemOperator.SetRenameGroupEnable(contact, miGroupManageRenameGroup);
                ContactsMenuLeftMenuItemOperator.SetDeleteGroupEnable(contact, miGroupManageDeleteGroup);
                ContactsMenuLeftMenuItemOperator.SetBuddyInfoEnable(contact, miBuddyInfo);
                ContactsMenuLeftMenuItemOperator.SetLocationNameEnable(contact, miBuddyModifyLocationName, isSearching);
                ContactsMenuLeftMenuItemOperator.SetMultiOperator(miMultiOperator);
                // Can only disable the remove-from-group item, never enable it. It keeps its
                // helper state only when the space-separated parent list id has at least two
                // entries that are neither empty nor "0". For example, "3 0 5" splits into
                // "3","0","5", which gives a count of 2, so the item stays as set. "3" gives 1 and
                // "0 " gives 0, and both disable it.
                if (contact._parentContactListId == null)
                    miBuddyManageRemoveFromGroup.Enabled = false;
                else
                {
                    string[] arrs = contact._parentContactListId.Split(' ');
                    int count = 0;
                    for (int i = 0; i < arrs.Length; i++)
                    {
                        if (arrs[i] != "" && arrs[i] != " " && arrs[i] != "0")
                            count++;
                        // Stops scanning once two real entries are found, since that already
                        // decides the result.
                        if (count >= 2)
                            break;
                    }

                    if (count < 2)
                        miBuddyManageRemoveFromGroup.Enabled = false;
                }
                // The shared item's caption is reset on every popup: one label for RELATION_UNDO
                // contacts and another for every other status.
                if (contact._relation_status == RelationStatus.RELATION_UNDO)
                    miBuddyManageAddBuddy.Text = "加为好友";
                else
                    miBuddyManageAddBuddy.Text = "重新邀请加为好友";
            }
        }

        /// <summary>
        /// Leaves miAddBuddy, miFriendMatching, the two manage parents and the message-manager item
        /// untouched. Only the helpers in the selected-node branch turn the listed items back on.
        /// </summary>
        private void SetAllLeftMenuItemsDisable()
        {
            miSendMsg.Enabled = false;
            miBuddyManageAuth.Enabled = false;
            miBuddyManageAddBlackList.Enabled = false;
            miBuddyManageMove.Enabled = false;
            miBuddyManageCopy.Enabled = false;
            miBuddyManageRemoveFromGroup.Enabled = false;
            miBuddyManageDelete.Enabled = false;
            miBuddyManageInviteRegisterFetion.Enabled = false;
            miBuddyManageAddBuddy.Enabled = false;
            miGroupManageAddGroup.Enabled = false;
            miGroupManageRenameGroup.Enabled = false;
            miGroupManageDeleteGroup.Enabled = false;
            miBuddyInfo.Enabled = false;
            miBuddyModifyLocationName.Enabled = false;
            miMultiOperator.Enabled = false;
        }

        /// <summary>
        /// Refreshes the right menu on every popup. Search mode decides the display-by items, and
        /// then the tree display options, status items and their check marks are updated.
        /// </summary>
        private void _myRightMenuItem_Popup(object sender, EventArgs e)
        {
            SetFriendMatchMenuItemProperties();
            SetAddressBookMenuItemProperties();
            bool isSearchMode = MainFormControlManager.GetContactsTreeView.IsSearching;
            SetDisplayMenuItemProperty(isSearchMode, miDisplayByStatu, miDisplayByGroup, miDisplayByDevice);
            SetTreeViewDisplayModelProperty(miDisplayDetailInfo, miDisplayImpresa);
            SetRightMenuItemsStatus(miStatusOnline, miStatusBusy, miStatusAway, miStatusOffline, miSetOwnerInfo, miSetAuth, miSetBlockManage, miServiceCloseFetion);
            StatusMenuItemChecked();
        }

        #endregion

        #region Click Event

        private void miSendMsg_Click(object sender, EventArgs e)
        {
            // Reads SelectedNode without a null check, so a node must be selected.
            Contact contact = MainFormControlManager.GetContactsTreeView.SelectedNode.Contact;
            ChatManager.SendMessage2(contact, SendType.INSTANT_MSG);
        }

        //朋友匹配
        void miFriendMatching_Click(object sender, EventArgs e)
        {
            // The flag is set before either branch, including the fee-confirmation path.
            CommonManager.IsToShowConditionalSearchFrm = true;
            // When AccountsManager.FriendMatching is on, the search starts directly; otherwise a
            // fee-confirmation dialog is shown instead.
            if (AccountsManager.FriendMatching)
                CommonLogicLayerMethod.ConditionalSearch(null, null);
            else
            {
                // The dialog is stored in MainFormControlManager.FrmConfirmFeeInfo, so other code
                // can reach it while it is open.
                MainFormControlManager.FrmConfirmFeeInfo = new ConfirmFeeInfoFrm();
                ShowFormManager.AddShowedForm(MainFormControlManager.FrmConfirmFeeInfo);
                MainFormControlManager.FrmConfirmFeeInfo.ShowDialog();
                ShowFormManager.CloseShowedForm(MainFormControlManager.FrmConfirmFeeInfo);
                CommonLogicLayerMethod.DisposeForm(MainFormControlManager.FrmConfirmFeeInfo, true);
            }
        }

        private void miBuddyManageAuth_Click(object sender, EventArgs e)
        {
            // Opens authorization in RESPOND_AUTH mode.
            CommonLogicLayerMethod.Authorization(AuthorizationType.RESPOND_AUTH);
        }

        private void miBuddyManageAddBlackList_Click(object sender, EventArgs e)
        {
            CommonLogicLayerMethod.AddToBlacklist(MainFormControlManager.GetContactsTreeView.SelectedNode.Contact);
        }

        private void miBuddyManageMove_Click(object sender, EventArgs e)
        {
            frmCopyToGroup frmGroup = new frmCopyToGroup();
            // The same frmCopyToGroup form serves both handlers; true is passed for move and false
            // for copy.
            CommonLogicLayerMethod.ChangeBuddyGroupId(frmGroup, true);
        }

        private void miBuddyManageCopy_Click(object sender, EventArgs e)
        {
            frmCopyToGroup frmGroup = new frmCopyToGroup();
            CommonLogicLayerMethod.ChangeBuddyGroupId(frmGroup, false);
        }

        private void miBuddyManageRemoveFromGroup_Click(object sender, EventArgs e)
        {
            // Removing from a group goes through DeleteBuddy with REMOVETYPE_FORMERLY.
            CommonLogicLayerMethod.DeleteBuddy(UserRemoveType.REMOVETYPE_FORMERLY);
        }

        private void miBuddyManageInviteRegisterFetion_Click(object sender, EventArgs e)
        {
            InviteRegisterImpsFrm form = new InviteRegisterImpsFrm();
            Contact contact = MainFormControlManager.GetContactsTreeView.SelectedNode.Contact;
            // URI, Sid and nickname are copied from the selected contact, with the nickname taken
            // from _locationName.
            form.URI = contact._Uri;
            form.Sid = contact._Sid;
            form.NickName = contact._locationName;
            ShowFormManager.AddShowedForm(form);
            form.ShowDialog();
            ShowFormManager.CloseShowedForm(form);
            CommonLogicLayerMethod.DisposeForm(form, true);
        }

        private void miBuddyManageAddBuddy_Click(object sender, EventArgs e)
        {
            Contact contact = MainFormControlManager.GetContactsTreeView.SelectedNode.Contact;
            bool isLeagalBuddy;
            if (contact._friendsType == FriendsType.ImpsNotFriend)
                isLeagalBuddy = false;
            else if (contact._friendsType == FriendsType.ImpsMobileNo_RepeatDredge)
            {
                if (contact.BlockPrevType == FriendsType.ImpsNotFriend)
                    isLeagalBuddy = false;
                else
                    isLeagalBuddy = true;
            }
            else
                isLeagalBuddy = true;

            // ADD_ON_FETION_BUDDY applies to ImpsFriend contacts and to ImpsMobileNo_RepeatDredge
            // contacts whose BlockPrevType is ImpsFriend. Every other case uses ADD_BUTTON.
            AddBuddyType addBuddyType;
            if (contact._friendsType == FriendsType.ImpsFriend)
                addBuddyType = AddBuddyType.ADD_ON_FETION_BUDDY;
            else if (contact._friendsType == FriendsType.ImpsMobileNo_RepeatDredge)
            {
                if (contact.BlockPrevType == FriendsType.ImpsFriend)
                    addBuddyType = AddBuddyType.ADD_ON_FETION_BUDDY;
                else
                    addBuddyType = AddBuddyType.ADD_BUTTON;
            }
            else
                addBuddyType = AddBuddyType.ADD_BUTTON;
            // The Sid passed to the form is derived from the contact's URI by
            // SipcCodeDefine.getSidFromUri.
            AddContactBuddyFrm addForm = new AddContactBuddyFrm(addBuddyType, SipcCodeDefine.getSidFromUri(contact._Uri));
            // Preselects the group the helper reports as focused.
            addForm.SelectedGroupName = ContactsMenuLeftMenuItemOperator.GetFocusGroupName();
            ShowFormManager.AddShowedForm(addForm);
            addForm.ShowDialog();
            ShowFormManager.CloseShowedForm(addForm);
            CommonLogicLayerMethod.DisposeForm(addForm, true);
        }

        private void miBuddyModifyLocationName_Click(object sender, EventArgs e)
        {
            // The nickname form receives the selected contact directly and requires a selected
            // node.
            BuddyNickSetFrm setBuddyNickName = new BuddyNickSetFrm(MainFormControlManager.GetContactsTreeView.SelectedNode.Contact);
            ShowFormManager.AddShowedForm(setBuddyNickName);
            setBuddyNickName.ShowDialog();
            ShowFormManager.CloseShowedForm(setBuddyNickName);
            CommonLogicLayerMethod.DisposeForm(setBuddyNickName, true);
        }

        private void miMulteOperatorPhone_Click(object sender, EventArgs e)
        {
            // Each multi-operation handler passes a fresh empty list by ref; only the
            // MultiOperatorType differs: TEL, SMS or MSG.
            ArrayList contactList = new ArrayList();
            CommonLogicLayerMethod.MultiOperator(MultiOperatorType.TEL, ref contactList);
        }

        private void miMultiOperatorSms_Click(object sender, EventArgs e)
        {
            ArrayList contactList = new ArrayList();
            CommonLogicLayerMethod.MultiOperator(MultiOperatorType.SMS, ref contactList);
        }

        private void miMultiOperatorMsg_Click(object sender, EventArgs e)
        {
            ArrayList contactList = new ArrayList();
            CommonLogicLayerMethod.MultiOperator(MultiOperatorType.MSG, ref contactList);
        }

        #endregion

        /// <summary>
        /// Returns false when the system config or its client config is null. Returns true for
        /// enable_search_service "1", or for "0" when AccountsManager.FriendMatching is on. For
        /// example, "0" with matching off gives false, and any other value gives false.
        /// </summary>
        public static bool IsEnableSearchServiceMenu
        {
            get
            {
                if (ToolsUtility._systemConfig == null || ToolsUtility._systemConfig.clientConfig == null)
                    return false;
                if (ToolsUtility._systemConfig.clientConfig.enable_search_service == "1")
                    return true;
                if (ToolsUtility._systemConfig.clientConfig.enable_search_service == "0" && AccountsManager.FriendMatching)
                    return true;
                return false;
            }
        }
    }
}
