/*
 * Settings hub form with five buttons: personal, system, security, style and news settings. The
 * constructor registers the title, the buttons and two invisible focus observers with the
 * scrolling base, in focus order. OnLoadBegin sets which buttons are enabled for the current logon
 * status. It runs again after each child settings form closes and after a reconnect succeeds. The
 * style and news buttons close this form with OK and hand over to AMS. The other three buttons
 * open modal child forms.
 */
using System.Windows.Forms;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Utility;
using fg;
using Imps.Client.Mobile.CoreInterface;
using Imps.Client.Mobile.Sp.CoreInterface;

namespace Imps.Client.Mobile.Sp
{
	public class SettingMainFrm : frmScollingFormBase
	{
		private System.Windows.Forms.MainMenu mmSetting;
		private System.Windows.Forms.MenuItem miCancel;

		private Imps.Client.Mobile.Controls.FocusObserverControl focBtnFirst;
		private Imps.Client.Mobile.Controls.FocusObserverControl focBtnLast;
		private Imps.Client.Mobile.Controls.MyButton btnOwnerSet;
		private Imps.Client.Mobile.Controls.MyButton btnSystemSet;
		private Imps.Client.Mobile.Controls.MyButton btnSecuritySet;
		private Imps.Client.Mobile.Controls.MyButton btnStyleSet;
		private Imps.Client.Mobile.Controls.MyButton btnNewsSet;
        private Imps.Client.Mobile.Controls.SimpleTitle title;

		public SettingMainFrm()
		{
			InitializeComponent();

            // Registration order sets the control order; the zero-size focus observers sit before
            // the first button and after the last one.
            AddControl(title);
			AddControl(this.focBtnFirst);
			AddControl(this.btnOwnerSet);
			AddControl(this.btnSystemSet);

			AddControl(btnSecuritySet);
			AddControl(btnStyleSet);
			AddControl(btnNewsSet);
            AddControl(focBtnLast);

            // Same SMS rule as in OnLoadBegin: in SMS logon the personal and security buttons
            // start disabled.
            if (LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus == (int)LogonStatus.SMS)
            {
                this.btnOwnerSet.Enabled = false;
                btnSecuritySet.Enabled = false;
            }
			
            
            btnOwnerSet.Font = StringTable.CommonClass.systemFont;
            btnSystemSet.Font = StringTable.CommonClass.systemFont;
            btnSecuritySet.Font = StringTable.CommonClass.systemFont;
            btnStyleSet.Font = StringTable.CommonClass.systemFont;
            btnNewsSet.Font = StringTable.CommonClass.systemFont;
            this.miCancel.Text = StringTable.DialogButton.Return;
            this.Text = "Fetion";
            // The default title is saved from Text only after Text is set.
            _default_Title_Text = this.Text;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// The buttons sit at x=35, each 106 by 23, stacked 25 px apart from y=40 to y=140 inside a
		/// 176 by 180 client area. Each focus observer is created after the button it takes as its
		/// argument.
		/// </summary>
		private void InitializeComponent()
		{
            this.mmSetting = new System.Windows.Forms.MainMenu();
            this.miCancel = new System.Windows.Forms.MenuItem();
            this.btnOwnerSet = new Imps.Client.Mobile.Controls.MyButton();
            this.btnSystemSet = new Imps.Client.Mobile.Controls.MyButton();
            this.btnSecuritySet = new Imps.Client.Mobile.Controls.MyButton();
            this.btnStyleSet = new Imps.Client.Mobile.Controls.MyButton();
            this.btnNewsSet = new Imps.Client.Mobile.Controls.MyButton();
            this.title = new Imps.Client.Mobile.Controls.SimpleTitle("设置");
            this.title.Bmp = Imps.Client.Mobile.Controls.BmpManager.Tab.ContactsBmp;

            this.mmSetting.MenuItems.Add(this.miCancel);
            this.miCancel.Click += new System.EventHandler(this.miCancel_Click);

            this.btnOwnerSet.Location = new System.Drawing.Point(35, 40);
            this.btnOwnerSet.Size = new System.Drawing.Size(106, 23);
            this.btnOwnerSet.Text = "个人设置";
            this.btnOwnerSet.Click += new System.EventHandler(this.btnOwnerSet_Click);

            this.focBtnFirst = new Imps.Client.Mobile.Controls.FocusObserverControl(this.btnOwnerSet);
            this.focBtnFirst.Size = new System.Drawing.Size(0, 0);

            this.btnSystemSet.Location = new System.Drawing.Point(35, 65);
            this.btnSystemSet.Size = new System.Drawing.Size(106, 23);
            this.btnSystemSet.Text = "系统设置";
            this.btnSystemSet.Click += new System.EventHandler(this.btnSystemSet_Click);
            
            this.btnSecuritySet.Location = new System.Drawing.Point(35, 90);
            this.btnSecuritySet.Size = new System.Drawing.Size(106, 23);
            this.btnSecuritySet.Text = "安全设置";
            this.btnSecuritySet.Click += new System.EventHandler(this.btnSecuritySet_Click);

            this.btnStyleSet.Location = new System.Drawing.Point(35, 115);
            this.btnStyleSet.Size = new System.Drawing.Size(106, 23);
            this.btnStyleSet.Text = "风格设置";
            this.btnStyleSet.Click += new System.EventHandler(this.btnStyleSet_Click);

            this.btnNewsSet.Location = new System.Drawing.Point(35, 140);
            this.btnNewsSet.Size = new System.Drawing.Size(106, 23);
            this.btnNewsSet.Text = "快讯设置";
            this.btnNewsSet.Click += new System.EventHandler(this.btnNewsSet_Click);


            this.focBtnLast = new Imps.Client.Mobile.Controls.FocusObserverControl(this.btnNewsSet);
            this.focBtnLast.Size = new System.Drawing.Size(0, 0);

            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mmSetting;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.SettingMainFrm_Closing);
            this.Resize += new System.EventHandler(this.SettingMainFrm_Resize);
            this.GotFocus += new System.EventHandler(this.SettingMainFrm_GotFocus);

        }

        /// <summary>
        /// Every button is enabled first, so states from an earlier status do not carry over. SMS
        /// then disables personal and security; Offline also disables news; InComm disables
        /// personal and security. System and style settings stay enabled in every case.
        /// </summary>
        protected override void OnLoadBegin()
        {
            this.btnNewsSet.Enabled = true;
            this.btnOwnerSet.Enabled = true;
            this.btnSecuritySet.Enabled = true;
            this.btnStyleSet.Enabled = true;
            this.btnSystemSet.Enabled = true;

            if (LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus == (int)LogonStatus.SMS)
            {
                this.btnSecuritySet.Enabled = false;
                this.btnOwnerSet.Enabled = false;
                 
            }
            else if (LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus == (int)LogonStatus.Offline)
            {
                this.btnNewsSet.Enabled = false;
                this.btnOwnerSet.Enabled = false;
                this.btnSecuritySet.Enabled = false;
               
            }
            else if (LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus == (int)LogonStatus.InComm)
            {
                this.btnOwnerSet.Enabled = false;
                this.btnSecuritySet.Enabled = false;
            }
        }

        void SettingMainFrm_GotFocus(object sender, System.EventArgs e)
        {
            // Each time the form gets focus, focus moves to the personal settings button.
            this.btnOwnerSet.Focus();
        }

        private void btnNewsSet_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult on a form shown as a dialog closes it; AMS then opens the news
            // settings and is shown.
            DialogResult = DialogResult.OK;

            AmsWrap.IM_AMSOpenSetDCD();
            AmsSupplyInterface.GetAmsSupplyInterfaceInstance().AMSShow();
        }

        private void btnStyleSet_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.OK;
            AmsWrap.IM_AMSOpenSetStyle(ToolsUtility.MyFetionConfigure.BackPicPath);
            AmsSupplyInterface.GetAmsSupplyInterfaceInstance().AMSShow();
        }

        private void btnSecuritySet_Click(object sender, System.EventArgs e)
        {
            // Opens the child form through ShowForm, disposes it, then reruns OnLoadBegin so
            // button states match the logon status after the child closes.
            frmGlobalAuthorization frmGP = new frmGlobalAuthorization();
            ShowForm(frmGP);

            Refactoring.CommonLogicLayerMethod.DisposeForm(frmGP, true);

            OnLoadBegin();
        }

        private void btnSystemSet_Click(object sender, System.EventArgs e)
        {
            ConfigureInfoForm CIConfigureForm = new ConfigureInfoForm();
            ShowForm(CIConfigureForm);

            Refactoring.CommonLogicLayerMethod.DisposeForm(CIConfigureForm, true);

            OnLoadBegin();
        }

        private void btnOwnerSet_Click(object sender, System.EventArgs e)
        {
            NewOwnerDetailInfo newOwnerDteailInfo = new NewOwnerDetailInfo();
            ShowForm(newOwnerDteailInfo);

            Refactoring.CommonLogicLayerMethod.DisposeForm(newOwnerDteailInfo, true);

            OnLoadBegin();
        }
	
		private void SettingMainFrm_Resize(object sender, System.EventArgs e)
		{
            GdiRect title, other;
            // The client area is split with the title height at the top, and the title takes that
            // top part.
            this.ClientGdiRect.SplitV(ParamManager.SimpleTitle_AllHeight, out title, out other);
            this.title.Bounds = title.ToRectangle();
        }

        void SettingMainFrm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // While a connection is in progress, the handler returns without setting Cancel or
            // showing AMS.
            if (Refactoring.MainFormControlManager.IsConnecting)
                return;
            miCancel_Click(null, null);
        }

		private void miCancel_Click(object sender, System.EventArgs e)
		{
			// The Cancel result closes the form and AMS is shown again. The Closing handler also
			// calls this method.
			this.DialogResult = DialogResult.Cancel;
            AmsSupplyInterface.GetAmsSupplyInterfaceInstance().AMSShow();
		}

        /// <summary>
        /// During a reconnect all five buttons are disabled; SetReConnectSuccessControls restores
        /// them through OnLoadBegin.
        /// </summary>
        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();

            this.btnNewsSet.Enabled = false;
            this.btnOwnerSet.Enabled = false;
            this.btnSecuritySet.Enabled = false;
            this.btnStyleSet.Enabled = false;
            this.btnSystemSet.Enabled = false;
        }

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
            OnLoadBegin();
        }

		#endregion
    }
}
