/*
 * Shows a contact's mobile number and name in a scrolling, read-only form. The constructor loads
 * the localized captions and registers the four labels with the scrolling base. It then looks up
 * the contact's UserInfo by trimmed URI and fills the labels through UpdateUI. AsyncUpdate takes a
 * newer UserInfo for the same URI and marshals the refresh onto the UI thread with Invoke. During
 * reconnection the OK item is handed to AddDisableMenuitems, and ReActivateMenuItem runs once
 * reconnection succeeds.
 */
using Microsoft.WindowsCE.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Utility;
using Imps.Client.IMCore;

using Imps.Client.Mobile.Sp.Refactoring;


namespace Imps.Client.Mobile.Sp
{
	/// <summary>
	/// Shows the details of a mobile buddy.
	/// </summary>
	public class ViewMobileBuddyInfoFrm :frmScollingFormBase
	{
		/// <summary>
		/// Initializes a new instance of the ViewMobileBuddyInfoFrm class.
		/// </summary>
		/// <param name="p_strURI"></param>
		public ViewMobileBuddyInfoFrm(string p_strURI) :base()
		{
			InitializeComponent();
			#region 加载资源文件 / Load the resource file
			lblMobileNo.Text = StringTable.Contact.MobileNumber;
			lblName.Text=StringTable.Contact.ScreenName;
			
			this.miOK.Text = StringTable.DialogButton.Return;
			this.Text = StringTable.Windows_Form_Title + StringTable.Contact.BuddyReading;
			
			this.NormalTitle = this.Text;
            
			#endregion

			AddControl(this.lblMobileNo);
			AddControl(this.txtMobileNo);
			AddControl(this.lblName);
			AddControl(this.txtName);
			//获取用户信息

			this._strURI = p_strURI.Trim();
			// If the lookup gives null, UpdateUI returns early and both value labels keep their
			// empty text.
			this._objUserInfo = ContactManager._Contacts.GetUserInfo(p_strURI.Trim());
			
			// Runs synchronously on the constructing thread, so no Invoke is needed here.
			UpdateUI(this,null);
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
			this._objUserInfo = null;
		}

		private void InitFont()
		{
			lblMobileNo.Font = StringTable.CommonClass.systemFont;
			lblName.Font = StringTable.CommonClass.systemFont;
			txtMobileNo.Font = StringTable.CommonClass.systemFont;
			txtName.Font = StringTable.CommonClass.systemFont;
		}
		#region 刷新用户信息 / Update the subscriber information
		private void UpdateUI(object sender, EventArgs e)
		{
			if(this._objUserInfo==null)
				return; 
			this.Text=StringTable.Contact.MobileBuddyInfo;
			// Takes the 11 characters starting at index 4, so a 15-character URI yields characters
			// 4 through 14. A URI shorter than 15 characters makes Substring throw
			// ArgumentOutOfRangeException.
			txtMobileNo.Text=this._objUserInfo.contact._Uri.Substring(4,11);
			// The name label is set only when the location name is non-blank; otherwise it keeps
			// its previous text.
			if(this._objUserInfo.contact._locationName != null && this._objUserInfo.contact._locationName.Trim().Length > 0)
				txtName.Text=this._objUserInfo.contact._locationName.Trim();
		}
		
		public void AsyncUpdate(UserInfo detailInfo)
		{
			// Drops null updates and updates whose contact URI differs from the current one,
			// compared with string CompareTo.
			if (detailInfo==null || detailInfo.contact._Uri.CompareTo(this._objUserInfo.contact._Uri) != 0)
				return;

			this._objUserInfo=detailInfo;
			// Invoke blocks until UpdateUI has run on the thread that owns the labels.
			this.Invoke(new EventHandler(UpdateUI));
		}
		
		#endregion
		#region Windows Form Designer generated code
		private System.Windows.Forms.Label lblMobileNo;
		private System.Windows.Forms.Label txtMobileNo;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label txtName;
		private System.Windows.Forms.MenuItem miOK;
		private System.Windows.Forms.MainMenu mainMenu1;

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.lblMobileNo = new System.Windows.Forms.Label();
			this.txtMobileNo = new System.Windows.Forms.Label();
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.Label();
			this.miOK = new System.Windows.Forms.MenuItem();
			this.mainMenu1.MenuItems.Add(this.miOK);
			// 
			// lblMobileNo
			// 
			this.lblMobileNo.Font = new System.Drawing.Font("Nina", 11F, System.Drawing.FontStyle.Regular);
			this.lblMobileNo.Location = new System.Drawing.Point(4, 3);
			this.lblMobileNo.Size = new System.Drawing.Size(152, 15);
			// 
			// txtMobileNo
			// 
			this.txtMobileNo.Location = new System.Drawing.Point(5, 20);
			this.txtMobileNo.Size = new System.Drawing.Size(168, 24);
			// 
			// lblName
			// 
			this.lblName.Font = new System.Drawing.Font("Nina", 11F, System.Drawing.FontStyle.Regular);
			this.lblName.Location = new System.Drawing.Point(4, 48);
			this.lblName.Size = new System.Drawing.Size(152, 15);
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(6, 65);
			this.txtName.Size = new System.Drawing.Size(167, 24);
			// 
			// miOK
			// 
			this.miOK.Click += new System.EventHandler(this.miOK_Click);
			// 
			// ViewMobileBuddyInfoFrm
			// 
			this.ClientSize = new System.Drawing.Size(176, 180);
			this.Menu = this.mainMenu1;
			this.Load += new System.EventHandler(this.ViewMobileBuddyInfoFrm_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(ViewMobileBuddyInfoFrm_Closing);
		}

		void ViewMobileBuddyInfoFrm_Closing(object sender, CancelEventArgs e)
		{
			if (MainFormControlManager.IsConnecting)
			{
			}
		}
		#endregion

		private void ViewMobileBuddyInfoFrm_Load(object sender, EventArgs e)
		{
			InitFont();
			this.Focus();
		}
		#region 菜单事件 / Menu event
	
		private void miOK_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult closes the form when it was shown with ShowDialog.
			this.DialogResult=DialogResult.OK;		
		}
		
		#endregion

		private string _strURI;
		private Imps.Client.Mobile.Utility.UserInfo _objUserInfo;
		public override string ToString()
		{
			return FormKey();
		}

		public static string GetKeyToString()
		{
			return FormKey();
		}


		/// <summary>
		/// ToString and GetKeyToString both return this key, so an instance and the type map to the
		/// same string.
		/// </summary>
		private static string FormKey()
		{
			return "ViewMobileBuddyInfoFrm";
		}
		/// <summary>
		/// 重连成功
		/// </summary>
		public override void SetReConnectSuccessControls()
		{
			base.SetReConnectSuccessControls();

			this.ReActivateMenuItem();
		}

		/// <summary>
		/// 断线
		/// </summary>
		public override void SetReConnecttingControls()
		{
			base.SetReConnecttingControls();

			// OK is the form's only menu item, so it is the only item registered here.
			this.AddDisableMenuitems(
				this.miOK);
		}



	}
}
