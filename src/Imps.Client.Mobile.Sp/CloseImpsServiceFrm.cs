/*
 * Shows a confirmation dialog for unsubscribing from a service and, on OK, queues the matching
 * unsubscribe requests through the shared WorkThread instance. The caller sets
 * IsOpenedSearchService and IsOpenedAddressBookService before Type, because the Type setter reads
 * those flags to choose the message text. OK then sets DialogResult to OK and Cancel sets it to
 * Cancel, which closes the form when it was shown with ShowDialog. While the base form reports a
 * reconnect, OK is disabled, and it is re-enabled on reconnect success.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Util;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Sp.Refactoring;

namespace Imps.Client.Mobile.Sp
{
	#region class CloseImpsServiceFrm
	/// <summary>
	/// 描述退订服务提示框
	/// </summary>
	public class CloseImpsServiceFrm : frmScollingFormBase
	{
		// Label_Msg
		private System.Windows.Forms.Label lMsg;
		// 主菜单
		private System.Windows.Forms.MainMenu mmCloseService;
		// 确定按钮
		private System.Windows.Forms.MenuItem miOK;
		// 取消按钮
		private System.Windows.Forms.MenuItem miCancel;
		// 当前业务类型
		private Imps.Client.Mobile.Util.ServiceType _type;
		// 判断是否同时退出好友搜索服务(如果是,则修改提示语为联合退订提示)
		private bool _isOpenedSearchService;
		// 判断是否同时退订了同步通讯录服务(如果是,则修改提示语为联合退订提示)
		private bool _isOpenedAddressBookService;

		/// <summary>
		/// 构造方法
		/// </summary>
		public CloseImpsServiceFrm()
		{
			// 初始化控件
			InitializeComponent();
			this.AddControl(this.lMsg);

			this.miOK.Text = Utility.StringTable.StringTable.DialogButton.OK;
			this.miCancel.Text = Utility.StringTable.StringTable.DialogButton.Cancel;
			this.Text = Utility.StringTable.StringTable.Windows_Form_Title + Utility.StringTable.StringTable.Register.ConfirmCloseServices;
			NormalTitle = this.Text;
			this.InitFont();
		}

		/// <summary>
		/// 初始化字体
		/// </summary>
		private void InitFont()
		{
			this.lMsg.Font = Utility.StringTable.StringTable.CommonClass.systemFont;
		}

		/// <summary>
		/// 获取或设置槽：_isOpenedSearchService
		/// </summary>
		public bool IsOpenedSearchService
		{
			set
			{
				this._isOpenedSearchService = value;
			}
		}

		/// <summary>
		/// 获取或设置槽：_isOpenedAddressBookService 
		/// </summary>
		public bool IsOpenedAddressBookService
		{
			set
			{
				this._isOpenedAddressBookService = value;
			}
		}

		/// <summary>
		/// 获取或设置槽：_type
		/// </summary>
		public ServiceType Type
		{
			get
			{
				return this._type;
			}
			set
			{
				this._type = value;
				// Fetion shows the joint-unsubscribe prompt when either companion-service flag is
				// already true, and otherwise a plain confirmation. FriendSearch has its own
				// prompt, and AddressBook or any other value falls through to the address book
				// text.
				if (value == ServiceType.Fetion)
				{
					if (this._isOpenedSearchService || this._isOpenedAddressBookService)
					{
						this.lMsg.Text = Utility.StringTable.StringTable.Register.ConfirmCloseServicesInfo;
					}
					else
					{
						this.lMsg.Text = "您是否确认关闭飞信服务？";
					}
				}
				else if (value == ServiceType.FriendSearch)
				{
                    this.lMsg.Text = Utility.StringTable.StringTable.Register.ConfirmCloseServicesInfo2;
				}
				else
				{
					this.lMsg.Text = "是否退订“同步通讯录”服务？";
				}
			}
		}

		#region Dispose
		/// <summary>
		/// Dispose
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion

		#region 初始化控件
		private void InitializeComponent()
		{
			this.lMsg = new System.Windows.Forms.Label();
			this.mmCloseService = new System.Windows.Forms.MainMenu();
			this.miOK = new System.Windows.Forms.MenuItem();
			this.miCancel = new System.Windows.Forms.MenuItem();
			// 
			// lMsg
			// 
			this.lMsg.Location = new System.Drawing.Point(3, 8);
			this.lMsg.Size = new System.Drawing.Size(160, 120);
			// 
			// mmCloseService
			// 
			this.mmCloseService.MenuItems.Add(this.miOK);
			this.mmCloseService.MenuItems.Add(this.miCancel);
			// 
			// miOK
			// 
			this.miOK.Click += new System.EventHandler(this.miOK_Click);
			// 
			// miCancel
			// 
			this.miCancel.Click += new System.EventHandler(this.miCancel_Click);
			// 
			// CloseImpsServiceFrm
			// 
			this.ClientSize = new System.Drawing.Size(176, 180);
			this.Menu = this.mmCloseService;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.CloseImpsServiceFrm_Closing);
			this.ControlBox = false;
		}

		// 
		// CloseImpsServiceFrm_Closing
		// 
		private void CloseImpsServiceFrm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (MainFormControlManager.IsConnecting )
			{
			}
		}
		#endregion

		/// <summary>
		/// OK按钮处理事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void miOK_Click(object sender, System.EventArgs e)
		{
			if (this._type == ServiceType.FriendSearch)
			{
				WorkThread.GetFunctionWorkInstance().WorkThreadCloseSearchService();
			}
			else if (this._type == ServiceType.AddressBook)
			{
				WorkThread.GetFunctionWorkInstance().WorkThreadCloseAddressBookService();
			}
			else // 退出飞聊
			{
				// Closing the Fetion service first queues unsubscribes for friend matching and
				// address book when those flags are set, then the Femoo close, so one click can
				// send up to three requests.
				if (AccountsManager.FriendMatching)
				{
					WorkThread.GetFunctionWorkInstance().WorkThreadCloseSearchService();
				}
				if (AccountsManager.AddressBook)
				{
					WorkThread.GetFunctionWorkInstance().WorkThreadCloseAddressBookService();
				}
				WorkThread.GetFunctionWorkInstance().WorkThreadCloseFemoo();

			}
			// Set after the requests have been handed to WorkThread, so the dialog closes once
			// those calls have returned.
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// 取消按钮处理事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void miCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// 重写Resize
		/// </summary>
		/// <param name="e"></param>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Keeps the message label 8 pixels narrower than the form on every resize; e.g. a
			// 176-wide form gives a 168-wide label.
			this.lMsg.Width = this.Width - 8;
		}

		#region 界面控制
		/// <summary>
		/// 重连界面控制
		/// </summary>
		public override void SetReConnecttingControls()
		{
			base.SetReConnecttingControls();
			// Disabling OK during a reconnect means no unsubscribe request can be queued from this
			// dialog until SetReConnectSuccessControls runs.
			this.miOK.Enabled = false;
		}

		/// <summary>
		/// 重连成功界面控制
		/// </summary>
		public override void SetReConnectSuccessControls()
		{
			base.SetReConnectSuccessControls();
			this.miOK.Enabled = true;
		}
		#endregion

	}
	#endregion
}
