/*
 * Collects a nickname and gender, asks the shared registration manager to subscribe, and turns its
 * later stage events into UI changes. The constructor subscribes to the manager's stage and update
 * events, and Dispose removes them again. A register click validates input, lays a TaskTipMessage
 * progress overlay over the form and calls SubscribeIIC. The result then arrives as a stage event
 * through the invoker to UpdateRegisterUI. On success or a forbidden notice the dialog closes with
 * a login status; on failure the keys are re-enabled for another try.
 */
using System;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Util.CommonUtil;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Controls.OutputPanel;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Api;
using Imps.Client.Mobile.Api.Proc;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 注册
    /// </summary>
    public class RegisterForm2 : frmScollingFormBase
    {
        private System.Windows.Forms.TextBox txtNickName;
        private System.Windows.Forms.ComboBox cmbGender;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem miRegister;
        private System.Windows.Forms.MenuItem miCancel;
        private System.Windows.Forms.Label lblNickName;
        private System.Windows.Forms.Label lblGender;
        /// <summary>
        /// This field is null until the first register click creates it in InitTaskMessage, and
        /// later clicks reuse it.
        /// </summary>
        private TaskTipMessage taskTipMessage1;

        private UiSafeInvoker _invoker;
        /// <summary>
        /// This result is handed back to RegisterForm through MyLoginStatu: cancelled, logging in
        /// or forbidden message.
        /// </summary>
        private LoginStatu _loginStatu;
        public LoginStatu MyLoginStatu
        {
            get { return _loginStatu; }
        }
        #region Constructer
        /// <summary>
        /// Set true once the progress overlay exists, so a later register click only resets its
        /// text instead of creating a second overlay.
        /// </summary>
        private bool _isAlreadyRegister = false;
        public RegisterForm2()
        {
            InitializeComponent();
            _invoker = new UiSafeInvoker();
            // 添加成员变量到界面管理器
            AddControl(lblNickName);
            AddControl(txtNickName);
            AddControl(cmbGender);
            AddControl(lblGender);
            // Order matters here: index 0 is the girl entry, which GetGenderType maps to female.
            cmbGender.Items.Add(StringTable.Contact.Girl);
            cmbGender.Items.Add(StringTable.Contact.Boy);
            InitForm();
            this.miRegister.Text = StringTable.DialogButton.Register;
            this.miCancel.Text = StringTable.DialogButton.Cancel;
            this.lblNickName.Text = StringTable.Contact.NickName;
            this.lblGender.Text = StringTable.Contact.Gender;
            this.Text = StringTable.Windows_Form_Title + StringTable.Register.MainRegister;
            // With an existing registration, the gender label is reused to show the
            // already-registered text, while InitForm hides the other inputs.
            if (Common._IsAlreadyRegister) this.lblGender.Text = StringTable.CommonClass.Login_Already_Register_Text;
            // Both handlers are removed in DeleteHttpEvent from Dispose. Removing a fresh delegate
            // instance works because delegates compare by target and method.
            Common.GetRegistrationManagerInstance().OnRegstrationStageChanged += new RegistrationStageEventHandler(RegisterForm2_OnRegstrationStageChanged);
            Common.GetRegistrationManagerInstance().OnUpdateNotify += new EventHandler(OnUpdateNotifyHandler);
        }
        #endregion
        #region   Methods
        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Thread.Sleep(800);
            DeleteHttpEvent();
            if (taskTipMessage1 != null) this.taskTipMessage1.Dispose();
            base.Dispose(disposing);
        }
        void InitForm()
        {
            // Hiding txtNickName also skips nickname validation in menuItem1_Click, since that
            // check runs only while the field is visible.
            if (Common._IsAlreadyRegister)
            {
                this.lblNickName.Visible = false;
                this.txtNickName.Visible = false;
                this.cmbGender.Visible = false;
            }
            else cmbGender.SelectedItem = StringTable.CommonClass.Register_Girl_String;
        }
        private GenderType GetGenderType()
        {
            if (cmbGender.SelectedIndex == 0) return GenderType.GenderFemale;
            else return GenderType.GenderMale;
        }

        private void DeleteHttpEvent()
        {
            Common.GetRegistrationManagerInstance().OnRegstrationStageChanged -= new RegistrationStageEventHandler(RegisterForm2_OnRegstrationStageChanged);
            Common.GetRegistrationManagerInstance().OnUpdateNotify -= new EventHandler(OnUpdateNotifyHandler);
        }
        private void InitFont()
        {
            this.txtNickName.Font = StringTable.CommonClass.systemFont;
            this.cmbGender.Font = StringTable.CommonClass.systemFont;
            this.lblGender.Font = StringTable.CommonClass.systemFont;
            this.lblNickName.Font = StringTable.CommonClass.systemFont;
        }
        private void InitTaskMessage()
        {
            // 显示 TaskTipMessage
            this.taskTipMessage1 = new TaskTipMessage();
            // The overlay is placed at the origin, sized to the whole form and brought to the
            // front, so it covers the inputs while registration runs; OnResize keeps it matched.
            this.taskTipMessage1.LoginTipInfo = StringTable.Control.TaskTipMessage.LoginTip;
            this.taskTipMessage1.Location = new System.Drawing.Point(0, 0);
            this.taskTipMessage1.Size = this.Size;
            this.taskTipMessage1.Text = "taskTipMessage1";
            this.taskTipMessage1.Font = new System.Drawing.Font("Nina", 9F, System.Drawing.FontStyle.Regular);
            this.Controls.Add(this.taskTipMessage1);
            taskTipMessage1.Show();
            this.taskTipMessage1.BringToFront();
            this.taskTipMessage1.TipMessage = StringTable.CommonClass.Register_Ing_String;
        }

        #endregion
        #region WIN FORMS CODE
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.txtNickName = new System.Windows.Forms.TextBox();
            this.cmbGender = new System.Windows.Forms.ComboBox();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.miRegister = new System.Windows.Forms.MenuItem();
            this.miCancel = new System.Windows.Forms.MenuItem();
            this.lblNickName = new System.Windows.Forms.Label();
            this.lblGender = new System.Windows.Forms.Label();
            // 
            // txtNickName
            // 
            this.txtNickName.Location = new System.Drawing.Point(58,4);
            this.txtNickName.MaxLength = 64;
            this.txtNickName.Size = new System.Drawing.Size(107, 22);
            // 
            // cmbGender
            // 
            this.cmbGender.Location = new System.Drawing.Point(58,34);
            this.cmbGender.Size = new System.Drawing.Size(107, 24);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.miRegister);
            this.mainMenu1.MenuItems.Add(this.miCancel);
            // 
            // miRegister
            // 
            this.miRegister.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // miCancel
            // 
            this.miCancel.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // lblNickName
            // 
            this.lblNickName.Font = new System.Drawing.Font("Nina", 11F, System.Drawing.FontStyle.Regular);
            this.lblNickName.Location = new System.Drawing.Point(8,8);
            this.lblNickName.Size = new System.Drawing.Size(18, 15);
            // 
            // lblGender
            // 
            this.lblGender.Font = new System.Drawing.Font("Nina", 11F, System.Drawing.FontStyle.Regular);
            this.lblGender.Location = new System.Drawing.Point(8,34);
            this.lblGender.Size = new System.Drawing.Size(18, 15);
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mainMenu1;
            this.Load += new System.EventHandler(this.RegisterForm2_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.RegisterForm2_Closing);
            this.ControlBox = false;
        }

        #endregion

        #region eventhandler
        private void RegisterForm2_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (MainFormControlManager.IsConnecting)
            {

            }
        }
        private void menuItem1_Click(object sender, System.EventArgs e)
        {
            string message = "";
            // The trimmed nickname is checked only when the field is visible. On failure, message
            // carries the reason and nothing else changes.
            if (this.txtNickName.Visible && !MobileString.CheckNickName(this.txtNickName.Text.Trim(), ref message, false))
            {
                MessageBox.Show(message, StringTable.CommonClass.Warn_Caption);
            }
            else
            {
                if (!_isAlreadyRegister) InitTaskMessage();
                else this.taskTipMessage1.TipMessage = StringTable.CommonClass.Register_Ing_String;
                _isAlreadyRegister = true;
                // Register is disabled before the call so a second click cannot start another
                // subscribe; InvokeRegisterFailed enables it again.
                this.miRegister.Enabled = false;
                GenderType gender = GenderType.GenderMale;
                // Gender comes from comparing the selected text with a fixed literal. Any other
                // text, or no selection, leaves it male.
                if (cmbGender.SelectedItem != null && cmbGender.SelectedItem.ToString() == "女") gender = GenderType.GenderFemale;
                // A false return shows an error message. A true return disables Cancel and leaves
                // the outcome to the stage events.
                if (!Common.GetRegistrationManagerInstance().SubscribeIIC(this.txtNickName.Text.Trim(), gender))
                {
                    MessageBox.Show("输入信息有误，请确认！");
                }
                else
                {
                    this.miCancel.Enabled = false;
                }
            }
        }


        private void RegisterForm2_OnRegstrationStageChanged(object sender, RegistrationStageEventArgs p_objRegistrationStageEventArgs)
        {
            // Stage events are not handled here directly. They are queued through the invoker to
            // UpdateRegisterUI, which changes the controls.
            _invoker.BeginInvoke(new EventHandler(UpdateRegisterUI), p_objRegistrationStageEventArgs);
        }

        private void UpdateRegisterUI(object sender, EventArgs e)
        {
            if (e == null) return;
            RegistrationStageEventArgs p_objRegistrationStageEventArgs = e as RegistrationStageEventArgs;
            if (p_objRegistrationStageEventArgs == null) return;
            // Only the three listed events act; any other stage is ignored.
            switch (p_objRegistrationStageEventArgs.RegEvent)
            {
                case RegistrationManagerEvent.EVENT_SUBSCRIBE_IIC_SUCCESS:
                    this.RegisterSuccess();
                    break;
                case RegistrationManagerEvent.EVENT_SUBSCRIBE_IIC_FAILED:
                    this.InvokeRegisterFailed(p_objRegistrationStageEventArgs.EventCode);
                    break;
                case RegistrationManagerEvent.EVENT_FORBIDDEN_MESSAGE_INFO:// 禁止的消息
                    this.ForbiddenMessageTip(p_objRegistrationStageEventArgs.EventCode);
                    break;

            }
        }
        /// <summary>
        /// Both update kinds ask a Yes/No question with No as the default. Only Yes starts the
        /// download address as a process, waits two seconds for it to launch, then logs out; No
        /// leaves the form as it was.
        /// </summary>
        void OnUpdateNotifyHandler(object sender, EventArgs e)
        {
            UpdateEventArgs p_objUpdateEventArgs = e as UpdateEventArgs;
            if (p_objUpdateEventArgs == null) return;

            DialogResult p_eResult = DialogResult.No;
            if (p_objUpdateEventArgs.m_eUpdateType == UpdateType.UPDATE_TYPE_NORMAL)
            {
                p_eResult = MessageBox.Show("选择更新", StringTable.MessageBox.InfoCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            }
            else
            {
                p_eResult = MessageBox.Show("强制更新", StringTable.MessageBox.InfoCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            }

            if (p_eResult == DialogResult.Yes)
            {
                ProcApi.StartProcess(p_objUpdateEventArgs.m_sDownLoadUrl, "");
                Thread.Sleep(2 * 1000); // 等2秒进程启动后再退出

                ProgramManager.Logout();
            }
        }
        private void menuItem3_Click(object sender, System.EventArgs e)
        {
            if (DialogResult.OK == MessageBox.Show(StringTable.CommonClass.Register_Cancel_String, StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2))
            {
                // The overlay exists only after a register click, hence the null check.
                if (this.taskTipMessage1 != null) this.taskTipMessage1.StopProgress();
                _loginStatu = LoginStatu.StatuCancel;
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
        }

        private void RegisterForm2_Load(object sender, System.EventArgs e)
        {
            InitFont();
        }
        /// <summary>
        /// Leaves the dialog open: the failure code becomes the tip text, progress stops, and
        /// Cancel and a relabelled Register are enabled for another attempt.
        /// </summary>
        private void InvokeRegisterFailed(string errorMsg)
        {
            this.miCancel.Enabled = true;
            this.taskTipMessage1.TipMessage = errorMsg;
            taskTipMessage1.StopProgress();
            this.miRegister.Text = StringTable.CommonClass.Register_Again_Text;
            this.miRegister.Enabled = true;
        }
        private void ForbiddenMessageTip(string errorMsg)
        {
            taskTipMessage1.StopProgress();
            // Setting DialogResult to Cancel ends the modal dialog, and RegisterForm then reads
            // the forbidden status through MyLoginStatu.
            _loginStatu = LoginStatu.StatuForbiddenMessage;
            MessageBox.Show(errorMsg, StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            this.DialogResult = DialogResult.Cancel;
        }
        private void RegisterSuccess()
        {
            taskTipMessage1.StopProgress();
            // OK plus the logging-in status makes RegisterForm close with OK as well.
            _loginStatu = LoginStatu.StatuLogining;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        private void StopServices(string errorMsg)
        {
            this.taskTipMessage1.TipMessage = errorMsg;
            taskTipMessage1.StopProgress();
            this.miCancel.Enabled = true;
        }

        /// <summary>
        /// Keeps the overlay at the origin and covering the whole form after a size change.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (this.taskTipMessage1 != null)
            {
                this.taskTipMessage1.Location = new System.Drawing.Point(0, 0);
                this.taskTipMessage1.Size = this.Size;
            }
        }
        #endregion

    }
}
