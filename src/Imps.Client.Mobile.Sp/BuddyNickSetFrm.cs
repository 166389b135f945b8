/*
 * A dialog that edits one contact's local nickname and sends the change to the work thread. The
 * constructor fills the text box from the contact's local name, when it has one, and hooks the
 * Closing event. Save, the Closing handler and Confirm work together through the inherited
 * _IsConfirmOperator flag: Save and Cancel set it, so Closing only calls Confirm when the form is
 * closed some other way. While the main form is reconnecting, Save is disabled and closing gives
 * Cancel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Fetion.Lib.Smartphone.SmartphoneControl;

using Imps.Client.Mobile.Utility.ImageResource;
using Imps.Client.Mobile.Sp;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Util;


namespace Imps.Client.Mobile.Sp
{
	/// <summary>
	/// Summary description for BuddyNickSetFrm.	
	/// </summary>
	public class BuddyNickSetFrm : frmScollingFormBase
	{
		#region 控件定义

        private System.Windows.Forms.Label lblBuddyNick;


        #endregion

        #region 成员定义

        private MainMenu mainMenu1;
		private MenuItem miOK;
		private MenuItem miCancel;
		private TextBox txtNick;
		/// <summary>
		/// The contact being edited; when it is null, Confirm sends nothing. Dispose clears it.
		/// </summary>
		private Contact _objContact = null;

		#endregion

		#region 私有方法
		private void InitFont()
		{
			lblBuddyNick.Font=StringTable.CommonClass.systemFont;
			txtNick.Font=StringTable.CommonClass.systemFont;			
		}

		/// <summary>
		/// Builds a new UserInfo that names the contact only by its URI; Confirm fills in the name
		/// and friends type.
		/// </summary>
		private UserInfo GetNewUserInfo()
		{
			UserInfo objUserInfo=new UserInfo();

			objUserInfo.contact._Uri=_objContact._Uri;
			return objUserInfo;
		}

		#endregion

		#region 构造函数
		public BuddyNickSetFrm(Contact p_objContact)
		{
			InitializeComponent();

			AddControl(lblBuddyNick);			
			AddControl(txtNick);

			InitFont();
			_objContact=p_objContact;
            // The box is prefilled only when the contact is flagged as having a local name and
            // that name is not null; otherwise it starts empty.
            if (_objContact != null && _objContact._IsLocalName && _objContact._locationName != null)
            {
                txtNick.Text = _objContact._locationName.Trim();
            }
            else
            {
                txtNick.Text = "";
            }
			txtNick.Focus();

			lblBuddyNick.Text=StringTable.Contact.ScreenName;//"昵称:";
			miOK.Text=StringTable.DialogButton.Save;//"保存";
			miCancel.Text=StringTable.DialogButton.Cancel;//"取消";
			this.Text=StringTable.Windows_Form_Title+StringTable.Contact.SetScreenName;//"设置昵称";
            NormalTitle = this.Text;
			// Hooking Closing means a close through neither menu item still saves the edit.
			this.Closing+=new CancelEventHandler(BuddyNickSetFrm_Closing);
		}
		#endregion

		/// <summary>
		/// Runs on every close. While connecting, the result is forced to Cancel and nothing is
		/// saved. Otherwise, if neither menu item set _IsConfirmOperator, the edit is saved and the
		/// result becomes OK, so a close through neither item counts as Save.
		/// </summary>
		private void BuddyNickSetFrm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
            if (Refactoring.MainFormControlManager.IsConnecting)
            {
                DialogResult = DialogResult.Cancel;                
            }
			if(_IsConfirmOperator==false && ! Refactoring.MainFormControlManager.IsConnecting)
			{
                Confirm();
                DialogResult=DialogResult.OK;
			}
		}
		#region 消息提示
		private void MessageBoxShow()
		{
			MessageBox.Show("屏显名称不能为空!",StringTable.MessageBox.InfoCaption);			
		}
		#endregion
		#region 资源释放
		
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
			_objContact=null;
		}

		#endregion

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.txtNick = new System.Windows.Forms.TextBox();
			this.lblBuddyNick = new System.Windows.Forms.Label();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.miOK = new System.Windows.Forms.MenuItem();
			this.miCancel = new System.Windows.Forms.MenuItem();
			// 
			// txtNick
			// 
			this.txtNick.Location = new System.Drawing.Point(8, 25);
			this.txtNick.MaxLength = 64;
			this.txtNick.Multiline = true;
			this.txtNick.Size = new System.Drawing.Size(152, 65);
			// 
			// lblBuddyNick
			// 
			this.lblBuddyNick.Font = new System.Drawing.Font("Nina", 11F, System.Drawing.FontStyle.Regular);
			this.lblBuddyNick.Location = new System.Drawing.Point(8, 8);
			this.lblBuddyNick.Size = new System.Drawing.Size(152, 15);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.miOK);
			this.mainMenu1.MenuItems.Add(this.miCancel);
			// 
			// miOK
			// 
			this.miOK.Text = "保存";
			this.miOK.Click += new System.EventHandler(this.miOK_Click);
			// 
			// miCancel
			// 
			this.miCancel.Text = "取消";
			this.miCancel.Click += new System.EventHandler(this.miCancel_Click);
			// 
			// BuddyNickSetFrm
			// 
			this.ClientSize = new System.Drawing.Size(176, 180);
			this.Menu = this.mainMenu1;

		}
		#endregion

		#region 事件消息响应
		private void miOK_Click(object sender, System.EventArgs e)
		{
            Confirm();
            // The flag is set before DialogResult, whose change closes the form and raises
            // Closing, so the Closing handler does not call Confirm a second time.
            _IsConfirmOperator = true;
            DialogResult = DialogResult.OK;
		}

		#endregion

		#region 业务逻辑方法
		/// <summary>
		/// Returns true only when an update was queued. Example: the stored name is "Tom" and the
		/// text is " Tom ", which trims to "Tom"; CompareTo gives 0, no UserInfo is built and the
		/// result is false. The text "Tommy" differs, so an update is sent.
		/// </summary>
		private bool Confirm()//return true close, return false don't
		{
			if(_objContact==null)  return false;

			#region 更新本地昵称
			UserInfo objUserInfo=null;
            // A null stored name always counts as changed, so even empty text is sent.
            if (_objContact == null || _objContact._locationName == null || _objContact._locationName.CompareTo(txtNick.Text.Trim())!=0)
			{
				objUserInfo=GetNewUserInfo();
                // The trimmed text goes through ToolsUtility.InnerParse before it is stored; the
                // comparison above used the trimmed text without parsing.
                objUserInfo.contact._locationName = ToolsUtility.InnerParse(txtNick.Text.Trim());
				objUserInfo.contact._friendsType=_objContact._friendsType;
			}

			if (objUserInfo!=null)
			{
				WorkThread.GetFunctionWorkInstance().SetContactLocalInfo(objUserInfo);
				return true;
			}
			#endregion
            return false;
		}
		#endregion

		private void miCancel_Click(object sender, System.EventArgs e)
		{
			
			// Marks the close as handled, so the Closing handler does not save.
			_IsConfirmOperator=true; 
			DialogResult=DialogResult.Cancel;
		}
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Keeps the designer ratio of 152 to 176. Example: a 240-pixel-wide form gives
			// 240*152/176 = 207 after integer division.
			txtNick.Width=this.Width*152/176;			
		}

        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();
            // Save stays disabled until SetReConnectSuccessControls enables it again.
            miOK.Enabled = false;
        }

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
            miOK.Enabled = true;
        }
	}
}
