/*
 * Shows a login form that checks the account and password, starts a login through the shared
 * registration manager and waits for its stage events. Events come in on another thread and are
 * passed to the UI thread through BeginInvoke. On Connected the form saves the account, and
 * optionally the protected password, then closes with OK. Errors, disconnects and a 30-second
 * timer each route to LoginFailed, which re-enables input so the user can retry. Choosing SMS mode
 * or exit closes with Cancel and leaves the reason in MyLoginStatu.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 登录窗口：输入手机号（或飞信号）和密码，登录飞信；
    /// 登录成功返回 DialogResult.OK，否则返回 Cancel，并由 MyLoginStatu 说明原因。
    /// </summary>
    public class NewLoginfrm : FormEx
    {
        #region 成员

        /// <summary>
        /// Returned by both ToString and the static GetKeyToString, so an instance and the type
        /// give the same key.
        /// </summary>
        private const string _keyString = "NewLoginfrm";
        private const string _lastLoginFileName = "LastLogin.txt";
        /// <summary>
        /// In seconds; InitializeComponent multiplies it by 1000, so the timer interval is 30000
        /// ms.
        /// </summary>
        private const int _loginTimeOutSeconds = 30;

        private Label lAccount;
        private TextBox txtAccount;
        private Label lPassword;
        private TextBox txtPassword;
        private CheckBox ckbRemember;
        private Label lStatus;
        private MainMenu mmLogin;
        private MenuItem miLogin;
        private MenuItem miMenu;
        private MenuItem miSmsMode;
        private MenuItem miExit;
        private Timer tmTimeOut;

        /// <summary>
        /// 是否正在登录
        /// </summary>
        private bool _isLogining = false;

        /// <summary>
        /// 是否已挂接注册事件
        /// </summary>
        private bool _isHooked = false;

        /// <summary>
        /// Starts at LoginFail, so a form closed without any outcome reports a failure.
        /// </summary>
        private LoginStatu _myLoginStatu = LoginStatu.LoginFail;

        #endregion

        #region 构造

        public NewLoginfrm()
        {
            // Controls must exist before the texts below are set; LoadLastLogin runs last so it
            // can fill the inputs it finds.
            this.InitializeComponent();
            this.Text = StringTable.Windows_Form_Title + "登录";
            this.lAccount.Text = "手机号/飞信号:";
            this.lPassword.Text = "密码:";
            this.ckbRemember.Text = "记住密码";
            this.miLogin.Text = "登录";
            this.miMenu.Text = "菜单";
            this.miSmsMode.Text = "短信模式";
            this.miExit.Text = "退出";
            this.lStatus.Text = string.Empty;
            this.InitFont();
            this.LoadLastLogin();
        }

        #endregion

        #region 属性

        /// <summary>
        /// 登录未成功时的原因
        /// </summary>
        public LoginStatu MyLoginStatu
        {
            get
            {
                return this._myLoginStatu;
            }
        }

        public static string GetKeyToString()
        {
            return _keyString;
        }

        public override string ToString()
        {
            return _keyString;
        }

        #endregion

        #region 界面

        /// <summary>
        /// Lays the controls out for a 176-pixel-wide client area; OnResize later widens them to
        /// the real width.
        /// </summary>
        private void InitializeComponent()
        {
            this.lAccount = new Label();
            this.txtAccount = new TextBox();
            this.lPassword = new Label();
            this.txtPassword = new TextBox();
            this.ckbRemember = new CheckBox();
            this.lStatus = new Label();
            this.mmLogin = new MainMenu();
            this.miLogin = new MenuItem();
            this.miMenu = new MenuItem();
            this.miSmsMode = new MenuItem();
            this.miExit = new MenuItem();
            this.tmTimeOut = new Timer();

            this.lAccount.Location = new System.Drawing.Point(8, 8);
            this.lAccount.Size = new System.Drawing.Size(160, 18);
            this.txtAccount.Location = new System.Drawing.Point(8, 28);
            this.txtAccount.Size = new System.Drawing.Size(160, 22);
            this.txtAccount.MaxLength = 20;
            this.lPassword.Location = new System.Drawing.Point(8, 56);
            this.lPassword.Size = new System.Drawing.Size(160, 18);
            this.txtPassword.Location = new System.Drawing.Point(8, 76);
            this.txtPassword.Size = new System.Drawing.Size(160, 22);
            this.txtPassword.MaxLength = 32;
            this.txtPassword.PasswordChar = '*';
            this.ckbRemember.Location = new System.Drawing.Point(8, 104);
            this.ckbRemember.Size = new System.Drawing.Size(160, 20);
            this.lStatus.Location = new System.Drawing.Point(8, 130);
            this.lStatus.Size = new System.Drawing.Size(160, 44);

            this.mmLogin.MenuItems.Add(this.miLogin);
            this.mmLogin.MenuItems.Add(this.miMenu);
            this.miMenu.MenuItems.Add(this.miSmsMode);
            this.miMenu.MenuItems.Add(this.miExit);
            this.miLogin.Click += new EventHandler(this.miLogin_Click);
            this.miSmsMode.Click += new EventHandler(this.miSmsMode_Click);
            this.miExit.Click += new EventHandler(this.miExit_Click);

            this.tmTimeOut.Interval = _loginTimeOutSeconds * 1000;
            this.tmTimeOut.Tick += new EventHandler(this.tmTimeOut_Tick);

            this.Controls.Add(this.lAccount);
            this.Controls.Add(this.txtAccount);
            this.Controls.Add(this.lPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.ckbRemember);
            this.Controls.Add(this.lStatus);
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mmLogin;
            this.Closed += new EventHandler(this.NewLoginfrm_Closed);
        }

        private void InitFont()
        {
            this.lAccount.Font = StringTable.CommonClass.systemFont;
            this.txtAccount.Font = StringTable.CommonClass.systemFont;
            this.lPassword.Font = StringTable.CommonClass.systemFont;
            this.txtPassword.Font = StringTable.CommonClass.systemFont;
            this.ckbRemember.Font = StringTable.CommonClass.systemFont;
            this.lStatus.Font = StringTable.CommonClass.systemFont;
        }

        /// <summary>
        /// Keeps an 8-pixel margin on each side: a client width of 240 gives 240 - 16 = 224 for
        /// every control; widths of 16 or less leave the controls unchanged.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            int width = base.ClientSize.Width - 16;
            if (width > 0)
            {
                this.lAccount.Width = width;
                this.txtAccount.Width = width;
                this.lPassword.Width = width;
                this.txtPassword.Width = width;
                this.ckbRemember.Width = width;
                this.lStatus.Width = width;
            }
        }

        /// <summary>
        /// 登录中禁止修改输入
        /// </summary>
        private void SetLogining(bool isLogining)
        {
            // Also sets the flag that miLogin_Click, UpdateLoginUI and the timer check, so input
            // state and login state change together.
            this._isLogining = isLogining;
            this.txtAccount.Enabled = !isLogining;
            this.txtPassword.Enabled = !isLogining;
            this.ckbRemember.Enabled = !isLogining;
            this.miLogin.Enabled = !isLogining;
            this.miSmsMode.Enabled = !isLogining;
        }

        #endregion

        #region 上次登录的帐号

        private static string GetLastLoginFile()
        {
            // Joined by plain string concatenation, so the file name is appended straight onto
            // whatever path that call returns.
            return fg.GdiHelper.GetMyDocumentFetionPath() + _lastLoginFileName;
        }

        /// <summary>
        /// 读出上次登录的帐号（记住密码时还有密码）
        /// </summary>
        private void LoadLastLogin()
        {
            try
            {
                // Every read or decode failure is swallowed, so a missing, locked or corrupt file
                // just leaves the fields empty.
                string file = GetLastLoginFile();
                if (!File.Exists(file))
                {
                    return;
                }
                string[] lines = File.ReadAllLines(file, Encoding.UTF8);
                if (lines.Length > 0)
                {
                    this.txtAccount.Text = lines[0].Trim();
                }
                if (lines.Length > 1 && lines[1].Length > 0)
                {
                    // Only a non-empty second line restores a password, and the checkbox is ticked
                    // only when it decodes; a bad Base64 or unprotect failure jumps to the
                    // catches.
                    this.txtPassword.Text = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(lines[1]), null, DataProtectionScope.CurrentUser));
                    this.ckbRemember.Checked = true;
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (FormatException)
            {
            }
            catch (CryptographicException)
            {
            }
        }

        /// <summary>
        /// 记下本次登录的帐号（勾选“记住密码”时连同只有本用户能解开的密码）
        /// </summary>
        private void SaveLastLogin()
        {
            try
            {
                string file = GetLastLoginFile();
                string folder = Path.GetDirectoryName(file);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                // With the box unticked the second line is written as empty, which clears any
                // password remembered earlier.
                string password = this.ckbRemember.Checked ? Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(this.txtPassword.Text), null, DataProtectionScope.CurrentUser)) : string.Empty;
                // Overwrites the whole file; only UpdateLoginUI calls this, and only after a
                // Connected event.
                File.WriteAllLines(file, new string[] { this.txtAccount.Text.Trim(), password }, Encoding.UTF8);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        #endregion

        #region 登录

        private void miLogin_Click(object sender, EventArgs e)
        {
            // Ignores repeated clicks while a login is already in progress.
            if (this._isLogining)
            {
                return;
            }
            string account = this.txtAccount.Text.Trim();
            string password = this.txtPassword.Text;
            if (!IsValidAccount(account))
            {
                // MyLoginStatu is set here but the form stays open, so the user can correct the
                // account.
                this._myLoginStatu = LoginStatu.MobileErr;
                MessageBox.Show("请输入正确的手机号或飞信号。", StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                this.txtAccount.Focus();
                return;
            }
            if (password.Length == 0)
            {
                MessageBox.Show("请输入密码。", StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                this.txtPassword.Focus();
                return;
            }

            this.SetLogining(true);
            this.lStatus.Text = "正在登录，请稍候...";
            // Subscribes before calling Login so an event raised during the call is not missed.
            this.HookRegistration();
            try
            {
                Common.GetRegistrationManagerInstance().Login(account, password);
                // The timeout starts only once Login returns; if Login throws, the catch reports
                // ConnectFail and no timer runs.
                this.tmTimeOut.Enabled = true;
            }
            catch (Exception ex)
            {
                this.LoginFailed(LoginStatu.ConnectFail, "无法连接服务器：" + ex.Message);
            }
        }

        /// <summary>
        /// 手机号（11 位数字）或飞信号（数字）
        /// </summary>
        private static bool IsValidAccount(string account)
        {
            // Accepts 5 to 20 ASCII digits; for example "12345" passes and "12a45" fails.
            if (account == null || account.Length < 5 || account.Length > 20)
            {
                return false;
            }
            foreach (char c in account)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            // Only an 11-digit number starting with 1 gets the stricter mobile check:
            // "13812345678" passes it, "11012345678" fails it.
            if (account.Length == 11 && account[0] == '1')
            {
                return ToolsUtility.IsValidMobileNumber(account);
            }
            return true;
        }

        private void HookRegistration()
        {
            // The flag prevents a second subscription when the user retries after a failure.
            if (!this._isHooked)
            {
                Common.GetRegistrationManagerInstance().OnRegstrationStageChanged += new RegistrationStageEventHandler(this.NewLoginfrm_OnRegstrationStageChanged);
                this._isHooked = true;
            }
        }

        private void UnHookRegistration()
        {
            if (this._isHooked)
            {
                // Removing a new delegate works because delegates with the same target and method
                // compare equal.
                Common.GetRegistrationManagerInstance().OnRegstrationStageChanged -= new RegistrationStageEventHandler(this.NewLoginfrm_OnRegstrationStageChanged);
                this._isHooked = false;
            }
        }

        /// <summary>
        /// 网络线程上的注册事件：转到界面线程处理
        /// </summary>
        private void NewLoginfrm_OnRegstrationStageChanged(object sender, RegistrationStageEventArgs e)
        {
            // Skips events that arrive after the form is gone or before it has a window handle,
            // since BeginInvoke needs one.
            if (this.IsDisposed || !this.IsHandleCreated)
            {
                return;
            }
            try
            {
                // BeginInvoke does not block the raising thread; the handle can still be destroyed
                // between the check and the call, which is why InvalidOperationException is
                // caught.
                this.BeginInvoke(new EventHandler(this.UpdateLoginUI), new object[] { sender, e });
            }
            catch (InvalidOperationException)
            {
            }
        }

        private void UpdateLoginUI(object sender, EventArgs e)
        {
            RegistrationStageEventArgs args = e as RegistrationStageEventArgs;
            // Events that arrive after a failure or timeout are dropped here; the form stays
            // subscribed until it closes.
            if (args == null || !this._isLogining)
            {
                return;
            }
            switch (args.RegEvent)
            {
                case RegistrationManagerEvent.Connected:
                    // Stops the timer first so a tick queued now finds the flag already cleared
                    // and does nothing.
                    this.tmTimeOut.Enabled = false;
                    this.SaveLastLogin();
                    this._isLogining = false;
                    this._myLoginStatu = LoginStatu.StatuLogining;
                    Common._loginStatu = LoginModel.TcpLogin;
                    this.UnHookRegistration();
                    // Setting DialogResult closes a modally shown form and returns OK to the
                    // caller.
                    this.DialogResult = DialogResult.OK;
                    break;
                case RegistrationManagerEvent.Error:
                    // EventCode is shown as the message; an empty code falls back to the generic
                    // text in LoginFailed.
                    this.LoginFailed(LoginStatu.LoginFail, args.EventCode);
                    break;
                case RegistrationManagerEvent.Disconnected:
                case RegistrationManagerEvent.OtherLogin:
                    this.LoginFailed(LoginStatu.ConnectFail, args.EventCode);
                    break;
            }
        }

        /// <summary>
        /// 登录失败：提示原因，留在登录窗口，可以重试、进入短信模式或退出
        /// </summary>
        private void LoginFailed(LoginStatu statu, string message)
        {
            // Leaves the form open and the event subscription in place, so a retry can reuse it.
            this.tmTimeOut.Enabled = false;
            this._myLoginStatu = statu;
            this.SetLogining(false);
            if (message == null || message.Length == 0)
            {
                message = "登录失败，请稍后再试。";
            }
            this.lStatus.Text = message;
            MessageBox.Show(message, StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
        }

        private void tmTimeOut_Tick(object sender, EventArgs e)
        {
            // One-shot: the timer is disabled on its first tick whatever happens next.
            this.tmTimeOut.Enabled = false;
            if (!this._isLogining)
            {
                return;
            }
            try
            {
                // Aborts the pending attempt; any error from Logout is ignored because the timeout
                // is reported anyway.
                Common.GetRegistrationManagerInstance().Logout();
            }
            catch (Exception)
            {
            }
            this.LoginFailed(LoginStatu.LoginTimeOut, "登录超时，请检查网络后重试。");
        }

        #endregion

        #region 短信模式、退出

        /// <summary>
        /// 不登录，进入短信模式
        /// </summary>
        private void miSmsMode_Click(object sender, EventArgs e)
        {
            Common._loginStatu = LoginModel.SmsLogin;
            // A status that means progress or logout is replaced with LoginFail, so the caller
            // sees a failure reason; other failure reasons are kept.
            if (this._myLoginStatu == LoginStatu.StatuLogining || this._myLoginStatu == LoginStatu.Logout)
            {
                this._myLoginStatu = LoginStatu.LoginFail;
            }
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// 退出：有必须安装的新版本时先升级
        /// </summary>
        private void miExit_Click(object sender, EventArgs e)
        {
            // An attempt still in progress is cancelled the same way the timeout does it, but
            // without a message.
            if (this._isLogining)
            {
                this.tmTimeOut.Enabled = false;
                try
                {
                    Common.GetRegistrationManagerInstance().Logout();
                }
                catch (Exception)
                {
                }
                this._isLogining = false;
            }
            // A forced update takes precedence and reports Logout; otherwise the same mapping as
            // SMS mode applies.
            if (Common._isForceLiveUpdate != ELiveUpdate.None)
            {
                this._myLoginStatu = LoginStatu.Logout;
            }
            else if (this._myLoginStatu == LoginStatu.StatuLogining || this._myLoginStatu == LoginStatu.Logout)
            {
                this._myLoginStatu = LoginStatu.LoginFail;
            }
            this.DialogResult = DialogResult.Cancel;
        }

        private void NewLoginfrm_Closed(object sender, EventArgs e)
        {
            // Runs however the form closes, so neither the timer nor the registration event can
            // reach a closed form.
            this.tmTimeOut.Enabled = false;
            this.UnHookRegistration();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer is created in InitializeComponent and is not added to Controls, so it
                // is disposed here explicitly.
                this.tmTimeOut.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
