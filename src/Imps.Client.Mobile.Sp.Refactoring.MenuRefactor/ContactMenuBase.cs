/*
 * Builds the right-hand menu of the contact screen and handles its clicks. CreateRightMenuItems
 * calls InitializeRightMenuItems to create the status, display, settings, service and help
 * submenus plus the SMS-mode and logout items, then AddRightMenuToBaseRM attaches them to the base
 * class's _myRightMenuItem. Most click handlers write a choice into the shared static
 * ToolsUtility._Configure, persist it with ioManager.SaveConfigure, and then update the contacts
 * tree view through MainFormControlManager; the rest open a modal form or call into the logic
 * layer. The protected StatusMenuItemChecked and Set...Property methods re-derive checkmarks,
 * labels and enabled states from that configuration, the connection state and AccountsManager
 * flags, and several of them pick items by the Id values assigned during initialization. Every
 * menu field is null until the Initialize methods have run, so they must run before the items are
 * attached or refreshed.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.GraphicManager;
using Imps.Client.Mobile.Utility.StringTable;
using StringTable = Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Api.Proc;
using Imps.Client.Mobile.Poom;
using Imps.Client.Mobile.Util;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    /// <summary>
    /// Menu builder for the contact view on top of MenuBase; the protected item fields let derived
    /// classes pass items to the refresh methods below.
    /// </summary>
    public class ContactMenuBase : MenuBase
    {
        /// <summary>
        /// The submenu and item fields are all assigned in the Initialize methods. The Id values
        /// set on many MenuItemEx items (200-245 range) are what SetDisplayMenuItemProperty and
        /// SetTreeViewDisplayModelProperty match on.
        /// </summary>
        protected MenuItemEx miStatus;
        protected MenuItemEx miStatusOnline;
        protected MenuItemEx miStatusBusy;
        protected MenuItemEx miStatusAway;
        protected MenuItemEx miStatusOffline;
        protected MenuItemEx miDisplay;
        protected MenuItemEx miDisplayDetailInfo;
        protected MenuItemEx miDisplayImpresa;
        protected MenuItemEx miDisplayByGroup;
        protected MenuItemEx miDisplayByStatu;
        protected MenuItemEx miDisplayByDevice;
        protected MenuItemEx miSet;
        protected MenuItemEx miSetOwnerInfo;
        protected MenuItemEx miSetAuth;
        protected MenuItemEx miSetSystem;
        protected MenuItemEx miSetBlockManage;
        protected MenuItemEx miSetBuddysBackup;
        protected MenuItemEx miService;
        protected MenuItemEx miServiceCloseFetion;
        /// <summary>
        /// These two service items stay null when the configuration or account state excludes them,
        /// so every method that touches them checks for null first.
        /// </summary>
        protected MenuItemEx miServiceRegisterFriendMatching;
        protected MenuItemEx miServiceRegisterAddressBook;
        protected MenuItemEx miHelp;
        protected MenuItemEx miHelpFee;
        /// <summary>
        /// Plain MenuItem fields have no Id, so the Id-based refresh methods ignore them.
        /// </summary>
        protected MenuItem miHelpOperatorTip;
        protected MenuItem miHelpAbout;
        protected MenuItem miSmsModel;
        protected MenuItem miLogout;
        
        public ContactMenuBase() : base()
        {
            
        }

        public override void CreateMainMenu(TabPageTag tag)
        {
        }

        /// <summary>
        /// Initialization must come first: AddRightMenuToBaseRM adds the fields directly and they
        /// are null until the Initialize methods have run.
        /// </summary>
        protected void CreateRightMenuItems()
        {
            InitializeRightMenuItems();
            AddRightMenuToBaseRM();
        }

        /// <summary>
        /// Fixes the top-level order: status, display, settings, separator, service, separator,
        /// help, SMS mode, logout.
        /// </summary>
        private void AddRightMenuToBaseRM()
        {
            this._myRightMenuItem.MenuItems.Add(miStatus);
            this._myRightMenuItem.MenuItems.Add(miDisplay);
            this._myRightMenuItem.MenuItems.Add(miSet);

            // A Windows Forms MenuItem whose Text is "-" is drawn as a separator line rather than
            // a selectable item.
            MenuItem miSlipter1 = new MenuItem();
            miSlipter1.Text = "-";
            this._myRightMenuItem.MenuItems.Add(miSlipter1);

            this._myRightMenuItem.MenuItems.Add(miService);

            MenuItem miSlipter2 = new MenuItem();
            miSlipter2.Text = "-";
            this._myRightMenuItem.MenuItems.Add(miSlipter2);
            
            this._myRightMenuItem.MenuItems.Add(miHelp);
            this._myRightMenuItem.MenuItems.Add(miSmsModel);
            this._myRightMenuItem.MenuItems.Add(miLogout);
            
        }

        /// <summary>
        /// Each Initialize method replaces its fields with new instances, so calling this again
        /// after the items were attached leaves the fields pointing at items that are not in the
        /// attached menu.
        /// </summary>
        protected void InitializeRightMenuItems()
        {
            InitializeStatus();
            InitializeDisplay();
            InitializeSetting();
            InitialzeService();
            InitializeHelp();
            InitializeSmsModel();
            InitializeLogout();
        }

        /// <summary>
        /// Logout item; its handler calls CommonLogicLayerMethod.Logout(true).
        /// </summary>
        void InitializeLogout()
        {
            this.miLogout = new MenuItem();
            this.miLogout.Text = StringTable.StringTable.MainForm.miLogout; 
            this.miLogout.Click += new EventHandler(this.miLogout_Click);

        }

        /// <summary>
        /// Item that switches the client to SMS mode; the confirmation and session cleanup are in
        /// miSmsModel_Click.
        /// </summary>
        void InitializeSmsModel()
        {
            this.miSmsModel = new MenuItem();
            this.miSmsModel.Text = StringTable.StringTable.MainForm.miLogoutSms; 
            this.miSmsModel.Click += new EventHandler(this.miSmsModel_Click);

        }

        /// <summary>
        /// Help submenu with three children: a fee-information form, the operator tip that opens a
        /// local HTML help file, and the about form.
        /// </summary>
        private void InitializeHelp()
        {
            miHelp = new MenuItemEx();
            miHelp.Id = 230;
            miHelp.Text = StringTable.StringTable.MainForm.miOwnerHelp; 

            miHelpFee = new MenuItemEx();
            miHelpFee.Id = 231;
            miHelpFee.Text = StringTable.StringTable.MainForm.miOwnerHelpInfo; 
            miHelpFee.Click += new EventHandler(miHelpFee_Click);

            this.miHelpOperatorTip = new MenuItem();
            this.miHelpOperatorTip.Text = StringTable.StringTable.MainForm.miOwnerHelpOperator; 
            this.miHelpOperatorTip.Click += new EventHandler(miHelpOperatorTip_Click);

            this.miHelpAbout = new MenuItem();
            this.miHelpAbout.Text = StringTable.StringTable.MainForm.miOwnerHelpAbout; 
            this.miHelpAbout.Click += new EventHandler(miHelpAbout_Click);

            miHelp.MenuItems.Add(miHelpFee);
            miHelp.MenuItems.Add(miHelpOperatorTip);
            miHelp.MenuItems.Add(miHelpAbout);
        }

        /// <summary>
        /// Service submenu. The close-service item is always added; the friend-matching and
        /// address-book items are added only when the checks below pass.
        /// </summary>
        private void InitialzeService()
        {
            miService = new MenuItemEx();
            miService.Id = 220;
            miService.Text = "我的服务"; 

            miServiceCloseFetion = new MenuItemEx();
            miServiceCloseFetion.Id = 221;
            miServiceCloseFetion.Text = StringTable.StringTable.MainForm.miOwnerUnRegisterIic; 
            miServiceCloseFetion.Click += new EventHandler(miServiceCloseFetion_Click);

            miService.MenuItems.Add(miServiceCloseFetion);

            string miServiceRegisterFriendMatchingInnerText = string.Empty;

            // The label records the subscription state: a subscribed user sees the unregister
            // text, anyone else the open text. miServiceRegisterFriendMatching_Click later
            // compares the label to decide which form to show.
            if (AccountsManager.FriendMatching)
                miServiceRegisterFriendMatchingInnerText = StringTable.StringTable.MainForm.miOwnerUnRegisterSearch;
            else
                miServiceRegisterFriendMatchingInnerText = StringTable.StringTable.CommonClass.Open_Friend_Matching;


            // A configured value of "-1" suppresses the item outright, even for a subscribed user,
            // and the field stays null. Otherwise it is added when the search service is enabled
            // or the user is already subscribed; for example, service disabled but FriendMatching
            // true still adds it so the user can unsubscribe.
            if (ToolsUtility._systemConfig.clientConfig.enable_search_service != "-1")
            {
                if (ToolsUtility.IsEnableSearchService ||
                    AccountsManager.FriendMatching)
                {
                    miServiceRegisterFriendMatching = new MenuItemEx();
                    miServiceRegisterFriendMatching.Id = 222;
                    miServiceRegisterFriendMatching.Text = miServiceRegisterFriendMatchingInnerText;
                    miServiceRegisterFriendMatching.Click += new EventHandler(miServiceRegisterFriendMatching_Click);
                    miService.MenuItems.Add(miServiceRegisterFriendMatching);
                }
            }

            string miServiceRegisterAddressBookText = string.Empty;

            // Same label-as-state pattern for the address book; both
            // miServiceRegisterAddressBook_Click and miServiceCloseFetion_Click compare against
            // these texts.
            if (AccountsManager.AddressBook)
                miServiceRegisterAddressBookText = StringTable.StringTable.Unsubscribe_AddressBookServiceMenuText;
            else
                miServiceRegisterAddressBookText = StringTable.StringTable.Open_AddressBookServiceMenuText;


            // Mirrors the friend-matching rule: "-1" hides the item, otherwise it appears when the
            // service is enabled or already subscribed.
            if (ToolsUtility._systemConfig.clientConfig.enable_addressbook != "-1")
            {
                if (ToolsUtility.IsEnableAddressBook ||
                    AccountsManager.AddressBook)
                {
                    miServiceRegisterAddressBook = new MenuItemEx();
                    // None of the Id checks in this class test the value 190.
                    miServiceRegisterAddressBook.Id = 190;
                    miServiceRegisterAddressBook.Text = miServiceRegisterAddressBookText;
                    miServiceRegisterAddressBook.Click += new EventHandler(miServiceRegisterAddressBook_Click);
                    miService.MenuItems.Add(miServiceRegisterAddressBook);
                }
            }
        }

        /// <summary>
        /// Settings submenu: owner info, global authorization, system settings, a separator, then
        /// block-list management.
        /// </summary>
        private void InitializeSetting()
        {
            miSet = new MenuItemEx();
            miSet.Id = 211;
            miSet.Text = "设置"; 

            miSetOwnerInfo = new MenuItemEx();
            miSetOwnerInfo.Id = 212;
            miSetOwnerInfo.Text = StringTable.StringTable.MainForm.miOwnerSet; 
            miSetOwnerInfo.Click += new EventHandler(miSetOwnerInfo_Click);

            miSetAuth = new MenuItemEx();
            miSetAuth.Id = 213;
            miSetAuth.Text = StringTable.StringTable.MainForm.miOwnerGlobalAuthorization; 
            miSetAuth.Click += new EventHandler(miSetAuth_Click);

            miSetSystem = new MenuItemEx();
            miSetSystem.Id = 214;
            miSetSystem.Text = StringTable.StringTable.MainForm.miOwnerSystemSet; 
            miSetSystem.Click += new EventHandler(miSetSystem_Click);

            MenuItem miSetterLine = new MenuItem();
            miSetterLine.Text = "-";

            miSetBlockManage = new MenuItemEx();
            miSetBlockManage.Id = 215;
            miSetBlockManage.Text = StringTable.StringTable.LeftMenu.BlackListManage; 
            miSetBlockManage.Click += new EventHandler(miSetBlockManage_Click);

            miSetBuddysBackup = new MenuItemEx();
            miSetBuddysBackup.Text = "好友备份"; 
            miSetBuddysBackup.Click += new EventHandler(miSetBuddysBackup_Click);


            miSet.MenuItems.Add(miSetOwnerInfo);
            miSet.MenuItems.Add(miSetAuth);
            miSet.MenuItems.Add(miSetSystem);
            miSet.MenuItems.Add(miSetterLine);
            miSet.MenuItems.Add(miSetBlockManage);
        }

        /// <summary>
        /// Display submenu: double-line toggle (243), presence toggle (244), separator, then the
        /// three grouping choices device (242), status (241) and group (240). The default
        /// checkmarks set here are overwritten from configuration by SetDisplayMenuItemProperty and
        /// SetTreeViewDisplayModelProperty.
        /// </summary>
        private void InitializeDisplay()
        {
            miDisplay = new MenuItemEx();
            miDisplay.Id = 245;
            miDisplay.Text = "显示方式"; 

            miDisplayDetailInfo = new MenuItemEx();
            miDisplayDetailInfo.Id = 243;
            miDisplayDetailInfo.Text = StringTable.StringTable.CommonClass.Double_Display; 
            miDisplayDetailInfo.Click += new EventHandler(miDisplaySingle_Click);

            miDisplayImpresa = new MenuItemEx();
            miDisplayImpresa.Id = 244;
            miDisplayImpresa.Text = StringTable.StringTable.MainForm.miBuddyPresence; 
            miDisplayImpresa.Checked = true;
            miDisplayImpresa.Click += new EventHandler(miDisplayImpresa_Click);

            MenuItem liner1 = new MenuItem();
            liner1.Text = "-";

            miDisplayByGroup = new MenuItemEx();
            miDisplayByGroup.Checked = true;
            miDisplayByGroup.Id = 240;
            miDisplayByGroup.Text = StringTable.StringTable.MainForm.miBuddyTypeContacts; 
            miDisplayByGroup.Click += new EventHandler(miDisplayByGroup_Click);

            miDisplayByStatu = new MenuItemEx();
            miDisplayByStatu.Checked = false;
            miDisplayByStatu.Text = StringTable.StringTable.MainForm.miBuddyTypeOnline; 
            miDisplayByStatu.Id = 241;
            miDisplayByStatu.Click += new EventHandler(miDisplayByStatu_Click);

            miDisplayByDevice = new MenuItemEx();
            miDisplayByDevice.Checked = false;
            miDisplayByDevice.Text = StringTable.StringTable.MainForm.miBuddyTypeDevice; 
            miDisplayByDevice.Id = 242;
            miDisplayByDevice.Click += new EventHandler(miDisplayByDevice_Click); 

            miDisplay.MenuItems.Add(miDisplayDetailInfo);
            miDisplay.MenuItems.Add(miDisplayImpresa);
            miDisplay.MenuItems.Add(liner1);
            miDisplay.MenuItems.Add(miDisplayByDevice);
            miDisplay.MenuItems.Add(miDisplayByStatu);
            miDisplay.MenuItems.Add(miDisplayByGroup);
        }

        /// <summary>
        /// Status submenu with Ids 201-204 for online, busy, away and offline.
        /// </summary>
        private void InitializeStatus()
        {
            miStatus = new MenuItemEx();
            miStatus.Id = 200;
            miStatus.Text = StringTable.StringTable.MainForm.miOwnerStatus; 

            miStatusOnline = new MenuItemEx();
            miStatusOnline.Id = 201;
            miStatusOnline.Text = StringTable.StringTable.MainForm.miOwnerStatusOnline; 
            miStatusOnline.Click += new EventHandler(miStatusOnline_Click);

            miStatusBusy = new MenuItemEx();
            miStatusBusy.Id = 202;
            miStatusBusy.Text = StringTable.StringTable.MainForm.miOwnerStatusBusy; 
            miStatusBusy.Click += new EventHandler(miStatusBusy_Click);

            miStatusAway = new MenuItemEx();
            miStatusAway.Id = 203;
            miStatusAway.Text = StringTable.StringTable.MainForm.miOwnerStatusAway; 
            miStatusAway.Click += new EventHandler(miStatusAway_Click);

            miStatusOffline = new MenuItemEx();
            miStatusOffline.Id = 204;
            miStatusOffline.Text = StringTable.StringTable.MainForm.miOwnerStatusOffline; 
            miStatusOffline.Click += new EventHandler(miStatusOffline_Click);

            miStatus.MenuItems.Add(miStatusOnline);
            miStatus.MenuItems.Add(miStatusBusy);
            miStatus.MenuItems.Add(miStatusAway);
            miStatus.MenuItems.Add(miStatusOffline);
        }

        /// <summary>
        /// Each status handler sends the change through ChangeStatus, records it in the shared
        /// configuration and saves it. The checkmarks are not touched here; StatusMenuItemChecked
        /// recomputes them from _StatuType.
        /// </summary>
        private void miStatusOffline_Click(object sender, EventArgs e)
        {
            CommonLogicLayerMethod.ChangeStatus(StatusType.UCS_OFFLINE);
            ToolsUtility._Configure._StatuType = StatusType.UCS_OFFLINE;
            ToolsUtility.ioManager.SaveConfigure(ToolsUtility._Configure);
        }

        private void miStatusAway_Click(object sender, EventArgs e)
        {
            CommonLogicLayerMethod.ChangeStatus(StatusType.UCS_AWAY);
            ToolsUtility._Configure._StatuType = StatusType.UCS_AWAY;
            ToolsUtility.ioManager.SaveConfigure(ToolsUtility._Configure);
        }

        private void miStatusBusy_Click(object sender, EventArgs e)
        {
            CommonLogicLayerMethod.ChangeStatus(StatusType.UCS_BUSY);
            ToolsUtility._Configure._StatuType = StatusType.UCS_BUSY;
            ToolsUtility.ioManager.SaveConfigure(ToolsUtility._Configure);
        }

        private void miStatusOnline_Click(object sender, EventArgs e)
        {
            CommonLogicLayerMethod.ChangeStatus(StatusType.UCS_ONLINE);
            ToolsUtility._Configure._StatuType = StatusType.UCS_ONLINE;
            ToolsUtility.ioManager.SaveConfigure(ToolsUtility._Configure);
        }

        /// <summary>
        /// The early return skips the save and tree rebuild when device grouping is already active.
        /// Otherwise the choice is saved, the address-list reinit flag is set before the tree is
        /// rebuilt with the new grouping, and SetDisplayModel reapplies line mode and presence.
        /// Checkmarks are left to SetDisplayMenuItemProperty.
        /// </summary>
        private void miDisplayByDevice_Click(object sender, EventArgs e)
        {
            if (ToolsUtility._Configure._groupType == GroupType.TypeDevice)
                return;
            ToolsUtility._Configure._groupType = GroupType.TypeDevice;
            ToolsUtility.ioManager.SaveConfigure(ToolsUtility._Configure);
            SetTreeViewReload();
            ContactTreeViewManager.InitTreeView(MainFormControlManager.GetContactsTreeView, GroupType.TypeDevice);
            SetDisplayModel();
        }

        /// <summary>
        /// Same sequence as the device handler, for grouping by status.
        /// </summary>
        private void miDisplayByStatu_Click(object sender, EventArgs e)
        {
            if (ToolsUtility._Configure._groupType == GroupType.TypeStatus)
                return;
            ToolsUtility._Configure._groupType = GroupType.TypeStatus;
            ToolsUtility.ioManager.SaveConfigure(ToolsUtility._Configure);
            SetTreeViewReload();
            ContactTreeViewManager.InitTreeView(MainFormControlManager.GetContactsTreeView, GroupType.TypeStatus);
            SetDisplayModel();
        }

        /// <summary>
        /// Same sequence as the device handler, for grouping by group.
        /// </summary>
        private void miDisplayByGroup_Click(object sender, EventArgs e)
        {
            if (ToolsUtility._Configure._groupType == GroupType.TypeGroup)
                return;
            ToolsUtility._Configure._groupType = GroupType.TypeGroup;
            ToolsUtility.ioManager.SaveConfigure(ToolsUtility._Configure);
            SetTreeViewReload();
            ContactTreeViewManager.InitTreeView(MainFormControlManager.GetContactsTreeView, GroupType.TypeGroup);
            SetDisplayModel();
        }

        /// <summary>
        /// Returns false when the selected contact is an address-list entry that is not a friend or
        /// is disabled, and true otherwise. It reads SelectedNode.Contact directly, so a node with
        /// a contact must be selected.
        /// </summary>
        private bool IsFetionBuddyFocused()
        {
            if (MainFormControlManager.GetContactsTreeView.SelectedNode.Contact._friendsType ==
                     FriendsType.ADDRESSLIST_NOT_FRIEND ||
                     MainFormControlManager.GetContactsTreeView.SelectedNode.Contact._friendsType ==
                     FriendsType.ADDRESSLIST_DISABLED)
                return false;
            return true;
        }

        /// <summary>
        /// Sets the static flag that marks the address list for re-initialization; miSmsModel_Click
        /// sets the same flag.
        /// </summary>
        private void SetTreeViewReload()
        {
            TreeNodesManager._IsReInitAddressList = true;
        }

        /// <summary>
        /// Flips the presence checkmark and pushes the new value both to the saved configuration
        /// and straight to the tree view's ShowPresence.
        /// </summary>
        private void miDisplayImpresa_Click(object sender, EventArgs e)
        {
            miDisplayImpresa.Checked = !miDisplayImpresa.Checked;
            ToolsUtility._Configure.IsShowImpresa = miDisplayImpresa.Checked;
            ToolsUtility.ioManager.SaveConfigure(ToolsUtility._Configure);
            MainFormControlManager.GetContactsTreeView.ShowPresence = miDisplayImpresa.Checked;
        }

        /// <summary>
        /// Flips double-line mode, saves it, and applies it through SetDisplayModel. The scroll
        /// position is then halved, e.g. a value of 200 becomes 100, and Invalidate forces the tree
        /// to redraw with the new row layout.
        /// </summary>
        private void miDisplaySingle_Click(object sender, EventArgs e)
        {
            miDisplayDetailInfo.Checked = !miDisplayDetailInfo.Checked;
            ToolsUtility._Configure.IsDisplayDoubleMode = miDisplayDetailInfo.Checked;
            ToolsUtility.ioManager.SaveConfigure(ToolsUtility._Configure);
            SetDisplayModel();
            MainFormControlManager.GetContactsTreeView.vscroll.Value = MainFormControlManager.GetContactsTreeView.vscroll.Value / 2;
            MainFormControlManager.GetContactsTreeView.Invalidate();
        }

        /// <summary>
        /// The line mode comes from the double-line item's checkmark, not from configuration, so
        /// miDisplayDetailInfo must already be initialized; presence is taken from configuration.
        /// </summary>
        private void SetDisplayModel()
        {
            MainFormControlManager.GetContactsTreeView.TreeNodeShowMode = (miDisplayDetailInfo.Checked ? TreeNodeShowMode.TypeDoubleLine : TreeNodeShowMode.TypeSingleLine);
            MainFormControlManager.GetContactsTreeView.ShowPresence = ToolsUtility._Configure.IsShowImpresa;
        }

        /// <summary>
        /// Copies the selected contact into the address list. It returns without action when there
        /// is no contact or the mobile number is null or empty, and adds a tree node only when
        /// AddContactToAddressList returns a non-null contact.
        /// </summary>
        private void miSetBuddysBackup_Click(object sender, EventArgs e)
        {
            Contact contact = MainFormControlManager.GetContactsTreeView.SelectedNode.Contact;
            if (contact == null || contact.MobileNo == null || contact.MobileNo == "")
                return;
            
            CFetionContact oContactNew = PoomLogic.GetPoomLogicInstance().AddContactToAddressList(contact._locationName, contact.MobileNo);
            if (oContactNew != null)
                TreeNodesManager.AddNewContactNode(oContactNew);
        }

        /// <summary>
        /// Modal form pattern used throughout this class: register the form with ShowFormManager,
        /// show it modally, unregister it after it closes, then dispose it through
        /// CommonLogicLayerMethod.
        /// </summary>
        private void miSetBlockManage_Click(object sender, EventArgs e)
        {
            ManageBlockFrm frm = new ManageBlockFrm();
            ShowFormManager.AddShowedForm(frm);
            frm.ShowDialog();
            ShowFormManager.CloseShowedForm(frm);
            CommonLogicLayerMethod.DisposeForm(frm, true);
        }

        /// <summary>
        /// The configuration is saved only when the system settings dialog returns OK; any other
        /// result skips the save.
        /// </summary>
        private void miSetSystem_Click(object sender, EventArgs e)
        {
            ConfigureInfoForm frm = new ConfigureInfoForm();
            ShowFormManager.AddShowedForm(frm);
            if (frm.ShowDialog() == DialogResult.OK)
                ToolsUtility.ioManager.SaveConfigure(ToolsUtility._Configure);
            ShowFormManager.CloseShowedForm(frm);
            CommonLogicLayerMethod.DisposeForm(frm, true);
        }

        /// <summary>
        /// Opens the global authorization flow through CommonLogicLayerMethod.Authorization.
        /// </summary>
        private void miSetAuth_Click(object sender, EventArgs e)
        {
            CommonLogicLayerMethod.Authorization(AuthorizationType.ADD_AUTHORIZE_GLOBAL);
        }

        /// <summary>
        /// Shows the owner detail form using the same register, show, unregister and dispose
        /// sequence.
        /// </summary>
        private void miSetOwnerInfo_Click(object sender, EventArgs e)
        {
            NewOwnerDetailInfo frmOwnerDetailInfo = new NewOwnerDetailInfo();
            ShowFormManager.AddShowedForm(frmOwnerDetailInfo);
            frmOwnerDetailInfo.ShowDialog();
            ShowFormManager.CloseShowedForm(frmOwnerDetailInfo);
            CommonLogicLayerMethod.DisposeForm(frmOwnerDetailInfo, true);
        }

        /// <summary>
        /// The label decides the action: if it is the open text the user is not subscribed, so the
        /// conditional-search flag is cleared and the fee confirmation dialog is shown. Any other
        /// label, including the initial unregister text, leads to the close-service form for
        /// PHONE_LOCATION.
        /// </summary>
        private void miServiceRegisterFriendMatching_Click(object sender, EventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item != null)
            {

                if (item.Text == StringTable.StringTable.CommonClass.Open_Friend_Matching)
                {
                    CommonManager.IsToShowConditionalSearchFrm = false;
                    ConfirmFeeInfoFrm dlg = new ConfirmFeeInfoFrm();
                    ShowFormManager.AddShowedForm(dlg);
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                    }
                    ShowFormManager.CloseShowedForm(dlg);
                    CommonLogicLayerMethod.DisposeForm(dlg, true);
                }
                else
                {
                    CloseImpsServiceFrm frm = new CloseImpsServiceFrm();

                    frm.Type = ServiceType.PHONE_LOCATION;

                    ShowFormManager.AddShowedForm(frm);
                    frm.ShowDialog();
                    ShowFormManager.CloseShowedForm(frm);
                    CommonLogicLayerMethod.DisposeForm(frm, true);
                }
            }
        }

        /// <summary>
        /// Same label test for the address book: the open text shows the fee confirmation dialog
        /// (constructed with true), anything else shows the close-service form for ADDRESS_BOOK.
        /// </summary>
        private void miServiceRegisterAddressBook_Click(object sender, EventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item != null)
            {
                if (item.Text == StringTable.StringTable.Open_AddressBookServiceMenuText)
                {
                    ConfirmFeeInfoFrm dlg = new ConfirmFeeInfoFrm(true);
                    ShowFormManager.AddShowedForm(dlg);
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                    }
                    ShowFormManager.CloseShowedForm(dlg);
                    CommonLogicLayerMethod.DisposeForm(dlg, true);
                    
                }
                else
                {
                    CloseImpsServiceFrm frm = new CloseImpsServiceFrm();

                    frm.Type = ServiceType.ADDRESS_BOOK;

                    ShowFormManager.AddShowedForm(frm);
                    frm.ShowDialog();
                    ShowFormManager.CloseShowedForm(frm);
                    CommonLogicLayerMethod.DisposeForm(frm, true);
                }
            }
        }

        /// <summary>
        /// Tells the close-service form which extra services are active by reading the two item
        /// labels. A missing item counts as not subscribed. Search counts as subscribed only when
        /// its label is exactly Close_Friend_Matching, the text SetFriendMatchMenuItemProperties
        /// assigns to subscribed users.
        /// </summary>
        private void miServiceCloseFetion_Click(object sender, EventArgs e)
        {
            CloseImpsServiceFrm frm = new CloseImpsServiceFrm();

            if (miServiceRegisterFriendMatching != null)
            {
                if (miServiceRegisterFriendMatching.Text == StringTable.StringTable.CommonClass.Close_Friend_Matching)
                    frm.IsOpenedSearchService = true;
                else
                    frm.IsOpenedSearchService = false;
            }
            else
                frm.IsOpenedSearchService = false;

            if (miServiceRegisterAddressBook != null)
            {
                if (miServiceRegisterAddressBook.Text.Equals(StringTable.StringTable.Unsubscribe_AddressBookServiceMenuText))
                    frm.IsOpenedAddressBookService = true;
                else
                    frm.IsOpenedAddressBookService = false;
            }
            else
                frm.IsOpenedAddressBookService = false;

            // COMMON type is used for this general close request, as opposed to the per-service
            // types chosen in the other two service handlers.
            frm.Type = ServiceType.COMMON;
            ShowFormManager.AddShowedForm(frm);
            frm.ShowDialog();
            ShowFormManager.CloseShowedForm(frm);
            CommonLogicLayerMethod.DisposeForm(frm, true);
        }

        /// <summary>
        /// Shows the about form with the usual modal register and dispose sequence.
        /// </summary>
        private void miHelpAbout_Click(object sender, EventArgs e)
        {
            HelpAboutFrm frm = new HelpAboutFrm();
            ShowFormManager.AddShowedForm(frm);
            frm.ShowDialog();
            ShowFormManager.CloseShowedForm(frm);
            CommonLogicLayerMethod.DisposeForm(frm, true);
        }

        /// <summary>
        /// The file name is appended to ApplicationPath2 with no separator, so that path must
        /// already end with one.
        /// </summary>
        private void miHelpOperatorTip_Click(object sender, EventArgs e)
        {
            ProcApi.ShellOpenFile(ToolsUtility.ApplicationPath2 + @"Fetion-Help.htm");
        }

        /// <summary>
        /// Shows the fee information form with the usual modal register and dispose sequence.
        /// </summary>
        private void miHelpFee_Click(object sender, EventArgs e)
        {
            HelpFeeInfoFrm frm = new HelpFeeInfoFrm();
            ShowFormManager.AddShowedForm(frm);
            frm.ShowDialog();
            ShowFormManager.CloseShowedForm(frm);
            CommonLogicLayerMethod.DisposeForm(frm, true);
        }

        /// <summary>
        /// Switches to SMS mode in two passes over the chat list: the first only detects whether
        /// any multi-person or group session exists, to choose the warning text; the second runs
        /// after confirmation and ends those sessions.
        /// </summary>
        private void miSmsModel_Click(object sender, EventArgs e)
        {
            bool res = false;//判断是否有多人或群组会话

            if (MainFormControlManager.GetChattingList != null)
            {
                foreach (ChatListItem chatListItem in MainFormControlManager.GetChattingList.ListControlItems)
                {
                    if (chatListItem == null || chatListItem.Contact == null)
                        continue;

                    ChattingSession session = chatListItem.Contact as ChattingSession;
                    if (session == null)
                        continue;

                    // One multi-person or group session is enough to choose the stronger warning,
                    // so the scan stops at the first match.
                    if (session._ChatType == ChatType.MutilChat || session._ChatType == ChatType.GroupChat)
                    {
                        res = true;
                        break;
                    }
                }
            }

            // The literal prompt is used only when multi-person or group sessions exist; otherwise
            // the standard confirm text from the string table is shown. Only OK proceeds.
            if (res)
                res = MessageBox.Show("如果退出到短信模式，单人会话将变为短信聊天，多人会话或群组会话窗口将被关闭，是否退出？", StringTable.StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK ? true : false;
            else
                res = MessageBox.Show(StringTable.StringTable.CommonClass.Logout_To_Sms_Confirm_Text, StringTable.StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK ? true : false;

            if (res)
            {
                // The logout type is set to SMS before the mode switch runs.
                Common._MyLogtouType = LogoutType.SMS;
                MainFormManager.GotToSmsModle();
                    
                // The address-list group is collapsed and flagged for reinit so that it is rebuilt
                // later.
                TreeNodesManager.GetAddressListGroupNode().IsExpand = false;
                TreeNodesManager._IsReInitAddressList = true;

                if (MainFormControlManager.GetChattingList != null)
                {
                    // Walking from the end keeps the remaining indices valid if deleting a
                    // session's node shrinks ListControlItems during the loop.
                    for (int i = MainFormControlManager.GetChattingList.ListControlItems.Count - 1; i >= 0; i--)
                    {
                        ChatListItem chatListItem = MainFormControlManager.GetChattingList.ListControlItems[i] as ChatListItem;
                        if (chatListItem == null || chatListItem.Contact == null)
                            continue;

                        ChattingSession session = chatListItem.Contact as ChattingSession;
                        if (session == null)
                            continue;

                        if (session._ChatType == ChatType.MutilChat || session._ChatType == ChatType.GroupChat)
                        {
                            // For each multi-person or group session: send Bye, remove its chat
                            // node, mark every message read, and only then save its history.
                            // One-to-one sessions are left in place.
                            session._MessageInstance._IMSendManager.Bye();


                            ChattingManager.DeleteChattingNode(session);
                            foreach (MessageItemBase item in session._MessageInstance._MessageList)
                                item._IsReadedMessage = true;
                            ChattingManager.SaveHistoryInfo(session);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes true to CommonLogicLayerMethod.Logout.
        /// </summary>
        private void miLogout_Click(object sender, EventArgs e)
        {
            CommonLogicLayerMethod.Logout(true);
        }

        /// <summary>
        /// Checks the status item that matches the configured status and clears the other three. If
        /// _StatuType is none of the four values, all checkmarks are left unchanged. The status
        /// items must be initialized first.
        /// </summary>
        protected void StatusMenuItemChecked()
        {
            if (ToolsUtility._Configure._StatuType == StatusType.UCS_ONLINE)
            {
                miStatusOnline.Checked = true;
                UnCheckStatusMenuItems(miStatusBusy, miStatusOffline, miStatusAway);
            }
            else if (ToolsUtility._Configure._StatuType == StatusType.UCS_BUSY)
            {
                miStatusBusy.Checked = true;
                UnCheckStatusMenuItems(miStatusOnline, miStatusAway, miStatusOffline);
            }
            else if (ToolsUtility._Configure._StatuType == StatusType.UCS_AWAY)
            {
                miStatusAway.Checked = true;
                UnCheckStatusMenuItems(miStatusOnline, miStatusBusy, miStatusOffline);
            }
            else if (ToolsUtility._Configure._StatuType == StatusType.UCS_OFFLINE)
            {
                miStatusOffline.Checked = true;
                UnCheckStatusMenuItems(miStatusOnline, miStatusBusy, miStatusAway);
            }
        }

        /// <summary>
        /// Clears the checkmark on each given item; a null or empty array does nothing.
        /// </summary>
        private void UnCheckStatusMenuItems(params MenuItem[] mis)
        {
            if (mis != null &&
                mis.Length > 0)
            {
                foreach (MenuItem item in mis)
                    item.Checked = false;
            }
        }

        /// <summary>
        /// Refreshes the friend-matching label from the subscription state, then its enabled state.
        /// It is enabled only when not connecting and FriendMatchingMenuShow is true, and also only
        /// when either the search service is enabled or the user is subscribed. Example: service
        /// disabled and not subscribed gives disabled whatever the other flags are.
        /// </summary>
        protected void SetFriendMatchMenuItemProperties()
        {
            if (miServiceRegisterFriendMatching == null)
                return;
            if (AccountsManager.FriendMatching)
                miServiceRegisterFriendMatching.Text = StringTable.StringTable.CommonClass.Close_Friend_Matching;
            else
                miServiceRegisterFriendMatching.Text = StringTable.StringTable.CommonClass.Open_Friend_Matching;

            if (ToolsUtility.IsEnableSearchService)
            {
                if (MainFormControlManager.IsConnecting)
                    miServiceRegisterFriendMatching.Enabled = false;
                else if (AccountsManager.FriendMatchingMenuShow)
                    miServiceRegisterFriendMatching.Enabled = true;
                else
                    miServiceRegisterFriendMatching.Enabled = false;
            }
            else
            {
                if (AccountsManager.FriendMatching)
                {
                    if (MainFormControlManager.IsConnecting)
                        miServiceRegisterFriendMatching.Enabled = false;
                    else if (AccountsManager.FriendMatchingMenuShow)
                        miServiceRegisterFriendMatching.Enabled = true;
                    else
                        miServiceRegisterFriendMatching.Enabled = false;
                }
                else
                    miServiceRegisterFriendMatching.Enabled = false;
            }
        }

        /// <summary>
        /// Same rules as SetFriendMatchMenuItemProperties, using the address-book flags: label from
        /// AddressBook, enabled only when not connecting, AddressBookMenuShow is true, and either
        /// the service is enabled or already subscribed.
        /// </summary>
        protected void SetAddressBookMenuItemProperties()
        {
            if (miServiceRegisterAddressBook == null)
                return;
            if (AccountsManager.AddressBook)
                miServiceRegisterAddressBook.Text = StringTable.StringTable.Unsubscribe_AddressBookServiceMenuText;
            else
                miServiceRegisterAddressBook.Text = StringTable.StringTable.Open_AddressBookServiceMenuText;

            if (ToolsUtility.IsEnableAddressBook)
            {
                if (MainFormControlManager.IsConnecting)
                    miServiceRegisterAddressBook.Enabled = false;
                else if (AccountsManager.AddressBookMenuShow)
                    miServiceRegisterAddressBook.Enabled = true;
                else
                    miServiceRegisterAddressBook.Enabled = false;
            }
            else
            {
                if (AccountsManager.AddressBook)
                {
                    if (MainFormControlManager.IsConnecting)
                        miServiceRegisterAddressBook.Enabled = false;
                    else if (AccountsManager.AddressBookMenuShow)
                        miServiceRegisterAddressBook.Enabled = true;
                    else
                        miServiceRegisterAddressBook.Enabled = false;
                }
                else
                    miServiceRegisterAddressBook.Enabled = false;
            }
        }

        /// <summary>
        /// Every given item is enabled unless a location search or a connection is in progress. The
        /// grouping items, recognized by Id 240, 242 and 241, are checked only when they match
        /// _groupType. Example: TypeStatus checks 241 and clears 240 and 242. Items without those
        /// Ids only get their enabled state.
        /// </summary>
        protected void SetDisplayMenuItemProperty(bool isLocationgSearching, params MenuItem[] mis)
        {
            bool displayState = true;
            if (isLocationgSearching || MainFormControlManager.IsConnecting)
                displayState = false;

            MenuItemEx mi;
            foreach (MenuItem item in mis)
            {
                item.Enabled = displayState;
                mi = item as MenuItemEx;
                if (mi != null)
                {
                    if (mi.Id == 240)
                    {
                        if (ToolsUtility._Configure._groupType == GroupType.TypeGroup)
                            mi.Checked = true;
                        else
                            mi.Checked = false;
                    }
                    else if (mi.Id == 242)
                    {
                        if (ToolsUtility._Configure._groupType == GroupType.TypeDevice)
                            mi.Checked = true;
                        else
                            mi.Checked = false;
                    }
                    else if (mi.Id == 241)
                    {
                        if (ToolsUtility._Configure._groupType == GroupType.TypeStatus)
                            mi.Checked = true;
                        else
                            mi.Checked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Syncs the double-line item (243) and the presence item (244) from configuration. Null
        /// entries and plain MenuItem entries are skipped because they carry no Id.
        /// </summary>
        protected void SetTreeViewDisplayModelProperty(params MenuItem[] mis)
        {
            if (mis == null ||
                mis.Length == 0)
                return;

            MenuItemEx mi;
            foreach (MenuItem item in mis)
            {
                if (item == null ||
                    !(item is MenuItemEx))
                    continue;

                mi = item as MenuItemEx;
                if (mi.Id == 243)
                    mi.Checked = ToolsUtility._Configure.IsDisplayDoubleMode;
                else if (mi.Id == 244)
                {
                    // In double-line mode the presence item is disabled, since the expression
                    // below is false in this branch, but its checkmark still follows
                    // IsShowImpresa. In single-line mode it is enabled.
                    if (ToolsUtility._Configure.IsDisplayDoubleMode)
                    {
                        mi.Enabled = !ToolsUtility._Configure.IsDisplayDoubleMode;
                        mi.Checked = ToolsUtility._Configure.IsShowImpresa;
                    }
                    else
                    {
                        mi.Enabled = true;
                        mi.Checked = ToolsUtility._Configure.IsShowImpresa;
                    }

                }
            }

        }

        /// <summary>
        /// Enables every non-null item, or disables all of them while a connection is in progress.
        /// </summary>
        protected void SetRightMenuItemsStatus(params MenuItem[] mis)
        {
            bool status = true;

            if (MainFormControlManager.IsConnecting)
                status = false;

            foreach (MenuItem item in mis)
            {
                if (item != null)
                    item.Enabled = status;
            }
        }
    }
}
