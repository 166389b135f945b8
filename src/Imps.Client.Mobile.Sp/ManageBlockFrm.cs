/*
 * Shows the blocked contacts as children of a single root node and lets the user take the selected
 * one off the blacklist from either the main menu or the context menu. The constructor builds the
 * tree once, and the form's Load handler then selects the first entry. After a removal, the first
 * remaining entry is selected again. Both remove items are enabled only while the root has
 * children, and they are disabled during a reconnect.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Sp.Refactoring;

namespace Imps.Client.Mobile.Sp
{
	/// <summary>
	/// 此处增加相关部分类属性
	/// </summary>
	/// 
	public partial class ManageBlockFrm : frmScollingFormBase
	{
        #region Windows Controls
        MainMenu mmBlock;
		MenuItem miCancel;
        MenuItem miOperator;
        TreeView tvBlock;
        ContextMenu cmBlock;
		MenuItem cmiOperator;
        #endregion
        #region 私有成员
        /// <summary>
        /// First child of the root, set by AddChildNode and miOperator_Click, and selected by the
        /// Load handler; it stays null when the list is empty.
        /// </summary>
        TreeNode _selectedNode;
        #endregion
    
        #region Initialization Definition
        public ManageBlockFrm()
		{
			// The controls must exist before AddControl, the font setting and InitTreeDisplay use
			// them.
			InitializeComponent();
            _blnInputPanelAffected = false;
            AddControl(tvBlock);
            this.tvBlock.Font = StringTable.CommonClass.systemFont;
            InitTreeDisplay();
			//初始化本地语言
			this.miCancel.Text = StringTable.DialogButton.Return;
			this.miOperator.Text = StringTable.Contact.MoveFromBlackList;
            this.cmiOperator.Text = StringTable.Contact.MoveFromBlackList;
            this.Text = StringTable.Windows_Form_Title +  StringTable.Contact.ManageBlackList;
            this.NormalTitle = this.Text;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

        /// <summary>
        /// The root has to be added before AddChildNode, which indexes Nodes[0]; the root is
        /// expanded so that the blocked entries are visible at once.
        /// </summary>
        private void InitTreeDisplay()
        {
            tvBlock.Nodes.Clear();
            AddRootNode();
            AddChildNode();
            tvBlock.Nodes[0].Expand();
        }

        private void AddRootNode()
        {
            tvBlock.BeginUpdate();

			TreeNode tr = tvBlock.Nodes.Add(StringTable.Contact.BlackList);
            
            tvBlock.EndUpdate();
        }

        private void AddChildNode()
        {
            UserInfo[] arUI = ContactManager._Contacts.GetBlockArray();
            tvBlock.BeginUpdate();

            tvBlock.Nodes[0].Nodes.Clear();

            string s = "";
            TreeNode tr = null;

            // A null array gives zero passes, so the root stays empty and both remove items are
            // disabled below.
            for (int i = 0; (arUI != null && arUI.Length > i); i++)
            {
                s = ContactsManagerEx.GetNickName(arUI[i].contact);
                tr = new TreeNode(s);
                // The UserInfo kept in Tag is what miOperator_Click reads to get the contact's
                // URI.
                tr.Tag = arUI[i];
                tvBlock.Nodes[0].Nodes.Add(tr);
            }
            if (tvBlock.Nodes[0].Nodes.Count > 0)
            {
                _selectedNode = tvBlock.Nodes[0].Nodes[0];
                this.miOperator.Enabled = true;
                this.cmiOperator.Enabled = true;
            }
            else 
            {
                this.miOperator.Enabled = false;
                this.cmiOperator.Enabled = false;
            }
            tvBlock.EndUpdate();
        }
		#region Generate Code
		private void InitializeComponent()
		{
            this.mmBlock = new System.Windows.Forms.MainMenu();
			this.miCancel = new System.Windows.Forms.MenuItem();
            this.miOperator = new System.Windows.Forms.MenuItem();
            this.tvBlock = new System.Windows.Forms.TreeView();
            this.cmiOperator = new System.Windows.Forms.MenuItem();
            this.cmBlock = new System.Windows.Forms.ContextMenu();
			// 
			// mmBlock
			// 
            this.mmBlock.MenuItems.Add(this.miCancel);
            this.mmBlock.MenuItems.Add(this.miOperator);
            // cmBlock
            // 
            this.cmBlock.MenuItems.Add(this.cmiOperator);
            // cmiOperator
            //
            this.cmiOperator.Enabled = false;
            this.cmiOperator.Click += new System.EventHandler(this.miOperator_Click);
			// 
			// miCancel
			// 
            this.miCancel.Click += new System.EventHandler(this.miCancel_Click);

            // 
			// miOperator
            //
            this.miOperator.Enabled = false;
            this.miOperator.Click += new System.EventHandler(this.miOperator_Click);

            // 
            // tvBlock
            //
            this.tvBlock.Indent = 20;
            this.tvBlock.Location = new System.Drawing.Point(0, 0);
            this.tvBlock.Size = new System.Drawing.Size(176, 180);
            this.tvBlock.ContextMenu = this.cmBlock;

            // 
            // ManageBlockFrm
            // 
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mmBlock;
            this.Load += new System.EventHandler(this.ManageBlockFrm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ManageBlockFrm_Closing);
		}
		#endregion
		#endregion initialization method

        private void ManageBlockFrm_Closing(object sender, CancelEventArgs e)
        {
            if (MainFormControlManager.IsConnecting)
            {
            }
        }

        #region Windows Events
        private void miCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void ManageBlockFrm_Load(object sender, EventArgs e)
        {
            // The tree is focused before the node is selected so that the selection shows as
            // highlighted.
            if (_selectedNode != null)
            {
                this.tvBlock.Focus();
                this.tvBlock.SelectedNode = _selectedNode;
                this.tvBlock.Refresh();
            }
        }

        /// <summary>
        /// Both menu items share this handler. A null selection, or a selection of the root (whose
        /// Tag is not a UserInfo), returns without doing anything.
        /// </summary>
        private void miOperator_Click(object sender, EventArgs e)
        {
            TreeNode node = this.tvBlock.SelectedNode;
            UserInfo ui = node != null ? node.Tag as UserInfo : null;
            if (node == null || ui == null)
                return;
            // The node is taken out of the tree before the removal request is queued. For example,
            // with two entries, removing the first leaves the second selected, and both items stay
            // enabled.
            node.Remove();
            WorkThread.GetFunctionWorkInstance().RemoveFromBlacklist(ui.contact._Uri);
			// 移出黑名单后，将黑名单窗口选中项设为第一个
            if (this.tvBlock.Nodes[0].Nodes.Count > 0)
            {
                _selectedNode = this.tvBlock.Nodes[0].Nodes[0];
                this.tvBlock.SelectedNode = _selectedNode;
                this.miOperator.Enabled = true;
                this.cmiOperator.Enabled = true;
            }
            else
            {
                this.miOperator.Enabled = false;
                this.cmiOperator.Enabled = false;
            }
        }

        #endregion
        #region work
        /// <summary>
        /// Both remove items are disabled while a reconnect is in progress, so no request is queued
        /// then.
        /// </summary>
        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();

            this.miOperator.Enabled = false;
            this.cmiOperator.Enabled = false;
        }

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();

            this.miOperator.Enabled = true;
            this.cmiOperator.Enabled = true;
        }
        #endregion
    }
}
