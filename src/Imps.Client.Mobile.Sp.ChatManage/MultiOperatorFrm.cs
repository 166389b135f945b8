/*
 * Shows the contact list as a checkable tree of groups with contacts under them, filtered by the
 * kind of multi-party operation, and collects the URIs of the checked contacts. The caller sets
 * MyMultiOperatorType, which fixes the selection cap, and for Invite also MyAlreadyInTabUris,
 * before the form loads, because Load builds the tree from both. Checks made by mouse or by the
 * Enter key go through tvMultiOperator_AfterCheck. It updates _selectedUris within
 * _maxSelectedCount and keeps every node that carries the same URI in step. The OK and Cancel menu
 * items set DialogResult, and the caller then reads SelectedUris.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Util.CommonUtil;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp.ChatManage
{
	/// <summary>
	/// MultiOperatorFrm 的摘要说明。
	/// </summary>
	public class MultiOperatorFrm : frmScollingFormBase
	{	
		private System.Windows.Forms.MenuItem miOk;
		private System.Windows.Forms.MenuItem miCancel;
		private TreeView tvMultiOperator;
		private System.Windows.Forms.MainMenu mmOperator;
		private MultiOperatorType _multiOperatorType;
		private bool _isMultiOperator;
		/// <summary>
		/// URIs of checked contacts. The list is created on the first check, so SelectedUris
		/// returns null if nothing was ever checked. Unchecking removes entries, so the list can
		/// also come back empty.
		/// </summary>
		private ArrayList _selectedUris;
		/// <summary>
		/// Read only by CreateInviteOnlineNode, which loops over it. For Invite it must be set
		/// before Load, or that loop fails on null.
		/// </summary>
		private ArrayList _alreadyInTabUris;
		/// <summary>
		/// Cap on _selectedUris.Count. Only the MyMultiOperatorType setter assigns it.
		/// </summary>
		private int _maxSelectedCount;
		private System.Windows.Forms.ImageList _treeViewImageList;

		public MultiOperatorFrm()
		{
            InitializeComponent();
            this._blnInputPanelAffected = false;
            this.AddControl(tvMultiOperator);
            this.NormalTitle = StringTable.Windows_Form_Title + StringTable.CommonClass.Multi_Operator;
            this.SetDefaultText();

			this.tvMultiOperator.Focus();
			// Lets the Enter key toggle the selected node, as a tap on its checkbox would.
			this.tvMultiOperator.KeyDown += new KeyEventHandler(tvMultiOperator_KeyDown);
		}

		private void tvMultiOperator_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Enter)
			{
				e.Handled = true;
				TreeNode node = this.tvMultiOperator.SelectedNode;
				if(node!=null)
				{
					// Setting Checked in code raises AfterCheck with a non-mouse action, which the
					// handler ignores. The explicit call with ByMouse is what actually updates the
					// selection.
					node.Checked = !node.Checked;
					this.tvMultiOperator_AfterCheck(sender, new TreeViewEventArgs(node , TreeViewAction.ByMouse));
				}				
			}
		}

		protected override void Dispose(bool disposing)
		{
            base.Dispose(disposing);
		}

		#region 设置缺省的控件文本
		/// <summary>
		/// 设置缺省的控件文本
		/// </summary>
		private void SetDefaultText()
		{
			this.miOk.Text = StringTable.DialogButton.OK;
			this.miCancel.Text = StringTable.DialogButton.Cancel;
			this.Text = this.NormalTitle;
		}
		#endregion		

		#region public property
		/// <summary>
		/// Chooses the cap for each type. Group and Invite use a fixed 32. Sms and IVR read the
		/// system configuration, and a missing or non-numeric value falls back to 8 for Sms and 7
		/// for IVR, because the parse failure is caught.
		/// </summary>
		public MultiOperatorType MyMultiOperatorType
		{
			set 
			{
				this._multiOperatorType = value;
				if (this._multiOperatorType == MultiOperatorType.Group)
				{
					this._maxSelectedCount = 32;
				}
				else if (this._multiOperatorType == MultiOperatorType.Sms)
				{
					try
					{
						if (ToolsUtility._systemConfig.Parameters.batch_sms_max_receivers!=null)
						{
							this._maxSelectedCount = int.Parse(ToolsUtility._systemConfig.Parameters.batch_sms_max_receivers);
						}
						else
						{
							this._maxSelectedCount = 8;
						}
					}
					catch
					{
						this._maxSelectedCount = 8;
					}
				}
				else if (this._multiOperatorType == MultiOperatorType.IVR)
				{
					try
					{
						if (ToolsUtility._systemConfig.Parameters.max_ivr_participants!=null)
						{
							// The cap is one less than the configured value, so a configured "8"
							// allows 7 selections.
							this._maxSelectedCount = int.Parse(ToolsUtility._systemConfig.Parameters.max_ivr_participants)-1;
						}
						else
						{
							this._maxSelectedCount = 7;
						}
					}
					catch
					{
						this._maxSelectedCount = 7;
					}
				}
				else if (this._multiOperatorType == MultiOperatorType.Invite)
				{
					this._maxSelectedCount = 32;
				}
			
			}			
		}
		public ArrayList MyAlreadyInTabUris
		{
			set { this._alreadyInTabUris = value; }
		}
		public bool IsMultiOperator
		{
			get { return this._isMultiOperator;}
		}
		public ArrayList SelectedUris
		{
			get { return this._selectedUris;}
		}

		#endregion
		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.mmOperator = new MainMenu();
			this.miOk = new MenuItem();
			this.miCancel = new MenuItem();
			this.tvMultiOperator = new TreeView();

			this.mmOperator.MenuItems.Add(this.miOk);
			this.mmOperator.MenuItems.Add(this.miCancel);
			this.miOk.Click += new EventHandler(miOk_Click);
			this.miCancel.Click += new EventHandler(miCancel_Click);
			
			this.tvMultiOperator.CheckBoxes = true;
			this.tvMultiOperator.Location = new Point(0, 0);
			this.tvMultiOperator.Size = new Size(176, 180);
			this.tvMultiOperator.AfterCheck += new TreeViewEventHandler(tvMultiOperator_AfterCheck);
			this.ClientSize = new Size(176, 180);
			this.Menu = this.mmOperator;
			this.Load += new EventHandler(MultiOperatorFrm_Load);
			this.Closing += new CancelEventHandler(MultiOperatorFrm_Closing);
			this.ControlBox=true;
		}
		#endregion
		private void InitTreeView()
		{
            // Runs under the shared contact-list lock, so the list is not changed while the tree
            // is built. If CheckContactListDate fails, the tree stays empty.
            if (ContactManager._Contacts != null)
            {
                lock (ToolsUtility._lockobj4ContactList)
                {
                    //检查联系人列表更新日期是否为当天
                    if (!ContactsManager.CheckContactListDate()) return;

                    // Group nodes must exist before contact nodes, because CreateBuddyNode
                    // attaches each contact by matching its parent ids against the group nodes'
                    // URIs.
                    InitGroupNode();
                    //初始化联系人节点
                    InitContactNode();
                }
            }
		}
		#region 初始化联系人节点
		/// <summary>
		/// 初始化联系人节点
		/// </summary>
		private void InitContactNode()
		{
			// The order of this list decides the order of contact nodes. Each entry is compared
			// with nickname followed by URI, so every contact is rescanned for each entry.
			ArrayList ar = ContactsManager.GroupSort(false);
			foreach(string contactsstring in ar)
			{
                foreach (UserInfo ui in ContactManager._Contacts.UserInfoList.Values)
				{
					if(ui.contact == null)
						continue;					
                    // Denied or pending relations are dropped for every operation type before any
                    // type-specific filter runs.
                    if (ui.contact._relation_status == RelationStatus.Deny
                        || ui.contact._relation_status == RelationStatus.Pending)
					{
						continue;
					}

					string contactnamestr = ui.contact.GetNickName + ui.contact._Uri;
					if( !contactsstring.Equals(contactnamestr) )
						continue;

					// Any type other than Group, Invite and Sms takes the IVR filter.
					if(this._multiOperatorType == MultiOperatorType.Group)
					{
						CreateGroupMsgNode(ui);
					}
					else if(this._multiOperatorType == MultiOperatorType.Invite)
					{
						CreateInviteOnlineNode(ui);
					}
					else if(this._multiOperatorType == MultiOperatorType.Sms)
					{
						CreateGourpSmsNode(ui);
					}
					else
					{
						CreateIVRNode(ui);
					}
				}
			}
		}

        // 创建IVR列表节点
        private void CreateIVRNode(UserInfo ui)
        {
            // 被邀请方的IVR开关
            if (ui.ivr_enabled != RelationStatus.Deny
                && ui.contact._friendsType != FriendsType.Information
                && !TreeViewPresenceChangeManager.IsOfflineStatus(ui.contact, true))
            {
                // IVR requires the contact's IVR switch not to be denied, the contact not to be an
                // Information contact, and the contact to be online.
                CreateBuddyNode(ui);
            }
        }

        // 创建群发短信列表节点
        private void CreateGourpSmsNode(UserInfo ui)
        {
            if (ui.contact._friendsType == FriendsType.Information)
            {
                return;
            }

            // This repeats the Deny/Pending filter from InitContactNode for mobile and PC buddies.
            if (ui.contact._friendsType == FriendsType.Mobilebuddy || ui.contact._friendsType == FriendsType.PCbuddy)
            {
                if (ui.contact._relation_status == RelationStatus.Deny
                    || ui.contact._relation_status == RelationStatus.Pending) // 被邀请的联系人是friend关系应该为Confirmed
                {
                    return;
                }
            }
            if (TreeViewPresenceChangeManager.IsOfflineStatus(ui.contact, true)) // 如果离线状态，则不能进行群发短信
            {
                return;
            }

            // Contacts that deny SMS are left out even when online.
            if (ui.contact.AcceptSMS == RelationStatus.Deny)
            {
                return;
            }

            CreateBuddyNode(ui);
        }

        // 创建邀请在线联系人节点
        private void CreateInviteOnlineNode(UserInfo ui)
        {
            // 验证是否可以发起群聊
            if (this.CheckGroupChatEnable(ui))
            {
                // 检查是否已经在聊天窗口中
                bool isInTab = false;
                // A contact already in the chat tab cannot be invited again, so it gets no node.
                foreach (string uri in this._alreadyInTabUris)
                {
                    if (uri == ui.contact._Uri)
                    {
                        isInTab = true;
                        break;
                    }
                }

                if (!isInTab)
                {
                    CreateBuddyNode(ui);
                }
            }
        }

        // 创建群聊联系人节点
        private void CreateGroupMsgNode(UserInfo ui)
        {
            // 验证是否可以发起群聊
            if (this.CheckGroupChatEnable(ui))
            {
                CreateBuddyNode(ui);
            }
        }

        // 检查是否可以进行群聊
        private bool CheckGroupChatEnable(UserInfo ui)
        {
            // 检查Group开关
            if (ui.Enable_Group == RelationStatus.Deny)
            {
                return false;
            }

            // 检查是否是APP或者Information
            if (ui.contact._friendsType == FriendsType.Mobilebuddy || ui.contact._friendsType == FriendsType.Information)
            {
                return false;
            }

            // 检查状态
            if (ui.contact._statuType == StatusType.Offline || (int)ui.contact._statuType == -1)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region 初始化群节点
        /// <summary>
        /// 初始化群节点
        /// </summary>
        private void InitGroupNode()
        {
            // Each group node carries a synthetic Contact whose _Uri is the group id and whose
            // type is Group. Later code tells groups from contacts only through the Tag's
            // _friendsType.
            ArrayList ar = ContactsManager.GroupSort(true);
            foreach (string groupnamestring in ar)
            {
                foreach (Group gf in ContactManager._Contacts.GroupList.Values)
                {
                    if (groupnamestring.Equals(gf.name)
                        && CheckupCreateGroupNode(gf))
                    {
                        Contact c = new Contact();
                        c._locationName = gf.name;
                        c._Uri = gf.id;
                        c._friendsType = FriendsType.Group;
                        TreeNode node = CreateNode(gf.name, c);
                        this.tvMultiOperator.Nodes.Add(node);
                    }
                }
            }
        }

        private bool CheckupCreateGroupNode(Group g)
        {
            // 群聊类型需要排除安全群
            if (this._multiOperatorType == MultiOperatorType.Group
                || this._multiOperatorType == MultiOperatorType.Invite
                || this._multiOperatorType == MultiOperatorType.IVR
                || this._multiOperatorType == MultiOperatorType.Sms)
            {
                // For all four operation types, a group whose id is "-1" gets no node.
                if (g.id == "-1")
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region 创建buddy节点
        /// <summary>
		/// 创建buddy节点
		/// </summary>
		/// <param name="ui"> </param>
		private void CreateBuddyNode(UserInfo ui)
		{
			// _parentContactListId holds space-separated group ids. The contact gets a node under
			// every matching group, so one URI can appear in several groups, which is why
			// selection is synced by URI. If no id matches any group node, the contact is not
			// shown. An empty value sends the contact to the ungrouped node.
			if (ui.contact._parentContactListId != "")
			{
				string[] uris = MobileString.ParseUri(ui.contact._parentContactListId, ' ');
				foreach (string uriString in uris)
				{
					foreach (TreeNode node in this.tvMultiOperator.Nodes)
					{
                        Contact nodeContact = node.Tag as Contact;
                        if (nodeContact == null) continue;
						if (nodeContact._Uri == uriString)
						{
							TreeNode bnode = CreateNode(ui.contact.GetNickName, ui.contact);
							node.Nodes.Add(bnode);
						}
					}
				}
			}
			else
			{
				TreeNode parentNode = GetUnGroupingNode();
                TreeNode bnode = CreateNode(ui.contact.GetNickName, ui.contact);				
                if (parentNode != null)
                {
                    parentNode.Nodes.Add(bnode);
                }
				else
				{
                    tvMultiOperator.Nodes.Add(bnode); 
				} 
			}
		}

		/// <summary>
		/// Returns the existing ungrouped node or creates one at index 0. The node therefore
		/// appears only once some contact without a parent group passes its filter.
		/// </summary>
		private TreeNode GetUnGroupingNode()
		{
			foreach (TreeNode node in this.tvMultiOperator.Nodes)
			{
				Contact nodeContact = node.Tag as Contact;
                if (nodeContact == null) continue;
                if (nodeContact._Uri == ToolsUtility._NotInGroupIdentity)
                {
                    return node;
                }
			}

            Contact c = new Contact();
            c._locationName = "未分组";
            c._Uri = ToolsUtility._NotInGroupIdentity;
            c._friendsType = FriendsType.Group;

            TreeNode _unGroupingNode = CreateNode("未分组", c);
            this.tvMultiOperator.Nodes.Insert(0, _unGroupingNode);
			return _unGroupingNode;
		}

		/// <summary>
		/// Group nodes keep the bare name. A contact's text is its name plus a device suffix and a
		/// status text. For example, a PC contact with raw status 600 becomes nickname + "-PC " +
		/// the busy string, and a status other than 400, 600 or Away adds only the suffix.
		/// </summary>
		private TreeNode CreateNode(string nodeName, Contact myContact)
		{
			TreeNode node = new TreeNode(nodeName);
			node.Tag = myContact;

			StringBuilder sb = new StringBuilder();			
			if (myContact._friendsType == FriendsType.Group || myContact._friendsType == FriendsType.Mobilegroup)
			{				
			}
			else
			{
				sb.Append(nodeName);
				if (myContact._deviceType == DeviceType.PC)
				{
					sb.Append("-PC ");
					if ((int)myContact._statuType == 400) 
					{
						sb.Append(StringTable.MainForm.miOwnerStatusOnline);
					}
					else if ((int)myContact._statuType == 600) 
					{
						sb.Append(StringTable.MainForm.miOwnerStatusBusy);
					}
					else if (myContact._statuType == StatusType.Away)
					{
						sb.Append(StringTable.MainForm.miOwnerStatusAway);
					}
				}
				else if (myContact._deviceType == DeviceType.Mobile)
				{
					sb.Append("-手机 ");
					if ((int)myContact._statuType == 400) 
					{
						sb.Append(StringTable.MainForm.miOwnerStatusOnline);
					}
					else if ((int)myContact._statuType == 600) 
					{
						sb.Append(StringTable.MainForm.miOwnerStatusBusy);
					}
					else if (myContact._statuType == StatusType.Away)
					{
						sb.Append(StringTable.MainForm.miOwnerStatusAway);
					}
				}
				else if (myContact._deviceType == DeviceType.WAP)
				{
					sb.Append("-WAP ");
					if ((int)myContact._statuType == 400) 
					{
						sb.Append(StringTable.MainForm.miOwnerStatusOnline);
					}
					else if ((int)myContact._statuType == 600) 
					{
						sb.Append(StringTable.MainForm.miOwnerStatusBusy);
					}
					else if (myContact._statuType == StatusType.Away)
					{
						sb.Append(StringTable.MainForm.miOwnerStatusAway);
					}
				}
				else
				{
					// This branch covers other device types. An offline contact that accepts or
					// has a pending SMS setting is marked SMS-online, and a mobile buddy gets the
					// mobile-buddy text. An offline contact that denies SMS is marked offline, and
					// in any other case the node text is just the name.
					if ((myContact._statuType == StatusType.Offline || (int)myContact._statuType == -1)
						&& (myContact.AcceptSMS == RelationStatus.Confirmed || myContact.AcceptSMS == RelationStatus.Pending))
					{
						sb.Append("-" + StringTable.CommonClass.Sms_Online);
					}
					else if (myContact._friendsType == FriendsType.Mobilebuddy)
					{
						sb.Append("-" + StringTable.CommonClass.TreeView_Group_Node_Mobile_Buddy_Text);
					}
					else if (myContact._statuType == StatusType.Offline || (int)myContact._statuType == -1)
					{
						if (myContact.AcceptSMS == RelationStatus.Deny)
						{
							sb.Append("-" + StringTable.CommonClass.TreeView_Group_Node_Offline_Text);
						}
					}
				}

				node.Text = sb.ToString();
			}
			return node;
		}
		#endregion

		#region 事件部分

		#region 窗口操作事件
		private void MultiOperatorFrm_Load(object sender, EventArgs e)
		{
			this.InitTreeView();
		}
		
		/// <summary>
		/// 截取窗体关闭行为。没有确认按钮的情况下做确认操作
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MultiOperatorFrm_Closing(object sender, CancelEventArgs e)
		{
			// While connecting, DialogResult is left untouched.
			if (MainFormControlManager.IsConnecting)
                return;

			// A close that came from neither menu item, such as the control box, counts as OK, so
			// the caller uses whatever is checked.
			if(!this._IsConfirmOperator && !MainFormControlManager.IsConnecting)
			{
				this.DialogResult = DialogResult.OK;
			}
		}
		#endregion

		#region 菜单事件
		private void miOk_Click(object sender, EventArgs e)
		{
			// OK is refused until at least one contact is checked, and the dialog stays open.
			if(!this.tvMultiOperatorIsCheck())
			{
				MessageBox.Show("请选择至少一个联系人！", StringTable.MessageBox.InfoCaption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
			}
			else
			{
				// Setting this flag stops the Closing handler from overriding the result.
				_IsConfirmOperator = true;
				this.DialogResult =DialogResult.OK;
			}
		}

		private void miCancel_Click(object sender, EventArgs e)
		{
            // The flag also matters here, because without it the Closing handler would turn this
            // Cancel into OK.
            _IsConfirmOperator = true;
            this.DialogResult = DialogResult.Cancel;
		}
		#endregion

		#region treeview事件
		/// <summary>
		/// Only group nodes that have children are examined. Such a group counts if it is checked
		/// or if any of its direct children is checked, so an empty group never satisfies the
		/// check.
		/// </summary>
		private bool tvMultiOperatorIsCheck()
		{
			if(this.tvMultiOperator.Nodes.Count>0)
			{
				foreach (TreeNode groupNode in this.tvMultiOperator.Nodes) 
				{
					if(groupNode.Nodes != null && groupNode.Nodes.Count>0)
					{
						if(groupNode.Checked)
						{
							return true;
						}
						else
						{
							foreach(TreeNode node in groupNode.Nodes)
							{
								if(node.Checked)
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Only mouse or Enter actions are handled. Check marks set in code re-raise AfterCheck
		/// with another action and are ignored, which prevents recursion.
		/// </summary>
		private void tvMultiOperator_AfterCheck(object sender, TreeViewEventArgs e)
		{
			if(e.Action == TreeViewAction.ByMouse)
			{				
				Contact c = e.Node.Tag as Contact;
				if (e.Node.Checked)
				{
					if(c._friendsType == FriendsType.Group)
					{
						if(this._selectedUris == null)
						{
							this._selectedUris = new ArrayList();
						}
						// At the cap, checking a group that has children shows a warning and
						// unchecks it. A checked group with no children stays checked and adds
						// nothing.
						if(this._selectedUris.Count>=this._maxSelectedCount)
						{
							if (e.Node.Nodes.Count>0)
							{
								MessageBox.Show(GetPromtpMessage(), StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
								e.Node.Checked = false;
							}							
						}
						else
						{
							// Children are added until the cap is hit. For example, with a cap of
							// 8, 6 URIs selected and a group of 5 new contacts, two are added and
							// checked, a warning shows, and the other three stay unchecked while
							// the group itself remains checked.
							foreach(TreeNode node in e.Node.Nodes)
							{
								Contact childc = node.Tag as Contact;
								if (childc == null)
								    continue;
								if(!this._selectedUris.Contains(childc._Uri))
								{
									this._selectedUris.Add(childc._Uri);
								}
								// Children are checked one by one here, without the URI sync.
								// Copies of the same contact in other groups are not marked.
								node.Checked=true;
								if(this._selectedUris.Count>=this._maxSelectedCount)
								{
									MessageBox.Show(GetPromtpMessage(), StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
									return;
								}
							}
						}
					}
					else
					{
						if(this._selectedUris != null)
						{
							// A single contact at the cap shows a warning and is unchecked again.
							if(this._selectedUris.Count>=this._maxSelectedCount)
							{
								MessageBox.Show(GetPromtpMessage(), StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
								e.Node.Checked = false;
							}
							else
							{
								if(!this._selectedUris.Contains(c._Uri))
								{
									this._selectedUris.Add(c._Uri);
								}
								// Every other node with this URI, in any group, is checked as
								// well. Groups whose children are now all checked get checked too.
								this.NodesCirculator(c._Uri, true);
							}
						}
						else
						{
							// This is the first selection, so no cap check is made before adding.
							this._selectedUris = new ArrayList();
							this._selectedUris.Add(c._Uri);
							this.NodesCirculator(c._Uri, true);
						}
					}
				}
				else
				{
					if(c._friendsType == FriendsType.Group)
					{
						// Unchecking a group clears its children and removes their URIs. Copies of
						// those contacts in other groups keep their check marks.
						foreach(TreeNode node in e.Node.Nodes)
						{
							node.Checked = false;
							Contact childContact = node.Tag as Contact;
							if (childContact != null && this._selectedUris != null && this._selectedUris.Contains(childContact._Uri))
							{
								this._selectedUris.Remove(childContact._Uri);
							}
						}
					}
					else
					{
						if(this._selectedUris==null)
							return;
						if (this._selectedUris.Contains(c._Uri))
						{
							this._selectedUris.Remove(c._Uri);
							this.NodesCirculator(c._Uri, false);
						}
						// An unchecked contact also clears its parent group's check mark, since
						// that group is no longer fully selected.
						e.Node.Parent.Checked = false;
					}
				}
			}
		}
		/// <summary>
		/// 节点选中状态同步
		/// </summary>
		/// <param name="uri"></param>
		/// <param name="isChecked"></param>
		private void NodesCirculator(string uri, bool isChecked)
		{
			// Looks for the URI both among top-level nodes and under each group, because one
			// contact can have several nodes.
			foreach(TreeNode rootNode in this.tvMultiOperator.Nodes)
			{
				Contact rootNodeContact = rootNode.Tag as Contact;
				if (rootNodeContact != null && rootNodeContact._Uri == uri)
					rootNode.Checked = isChecked;

                if (rootNode.Nodes != null && rootNode.Nodes.Count > 0)
                {
                    ChildNodeCirculator(rootNode, uri, isChecked);
                }
			}
		}

		/// <summary>
		/// 分组下节点选中状态同步
		/// </summary>
		/// <param name="rootNode"></param>
		/// <param name="uri"></param>
		/// <param name="isChecked"></param>
		private void ChildNodeCirculator(TreeNode rootNode, string uri, bool isChecked)
		{
			foreach(TreeNode childNode in rootNode.Nodes)
			{
				Contact childNodeContact = childNode.Tag as Contact;
				if (childNodeContact != null && childNodeContact._Uri == uri)
				{
					childNode.Checked = isChecked;
					// Recomputes the group's check from its children after each matching child
					// changes.
					SetGroupNodeChecked(rootNode);
				}
			}
		}

		/// <summary>
		/// 获取群发提示
		/// </summary>
		/// <returns></returns>
		private string GetPromtpMessage()
		{
			// Group and Invite share the group-message wording. Every variant includes the current
			// cap.
			if (this._multiOperatorType == MultiOperatorType.IVR)
			{
				return string.Format(StringTable.CommonClass.IVR_Participants_Max_Text, this._maxSelectedCount);
			}
			else if(this._multiOperatorType == MultiOperatorType.Sms)
			{
				return string.Format(StringTable.CommonClass.Send_Sms_Max_Participants_Text, this._maxSelectedCount);
			}
			else
			{
				return string.Format(StringTable.CommonClass.Group_Message_Max_Count_String, this._maxSelectedCount);
			}
		}

		/// <summary>
		/// 分组节点的选中处理
		/// </summary>
		/// <param name="groupNode"></param>
		private void SetGroupNodeChecked(TreeNode groupNode)
		{
			// A group becomes checked only when every child is checked. Groups with no children
			// are left as they are.
			if(groupNode == null)
				return;
			if(groupNode.Nodes.Count == 0)
				return;
			foreach(TreeNode childNode in groupNode.Nodes)
			{
				if (!childNode.Checked)
				{
					groupNode.Checked = false;
					return;
				}
			}
			groupNode.Checked = true;
		}
		#endregion

		#endregion		

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Keeps the tree and the base container panel the same size as the form.
            this.tvMultiOperator.Size = this.Size;
            this.pnlContainerPanel.Size = this.Size;
        }

        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();

            // OK is disabled while reconnecting, so a selection cannot be confirmed during that
            // time.
            this.AddDisableMenuitems(new MenuItem[] { this.miOk });
        }

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();

            // After a successful reconnect, the base class's re-activation is called to bring back
            // the menu items.
            this.ReActivateMenuItem();
        }
	}
}
