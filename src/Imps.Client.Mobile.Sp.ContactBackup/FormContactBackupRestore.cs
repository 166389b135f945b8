/*
 * Runs one phone-contact backup or restore as a modal progress dialog. ShowBackup and ShowRestore
 * confirm with the user, then show the form for the chosen operation. Load starts the progress
 * panel and hands a CPhoneContactBackup or CPhoneContactRestore to the shared address book
 * manager, subscribing to its upload or download notification. Notifications are passed to
 * UiSafeInvoker, whose callbacks run the status handlers; those handlers update the progress text,
 * or set DialogResult, show a message and close. CloseForm unsubscribes both notifications before
 * closing; Cancel only asks the manager to stop.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using Microsoft.WindowsCE.Forms;
using System.Windows.Forms;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Utility;
using System.Diagnostics;
using Imps.Client.Mobile.Utility.Mobile;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Utility.Poom;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.IMCore;

namespace Imps.Client.Mobile.Sp.ContactBackup 
{
	 //备份

	public class FormContactBackupRestore : FormEx
	{

		/// <summary>
		/// Covers the whole form; OnResize keeps it in step, and Dispose stops it and sets it to
		/// null.
		/// </summary>
		protected PhoneBackupRestoreProgressPanel m_ProgressPanel;
		private MainMenu mainMenu1;

		private delegate void Delegate_OnDownLoadAddreddBookEvent( AddressBookStatus status, string sMsg);
		private delegate void Delegate_OnUpLoadAddreddBookEvent( AddressBookStatus status, string sMsg);

		/// <summary>
		/// Chooses DoBackup or DoRestore in Load and is also given to the progress panel.
		/// </summary>
		private enumContactBackupOp m_op;


		/// <summary>
		/// The confirmation defaults to the second button, so declining is the default. After the
		/// dialog returns, the form is unregistered and disposed, and the main form is shown again.
		/// </summary>
		public static void ShowBackup()
		{

			string str_Caption = ToolsUtility.rm.GetString("ClientName");
			string str_strMessage = ToolsUtility.rm.GetString("PhoneContactBackupConfirm");
			
			if(MessageBox.Show(str_strMessage, str_Caption, MessageBoxButtons.YesNo,
				MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
					return;
		

			FormContactBackupRestore frmBackup=new FormContactBackupRestore(enumContactBackupOp.Backup );
			ShowFormManager.AddShowedForm( frmBackup );
			frmBackup.ShowDialog();
			ShowFormManager.CloseShowedForm( frmBackup );
			frmBackup.Dispose();
			MainFormControlManager.MyMainForm.Visible = true;
		}

		/// <summary>
		/// Same flow as ShowBackup, with the restore confirmation and operation.
		/// </summary>
		public static void ShowRestore()
		{
			
			string str_Caption = ToolsUtility.rm.GetString("ClientName");			
			string str_strMessage = ToolsUtility.rm.GetString("PhoneContactRestoreConfirm");
			
			if(MessageBox.Show(str_strMessage, str_Caption, MessageBoxButtons.YesNo,
				MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
				return;


			FormContactBackupRestore frmRestore=new FormContactBackupRestore(enumContactBackupOp.Restore );
			ShowFormManager.AddShowedForm( frmRestore );
			frmRestore.ShowDialog();
			ShowFormManager.CloseShowedForm( frmRestore );
			frmRestore.Dispose();
			MainFormControlManager.MyMainForm.Visible = true;
		}



	

		/// <summary>
		/// The panel is created and sized before InitializeComponent and added to Controls
		/// afterwards.
		/// </summary>
		private FormContactBackupRestore ( enumContactBackupOp op)
		{
			m_op = op;			
			m_ProgressPanel = new PhoneBackupRestoreProgressPanel(op);
			m_ProgressPanel.Location = new Point(0, 0);
			m_ProgressPanel.Size = Size ;
			m_ProgressPanel.Parent = this ;
			m_ProgressPanel.ProgressText = ToolsUtility.rm.GetString("Waiting");

			// Used by the AddressBookArgs handlers to queue status handling through BeginInvoke.
			_invoker = new UiSafeInvoker();
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Controls.Add(m_ProgressPanel);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
			if ( m_ProgressPanel != null )
			{
				m_ProgressPanel.StopProgress();
				m_ProgressPanel.Dispose();
				m_ProgressPanel = null;
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem_Cancel = new System.Windows.Forms.MenuItem();

			this.mainMenu1.MenuItems.Add(this.menuItem_Cancel);

			this.menuItem_Cancel.Text = "Cancel";
			this.menuItem_Cancel.Click += new System.EventHandler(this.menuItem_Cancel_Click);

			//
			// FormContactBackup
			//

			this.ClientSize = new System.Drawing.Size(240, 268);
			this.ControlBox = false;
			this.Menu = mainMenu1;
			this.MinimizeBox = false;
			this.Text = "Fetion 2006";
			this.Load += new System.EventHandler(this.FormContactBackup_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormContactBackupRestore_Closing);

		}
		#endregion

		UiSafeInvoker _invoker;
		/// <summary>
		/// Fetched once per form instance by the field initializer; CloseForm unsubscribes from
		/// this same instance.
		/// </summary>
		Imps.Client.IMCore.AddressBookManager mgr = Common.GetAddressBookManager();

		protected override void OnResize(System.EventArgs e)
		{
			base.OnResize (e);
			m_ProgressPanel.Location = new Point(0, 0);
			m_ProgressPanel.Size = Size ;
		}


		/// <summary>
		/// Subscribing comes before SetAddressBook, so notifications raised while the operation
		/// starts are received. Any exception from building the backup source, subscribing or
		/// starting ends with an Abort result, a message and closing.
		/// </summary>
		void DoBackup()
		{
			try
			{
				CPhoneContactBackup backup = new CPhoneContactBackup();
				
				
				mgr.UploadAddressBookNotify += new OnUploadAddressBookNotify(this.OnUpLoadAddreddBookEvent);
				mgr.SetAddressBook( backup);
			}
			catch(Exception)
			{
				string sMsg = ToolsUtility.rm.GetString( "PhoneContactBackupStartFailed") ;

				this.DialogResult = DialogResult.Abort;

				MessageBox.Show(sMsg , "",
						MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1); 

				CloseForm();
			}
		}

		/// <summary>
		/// Creates the delegate to _OnUpLoad on first use, caches it in m_OnUpLoadEvent and runs it
		/// through the form's Invoke.
		/// </summary>
		private void OnUpLoadAddreddBookEvent( AddressBookStatus status, string sMsg)
		{

			if(m_OnUpLoadEvent == null)
				m_OnUpLoadEvent = new Delegate_OnUpLoadAddreddBookEvent(_OnUpLoad);
			Invoke( m_OnUpLoadEvent );
		}

		/// <summary>
		/// ContinueOp only updates the text. EndOp and Failed stop the progress, set Yes or Abort,
		/// show a message and close. Cancel closes with no message. Any other status asserts in
		/// debug builds.
		/// </summary>
		private void _OnUpLoad( AddressBookStatus status, string sMsg)
		{
			switch(status)
			{
			case AddressBookStatus.ContinueOp:
				m_ProgressPanel.ProgressText = sMsg;
				break;
				

			case AddressBookStatus.EndOp:
				{
					m_ProgressPanel.StopProgress();
					
					string sMsg1 = ToolsUtility.rm.GetString("PhoneContactBackupSucceed") ;
					
					this.DialogResult = DialogResult.Yes;

					MessageBox.Show(sMsg1 , "",
						MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1); 
					
					CloseForm();
				}
				break;

			case AddressBookStatus.Cancel:
				this.DialogResult = DialogResult.Cancel;
				CloseForm();
				break;


			case AddressBookStatus.Failed:
				{
					m_ProgressPanel.StopProgress();
					
					string sMsg1 = ToolsUtility.rm.GetString("PhoneContactBackupFailed") ;

					this.DialogResult = DialogResult.Abort;

					MessageBox.Show(sMsg1 , "",
						MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1); 
					
					CloseForm();
				}
				break;

			default:
				Debug.Assert(false);
				break;
			}
		}


		/// <summary>
		/// Queues the status through the invoker, passing the AddressBookArgs as the EventArgs
		/// parameter; OnUpLoadFunction casts it back.
		/// </summary>
		private void OnUpLoadAddreddBookEvent(object sender, AddressBookArgs args)
		{
			_invoker.BeginInvoke(new EventHandler( OnUpLoadFunction) , args);
		}

		private void OnUpLoadFunction(object sender,EventArgs args)
		{
			AddressBookArgs Temp = (AddressBookArgs)args;
			_OnUpLoad(Temp.m_AddressBookStatus, Temp.m_sMsg);
		}

		/// <summary>
		/// Download counterpart of the upload handler; OnDownLoadFunction casts the args back and
		/// calls _OnDownLoad.
		/// </summary>
		private void OnDownLoadAddreddBookEvent(object sender, AddressBookArgs args)
		{
			_invoker.BeginInvoke(new EventHandler( OnDownLoadFunction) , args);
		}

		private void OnDownLoadFunction(object sender,EventArgs args)
		{
			AddressBookArgs Temp = (AddressBookArgs)args;
			_OnDownLoad(Temp.m_AddressBookStatus, Temp.m_sMsg);
		}



		/// <summary>
		/// Constructing CPhoneContactRestore opens the contact store and throws if that fails,
		/// which lands in the catch.
		/// </summary>
		void DoRestore()
		{

			
			try
			{
				CPhoneContactRestore restore = new CPhoneContactRestore();


				mgr.DownLoadAddressBookNotify += new OnDownLoadAddressBookNotify(this.OnDownLoadAddreddBookEvent);
				mgr.GetAddressBook( restore);
			}
			catch(Exception)
			{
				this.DialogResult = DialogResult.Abort;
				
				string sMsg = ToolsUtility.rm.GetString( "PhoneContactRestoreStartFailed") ;

				MessageBox.Show(sMsg , "",
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1); 
				
				CloseForm();
			}
		}


		/// <summary>
		/// Creates the delegate to _OnDownLoad on first use, caches it in m_OnDownloadEvent and
		/// runs it through the form's Invoke.
		/// </summary>
		private void OnDownLoadAddreddBookEvent( AddressBookStatus status, string sMsg)
		{
			if(m_OnDownloadEvent == null)
				m_OnDownloadEvent = new Delegate_OnDownLoadAddreddBookEvent(_OnDownLoad);
			Invoke( m_OnDownloadEvent);
		}



		/// <summary>
		/// Handles the same statuses as _OnUpLoad, plus BeginOp, which only updates the text, and
		/// NotFound, which ends with Abort and its own message.
		/// </summary>
		private void _OnDownLoad( AddressBookStatus status, string sMsg)
		{
			switch(status)
			{
			case AddressBookStatus.ContinueOp:
				m_ProgressPanel.ProgressText = sMsg;
				break;
				

			case AddressBookStatus.EndOp:
				{
					m_ProgressPanel.StopProgress();
					
					string sMsg1 = ToolsUtility.rm.GetString("PhoneContactRestoreSucceed") ;

					this.DialogResult = DialogResult.Yes;

					MessageBox.Show(sMsg1 , "",
						MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1); 
					
					CloseForm();
				}
				break;

			case AddressBookStatus.Cancel:
				this.DialogResult = DialogResult.Cancel;

				CloseForm();
				break;


			case AddressBookStatus.Failed:
				{
					m_ProgressPanel.StopProgress();
					
					string sMsg1 = ToolsUtility.rm.GetString("PhoneContactRestoreFailed") ;
					
					this.DialogResult = DialogResult.Abort;
					
					MessageBox.Show(sMsg1 , "",
						MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1); 
					
					CloseForm();
				}
				break;


			case AddressBookStatus.BeginOp:
				m_ProgressPanel.ProgressText = sMsg;
				break;


			case AddressBookStatus.NotFound:
				{
					m_ProgressPanel.StopProgress();
					
					string sMsg1 = ToolsUtility.rm.GetString("PhoneContactRestoreNotFound") ;
					
					this.DialogResult = DialogResult.Abort;
					
					MessageBox.Show(sMsg1 , "",
						MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1); 
					
					CloseForm();
				}
				break;

			default:
				Debug.Assert(false);
				break;
			}

		}

		/// <summary>
		/// The localized title and menu text replace the designer strings here, and the progress
		/// animation starts before the operation begins.
		/// </summary>
		private void FormContactBackup_Load(object sender, System.EventArgs e)
		{
			Text = StringTable.Windows_MainfForm_Title;
			menuItem_Cancel.Text = ToolsUtility.rm.GetString("Cancel");


			m_ProgressPanel.StartProgress();
			if(m_op == enumContactBackupOp.Backup)
				DoBackup();
			else
				DoRestore();
		}

		/// <summary>
		/// Removes both handlers whatever the operation was; removal works with fresh delegate
		/// instances because delegate equality compares target and method.
		/// </summary>
		void CloseForm()
		{
			mgr.UploadAddressBookNotify -= new OnUploadAddressBookNotify(this.OnUpLoadAddreddBookEvent);
			mgr.DownLoadAddressBookNotify -= new OnDownLoadAddressBookNotify(this.OnDownLoadAddreddBookEvent);
			this.Close();
		}

		/// <summary>
		/// The confirmation defaults to No. On Yes the form stays open; the manager is asked to
		/// stop, and a later notification, such as Cancel, closes the form.
		/// </summary>
		private void menuItem_Cancel_Click(object sender, System.EventArgs e)
		{		

			string str_strMessage = ToolsUtility.rm.GetString("PhoneContactBackupRestoreConfirm");
			
			if(MessageBox.Show(str_strMessage, "", MessageBoxButtons.YesNo,
				MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
				return;
            }

			m_ProgressPanel.ProgressText = ToolsUtility.rm.GetString("PhoneContactOpCanceled");
			mgr.StopAddressBookOperation();
		}

		private void FormContactBackupRestore_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}
		#region IMControlFormAcivate

		/// <summary>
		/// _menuitemColl maps MenuItem keys to flags; the value "1" enables an item, any other
		/// value disables it. Keys that are not MenuItems are skipped, and a null or empty map
		/// changes nothing.
		/// </summary>
		protected void ReActivateMenuItem()
		{
			if(_menuitemColl != null && _menuitemColl.Count > 0)
			{
				IDictionaryEnumerator m_enumerator = _menuitemColl.GetEnumerator();
				while(m_enumerator.MoveNext())
				{
					MenuItem item = m_enumerator.Key as MenuItem;
					if(item != null)
					{
						string enabled = m_enumerator.Value as string;
						if (enabled == "1")
						{
							item.Enabled = true;
						}
						else
						{
							item.Enabled = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears the reconnecting flag, restores the saved title and reapplies the stored menu
		/// states.
		/// </summary>
		public void SetReConnectSuccessControls()
        {

            _isReConnecting = false;
            this.Text = _default_Title_Text;

            ReActivateMenuItem();

        }

        /// <summary>
        /// Sets the flag and shows the reconnecting title; menu states stay as they are until
        /// SetReConnectSuccessControls.
        /// </summary>
        public void SetReConnecttingControls()
        {
            _isReConnecting = true;
            this.Text = StringTable.ReConnecting_Form_Title;

        }



		protected bool _isReConnecting;
		protected string _default_Title_Text = string.Empty;
		protected System.Collections.Specialized.HybridDictionary _menuitemColl =null;

		private MenuItem menuItem_Cancel;
		/// <summary>
		/// Cached delegate instances, created on the first notification of each kind.
		/// </summary>
		private Delegate_OnUpLoadAddreddBookEvent m_OnUpLoadEvent;
		private Delegate_OnDownLoadAddreddBookEvent m_OnDownloadEvent;

		#endregion
	}
}
