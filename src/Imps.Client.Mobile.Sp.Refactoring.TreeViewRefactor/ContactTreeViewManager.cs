/*
 * Keeps the contact tree view in step with the contact list: it rebuilds the whole tree and
 * applies single changes such as a contact moving between groups, a group being added, renamed or
 * deleted, or a new contact being added. Top-level nodes stand for groups, and their Contact._Uri
 * holds the group id. Buddy nodes sit under them, and the contact's _parentContactListId lists the
 * ids of its groups. The tree is laid out by customised groups, online status or client device, as
 * set in ToolsUtility._Configure._groupType. Each change method edits the tree returned by
 * MainFormControlManager.GetContactsTreeView in place and then calls
 * TreeNodesManager.RefreshTreeView.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Controls.OutputPanel;

namespace Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor
{
	public class ContactTreeViewManager
	{
        #region public methods
        public ContactTreeViewManager()
		{
		}
		
		/// <summary>
		/// 初始化联系人联系在treeview
		/// </summary>
		/// <param name="tvExContactInfo"></param>
		public static void InitTreeView(TreeViewEx tvExContactInfo, GroupType _groupingType)
		{
			// With no contact groups loaded, only the empty-list tip is set, and any nodes already
			// in the tree are not cleared.
			if(!CheckupContactListInfo())
			{
                SetTreeViewDefaultTipInfo(tvExContactInfo);
				return;
			}
			//当分组类型更改时，初始化原来存在的分组项节点
			TreeNodeEx exTreeNodes = TreeNodesManager.GetAddressListGroupNode();
			ClearTreeViewNodes(tvExContactInfo);
			if(_groupingType == GroupType.Customize)
				TreeNodesManager.InitTreeViewGroupNodeByContacts(tvExContactInfo, _groupingType);
			else if(_groupingType == GroupType.OnlineStatus)
				TreeNodesManager.InitTreeViewGroupNodeByStatus(tvExContactInfo, _groupingType);
			else
				TreeNodesManager.InitTreeViewGroupNodeByDevice(tvExContactInfo, _groupingType);//by device

			// The saved address-list node is re-attached collapsed, after the group nodes, so it
			// ends up last. It is only created from scratch when no such node existed.
			if(exTreeNodes != null)
			{
				tvExContactInfo.TreeNodes.Add(exTreeNodes);
				exTreeNodes.IsExpand = false;
			}
			else
				TreeNodesManager.InitAddressListNode(tvExContactInfo, _groupingType);

			// Display mode comes from configuration, and the refresh comes last so the tree is
			// drawn once, with the new nodes and mode.
			tvExContactInfo.TreeNodeShowMode = ToolsUtility._Configure.IsDisplayDoubleMode ? TreeNodeShowMode.Double : TreeNodeShowMode.Single;
			MenuItemsControlManager.SetDisplayImpresa();
            TreeNodesManager.RefreshTreeView(tvExContactInfo);
		}

		private static void ClearTreeViewNodes(TreeViewEx tvExContactInfo)
		{
			if(tvExContactInfo.TreeNodes.Count != 0)
				tvExContactInfo.TreeNodes.Clear();
		}

		/// <summary>
		/// 设置联系人treeview的默认提示消息
		/// </summary>
		/// <param name="tvExContactInfo"></param>
		private static void SetTreeViewDefaultTipInfo(TreeViewEx tvExContactInfo)
		{
			// The tip text depends on whether the user is logged in online. Invalidate forces a
			// repaint so the tip appears at once.
			if(Common._loginStatu == Mobile.Util.LoginModel.Online)
				tvExContactInfo.NoContactTipString = StringTable.CommonClass.Online_No_Buddy_Info_Msg;
			else
				tvExContactInfo.NoContactTipString = StringTable.CommonClass.Offline_No_Buddy_Info_Msg;
			
			tvExContactInfo.Invalidate();
		}

		/// <summary>
		/// 检查是否存在联系人联系人记录
		/// </summary>
		/// <returns></returns>
		private static bool CheckupContactListInfo()
		{
			// Reports false when the contact store is missing, or has no group list, or an empty
			// one. InitTreeView uses that result to show the tip instead of building nodes.
			if(ContactManager._Contacts == null || ContactManager._Contacts.GroupList == null || ContactManager._Contacts.GroupList.Count == 0)
				return false;

			return true;
		}

		/// <summary>
		/// 用于联系人移动到组
		/// </summary>
		/// <param name="ui">An contact which being moved</param>
		/// ///<param name="groupOperator">@see GroupsOperatorType</param>
		public static void ByddyMoveToGroup(UserInfo ui, GroupsOperatorType groupOperator)
		{
			// Nothing is done for a null user or contact, or when the contact tree has no nodes
			// yet.
			if(ui == null || ui.contact == null)
				return;
			if(!CheckupContactTreeViewNodes())
				return;
						
			ArrayList arrGroup = new ArrayList();
			// A contact with an empty parent id belongs to no group, so there is nothing to move
			// here. If the id holds only separators, the group list comes back empty and the
			// method also returns.
			if(ui.contact._parentContactListId != "")
			{
				arrGroup = GetGroupCollByParentId(ui.contact._parentContactListId);
				if(arrGroup.Count == 0)
					return;
			}
			else
				return;

			// The loop walks backwards because it may delete the node at index i, or remove group
			// node i itself, and going downward leaves the lower indices it has not reached yet
			// valid.
			for(int i=MainFormControlManager.GetContactsTreeView.TreeNodes.Count-1; i>=0; i--)
			{
				// Top-level nodes whose contact URI is "-1" are left untouched by a move.
				if(MainFormControlManager.GetContactsTreeView.TreeNodes[i].Contact._Uri == "-1")
				{
					continue;
				}

				// A top-level node for the contact itself is deleted, so the contact no longer
				// appears outside its groups.
				if(MainFormControlManager.GetContactsTreeView.TreeNodes[i].Contact._Uri == ui.contact._Uri)
				{ TreeNodesManager.DeleteBuddyNode(i); continue; }

				// Node i is one of the contact's target groups: a buddy node is added only when
				// the contact is not already under it, and the group's online count rises if the
				// contact is online.
				if(arrGroup.Contains(MainFormControlManager.GetContactsTreeView.TreeNodes[i].Contact._Uri))
				{
					if(TreeNodesManager.CheckupUserExistInGroupNode(i, ui.contact._Uri) != null)
					{		
						continue;
					}
					//不存在创建联系人子节点
					TreeNodeEx treeNodeUser = TreeNodesManager.CreateBuddyNode(ui.contact._Uri);
					if(TreeNodesManager.CheckupBuddyOnline(treeNodeUser.Contact))
						MainFormControlManager.GetContactsTreeView.TreeNodes[i].Contact._onlineCount++;
					MainFormControlManager.GetContactsTreeView.TreeNodes[i].TreeNodes.Add(treeNodeUser);
				}
				else
				{
					//移动到非当前组
					TreeNodeEx exTreeNode = TreeNodesManager.CheckupUserExistInGroupNode(i, ui.contact._Uri);
					if(exTreeNode != null)
					{
						if(TreeNodesManager.CheckupBuddyOnline(exTreeNode.Contact))
							MainFormControlManager.GetContactsTreeView.TreeNodes[i].Contact._onlineCount--;

						MainFormControlManager.GetContactsTreeView.TreeNodes[i].TreeNodes.Remove(exTreeNode);

						// The "not in group" node is dropped entirely once its last child has
						// moved out.
						if(MainFormControlManager.GetContactsTreeView.TreeNodes[i].Contact._Uri == ToolsUtility._NotInGroupIdentity && MainFormControlManager.GetContactsTreeView.TreeNodes[i].TreeNodes.Count == 0)
							MainFormControlManager.GetContactsTreeView.TreeNodes.Remove(MainFormControlManager.GetContactsTreeView.TreeNodes[i]);
					}
				}
			}
			TreeNodesManager.RefreshTreeView(MainFormControlManager.GetContactsTreeView);
		}

		/// <summary>
		/// 组成功添加后会走这个方法
		/// </summary>
		public static void AddGroup(GroupEx groupEx)
		{
			if(groupEx == null)
				return;

			// The new group node carries the group id as its URI, which is what later rename,
			// delete and move lookups match on. It is appended after the existing top-level nodes.
			TreeNodeEx treeNodeGroup = TreeNodesManager.CreateGroupNodeByContacts(groupEx._Group.name, FriendsType.Group, GroupType.Customize, groupEx._Group.id);
			MainFormControlManager.GetContactsTreeView.TreeNodes.Add(treeNodeGroup);
			TreeNodesManager.RefreshTreeView(MainFormControlManager.GetContactsTreeView);
		}
		/// <summary>
		/// 组成功修改后会走这个方法
		/// </summary>
		/// <param name="groupEx">GroupEx</param>
		public static void ModifyGroupName(GroupEx groupEx)
		{
			if(groupEx == null)
				return;

			// Only the first top-level node with a matching group id is renamed. UpdateContactInfo
			// lets the node pick up the new _locationName. The refresh runs even when no node
			// matched.
			foreach(TreeNodeEx tn in MainFormControlManager.GetContactsTreeView.TreeNodes)
			{
				if(tn.Contact._Uri == groupEx._Group.id)
				{
					tn.Contact._locationName = groupEx._Group.name;
					tn.UpdateContactInfo();
					break;
				}
			}
			TreeNodesManager.RefreshTreeView(MainFormControlManager.GetContactsTreeView);
		}
		/// <summary>
		/// 组成功删除后会走这个方法
		/// </summary>
		/// <param name="groupEx">GroupEx</param>
		public static void DeleteGroup(GroupEx groupEx)
		{
			if(groupEx == null)
				return;
			
			if(MainFormControlManager.GetContactsTreeView.TreeNodes.Count > 0)
			{
				// Removes the first top-level node whose URI equals the group id. The refresh
				// happens only when a node was found and removed.
				for(int i = MainFormControlManager.GetContactsTreeView.TreeNodes.Count-1; i>=0; i--)
				{
					if(groupEx._Group.id == MainFormControlManager.GetContactsTreeView.TreeNodes[i].Contact._Uri)
					{
						MainFormControlManager.GetContactsTreeView.RemoveTreeNode(MainFormControlManager.GetContactsTreeView.TreeNodes[i]);
						TreeNodesManager.RefreshTreeView(MainFormControlManager.GetContactsTreeView);
						break;
					}
				}
			}
		}

		/// <summary>
		/// 添加联系人成功后的刷新显示
		/// </summary>
		/// <param name="ui"></param>
		public static void AddContactSuccess(UserInfo ui)
		{
			if(ui == null)
				return;

			string strNickName = ui.contact.GetNickName;
			// Where the new contact goes depends on the configured grouping. The early returns
			// below, for a contact that is already present or a bucket that is not found, skip the
			// final refresh.
			if(ToolsUtility._Configure._groupType == GroupType.Customize)
			{
				//在联系人Node下添加用户
				if(ui.contact._parentContactListId != "")
				{
					ArrayList arrGroup = GetGroupCollByParentId(ui.contact._parentContactListId);
					if(arrGroup.Count == 0)
						return;

					// A buddy node is added under every top-level group node listed in the
					// contact's parent ids. A hidden group is made visible so the new contact
					// shows. If the contact already exists under any one of these groups, the
					// method returns at once.
					for(int i=MainFormControlManager.GetContactsTreeView.TreeNodes.Count-1; i>=0; i--)
					{
						if(arrGroup.Contains(MainFormControlManager.GetContactsTreeView.TreeNodes[i].Contact._Uri))
						{
							if(TreeNodesManager.CheckupUserExistInGroupNode(i, ui.contact._Uri) != null)
							{		
								return;
							}
							//不存在创建联系人子节点
							TreeNodeEx treeNodeUser = TreeNodesManager.CreateBuddyNode(ui.contact);
							MainFormControlManager.GetContactsTreeView.TreeNodes[i].TreeNodes.Add(treeNodeUser);
							if(!MainFormControlManager.GetContactsTreeView.TreeNodes[i].Visible)
								MainFormControlManager.GetContactsTreeView.TreeNodes[i].Visible = true;
						}
					}
				}
				else
					TreeNodesManager.CreateUnGroupingNode(MainFormControlManager.GetContactsTreeView, ui.contact);
			}
			else if(ToolsUtility._Configure._groupType == GroupType.ClientDevice)
			{
				//in such condition, just find group node, and create child node of the tree node
				UILoginDeviceType uidt = TreeNodesManager.GetUIDeviceType(ui.contact);
				// In device mode, the bucket node is found by its title text, and a buddy node is
				// added only if no node with the same URI is already under it.
				TreeNodeEx tn = GetNodeTyDeviceType(MainFormControlManager.GetContactsTreeView, uidt);//find the treenode
				if(tn!=null)
				{
					TreeNodeEx node = TreeNodesManager.GetNodeByUri(ui.contact._Uri, tn);
					if(node == null)
						tn.TreeNodes.Add(TreeNodesManager.CreateBuddyNode(ui.contact));
					else
						return;
				}
				else//group node not found
					return;
			}
			else
			{//按照在线状态分组
				TreeNodeEx tn = null;
				// In status mode, an offline contact goes to the Offline bucket and an SMS contact
				// goes to the NotOnline bucket. Any other contact goes to the NotAppearMe bucket.
				if(TreeViewPresenceChangeManager.IsOfflineStatus(ui.contact, true))
					tn = TreeViewPresenceChangeManager.GetTreeViewStatusChangeManagerInstance().GetNodeByStatus(MainFormControlManager.GetContactsTreeView, StatusType.Offline);
				else if(TreeViewPresenceChangeManager.IsSmsStatus(ui, true))
					tn = TreeViewPresenceChangeManager.GetTreeViewStatusChangeManagerInstance().GetNodeByStatus(MainFormControlManager.GetContactsTreeView, StatusType.NotOnline);
				else
					tn = TreeViewPresenceChangeManager.GetTreeViewStatusChangeManagerInstance().GetNodeByStatus(MainFormControlManager.GetContactsTreeView, StatusType.NotAppearMe);

				if(tn != null)
				{
					TreeNodeEx node = TreeNodesManager.GetNodeByUri(ui.contact._Uri, tn);
					if(node == null)
						tn.TreeNodes.Add(TreeNodesManager.CreateBuddyNode(ui.contact));
					else
						return;
				}
				else
					return;
			}
			TreeNodesManager.RefreshTreeView(MainFormControlManager.GetContactsTreeView);
		}
		#endregion

		#region private methods
		/// <summary>
		/// Matches a top-level node by comparing its displayed nick name with the localised bucket
		/// titles from StringTable. Changing those strings changes which node is found, and when no
		/// title fits the requested type, null is returned.
		/// </summary>
		private static TreeNodeEx GetNodeTyDeviceType(TreeViewEx tvContactInfo, UILoginDeviceType type)
		{
			foreach(TreeNodeEx tn in tvContactInfo.TreeNodes)
			{
				if(tn.Contact.GetNickName == StringTable.CommonClass.TreeView_Group_Node_Pc_Text && type == UILoginDeviceType.PCNode)
					return tn;
				else if(tn.Contact.GetNickName == StringTable.CommonClass.TreeView_Group_Node_SmartPhone_Text && type == UILoginDeviceType.SmartPhoneNode)
					return tn;
				else if(tn.Contact.GetNickName == StringTable.CommonClass.TreeView_Group_Node_Wap_Text && type == UILoginDeviceType.WapNode)
					return tn;
				else if(tn.Contact.GetNickName == StringTable.CommonClass.TreeView_Group_Node_Sms_Text && type == UILoginDeviceType.SmsNode)
					return tn;
				else if(tn.Contact.GetNickName == StringTable.CommonClass.TreeView_Group_Node_Mobile_Buddy_Text && type == UILoginDeviceType.MobileBuddy)
					return tn;
				else if(tn.Contact.GetNickName == StringTable.CommonClass.TreeView_Group_Node_Offline_Text && type == UILoginDeviceType.OfflineNode)
					return tn;
			}
			return null;
		}

		/// <summary>
		/// True only when the contact tree exists and has at least one top-level node.
		/// </summary>
		private static bool CheckupContactTreeViewNodes()
		{
			if(MainFormControlManager.GetContactsTreeView == null || MainFormControlManager.GetContactsTreeView.TreeNodes == null || MainFormControlManager.GetContactsTreeView.TreeNodes.Count == 0)
				return false;

			return true;
		}

		/// <summary>
		/// Splits a space-separated list of group ids and drops empty entries. For example, "3  7"
		/// splits into "3", "" and "7", and the result is "3" and "7".
		/// </summary>
		private static ArrayList GetGroupCollByParentId(string parentId)
		{
			string[] strArrayGroupInfo = parentId.Split(' ');		
			ArrayList arrGroup = new ArrayList();
			if(strArrayGroupInfo.Length != 0)
			{
				for(int j=0; j<strArrayGroupInfo.Length; j++)
				{
					if(strArrayGroupInfo[j] != "" && strArrayGroupInfo[j] != null)
						arrGroup.Add(strArrayGroupInfo[j]);
				}
			}

			return arrGroup;
		}

		#endregion
	}
}
