/*
 * Shows a two-page sign-up prompt in one scrolling form. The label first holds the service
 * agreement text; the first OK click swaps it for the fee text and relabels both menu keys. The
 * second OK click opens RegisterForm2 as a modal dialog, copies its login status and closes this
 * form with a matching result. The caller must set ServerAgreement before the form loads and
 * FeeInfo before the first OK click, then read MyLoginStatu after the dialog returns.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Api;
using Imps.Client.Mobile.Api.Proc;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility.StringTable;
using ConfigInfo = Imps.Client.Mobile.Utility.SystemConfig;

namespace Imps.Client.Mobile.Sp
{
       public class RegisterForm : frmScollingFormBase
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem miOK;
        private System.Windows.Forms.MenuItem miCancel;

        private ConfigInfo _configInfo;
        private LoginStatu _loginStatu;
        private string _serverAgreement;
        private string _feeInfo;

        /// <summary>
        /// False while the agreement page shows; miOK_Click sets it true on switching to the fee
        /// page and never resets it, so every later OK opens the registration dialog.
        /// </summary>
        private bool _isShowFeeInfo = false;
        #region Constructer
        public RegisterForm()
        {
            InitializeComponent();
            // The height works out to the form width: for a 176x180 form it is 180 - (180 - 176) =
            // 176, so the label becomes square and replaces the 176x180 size set in
            // InitializeComponent.
            this.label1.Size = new System.Drawing.Size(176, (this.Size.Height - (this.Size.Height - this.Size.Width)));
            AddControl(label1);
            this.label1.Font = StringTable.CommonClass.systemFont;
            miOK.Text = StringTable.DialogButton.Yes;
            miCancel.Text = StringTable.DialogButton.No;
            this.Text = StringTable.Windows_Form_Title + StringTable.Help.MainServerAgreementInfo;

        }
        #endregion
        #region Properities
        /// <summary>
        /// These inputs are set-only, so the caller fills them before showing the form.
        /// </summary>
        public ConfigInfo MyConfigInfo
        {
            set { _configInfo = value; }
        }
        public string ServerAgreement
        {
            set { _serverAgreement = value; }
        }
        public string FeeInfo
        {
            set { _feeInfo = value; }
        }

        /// <summary>
        /// Keeps its default until a confirmed Cancel or the registration dialog's return sets it,
        /// so read it after ShowDialog returns.
        /// </summary>
        public LoginStatu MyLoginStatu
        {
            get { return _loginStatu; }
        } 
        #endregion
        #region WIN FORMS CODE
        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            base.Dispose (disposing);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.miOK = new System.Windows.Forms.MenuItem();
            this.miCancel = new System.Windows.Forms.MenuItem();
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Size = new System.Drawing.Size(176, 180);
            this.mainMenu1.MenuItems.Add(this.miOK);
            this.mainMenu1.MenuItems.Add(this.miCancel);
            this.miOK.Click += new System.EventHandler(this.miOK_Click);
            this.miCancel.Click += new System.EventHandler(this.miCancel_Click);
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mainMenu1;
            this.Load += new System.EventHandler(this.RegisterForm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.RegisterForm_Closing);
            this.ControlBox = false;
        }
        #endregion
        #endregion
        #region eventhandler
        private void RegisterForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (MainFormControlManager.IsConnecting)
            {
                
            }
        }
        private void miCancel_Click(object sender, System.EventArgs e)
        {
            // The second button is the default, so an accidental confirm keeps the form open. Only
            // OK marks the status as cancelled, and assigning DialogResult ends the modal dialog.
            if (DialogResult.OK == MessageBox.Show(StringTable.CommonClass.Register_Cancel_String, StringTable.CommonClass.Warn_Caption,MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2))
            {
                _loginStatu = LoginStatu.StatuCancel;
                this.DialogResult = DialogResult.Cancel;
            }
        }

        private void miOK_Click(object sender, System.EventArgs e)
        {
            if (_isShowFeeInfo)
            {
                this.Text = "";

                // The nested dialog is listed with ShowFormManager while it is open and removed
                // once it returns, on both paths.
                RegisterForm2 frmRegister = new RegisterForm2();
                ShowFormManager.AddShowedForm(frmRegister); // 管理窗口
                if (frmRegister.ShowDialog() == DialogResult.OK)
                {
                    ShowFormManager.CloseShowedForm(frmRegister); // 主动关闭窗口后从管理器中移除
                    // The status is read before Dispose because it lives on the child form.
                    _loginStatu = frmRegister.MyLoginStatu;
                    frmRegister.Dispose();
                    frmRegister = null;
                    // OK tells the caller that registration went ahead. The Cancel branch below
                    // covers a child that was cancelled, got a forbidden notice, or returned any
                    // other non-OK result.
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                else
                {
                    ShowFormManager.CloseShowedForm(frmRegister); // 主动关闭窗口后从管理器中移除
                    _loginStatu = frmRegister.MyLoginStatu;
                    frmRegister.Dispose();
                    frmRegister = null;
                    this.DialogResult = DialogResult.Cancel;
                    this.Close();
                }
            }
            else
            {
                // The first OK only switches to the fee page, so the user confirms twice before
                // registering.
                this.Text = StringTable.Windows_Form_Title + StringTable.Help.MainFeeInfo;
                this.label1.Text = _feeInfo;
                miOK.Text = StringTable.DialogButton.NextStep;
                miCancel.Text = StringTable.DialogButton.Cancel;
                _isShowFeeInfo = true;
            }
        }

        private void RegisterForm_Load(object sender, System.EventArgs e)
        {
            this.label1.Font = StringTable.CommonClass.systemFont;
            // The agreement text is filled on Load, so ServerAgreement must be set before the form
            // is shown.
            this.label1.Text = _serverAgreement;
            
        }



        #endregion
     
    }
}
