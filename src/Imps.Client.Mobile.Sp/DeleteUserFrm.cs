/*
 * Confirmation dialog for removing a contact. It either deletes the contact, optionally
 * blacklisting it, or takes it out of one group by rewriting its space-separated group list.
 * Callers should set Contact, ContactsName and ContactsID before RemoveType, because the
 * RemoveType setter reads the contact and the name. Confirm sends the resulting request to the
 * shared WorkThread instance. Closing the form without Cancel also commits the removal, unless a
 * reconnect is in progress.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Sp.Refactoring;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp
{
	/// <summary>
	/// Summary description for DeleteUserFrm.
	/// </summary>
	public class DeleteUserFrm : Imps.Client.Mobile.Sp.frmScollingFormBase
	{
		private System.Windows.Forms.Label lMsg;
        private System.Windows.Forms.MainMenu mmDeleteBuddy;
		private System.Windows.Forms.MenuItem miOK;
		private System.Windows.Forms.MenuItem miCancel;
		private string _nickName;
		private string _sid;
		private UserRemoveType _userRemoveType;
		private System.Windows.Forms.CheckBox ckbBlock;
		private string _contactsName;
		private string _contactsID;
		private Imps.Client.Mobile.Utility.Contact _contact;

		/// <summary>
		/// Runs from the constructor before any property is set, so both names are still null and
		/// the label shows only the bare prompt; appending a null string adds nothing.
		/// </summary>
		private  void InitInfo()
		{
            lMsg.Text = StringTable.StringTable.Contact.ConfirmDeleteBuddy3;
           
			if ( _nickName != null) 
				lMsg.Text = lMsg.Text + _nickName;
			else
				lMsg.Text = lMsg.Text + _sid;
		}

        private  void InitFont()
        {
            lMsg.Font = StringTable.StringTable.CommonClass.systemFont;
            ckbBlock.Font = StringTable.StringTable.CommonClass.systemFont;
        }

        public UserRemoveType RemoveType
        {
            set
            {
                _userRemoveType = value;
                // Overwrites any NickName set earlier, using empty when there is no contact, so
                // Contact must be assigned before this setter.
                _nickName = _contact == null ? string.Empty : _contact.GetNickName;
                if (value == UserRemoveType.MoveOnly)
                {
					if (_nickName != null)
					{
						// The move wording takes _contactsName as its second argument, so
						// ContactsName has to be set before RemoveType.
						lMsg.Text = string.Format(StringTable.StringTable.Contact.ConfirmDeleteBuddy, string.Empty, _contactsName);
						Text = StringTable.StringTable.Windows_Form_Title + StringTable.StringTable.Contact.MoveDeleteBuddy;
					}
                    ckbBlock.Visible = false;
                }
                else
                {
					lMsg.Text = string.Format(StringTable.StringTable.Contact.ConfirmDeleteBuddy2,"");
					Text = StringTable.StringTable.Windows_Form_Title + StringTable.StringTable.Contact.DeleteBuddy;
					//解决删除手机联系人时，屏蔽选项不应显示的问题
					if ((_contact != null) && (_contact._friendsType == FriendsType.MobileFriends))
						this.ckbBlock.Visible = false;
					else
						this.ckbBlock.Visible = true;
                }
                
            }
        }
        public string ContactsName
        {
            set 
            {
                _contactsName = value;
            }
        }

		public Contact Contact
		{
			get { return _contact; }
			set 
			{ 
				// Keeps the block checkbox in step when the contact changes after RemoveType. It
				// is hidden for mobile friends and in move-only mode, and shown otherwise.
				_contact = value;
				//解决第一次删除手机联系人时，屏蔽选项不应显示的问题
				if ((_contact != null) && (_contact._friendsType == FriendsType.MobileFriends))
					this.ckbBlock.Visible = false;
				else if (_userRemoveType != UserRemoveType.MoveOnly)
					this.ckbBlock.Visible = true;
			}
		}
	
		public string Sid
		{
			get { return _sid; }
			set {  _sid = value; }
		}

		public string NickName
		{
			get { return _nickName; }
			set {  _nickName = value; }
		}

        public string ContactsID
        {
            set
            {
                // Stored trimmed, with null turned into empty, because RemoveGroupId matches it
                // between single spaces and Confirm skips group edits when it is empty.
                if (value != null)
                    _contactsID = value.Trim();
                else
                    _contactsID = string.Empty;
            }
         
        }
		
		public DeleteUserFrm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.AddControl(ckbBlock);
			this.AddControl(lMsg);
			InitInfo();
            InitFont();
            this.miOK.Text   = StringTable.StringTable.DialogButton.Confirm;
            this.miCancel.Text = StringTable.StringTable.DialogButton.Cancel;
            this.ckbBlock.Text = StringTable.StringTable.Contact.PreventBuddy; 
            this.Text = StringTable.StringTable.Windows_Form_Title + StringTable.StringTable.Contact.DeleteBuddy;
            base.NormalTitle = this.Text;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lMsg = new System.Windows.Forms.Label();
            this.mmDeleteBuddy = new System.Windows.Forms.MainMenu();
			this.miOK = new System.Windows.Forms.MenuItem();
			this.miCancel = new System.Windows.Forms.MenuItem();
			this.ckbBlock = new System.Windows.Forms.CheckBox();
			// 
            // lMsg
            // 
            this.lMsg.Location = new System.Drawing.Point(0, 8);
            this.lMsg.Size = new System.Drawing.Size(176, 88);
			// 
			// mmDeleteBuddy
			// 
			this.mmDeleteBuddy.MenuItems.Add(this.miOK);
			this.mmDeleteBuddy.MenuItems.Add(this.miCancel);
			// 
			// miOK
			// 
			this.miOK.Click += new System.EventHandler(this.miOK_Click);
			// 
			// miCancel
			// 
			this.miCancel.Click += new System.EventHandler(this.miCancel_Click);
				// 
			// ckbBlock
			// 
			this.ckbBlock.Location = new System.Drawing.Point(8, 86);
			this.ckbBlock.Visible = false;
	
			this.Menu = this.mmDeleteBuddy;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.DeleteUserFrm_Closing);
			
		}
		#endregion

		/// <summary>
		/// Any close that was not started from the menu, such as the device back key, is treated as
		/// a confirmation. While reconnecting, the form closes without sending anything.
		/// </summary>
		private void DeleteUserFrm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(MainFormControlManager.IsConnecting)
				return;
			if(!_IsConfirmOperator && !MainFormControlManager.IsConnecting)
			{
				Confirm();
				this.DialogResult = DialogResult.OK;
			}
		}
		/// <summary>
		/// _IsConfirmOperator is set before DialogResult, whose assignment closes the form, so the
		/// Closing handler does not call Confirm a second time.
		/// </summary>
		private void miOK_Click(object sender, System.EventArgs e)
		{
			Confirm();
			_IsConfirmOperator = true;
			this.DialogResult = DialogResult.OK;
		}

	

		/// <summary>
		/// Dereferences _contact in every path, so Contact must be set. RemoveOnly with the box
		/// checked blacklists the contact and deletes it only if it is not a stranger. Every other
		/// remove type edits the group membership.
		/// </summary>
		private void Confirm()
		{
			switch(_userRemoveType)
			{
				case UserRemoveType.RemoveOnly:
					if (ckbBlock.Checked)
					{
						WorkThread.GetFunctionWorkInstance().AddToBlacklist(_contact);
						if (_contact._friendsType != FriendsType.Stranger)
							WorkThread.GetFunctionWorkInstance().DeleteContact(_contact);	
					}
					else
					{
						WorkThread.GetFunctionWorkInstance().DeleteContact(_contact);
					}
					break;
				default:
					if(_contact._parentContactListId != "" && _contactsID != "")
					{
						// If removing this group leaves no groups, the contact would belong
						// nowhere, so the user is warned and nothing is sent.
						if(RemoveGroupId(_contact._parentContactListId).Trim().Length < 1)
						{
							MessageBox.Show(StringTable.StringTable.Contact.NotDeleteBuddy);
							return;
						}

						string ss = RemoveGroupId(_contact._parentContactListId);
						System.Text.StringBuilder sb = new System.Text.StringBuilder();
						if (ss != null && ss.Length > 0)
						{
							// Splitting and rejoining collapses the leftover blanks. For example,
							// list "3 5 7" with id "5" gives " 3 7 ", which is rebuilt as "3 7 "
							// and then trimmed to "3 7".
							string[] arrayGroupID = ss.Split(' ');
							foreach(string s in arrayGroupID)
								if(s != "" && s != " " && s != null)
								{
									sb.Append(s);
									sb.Append(" ");
								}
						}
						_contact._parentContactListId = sb.ToString();

						_contact._parentContactListId = _contact._parentContactListId.TrimEnd(' ');
						WorkThread.GetFunctionWorkInstance().ModifyContactGroupBelongling(_contact);
					}
					break;
			}
		}

		private string RemoveGroupId(string ids)
		{
			// Padding both sides with spaces makes only whole ids match. Removing "1" from "1 12"
			// gives " 12 ", and "12" is left intact.
			return (" " + ids + " ").Replace(" " + _contactsID + " ", " ");
		}

		private void miCancel_Click(object sender, System.EventArgs e)
		{
			_IsConfirmOperator = true;
		    this.DialogResult = DialogResult.Cancel;
		}

        public override void SetReConnecttingControls()
        {
             // OK stays disabled while the connection is being re-established, so no request is
             // queued against a dropped session.
             miOK.Enabled = false;      
            base.SetReConnecttingControls();
        }

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
             miOK.Enabled = true;
           
        }
    }
}
