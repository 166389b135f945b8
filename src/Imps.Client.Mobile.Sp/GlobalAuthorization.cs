/*
 * Editor for the account-wide privacy settings: which profile fields are visible, whether
 * strangers are rejected, who may add the user as a buddy, and how mobile voice calls are handled.
 * On Load it fills the controls from the cached ToolsUtility._globalAuthorization and asks the
 * work thread for a fresh copy. Assign applies a later result and drops the loading suffix from
 * the title. CollectInfo turns the controls back into an Authorization, which Confirm sends. The
 * reject-strangers checkbox narrows the voice choices, and toggling it rebuilds that list. Closing
 * without Cancel saves the settings, as OK does.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Sp.Refactoring;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp
{
	public class frmGlobalAuthorization : Imps.Client.Mobile.Sp.frmScollingFormBase
	{
		private System.Windows.Forms.Label lVoice;
		private System.Windows.Forms.ComboBox cmbVoice;
		private System.Windows.Forms.ComboBox cmbInvited;
		private System.Windows.Forms.CheckBox ckbContact;
		private System.Windows.Forms.MainMenu mmGloble;
		private System.Windows.Forms.MenuItem miOK;
		private System.Windows.Forms.MenuItem miCancel;
		private System.Windows.Forms.Label lInvited;
		private System.Windows.Forms.CheckBox ckbBirthday;
		private System.Windows.Forms.CheckBox ckbEmail;
		private System.Windows.Forms.CheckBox ckbBusiness;
		private System.Windows.Forms.CheckBox ckbPhone;

		public frmGlobalAuthorization()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The list from the constructor is replaced with ComboBoxItem entries by InitInfo on
			// Load. CollectInfo casts SelectedItem to ComboBoxItem, so it depends on Load having
			// run first.
			AddControl(ckbBirthday);
			AddControl(ckbEmail);
			AddControl(ckbBusiness);
			AddControl(ckbPhone);
			AddControl(ckbContact);
			AddControl(cmbInvited);
			AddControl(lInvited);
			AddControl(cmbVoice);
			AddControl(lVoice);
			ckbPhone.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.OpenPhone;
			ckbBusiness.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.OpenBusiness ;
			ckbEmail.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.OpenMail;
			ckbBirthday.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.OpenBirth;
			ckbContact.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.RejectStranger;
			
			lVoice.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.MobileVoice;
			cmbVoice.Items.Add(Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.DirectCall); 
			cmbVoice.Items.Add(Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.NeedApply1); 
			cmbVoice.Items.Add(Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.AllReject);
			
			lInvited.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.IsAllowAddBuddy ;
			cmbInvited.Items.Add(Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.AllApprove); 
			cmbInvited.Items.Add(Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.NeedApply2); 
			cmbInvited.Items.Add(Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.AllReject);
			
			miOK.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.DialogButton.OK;
			miCancel.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.DialogButton.Cancel;
            // The suffix marks the title as provisional until Assign rebuilds it without the
            // suffix.
            this.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.Windows_Form_Title + Imps.Client.Mobile.Utility.StringTable.StringTable.MainForm.miOwnerGlobalAuthorization + " - 读取中";

			NormalTitle = this.Text;
			
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		/// <summary>
		/// Resets both the title and NormalTitle, then shows the supplied settings. A null argument
		/// still resets the title but leaves the controls unchanged.
		/// </summary>
		public void Assign(Authorization p_objAuthroization)
		{
            this.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.Windows_Form_Title + Imps.Client.Mobile.Utility.StringTable.StringTable.MainForm.miOwnerGlobalAuthorization ;
			NormalTitle = this.Text;
			DisplayUI(p_objAuthroization);
		}
		
		#region Windows Form Designer generated code
		#region 刷新界面
		/// <summary>
		/// Carries over the cached version, if any, and maps each field checkbox to Agreed or
		/// Rejected. ckbContact is inverted because checking it means strangers are rejected. Both
		/// combos must have a selection, or the casts fail.
		/// </summary>
		private Authorization CollectInfo()
		{
			Authorization newAuthorization = new Authorization();
			if(ToolsUtility._globalAuthorization!=null)
				newAuthorization.version = ToolsUtility._globalAuthorization.version;
			if(ckbBirthday.Checked)
				newAuthorization.Birthay =BuddyRelationStatus.Agreed ;
			else
				newAuthorization.Birthay =BuddyRelationStatus.Rejected;

			if(ckbBusiness.Checked)
				newAuthorization.Business = BuddyRelationStatus.Agreed ;
			else
				newAuthorization.Business = BuddyRelationStatus.Rejected;

			if(ckbContact.Checked)
				newAuthorization.Contact = BuddyRelationStatus.Rejected ;
			else
				newAuthorization.Contact = BuddyRelationStatus.Agreed;
			
			if(ckbEmail.Checked)
				newAuthorization.Email = BuddyRelationStatus.Agreed ;
			else
				newAuthorization.Email = BuddyRelationStatus.Rejected;

			if(ckbPhone.Checked)
				newAuthorization.PhoneNumber = BuddyRelationStatus.Agreed;
			else
				newAuthorization.PhoneNumber = BuddyRelationStatus.Rejected;
			newAuthorization.GlobalAddedMe = (BuddyRelationStatus)((ComboBoxItem)cmbInvited.SelectedItem).Tag;
			newAuthorization.BuddyMobileChat = (IvrRelationStatus)((ComboBoxItem)cmbVoice.SelectedItem).Tag;
			return newAuthorization;
		}

		/// <summary>
		/// 设置全局权限问题界面"是否允许加为好友"
		/// </summary>
		private void InitiCmbInvited()
		{
			// Checking is listed first and selected, so it is the default when DisplayUI finds no
			// match.
			cmbInvited.Items.Clear();
			cmbInvited.Items.Add(new ComboBoxItem(BuddyRelationStatus.Checking.ToString(),Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.NeedApply2,BuddyRelationStatus.Checking)); 
			cmbInvited.Items.Add(new ComboBoxItem(BuddyRelationStatus.Agreed.ToString(),Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.AllApprove,BuddyRelationStatus.Agreed)); 
			cmbInvited.Items.Add(new ComboBoxItem(BuddyRelationStatus.Rejected.ToString(),Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.AllReject,BuddyRelationStatus.Rejected));
			cmbInvited.SelectedIndex =0;
		}

		/// <summary>
		/// 设置全局权限问题界面"手机语音"
		/// </summary>
		private void InitCmbVoice()
		{
			cmbVoice.Items.Clear();
			// With strangers allowed, the list is ToMobile, ToPC, All, Checking, OnlyRec,
			// Rejected, and index 2 (All) is selected while only three items exist. With strangers
			// rejected, only ToPC, OnlyRec and Rejected remain, with ToPC selected. Each rebuild
			// discards the previous voice selection.
			if (!ckbContact.Checked)
				cmbVoice.Items.Add(new ComboBoxItem(IvrRelationStatus.ToMobile.ToString(),Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.DirectCall,IvrRelationStatus.ToMobile)); 
            cmbVoice.Items.Add(new ComboBoxItem(IvrRelationStatus.ToPC.ToString(), Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.DirectCall2, IvrRelationStatus.ToPC));
			if (!ckbContact.Checked)
			{
				cmbVoice.Items.Add(new ComboBoxItem(IvrRelationStatus.All.ToString(),Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.DirectCall3,IvrRelationStatus.All)); 
				cmbVoice.SelectedIndex = 2;
			}
			if (!ckbContact.Checked)
                cmbVoice.Items.Add(new ComboBoxItem(IvrRelationStatus.Checking.ToString(), Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.NeedApply1, IvrRelationStatus.Checking));
			else
				cmbVoice.SelectedIndex = 0;
            cmbVoice.Items.Add(new ComboBoxItem(IvrRelationStatus.OnlyRec.ToString(), Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.NeedApply3, IvrRelationStatus.OnlyRec)); 
			cmbVoice.Items.Add(new ComboBoxItem(IvrRelationStatus.Rejected.ToString(),Imps.Client.Mobile.Utility.StringTable.StringTable.Authorization.AllReject,IvrRelationStatus.Rejected)); 
		}
	
		/// <summary>
		/// The voice list is built for the current checkbox state first. Clearing ckbContact
		/// afterwards rebuilds that list again through CheckStateChanged, but only if the box was
		/// checked.
		/// </summary>
		private void InitInfo()
		{
			InitiCmbInvited();
			InitCmbVoice();

			ckbBirthday.Checked = false;
			ckbEmail.Checked = false;
			ckbBusiness.Checked = false;
			ckbPhone.Checked = false;

			ckbContact.Checked = false;
		}
        private void InitFont()
        {
            ckbBirthday.Font = StringTable.StringTable.CommonClass.systemFont;
            ckbEmail.Font = StringTable.StringTable.CommonClass.systemFont;
            ckbBusiness.Font = StringTable.StringTable.CommonClass.systemFont;
            ckbPhone.Font = StringTable.StringTable.CommonClass.systemFont;
            ckbContact.Font = StringTable.StringTable.CommonClass.systemFont;
            lInvited.Font = StringTable.StringTable.CommonClass.systemFont;
            cmbInvited.Font = StringTable.StringTable.CommonClass.systemFont;
            lVoice.Font = StringTable.StringTable.CommonClass.systemFont;
            cmbVoice.Font = StringTable.StringTable.CommonClass.systemFont;
        }
		public void DisplayUI(Authorization p_objAuthorization)
		{
            if (p_objAuthorization == null)
                return;
			// Setting ckbContact below raises CheckStateChanged, which rebuilds the voice list
			// before the selection loop runs, so the loop searches the right set of items.
			if (p_objAuthorization.Birthay == BuddyRelationStatus.Agreed)
				ckbBirthday.Checked = true ;
			else
				ckbBirthday.Checked = false;

			if (p_objAuthorization.Business == BuddyRelationStatus.Agreed)
				ckbBusiness.Checked = true ;
			else
				ckbBusiness.Checked = false;

			if (p_objAuthorization.Contact == BuddyRelationStatus.Rejected)
			{
				ckbContact.Checked = true ;
				// These values are absent from the reduced list, so they are remapped to the
				// nearest remaining choice. This changes the passed object, which on Load is the
				// cached ToolsUtility._globalAuthorization.
				if (p_objAuthorization.BuddyMobileChat == IvrRelationStatus.ToMobile || p_objAuthorization.BuddyMobileChat == IvrRelationStatus.All)
					p_objAuthorization.BuddyMobileChat = IvrRelationStatus.ToPC;
				if (p_objAuthorization.BuddyMobileChat == IvrRelationStatus.Checking)
					p_objAuthorization.BuddyMobileChat = IvrRelationStatus.OnlyRec;
			}
			else
				ckbContact.Checked = false;

			if (p_objAuthorization.Email == BuddyRelationStatus.Agreed)
				ckbEmail.Checked = true ;
			else 
				ckbEmail.Checked = false;

			if (p_objAuthorization.PhoneNumber == BuddyRelationStatus.Agreed)
				ckbPhone.Checked = true ;
			else 
				ckbPhone.Checked = false;

			//处理界面
			cmbInvited.SelectedIndex =0;
			// Selects the first item whose Tag equals the stored value. If there is no match,
			// index 0 stays selected.
			for (int i = 0 ; i < cmbInvited.Items.Count ; i++)
				if ((BuddyRelationStatus)((ComboBoxItem)cmbInvited.Items[i]).Tag == p_objAuthorization.GlobalAddedMe)
				{
					cmbInvited.SelectedIndex =i;  
					break;
				}
			
			cmbVoice.SelectedIndex =0;
			for (int i = 0 ; i < cmbVoice.Items.Count ; i++)
				if ((IvrRelationStatus)((ComboBoxItem)cmbVoice.Items[i]).Tag == p_objAuthorization.BuddyMobileChat )
				{
					cmbVoice.SelectedIndex =i;  
					break;
				}
		}
		#endregion

		private void InitializeComponent()
		{
            this.ckbPhone = new System.Windows.Forms.CheckBox();
            this.ckbBusiness = new System.Windows.Forms.CheckBox();
            this.ckbEmail = new System.Windows.Forms.CheckBox();
            this.ckbBirthday = new System.Windows.Forms.CheckBox();
            this.ckbContact = new System.Windows.Forms.CheckBox();
            this.lVoice = new System.Windows.Forms.Label();
            this.cmbVoice = new System.Windows.Forms.ComboBox();
            this.lInvited = new System.Windows.Forms.Label();
            this.cmbInvited = new System.Windows.Forms.ComboBox();
            this.mmGloble = new System.Windows.Forms.MainMenu();
            this.miOK = new System.Windows.Forms.MenuItem();
            this.miCancel = new System.Windows.Forms.MenuItem();
			// 
			// ckbPhone
			// 
            this.ckbPhone.Location = new System.Drawing.Point(4, 63);
            this.ckbPhone.Size = new System.Drawing.Size(169, 18);
			// 
			// ckbBusiness
			// 
            this.ckbBusiness.Location = new System.Drawing.Point(4, 41);
            this.ckbBusiness.Size = new System.Drawing.Size(152, 18);
			// 
			// ckbEmail
			// 
            this.ckbEmail.Location = new System.Drawing.Point(4, 23);
            this.ckbEmail.Size = new System.Drawing.Size(152, 18);
			// 
			// ckbBirthday
			// 
            this.ckbBirthday.Location = new System.Drawing.Point(4, 5);
            this.ckbBirthday.Size = new System.Drawing.Size(152, 18);
			// 
			// ckbContact
			// 
            this.ckbContact.Location = new System.Drawing.Point(4, 85);
            this.ckbContact.Size = new System.Drawing.Size(152, 15);
			this.ckbContact.CheckStateChanged += new System.EventHandler(this.ckbContact_CheckStateChanged);
			// 
			// lVoice
			// 
            this.lVoice.Location = new System.Drawing.Point(0, 152);
            this.lVoice.Size = new System.Drawing.Size(136, 15);
			// 
			// cmbVoice
			// 
            this.cmbVoice.Location = new System.Drawing.Point(9, 170);
            this.cmbVoice.Size = new System.Drawing.Size(150, 18);
			// 
			// lInvited
			// 
            this.lInvited.Location = new System.Drawing.Point(0, 112);
            this.lInvited.Size = new System.Drawing.Size(176, 15);
			// 
			// cmbInvited
			// 
            this.cmbInvited.Location = new System.Drawing.Point(9, 131);
            this.cmbInvited.Size = new System.Drawing.Size(150, 15);
			// 
			// mmGloble
			// 
            this.mmGloble.MenuItems.Add(this.miOK);
            this.mmGloble.MenuItems.Add(this.miCancel);
			// 
			// miOK
			// 
			this.miOK.Click += new System.EventHandler(this.miOK_Click);
			// 
			// miCancel
			// 
			this.miCancel.Click += new System.EventHandler(this.miCancel_Click);

			// 
			// frmGlobalAuthorization
			// 
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mmGloble;
			this.Load += new System.EventHandler(this.GlobalAuthorization_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.GlobalAuthorization_Closing);
			
		}
		#endregion

		/// <summary>
		/// A close that did not start from OK or Cancel still sends the current settings, unless a
		/// reconnect is in progress.
		/// </summary>
		private void GlobalAuthorization_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(MainFormControlManager.IsConnecting)
				return ;
			if(!_IsConfirmOperator && !MainFormControlManager.IsConnecting)
				Confirm();
		}
		/// <summary>
		/// Rebuilds the voice choices whenever stranger rejection is toggled, by the user or by
		/// code.
		/// </summary>
		private void ckbContact_CheckStateChanged(object sender, System.EventArgs e)
		{
			InitCmbVoice();
		}

		private void miOK_Click(object sender, System.EventArgs e)
		{
			// The flag is set before DialogResult closes the form, so the Closing handler does not
			// send the settings again.
			_IsConfirmOperator = true;
			Confirm();
			this.DialogResult = DialogResult.OK;
		}

		private void Confirm()
		{
			Authorization o_objAuthorization = CollectInfo();
			WorkThread.GetFunctionWorkInstance().ChangeGlobalAuthorizationWorkThread(o_objAuthorization);
		}

		private void miCancel_Click(object sender, System.EventArgs e)
		{
			
				_IsConfirmOperator = true;
			  this.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Shows the cached settings straight away, then asks for the current ones. The request
		/// uses version "0" rather than the cached version.
		/// </summary>
		private void GlobalAuthorization_Load(object sender, System.EventArgs e)
		{
            this.InitFont();
			InitInfo();
			DisplayUI(ToolsUtility._globalAuthorization);

			Authorization p_objAuthorization = new Authorization();
			p_objAuthorization.version = "0";
			WorkThread.GetFunctionWorkInstance().GetGlobalAuthorization(p_objAuthorization);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Keeps the 150-of-176 design proportion. Multiplying before dividing limits integer
			// truncation, so a width of 240 gives 36000 / 176 = 204.
			cmbInvited.Width = this.Width * 150 / 176;
			cmbVoice.Width = this.Width * 150 / 176;
		}

		#region 相关静态方法和过程
		public static string GetKeyToString()
		{
			return FormKey();
		}

		public override string ToString()
		{
			return FormKey();
		}

		/// <summary>
		/// A fixed key returned by both GetKeyToString and ToString.
		/// </summary>
		private static string FormKey()
		{
			return "GlobalAuthorization";
		}
		#endregion

        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();
            // OK is disabled during a reconnect so that settings are not sent without a session.
            // SetReConnectSuccessControls enables it again.
            this.miOK.Enabled = false;
        }

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
            this.miOK.Enabled = true;
        }
    }
}
