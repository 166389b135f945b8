/*
 * Lets the user view and change client settings held in the shared ToolsUtility._Configure object,
 * using a scrolling form of checkboxes. The constructor builds the controls and replaces their
 * texts with string-table entries. It then copies the shared settings into the checkboxes and sets
 * their fonts. Choosing OK, or closing the form any other way while no reconnect is under way,
 * writes the checkbox states back into that shared object and queues an SMS presence request.
 * Cancel closes without writing anything. During a reconnect the OK item is disabled and closing
 * skips the save.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 系统配置界面
    /// </summary>
    public class ConfigureInfoForm : frmScollingFormBase
    {
        #region variable
        private CheckBox ckbMsgSound;
        private CheckBox ckbDisplayNickName;
        private CheckBox ckbDisplayTime;
        private MainMenu mmSystemConfinureInfo;
        private CheckBox ckbIsSaveOfflineMsg;
        private CheckBox ckbIsOfflineRecvMsg;
        private CheckBox ckbIsHookNotFtMsg;
        private MenuItem miOK;
        private MenuItem miCancel;
        private CheckBox ckbMsgShake;
        private CheckBox ckbOnlinePrompt;
        private Font myFont = Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.systemFont;

        private CheckBox ckbRejectSmsOffline;

        #endregion variable

        #region initialize
        public ConfigureInfoForm()
        {
            InitializeComponent();

            // Runs after InitializeComponent, which creates the controls passed to the scrolling
            // base here.
            AddControl(ckbMsgSound);
            AddControl(ckbMsgShake);
            AddControl(ckbDisplayNickName);
            AddControl(ckbDisplayTime);
            AddControl(ckbOnlinePrompt);
            AddControl(ckbRejectSmsOffline);
            AddControl(ckbIsSaveOfflineMsg);

            // These assignments override the literal texts set in InitializeComponent with
            // string-table entries.
            this.ckbMsgSound.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.Configuration.MessageByVoice;
            this.ckbDisplayNickName.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.Configuration.ShowNickName;
            this.ckbDisplayTime.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.Configuration.ShowMessageTime;
            this.miOK.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.DialogButton.OK;
            this.miCancel.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.DialogButton.Cancel;
            this.ckbMsgShake.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.Configuration.MessageByShake;
            this.ckbOnlinePrompt.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.Configuration.OnlineByVoice;
            this.ckbRejectSmsOffline.Text = "不接收飞信短信";

            this.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.Windows_Form_Title + Imps.Client.Mobile.Utility.StringTable.StringTable.Configuration.SystemConfig;
            NormalTitle = this.Text;

            // InitConfigure overwrites the designer check states, so it has to come after
            // InitializeComponent; InitFont comes last and touches only fonts.
            InitConfigure();
            InitFont();
        }

        protected override void Dispose(bool disposing)
        {

            base.Dispose(disposing);
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void InitConfigure()
        {
            // Loads the settings on first use and caches them in the shared static field, so later
            // callers reuse the same object. If loading yields null the method returns early and
            // the checkboxes keep their designer states, where only message sound is checked.
            if (ToolsUtility._Configure == null)
            {
                ToolsUtility._Configure = ToolsUtility.ioManager.LoadConfigure();
                if (ToolsUtility._Configure == null)
                    return;
            }

            this.ckbMsgSound.Checked = ToolsUtility._Configure.MsgSound;
            this.ckbDisplayNickName.Checked = ToolsUtility._Configure.SingleNick;
            this.ckbDisplayTime.Checked = ToolsUtility._Configure.SendTime;
            this.ckbMsgShake.Checked = ToolsUtility._Configure.MsgShake;
            this.ckbOnlinePrompt.Checked = ToolsUtility._Configure.OnlinePrompt;
            ckbRejectSmsOffline.Checked = ToolsUtility._Configure.IsRejectSmsAfterOffline;
            this.ckbIsSaveOfflineMsg.Checked = ToolsUtility._Configure.IsSaveMsg;
            this.ckbIsOfflineRecvMsg.Checked = ToolsUtility._Configure.IsOfflineRecvMsg;
            this.ckbIsHookNotFtMsg.Checked = ToolsUtility._Configure.IsHookNotFtMsg;
        }
        /// <summary>
        /// 设置
        /// </summary>
        private void SetConfigure()
        {
            // With no loaded settings nothing is written and no SMS presence request is sent.
            if (ToolsUtility._Configure == null)
                return;

            if (this.ckbDisplayNickName.Checked)
                ToolsUtility._Configure.SingleNick = true;
            else
                ToolsUtility._Configure.SingleNick = false;

            if (this.ckbDisplayTime.Checked)
                ToolsUtility._Configure.SendTime = true;
            else
                ToolsUtility._Configure.SendTime = false;

            if (this.ckbMsgShake.Checked)
                ToolsUtility._Configure.MsgShake = true;
            else
                ToolsUtility._Configure.MsgShake = false;

            if (this.ckbMsgSound.Checked)
                ToolsUtility._Configure.MsgSound = true;
            else
                ToolsUtility._Configure.MsgSound = false;

            if (this.ckbOnlinePrompt.Checked)
                ToolsUtility._Configure.OnlinePrompt = true;
            else
                ToolsUtility._Configure.OnlinePrompt = false;

            // The request argument is the inverse of the checkbox: checking reject sends
            // SetSMSPresence(false), and unchecking sends true. The request is queued on every
            // save, whether or not the box changed.
            if (this.ckbRejectSmsOffline.Checked)
            {
                ToolsUtility._Configure.IsRejectSmsAfterOffline = true;
                SetRejectSmsAfterOffline(false);
            }
            else
            {
                ToolsUtility._Configure.IsRejectSmsAfterOffline = false;
                SetRejectSmsAfterOffline(true);
            }

            ToolsUtility._Configure.IsSaveMsg = this.ckbIsSaveOfflineMsg.Checked;
            ToolsUtility._Configure.IsOfflineRecvMsg = this.ckbIsOfflineRecvMsg.Checked;
            ToolsUtility._Configure.IsHookNotFtMsg = this.ckbIsHookNotFtMsg.Checked;
        }
        /// <summary>
        /// 接收和不接收短信功能,以得到消息队列
        /// </summary>
        private void SetRejectSmsAfterOffline(bool p_blnAcceptSMS)
        {
            // Queues the string form of SetSMSPresence's return value on the send operator list,
            // under the name SetSMSPresence.
            Common.GetSendOperatorListInstance().Add(Common.GetAccountsManagerInstance().SetSMSPresence(p_blnAcceptSMS).ToString(), "SetSMSPresence");
        }
        /// <summary>
        /// 初始化字体
        /// </summary>
        void InitFont()
        {
            this.ckbDisplayNickName.Font = Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.systemFont;
            this.ckbDisplayTime.Font = Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.systemFont;
            this.ckbMsgSound.Font = Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.systemFont;
            this.ckbMsgShake.Font = Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.systemFont;
            this.ckbOnlinePrompt.Font = Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.systemFont;
            this.ckbRejectSmsOffline.Font = Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.systemFont;
        }
        #endregion initlize

        #region Windows
        private void InitializeComponent()
        {
            this.ckbMsgSound = new System.Windows.Forms.CheckBox();
            this.ckbDisplayNickName = new System.Windows.Forms.CheckBox();
            this.ckbDisplayTime = new System.Windows.Forms.CheckBox();
            this.mmSystemConfinureInfo = new System.Windows.Forms.MainMenu();
            this.miOK = new System.Windows.Forms.MenuItem();
            this.miCancel = new System.Windows.Forms.MenuItem();
            this.ckbMsgShake = new System.Windows.Forms.CheckBox();
            this.ckbOnlinePrompt = new System.Windows.Forms.CheckBox();
            this.ckbRejectSmsOffline = new System.Windows.Forms.CheckBox();
            this.ckbIsSaveOfflineMsg = new System.Windows.Forms.CheckBox();
            this.ckbIsOfflineRecvMsg = new System.Windows.Forms.CheckBox();
            this.ckbIsHookNotFtMsg = new System.Windows.Forms.CheckBox();
            // 
            // ckbMsgSound
            // 
            this.ckbMsgSound.Checked = true;
            this.ckbMsgSound.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckbMsgSound.Location = new System.Drawing.Point(2, 6);
            this.ckbMsgSound.Size = new System.Drawing.Size(176, 18);
            this.ckbMsgSound.Text = "消息到来时声音提示";
            // 
            // ckbDisplayNickName
            // 
            this.ckbDisplayNickName.Location = new System.Drawing.Point(2, 44);
            this.ckbDisplayNickName.Size = new System.Drawing.Size(176, 18);
            this.ckbDisplayNickName.Text = "单人聊天时显示昵称";
            // 
            // ckbDisplayTime
            // 
            this.ckbDisplayTime.Location = new System.Drawing.Point(2, 65);
            this.ckbDisplayTime.Size = new System.Drawing.Size(176, 18);
            this.ckbDisplayTime.Text = "聊天时显示发送时间";
            // 
            // mmSystemConfinureInfo
            // 
            this.mmSystemConfinureInfo.MenuItems.Add(this.miOK);
            this.mmSystemConfinureInfo.MenuItems.Add(this.miCancel);
            // 
            // miOK
            // 
            this.miOK.Text = "确定";
            this.miOK.Click += new System.EventHandler(this.miOK_Click);
            // 
            // miCancel
            // 
            this.miCancel.Text = "取消";
            this.miCancel.Click += new System.EventHandler(this.miCancel_Click);
            // 
            // ckbMsgShake
            // 
            this.ckbMsgShake.Location = new System.Drawing.Point(2, 25);
            this.ckbMsgShake.Size = new System.Drawing.Size(152, 18);
            this.ckbMsgShake.Text = "消息到来时震动提示";
            // 
            // ckbOnlinePrompt
            // 
            this.ckbOnlinePrompt.Location = new System.Drawing.Point(2, 83);
            this.ckbOnlinePrompt.Size = new System.Drawing.Size(152, 22);
            this.ckbOnlinePrompt.Text = "好友上线声音提示";
            // 
            // ckbRejectSmsOffline
            // 
            this.ckbRejectSmsOffline.Location = new System.Drawing.Point(2, 106);
            this.ckbRejectSmsOffline.Size = new System.Drawing.Size(152, 22);
            // 
            // ckbIsSaveOfflineMsg
            // 
            this.ckbIsSaveOfflineMsg.Location = new System.Drawing.Point(2, 129);
            this.ckbIsSaveOfflineMsg.Size = new System.Drawing.Size(176, 18);
            this.ckbIsSaveOfflineMsg.Text = "保存消息历史";
            // 
            // ckbIsOfflineRecvMsg
            // 
            this.ckbIsOfflineRecvMsg.Location = new System.Drawing.Point(2, 152);
            this.ckbIsOfflineRecvMsg.Size = new System.Drawing.Size(176, 18);
            this.ckbIsOfflineRecvMsg.Text = "不接收飞信短信";
            // 
            // ckbIsHookNotFtMsg
            // 
            this.ckbIsHookNotFtMsg.Location = new System.Drawing.Point(2, 175);
            this.ckbIsHookNotFtMsg.Size = new System.Drawing.Size(176, 18);
            this.ckbIsHookNotFtMsg.Text = "是否截获非飞信短信";
            // 
            // frmSystemConfinureInfo
            // 
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mmSystemConfinureInfo;
            this.Text = "系统配置";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ConfigureInfo_Closing);
        }

        #endregion

        #region event
        private void ConfigureInfo_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // While a reconnect is under way the form closes without saving, which matches the
            // disabled OK item.
            if (Refactoring.MainFormControlManager.IsConnecting)
                return;

            // Both menu handlers set _IsConfirmOperator, so a close they started is not saved a
            // second time here, and a cancelled close keeps the old settings. Any other close
            // saves and reports OK.
            if (!_IsConfirmOperator && !Refactoring.MainFormControlManager.IsConnecting)
            {
                this.Confirm();
                this.DialogResult = DialogResult.OK;
            }
        }
        private void miOK_Click(object sender, System.EventArgs e)
        {
            // Set before DialogResult, because assigning it closes the modal form and raises
            // Closing, and that handler must then skip its own save.
            _IsConfirmOperator = true;
            this.Confirm();
            this.DialogResult = DialogResult.OK;
        }
        private void Confirm()
        {
            SetConfigure();
        }

        private void miCancel_Click(object sender, System.EventArgs e)
        {
            // Marks the close as handled so Closing does not write the checkbox states back.
            _IsConfirmOperator = true;
            this.DialogResult = DialogResult.Cancel;
        }
        #endregion event

        #region 被重来

        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();

            // Disabled because saving is skipped during a reconnect; SetReConnectSuccessControls
            // turns it back on.
            this.miOK.Enabled = false;
        }

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();

            this.miOK.Enabled = true;
        } 
        #endregion
    }
}
