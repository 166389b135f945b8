/*
 * Shows the device's call history in a three-tab form and runs the actions offered on the selected
 * call log entry. Each tab page holds a CallListBox. Whichever page is selected has its list box
 * stored in the shared PhoneUIHistoryManager singleton, and every action reads its current entry
 * from there. The left soft key dials. The right soft key opens an option menu whose items are
 * re-enabled and then grayed according to the entry and the login state. A gesture or the OK key
 * on a list opens a smaller context menu built fresh each time. Both menus pass the chosen command
 * id to menuSelect, which calls the matching handler, and the handlers then update the list
 * through PhoneHistoryControlManager.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using Imps.Client.Mobile.Api.PhoneLog;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Poom;
using Imps.Client.Mobile.Sp.Configuration;
using Imps.Client.Mobile.Sp.CoreInterface;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Sp.Smi;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Api.Call;
using PhoneHistoryMenu = Imps.Client.Mobile.Utility.StringTable.StringTable.PhoneHistoryMenu;

namespace Imps.Client.Mobile.Sp.PhoneHistory
{
    /// <summary>
    /// Summary description for frmPhoneHistory.
    /// </summary>
    public class frmPhoneHistory : FormBase
    {
        ArrayList _myCallHistoryColl = null;

        #region forms instance

        /// <summary>
        /// Holds the three call pages. OnResize stretches it over the whole form.
        /// </summary>
        public Imps.Client.Mobile.Controls.CallTabControl callTabControl1;

        /// <summary>
        /// These three are static, so they are shared by every instance and overwritten by
        /// whichever form was constructed last. InitializeComponent fills them from the tab
        /// control's pages.
        /// </summary>
        public static CallListBox getCallListbox;
        public static CallListBox noCallListbox;
        public static CallListBox dailCallListbox;

        /// <summary>
        /// Static page whose list box the handlers act on. It is set in InitializeComponent, in the
        /// constructor when opened for missed calls, and on every tab change. OnLoadBegin,
        /// SetMenuItemLeftEnabled and GetPhoneHistoryContactMenuEvent dereference it, so it must be
        /// set before they run.
        /// </summary>
        public static CallTabPage selectTabPage;

        #endregion

        #region menu item instance

        /// <summary>
        /// Option menu built once by CreateRightMenuItems. Each time it is shown, its items are
        /// first all enabled and then selectively grayed.
        /// </summary>
        Win32PopupMenu _myRightPopupMenu;
        /// <summary>
        /// Context menu recreated on every gesture or OK key. SetMenuIsOrNoMobileDiable(false)
        /// grays items on this field, so it must be assigned before the context menu is filled.
        /// </summary>
        Win32PopupMenu m_GetContextMenu;

        #endregion

        private string GetUri = string.Empty;

        /// <summary>
        /// InitializeComponent must run first because it creates the tab control and the option
        /// menu used below. Handlers are attached only after CreateDefaultMenu has set up the
        /// soft-key items.
        /// </summary>
        public frmPhoneHistory(bool isAmsRefers)
        {
            InitializeComponent();
            // The first argument is the label of the left soft key, which dials through
            // _myLeftMenuItem_Click. The right key uses the option-button text.
            this.CreateDefaultMenu("拨打", StringTable.DialogButton.Option);
            this.menuItemLeft.Click += new EventHandler(_myLeftMenuItem_Click);
            this.menuItemRight.Click += new EventHandler(_myRightMenuItem_Popup);
            this.CreateRightMenuItems();
            // When isAmsRefers is true, the form opens on the missed-call page. selectTabPage is
            // reassigned because InitializeComponent recorded the tab that was selected before
            // this switch.
            if (isAmsRefers)
            {
                //--设置默认的页面是未接来电---//
                this.callTabControl1.SelectedTab = this.callTabControl1.NoGetPage;
                selectTabPage = this.callTabControl1.SelectedTab as CallTabPage;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Pins the tab control to the top-left corner and sizes it to the current form size.
            // This replaces the fixed 240x268 size set in InitializeComponent.
            this.callTabControl1.Location = new Point(0, 0);
            this.callTabControl1.Size = new System.Drawing.Size(this.Width, this.Height);
        }
        /// <summary>
        /// when this form loaded,print the history lists
        /// </summary>
        protected override void OnLoadBegin()
        {
            //装载呼叫历史
            PhoneHistoryControlManager.GetPhoneHistoryControlManagerInstance().InitCallHistory();
            
            //默认lisetBox 赋值
            PhoneUIHistoryManager.GetHistoryManagerInstance()._callListBox = selectTabPage.CallListBox;

            //绑定光标事件
            this.GetPhoneHistoryContactMenuEvent();

            //设置是否可用菜单,清空是否可用
            this.SetMenuItemLeftEnabled();
        } 
        /// <summary>
        /// Creates the option menu and the tab control, caches the three pages' list boxes in the
        /// static fields, and records the initially selected page. It also hooks TabChanged and
        /// GotFocus so that later tab switches and focus are handled.
        /// </summary>
        private void InitializeComponent()
        {
            this._myRightPopupMenu = new Win32PopupMenu();

            this.callTabControl1 = new CallTabControl();

            //
            // callTabControl1
            //
            this.callTabControl1.Location = new Point(0, 0);
            this.callTabControl1.Size = new System.Drawing.Size(240, 268);
            this.callTabControl1.TabChanged+=new EventHandler(callTabControl1_TabChanged);

            getCallListbox = this.callTabControl1.GetedPage.CallListBox;
            noCallListbox = this.callTabControl1.NoGetPage.CallListBox;
            dailCallListbox = this.callTabControl1.DailPage.CallListBox;
            selectTabPage = this.callTabControl1.SelectedTab as CallTabPage;
            //
            // frmPhoneHistory
            //

            this.ClientSize = new System.Drawing.Size(240, 268);


            this.Controls.Add(this.callTabControl1);
            this.GotFocus += new EventHandler(frmPhoneHistory_GotFocus);

            this.Text = "";
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmPhoneHistory_GotFocus(object sender, EventArgs e)
        {
            // Forwards focus to the tab control so key presses reach the list instead of the form.
            callTabControl1.Focus();
        }
        private void frmPhoneHistory_Load(object sender, EventArgs e)
        {
            callTabControl1.Focus();
        }
        /// <summary>
        /// 切换table
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void callTabControl1_TabChanged(Object sender, EventArgs e)
        {
            // Repoints the shared manager at the newly visible list. After this,
            // GetCurrentCallLogEntry, the deletes and the menus act on the tab the user sees.
            selectTabPage = this.callTabControl1.SelectedTab as CallTabPage;
            PhoneUIHistoryManager.GetHistoryManagerInstance()._callListBox = (CallListBox)selectTabPage.CallListBox;

            //绑定光标事件
            this.GetPhoneHistoryContactMenuEvent();

            //判断菜单按钮是否可用、清空
            this.SetMenuItemLeftEnabled();
        }


        /// <summary>
        /// Returns the same key as GetKeyToString, so an instance and the type resolve to the same
        /// form name.
        /// </summary>
        public override string ToString()
        {
            return FormKey();
        }
        /// <summary>
        /// 静态得到表单名字
        /// </summary>
        /// <returns></returns>
        public static string GetKeyToString()
        {
            return FormKey();
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private static string FormKey()
        {
            return "frmPhoneHistory";
        }
        /// <summary>
        /// TabChanged
        /// </summary>
        public void TabChangeSet()
        {
            return;
        }
        public void CloseChatFrm()
        {
            // When the form was shown with ShowDialog, setting DialogResult ends that modal loop
            // and closes the form.
            this.DialogResult = DialogResult.OK;
        }

        #region 菜单事件

        /// <summary>
        /// 菜单功能动作
        /// </summary>
        private void CreateRightMenuItems()
        {
            // Each item's command id is its MenuItemID value cast to int, which menuSelect
            // switches on. MakeCall is left out of this menu because the left soft key already
            // dials.
            addMenu(this._myRightPopupMenu, PhoneHistoryMenu.MenuItemID.SendSms);
            addMenu(this._myRightPopupMenu, PhoneHistoryMenu.MenuItemID.SendMessage);
            addMenu(this._myRightPopupMenu, PhoneHistoryMenu.MenuItemID.ShowDetail);
            addMenu(this._myRightPopupMenu, PhoneHistoryMenu.MenuItemID.AddFetionBuddy);
            addMenu(this._myRightPopupMenu, PhoneHistoryMenu.MenuItemID.AddToAddressBook);
            addMenu(this._myRightPopupMenu, PhoneHistoryMenu.MenuItemID.DeleteLog);
            addMenu(this._myRightPopupMenu, PhoneHistoryMenu.MenuItemID.ClearAll);
            addMenu(this._myRightPopupMenu, PhoneHistoryMenu.MenuItemID.Return);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private CallLogEntry GetCallLogEntry()
        {
            // The result depends on the manager's _callListBox, which TabChanged keeps pointing at
            // the visible list.
            return PhoneUIHistoryManager.GetHistoryManagerInstance().GetCurrentCallLogEntry();
        }
        /// <summary>
        /// Holds the result of the most recent per-entry delete in DeleteAllTypePhoneLog.
        /// </summary>
        private bool _deleteStatus = false;
        /// <summary>
        /// 删除所有记录
        /// </summary>
        /// <returns></returns>
        private bool DeleteAllTypePhoneLog()
        {
            // An empty list returns false, so miClearAllLog_Click skips DeleteAllNode. Only the
            // entries of the currently shown list box are deleted.
            if (PhoneUIHistoryManager.GetHistoryManagerInstance()._callListBox.Count == 0)
                return false;
            for (int k = 0; k < PhoneUIHistoryManager.GetHistoryManagerInstance()._callListBox.Count; k++)
            {
                CallListBoxItem listItem = (CallListBoxItem)PhoneUIHistoryManager.GetHistoryManagerInstance()._callListBox.GetItem(k);
                if (listItem != null)
                {
                    // Deletes the phone log one entry at a time by ID. For example, with three
                    // entries where the second fails, the first stays deleted, the loop returns
                    // false, and the list nodes are not removed.
                    _deleteStatus = PhoneManager.GetPhoneManagerInstance().DeletePhoneLogById(listItem.CallLogEntry.ID);

                    if (_deleteStatus == false)
                    {
                        return _deleteStatus;
                    }
                }
            }
            return _deleteStatus;
        }
        /// <summary>
        /// 设置删除菜单是否可用
        /// </summary>
        private void SetMenuItemLeftEnabled()
        {
            // The left (dial) key is enabled only when the selected page has a non-empty list box.
            // It is re-checked after tab changes, deletes and clear-all.
            if (this.callTabControl1 == null || selectTabPage.CallListBox == null || selectTabPage.CallListBox.Count == 0)
            {
                this.menuItemLeft.Enabled = false;
                return;
            }
            this.menuItemLeft.Enabled = true;
        }
        private void miClearAllLog_Click()
        {
            // Button2 makes Cancel the default answer, so an accidental confirm does not wipe the
            // history.
            if (DialogResult.OK == MyMessageBox.Show(HistoryText.Delete_All_Called_History,
                StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
            {
                // List nodes are removed only when every attempted log deletion succeeded.
                if (DeleteAllTypePhoneLog())
                {
                    //先删除集合
                    PhoneHistoryControlManager.GetPhoneHistoryControlManagerInstance().DeleteAllNode(true);
                    // Disables the dial key now that the list is expected to be empty.
                    SetMenuItemLeftEnabled();
                }
            }
        }
        /// <summary>
        /// 呼叫详情
        /// </summary>
        private void miDetail_Click( )
        {
            // If the call direction matches none of the three cases, the detail form is opened
            // with an empty label.
            System.String calllogOption = string.Empty;
            CallListBoxItem callListItem =  PhoneUIHistoryManager.GetHistoryManagerInstance()._callListBox.SelectedItem as CallListBoxItem;
            if (callListItem == null)
                return;
            if (callListItem.CallLogEntry.iom == CallLogEntry.enumIOM.Incoming)
                calllogOption = "已接电话";
            else if (callListItem.CallLogEntry.iom == CallLogEntry.enumIOM.MissedCalls)
                calllogOption = "未接电话";
            else if (callListItem.CallLogEntry.iom == CallLogEntry.enumIOM.OutOgoing)
                calllogOption = "拨出电话";
            PhoneHistoryDetail phoneHistoryDetailInstance = new PhoneHistoryDetail(calllogOption);
            // Shown modally. DisposeForm runs after the user closes the dialog.
            phoneHistoryDetailInstance.ShowDialog();
            CommonLogicLayerMethod.DisposeForm(phoneHistoryDetailInstance,false);
        }
        /// <summary>
        /// 添加至好友列表
        /// </summary>
        private void miAddFetionBuddy_Click( )
        {
            // Requires a selected entry with a number. Each GetCurrentCallLogEntry call queries
            // the manager again rather than caching the entry.
            if (PhoneUIHistoryManager.GetHistoryManagerInstance().GetCurrentCallLogEntry()==null || PhoneUIHistoryManager.GetHistoryManagerInstance().GetCurrentCallLogEntry().Number == string.Empty)
                return;
            AddContactBuddyFrm inputnumber = new AddContactBuddyFrm( PhoneUIHistoryManager.GetHistoryManagerInstance().GetCurrentCallLogEntry().Number);
            inputnumber.ShowDialog();
            CommonLogicLayerMethod.DisposeForm(inputnumber,true);
        }
        /// <summary>
        /// 发送飞信消息
        /// </summary>
        private void miSendBuddyMessage_Click( )
        {
            // Sending a message needs the entry's GetUri, so it requires a non-empty GetUri.
            if (PhoneUIHistoryManager.GetHistoryManagerInstance().GetCurrentCallLogEntry() == null || PhoneUIHistoryManager.GetHistoryManagerInstance().GetCurrentCallLogEntry().GetUri == string.Empty)
                return;
            ChatManager.SendMessage2(PhoneUIHistoryManager.GetHistoryManagerInstance().GetCurrentCallLogEntry().GetUri);
        }
        /// <summary>
        /// 拨打电话
        /// </summary>
        private void miMakeCall_Click()
        {
            CallLogEntry currentdata = this.GetCallLogEntry();
            // Dials only for a non-null, non-empty number, and only after the user confirms with
            // OK.
            if (currentdata != null && currentdata.Number != null && currentdata.Number.Length != 0)
            {
                if (MyMessageBox.Show(StringTable.PHoneMakeCall_Information,
                    StringTable.MessageBox.InfoCaption
                    , MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    CallManager.MakeCall(currentdata.Number);
                }
            }
        }
        /// <summary>
        /// 保存至通讯录
        /// </summary>
        private void miSaveAsToAddressList_Click( )
        {
            // Confirms first, with OK as the default button. If the user cancels, nothing is read
            // or written.
            if (DialogResult.OK != MyMessageBox.Show("该联系人将添加到您的手机通讯录中", 
                StringTable.MessageBox.InfoCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                return;
            CallLogEntry currentdata = this.GetCallLogEntry();
            if (currentdata != null)
            {
                // Creates a contact in the device address book from the entry's name and number. A
                // null result leaves the entry and the list unchanged.
                AddressBookInfo item = PoomLogic.GetPoomLogicInstance().AddAddressListBook(currentdata.Name, currentdata.Number);
                if (item != null)
                {
                    // Registers the new contact and copies its FullName into the entry.
                    // UpdateNodeInfo then redraws the list row with the name.
                    AddressBookItemManager.AddNewAddressBookItem(item);
                    currentdata.Name = item.FullName;
                    PhoneHistoryControlManager.GetPhoneHistoryControlManagerInstance().UpdateNodeInfo(currentdata);
                }
            }
        }
        /// <summary>
        /// 发送短信
        /// </summary>
        private void miSendSms_Click( )
        {
            CallLogEntry currentdata = this.GetCallLogEntry();
            if (currentdata != null && currentdata.Number != null && currentdata.Number.Length != 0)
            {
                // Opens a local SMS to the number, using the display name from ParseName and an
                // empty body.
                ChatManager.SendMessageByLocalSms(currentdata.Number, PhoneHistoryControlManager.GetPhoneHistoryControlManagerInstance().ParseName(currentdata), "");
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        private void miDeleteLog_Click( )
        {
            // Uses Button2 as the default, so Cancel is the default answer, the same as for
            // clear-all.
            if (DialogResult.OK == MyMessageBox.Show( HistoryText.Delete_Called_History,
                StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
            {
                CallLogEntry currentdata = this.GetCallLogEntry();
                if (currentdata != null)
                {
                    #region 获得列表中位置

                    // The selected index is captured before deleting, because removing the node
                    // can change the selection.
                    int dummyIndex = 0;
                    if (PhoneUIHistoryManager.GetHistoryManagerInstance()._callListBox.Count != 0)
                    {
                        dummyIndex = PhoneUIHistoryManager.GetHistoryManagerInstance()._callListBox.SelectedIndex;
                    }
                    #endregion

                    // The list node is removed only if the phone log deletion succeeds.
                    if (PhoneManager.GetPhoneManagerInstance().DeletePhoneLogById(currentdata.ID))
                    {

                        //删除的时候选中前面一条记录
                        if (dummyIndex >= 1)
                        {
                            // Moves the selection to the previous row before removing the node.
                            // For example, deleting index 3 first selects index 2. At index 0 the
                            // selection is left as it is.
                            PhoneUIHistoryManager.GetHistoryManagerInstance()._callListBox.SelectedIndex = dummyIndex -= 1;
                        }

                        // Removes the deleted entry's node from the list shown in the form.
                        PhoneHistoryControlManager.GetPhoneHistoryControlManagerInstance().DeleteNodeByEntry(currentdata);

                        //设置是否可用菜单,清空是否可用
                        this.SetMenuItemLeftEnabled();
                    }
                }
            }
        }

        #region 光标

        #region 绑定联系人

        /// <summary>
        /// Detaches each handler before attaching it, so repeated calls on the same page leave
        /// exactly one subscription. Removing a handler that was never attached does nothing.
        /// </summary>
        private void GetPhoneHistoryContactMenuEvent()
        {
            //绑定光标事件
            selectTabPage.CallListBox.GestureEvent -= new ControlBase.GestureHandler(CallListBox_GestureEvent);
            selectTabPage.CallListBox.GestureEvent += new ControlBase.GestureHandler(CallListBox_GestureEvent);

            selectTabPage.CallListBox.OKKeyEvent -= new ControlBase.OKKeyHandler(CallListBox_OKKeyEvent);
            selectTabPage.CallListBox.OKKeyEvent += new ControlBase.OKKeyHandler(CallListBox_OKKeyEvent);
        }

        /// <summary>
        /// 光标触发
        /// </summary>
        /// <param name="pt"></param>
        private void CallListBox_GestureEvent(Point pt)
        {
            // The gesture point is ignored. The gesture and the OK key open the same context menu.
            Context_Event();
        }
        /// <summary>
        /// 光标触发
        /// </summary>
        private void CallListBox_OKKeyEvent()
        {
            Context_Event();
        }

        //光标触发
        private void Context_Event()
        {
            // A fresh menu is built for every call, so its items always reflect the current
            // selection and login state.
            m_GetContextMenu = new Win32PopupMenu();


            //菜单赋值
            this.GetPhoneHistoryContactMenu(m_GetContextMenu);

            // The menu returns the chosen command id. A value of 0 means nothing was chosen, so
            // nothing is dispatched.
            int cmd = this.m_GetContextMenu.ShowPopup_ScreenCenter();
            if (cmd != 0)
                this.menuSelect(cmd);
        }

        #endregion

        /// <summary>
        /// miRightMenuItemPopup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _myRightMenuItem_Popup(object sender, EventArgs e)
        {

            //------------启用所有菜单项 start-----------//
            this.SetRightMenuItemEnable();
            //------------启用所有菜单项 end-----------//

            CallLogEntry callLogEntry = this.GetCallLogEntry();

            // All items are enabled first, so grays from a previous showing do not carry over.
            // With no entry, every item except Return is grayed.
            if (callLogEntry == null)
            {
                //禁用所有菜单项
                SetRightMenuItemDisable();
            }
            else
            {
                //---------------设置“添加到通讯录”是否可用 start---------------//
                this.SetAddToAddressMenuDisable();
                //---------------设置“添加到通讯录”是否可用 end---------------//

                //---------------设置上下文菜单是否可用 start---------------//

                //如果是飞信好友
                if (callLogEntry.isFetionBuddy)
                {
                    // A buddy cannot be added again, and a non-buddy cannot receive a message, so
                    // only one of these two items stays enabled.
                    this._myRightPopupMenu.GrayedItem((int)PhoneHistoryMenu.MenuItemID.AddFetionBuddy);
                }//如果非飞信好友
                else
                {
                    this._myRightPopupMenu.GrayedItem((int)PhoneHistoryMenu.MenuItemID.SendMessage);
                }

                // When the number is not a valid mobile number, AddFetionBuddy is grayed on this
                // option menu.
                this.SetMenuIsOrNoMobileDiable(true);

                //设置是否在连接中、是否有在线状态
                if (MainFormControlManager.IsConnecting ||
                    LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus == 3 ||
                    LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus == 0 ||
                    LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus == 1)
                {
                    // While connecting, or at login status 3, 0 or 1, the two items that need the
                    // service are grayed.
                    this.SetMenuIsConnectingDisable();
                }
                //---------------设置上下文菜单是否可用 end---------------//
            }
            // Shows the menu anchored at (150, 293). A return value of 0 means it was dismissed
            // without a choice.
            int rightMenuSelectCMD = this._myRightPopupMenu.ShowLeft(150, 293);
            if (rightMenuSelectCMD != 0)
                menuSelect(rightMenuSelectCMD);
        }
        /// <summary>
        /// Grays AddToAddressBook when the entry already has a name. It dereferences the entry, so
        /// the caller checks for null first.
        /// </summary>
        private void SetAddToAddressMenuDisable()
        {
            CallLogEntry callLogEntry = this.GetCallLogEntry();
            if (callLogEntry.Name != null && callLogEntry.Name != string.Empty)
            {
                _myRightPopupMenu.GrayedItem((int)PhoneHistoryMenu.MenuItemID.AddToAddressBook);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="mis"></param>
        private void SetMenuItemUnChecked(params MenuItem[] mis)
        {
            if (mis != null && mis.Length > 0)
            {
                foreach (MenuItem mi in mis)
                {
                    if (mi != null)
                        mi.Checked = false;
                }
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="isActiveMenuItem"></param>
        /// <param name="mis"></param>
        private void SetMenuItemActive(bool isActiveMenuItem, params MenuItem[] mis)
        {
            if (mis != null && mis.Length > 0)
            {
                foreach (MenuItem mi in mis)
                {
                    if (mi != null)
                        mi.Enabled = isActiveMenuItem;
                }
            }
        }
        /// <summary>
        /// 拨打
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _myLeftMenuItem_Click(object sender, EventArgs e)
        {
            // The left soft key runs the same confirmed dial as the MakeCall menu item.
            miMakeCall_Click();
        }
        #region 弹出菜单功能按钮

        private void Return_Click()
        {
            // Closes the history form through the manager. If the configuration enables AMS, its
            // screen is shown afterwards.
            PhoneUIHistoryManager.GetHistoryManagerInstance().CloseFrmHistory();

            if (ToolsUtility._AppConfig.IsShowAms)
            {
                //跳出来的默认返回页面
                AmsSupplyInterface.GetAmsSupplyInterfaceInstance().AMSShow();
            }
        }

        /// <summary>
        /// Fills the context menu with MakeCall and SendSms, then SendMessage for a buddy or
        /// AddFetionBuddy for anyone else, then AddToAddressBook. With no list or no selection, it
        /// adds nothing.
        /// </summary>
        public void GetPhoneHistoryContactMenu(Win32PopupMenu phoneHistoryMenu)
        {
            if (PhoneUIHistoryManager.GetHistoryManagerInstance()._callListBox == null)
                return;

            CallListBoxItem callListboxItem = PhoneUIHistoryManager.GetHistoryManagerInstance()._callListBox.SelectedItem as CallListBoxItem;
            if (callListboxItem == null)
                return;

            //如果是飞信好友
            if (callListboxItem.CallLogEntry.isFetionBuddy)
            {
                //添加拨打电话
                addMenu(phoneHistoryMenu, PhoneHistoryMenu.MenuItemID.MakeCall);
                addMenu(phoneHistoryMenu, PhoneHistoryMenu.MenuItemID.SendSms);
                addMenu(phoneHistoryMenu, PhoneHistoryMenu.MenuItemID.SendMessage);
                addMenu(phoneHistoryMenu, PhoneHistoryMenu.MenuItemID.AddToAddressBook);

                //设置是否可用
                if (MainFormControlManager.IsConnecting ||
                    LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus == 3 ||
                    LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus == 0 ||
                    LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus == 1)
                {
                    // For a buddy, messaging is grayed while connecting or at login status 3, 0 or
                    // 1.
                    phoneHistoryMenu.GrayedItem((int)PhoneHistoryMenu.MenuItemID.SendMessage);
                }
            }
            else
            {
                //添加拨打电话
                addMenu(phoneHistoryMenu, PhoneHistoryMenu.MenuItemID.MakeCall);
                addMenu(phoneHistoryMenu, PhoneHistoryMenu.MenuItemID.SendSms);
                addMenu(phoneHistoryMenu, PhoneHistoryMenu.MenuItemID.AddFetionBuddy);
                addMenu(phoneHistoryMenu, PhoneHistoryMenu.MenuItemID.AddToAddressBook);

                //设置是否可用
                if (MainFormControlManager.IsConnecting ||
                    LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus == 3 ||
                    LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus == 0 ||
                    LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus == 1)
                {
                    // For a non-buddy, adding as a buddy is grayed under the same connection and
                    // status condition.
                    phoneHistoryMenu.GrayedItem((int)PhoneHistoryMenu.MenuItemID.AddFetionBuddy);
                }
            }

            //是否移动号码菜单项
            this.SetMenuIsOrNoMobileDiable(false);

            //设置添加是否可用
            if (callListboxItem.CallLogEntry.Name != null && callListboxItem.CallLogEntry.Name != string.Empty)
            {
                // An entry that already has a name is taken to be in the address book, so its add
                // item is grayed.
                phoneHistoryMenu.GrayedItem((int)PhoneHistoryMenu.MenuItemID.AddToAddressBook);
            }
        }

        /// <summary>
        /// Dispatches ids from both menus to their handlers. Any id not listed is ignored.
        /// </summary>
        public void menuSelect(int cmd)
        {
            switch (cmd)
            {
                case (int)PhoneHistoryMenu.MenuItemID.ShowDetail:
                    this.miDetail_Click( );
                    break;
                case (int)PhoneHistoryMenu.MenuItemID.SendSms:
                    this.miSendSms_Click( );
                    break;
                case (int)PhoneHistoryMenu.MenuItemID.MakeCall:
                    this.miMakeCall_Click( );
                    break;
                case (int)PhoneHistoryMenu.MenuItemID.SendMessage:
                    this.miSendBuddyMessage_Click( );
                    break;
                case (int)PhoneHistoryMenu.MenuItemID.AddFetionBuddy:
                    this.miAddFetionBuddy_Click( );
                    break;
                case (int)PhoneHistoryMenu.MenuItemID.AddToAddressBook:
                    this.miSaveAsToAddressList_Click( );
                    break;
                case (int)PhoneHistoryMenu.MenuItemID.DeleteLog:
                    this.miDeleteLog_Click( );
                    break;
                case (int)PhoneHistoryMenu.MenuItemID.ClearAll:
                    this.miClearAllLog_Click( );
                    break;
                case (int)PhoneHistoryMenu.MenuItemID.Return:
                    this.Return_Click( );
                    break;
            }
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="id"></param>
        private void addMenu(Win32PopupMenu menu, PhoneHistoryMenu.MenuItemID id)
        {
            // The enum value becomes the command id and the label comes from the string table. Ids
            // and labels therefore stay in step with menuSelect.
            menu.Append((int)id, PhoneHistoryMenu.getStrByID(id));
        }
        /// <summary>
        /// Return is not grayed, so the user can always leave the form even when no entry is
        /// selected.
        /// </summary>
        private void SetRightMenuItemDisable()
        {
            this._myRightPopupMenu.GrayedItem((int)PhoneHistoryMenu.MenuItemID.SendSms);
            this._myRightPopupMenu.GrayedItem((int)PhoneHistoryMenu.MenuItemID.ShowDetail);
            this._myRightPopupMenu.GrayedItem((int)PhoneHistoryMenu.MenuItemID.SendMessage);
            this._myRightPopupMenu.GrayedItem((int)PhoneHistoryMenu.MenuItemID.AddFetionBuddy);
            this._myRightPopupMenu.GrayedItem((int)PhoneHistoryMenu.MenuItemID.AddToAddressBook);
            this._myRightPopupMenu.GrayedItem((int)PhoneHistoryMenu.MenuItemID.DeleteLog);
            this._myRightPopupMenu.GrayedItem((int)PhoneHistoryMenu.MenuItemID.ClearAll);
        }
        /// <summary>
        /// Enables the same seven items that SetRightMenuItemDisable grays, leaving Return
        /// untouched.
        /// </summary>
        private void SetRightMenuItemEnable()
        {
            this._myRightPopupMenu.EnableItem((int)PhoneHistoryMenu.MenuItemID.SendSms);
            this._myRightPopupMenu.EnableItem((int)PhoneHistoryMenu.MenuItemID.ShowDetail);
            this._myRightPopupMenu.EnableItem((int)PhoneHistoryMenu.MenuItemID.SendMessage);
            this._myRightPopupMenu.EnableItem((int)PhoneHistoryMenu.MenuItemID.AddFetionBuddy);
            this._myRightPopupMenu.EnableItem((int)PhoneHistoryMenu.MenuItemID.AddToAddressBook);
            this._myRightPopupMenu.EnableItem((int)PhoneHistoryMenu.MenuItemID.DeleteLog);
            this._myRightPopupMenu.EnableItem((int)PhoneHistoryMenu.MenuItemID.ClearAll);
        }
        /// <summary>
        /// 是否在离开状态
        /// </summary>
        private void SetMenuIsConnectingDisable()
        {
            // Grays the two items that need a live connection to the service.
            this._myRightPopupMenu.GrayedItem((int)PhoneHistoryMenu.MenuItemID.SendMessage);
            this._myRightPopupMenu.GrayedItem((int)PhoneHistoryMenu.MenuItemID.AddFetionBuddy);
        }
        /// <summary>
        /// isPopupMenu chooses the option menu (true) or the context menu (false). The entry comes
        /// from the manager's current list, which is the same list the context menu reads its
        /// selection from.
        /// </summary>
        private void SetMenuIsOrNoMobileDiable(bool isPopupMenu)
        {
            CallLogEntry callLogEntry = GetCallLogEntry();

            if (callLogEntry == null)
                return;

            //判断是否移动号码
            string s = callLogEntry.Number;
            // Invalid mobile numbers cannot be added as buddies, so only AddFetionBuddy is grayed.
            if (ToolsUtility.IsValidMobileNumber(s) == false)
            {
                //如果是弹出菜单
                if (isPopupMenu)
                {
                    this._myRightPopupMenu.GrayedItem((int)PhoneHistoryMenu.MenuItemID.AddFetionBuddy);
                }
                else
                {
                    // Depends on Context_Event having already assigned m_GetContextMenu.
                    this.m_GetContextMenu.GrayedItem((int)PhoneHistoryMenu.MenuItemID.AddFetionBuddy);
                }
            }
        }
        #endregion

        #endregion
        #endregion
    }
}
