/*
 * Hosts the phone-history and message-history tab pages supplied by the UIHistoryManager singleton
 * in one tab control. Left and Right keys switch tabs, while other keys go to the view of the
 * selected page. Each tab change swaps the form menu for that page's menu from the same manager.
 * Reconnect state switches the title between the reconnecting text and the title saved at
 * construction.
 */
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Utility.StringTable;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using TabControlEx;
using TabControl = TabControlEx.TabControl;
namespace Imps.Client.Mobile.Sp.History
{
	public class frmHistory : FormEx
	{
		private UIHistoryManager history = UIHistoryManager.GetHistoryManagerInstance();

		private TabControl tabControl1;
		private MainMenu mainMenu1;

        protected bool _isReConnecting;

        protected string _default_Title_Text = null;

        protected HybridDictionary _menuitemColl = null;
		/// <summary>
		/// Pages and menu are fetched only after InitializeComponent has built the tab control. The
		/// final title is saved so SetReConnectSuccessControls can restore it.
		/// </summary>
		public frmHistory()
		{
			InitializeComponent();
			this.tabControl1.TipFont = StringTable.CommonClass.systemFont;
			
			this.tabControl1.TabPages.Add(this.history.GetPhoneHistoryPage());
			this.tabControl1.TabPages.Add(this.history.GetMessageHistoryPage());
			
			this.Menu = UIHistoryManager.GetHistoryManagerInstance().GetPhoneHistoryMenu();
			this.tabControl1.tbKeyDeal.KeyDown += new KeyEventHandler(tbKeyDeal_KeyDown);
			
			this.Text = StringTable.Windows_Form_Title+HistoryText.Message_History_Manager_Text;

            this._default_Title_Text = this.Text;
		}

		/// <summary>
		/// Left and Right stay with the tab control for page switching. Up, Down and every other
		/// key fall to the default branch and go to the call history or message tree view of the
		/// selected page; any other page type ignores them.
		/// </summary>
		private void tbKeyDeal_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Left:
				case Keys.Right:
					tabControl1.TabControl_KeyDown(sender, e);
					break;
                case Keys.Up:
                case Keys.Down:
				default:
				{switch(tabControl1.SelectedTabPage.TabPageType)
				 {
					 case TabPageType.Tab_PhoneHistory:
						 UIHistoryManager.GetHistoryManagerInstance()._callHistory.BaseKeyDown(e);
						 break;
					 case TabPageType.Tab_MessageHistory:
						 UIHistoryManager.GetHistoryManagerInstance()._messageHistoryTreeView.TreeViewKeyDown(e);
						 break;
				 }
				}
					break;
			}
		}

		protected override void Dispose( bool disposing )
		{
			UIHistoryManager.GetHistoryManagerInstance().Dispose();
			base.Dispose( disposing );
		}

		
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.tabControl1 = new TabControl();
		
			// 
			// tabControl1
			// 
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Size = new System.Drawing.Size(240, 268);
			this.tabControl1.Text = "tabControl1";
            this.tabControl1.TabPageChange += new EventHandler(this.tabControl1_TabPageChange);

			// 
			// frmHistory
			// 
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(tabControl1);
			this.Load += new System.EventHandler(this.frmHistory_Load);
			this.Activated += new EventHandler(this.frmHistory_Activated);
			this.Deactivate += new EventHandler(this.frmHistory_Deactivate);
			this.GotFocus += new System.EventHandler(this.frmHistory_GotFocus);
			this.Menu = mainMenu1;
			this.Text = "";

		}	  

		private void frmHistory_GotFocus(object sender, EventArgs e)
		{
			this.tabControl1.tbKeyDeal.Focus();
		}

		/// <summary>
		/// Clears the shared FetionApiCallBackManager active flag while this form is in the
		/// background; Activated sets it back.
		/// </summary>
		private void frmHistory_Deactivate(object sender, EventArgs e)
		{
			FetionApiCallBackManager._IsFetionActive = false;
		}
		
		private void frmHistory_Activated(object sender, EventArgs e)
		{
			// Focus is put on the key box on load, focus and activation, because tbKeyDeal_KeyDown
			// only sees keys that box receives.
			this.tabControl1.tbKeyDeal.Focus();
			FetionApiCallBackManager._IsFetionActive = true;
		}

		private void frmHistory_Load(object sender, EventArgs e)
		{
			this.tabControl1.tbKeyDeal.Focus();
		}

		/// <summary>
		/// Any page other than phone history gets the message history menu.
		/// </summary>
		private void tabControl1_TabPageChange(object sender, System.EventArgs e)
		{
            if (this.tabControl1.SelectedTabPage.TabPageType == TabPageType.Tab_PhoneHistory)
            {
                this.Menu = UIHistoryManager.GetHistoryManagerInstance().GetPhoneHistoryMenu();
            }
			else
			{
                this.Menu = UIHistoryManager.GetHistoryManagerInstance().GetMessageHistoryMenu();
			}
			
		}
        /// <summary>
        /// Puts the form's own menu back in place of the manager's menu. Setting DialogResult then
        /// ends the modal ShowDialog.
        /// </summary>
        public void CloseChatFrm()
        {
            this.Menu = this.mainMenu1;
            this.DialogResult = DialogResult.OK;
        }

        public override string ToString()
        {
            return FormKey();
        }
        public static string GetKeyToString()
        {
            return FormKey();
        }

        private static string FormKey()
        {
            return "frmHistory";
        }
        /// <summary>
        /// Maps MenuItem keys to string flags: "1" enables an item, and any other value or null
        /// disables it. Keys that are not MenuItems are skipped, and a null or empty map changes
        /// nothing.
        /// </summary>
        protected void ReActivateMenuItem()
        {
            if (_menuitemColl == null || _menuitemColl.Count == 0)
                return;
            foreach (DictionaryEntry de in this._menuitemColl)
            {
                MenuItem mi = de.Key as MenuItem;
                if (mi != null)
                {
                    if (de.Value as string == "1")
                        mi.Enabled = true;
                    else
                        mi.Enabled = false;
                }
            }
        }

        public void SetReConnectSuccessControls()
        {
            this._isReConnecting = false;
            this.Text = this._default_Title_Text;
            ReActivateMenuItem();
        }

        /// <summary>
        /// Only the flag and title change here; menu items wait for ReActivateMenuItem on success.
        /// </summary>
        public void SetReConnecttingControls()
        {
            this._isReConnecting = true;
            this.Text = StringTable.ReConnecting_Form_Title;
        }

        /// <summary>
        /// The tab control fills the form, and the call history view is resized only once the
        /// manager has created it.
        /// </summary>
        protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			
			this.tabControl1.Location = new Point(0,0);
			this.tabControl1.Size = new Size(this.Width,this.Height);
			if(this.history != null && this.history._callHistory != null)
				history._callHistory.Size = this.Size;
		}
	}
}
