/*
 * Shows a one-label notice about an IVR call in a scrolling form, with a single Close menu item
 * that ends the dialog with DialogResult.OK. Callers should set UserSid before TipInfo, because
 * TipInfo builds the label text at once from the sid stored at that moment.
 */
#region namespace imports
using System;
using System.Drawing;
using System.Windows.Forms;
using Imps.Client.IMCore.Utility;
using Imps.Client.Mobile.Utility;
using System.Xml.Serialization;
using Imps.Client.IMCore.CallbackManager;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Sp.Framework.CustomExControls;
using Imps.Client.Mobile.Sp.Framework;
using Imps.Client.Mobile.Sp.Framework.Net;
#endregion
namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 无人接受IVR通话强制绑定短信界面
    /// </summary>
	public class IVRAutoAcceptFrm : frmScollingFormBase
	{
        private Label lblInfo;

        private MenuItem miClose;
        private MainMenu mainMenu1;
        private string _Sid;
        public IVRAutoAcceptFrm()
        {
            InitializeComponent();
            this.AddControl(this.lblInfo);
            this.lblInfo.Font = StringTable.CommonClass.systemFont;
            this.miClose.Text = StringTable.DialogButton.Close;
            this.Text = StringTable.Windows_Form_Title + StringTable.IVR.IVRMobileInvite;
            // Saved so that the base reconnect handling can put this title back.
            _strNormalTitle = this.Text;

        }
        protected override void Dispose(bool disposing)
        {
           
            base.Dispose(disposing);
        }
        /// <summary>
        /// IVR发起人Sid
        /// </summary>
        public string UserSid
        {
            set
            {
                _Sid =value;
            }
        }
        /// <summary>
        /// 显示用户发起IVR过程的相关信息
        /// </summary>
        public string TipInfo
        {
            set
            {
                // The tip fills the format with the passed text, the service name and the stored
                // sid. A sid that was never set is formatted as empty.
                lblInfo.Text = string.Format(StringTable.CommonClass.IVR_AutoAccept_Tip_String,value,StringTable.CommonClass.IVRDirectCallServiceName,_Sid);
            }
        }
        #region Windows Form Designer generated code

       

		private void InitializeComponent()
		{
            this.mainMenu1 = new MainMenu();
            this.lblInfo = new Label();
            this.miClose = new MenuItem();
			this.mainMenu1.MenuItems.Add(miClose);
			// 
			// lblInfo
			// 
			this.lblInfo.Location = new System.Drawing.Point(0, 0);
			this.lblInfo.Size = new System.Drawing.Size(176, 180);

            this.miClose.Click += new EventHandler(miClose_Click);
			// 
			// IVRAutoAcceptFrm
			// 
			this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mainMenu1;
            this.Closing += new System.ComponentModel.CancelEventHandler(IVRAutoAcceptFrm_Closing);
        }
        #endregion
        #region Events

        /// <summary>
        /// 关闭窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miClose_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes a modally shown form.
            this.DialogResult = DialogResult.OK;
        }
        
        void IVRAutoAcceptFrm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(MainFormControlManager.IsConnecting){}
		}
        #endregion

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
            // Restores the title through the base class, then any menu states saved by
            // AddDisableMenuitems.
            this.ReActivateMenuItem();
        }
        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();
        }
	}
}
