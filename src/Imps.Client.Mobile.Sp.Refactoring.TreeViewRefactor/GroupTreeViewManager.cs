/*
 * Manages the group tree view and the groups menu. It builds the tree from the loaded groups, adds
 * a joined group, removes a deleted one, and keeps the menu items enabled or disabled to match the
 * tree. Every menu change goes through SetPGGroupMenuEnabled. That method reads the tree's group
 * count and selected node, and addresses menu items purely by position: item 0 at the top level
 * and items 0 to 4 of submenu 1. InitGroupTreeView must run first, because it hooks the
 * draw-completed and item-count events that keep the menu in sync afterwards. While
 * MainFormControlManager.IsConnecting is true, menu updates are skipped.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Specialized;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Sp.Managers;
using Imps.Client.Mobile.Util;

namespace Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor
{
	public class GroupTreeViewManager
	{
		public GroupTreeViewManager()
		{
		}

		public static void InitGroupTreeView(PGGroupEventArgs e)
		{
			// With no event data or no groups, only the empty-list tip is set and the tree is left
			// as it was.
			if(e == null || e.PGGroupArr.Count == 0)
			{
                SetTreeViewDefaultTipInfo(MainFormControlManager.GetPGGroupTreeView);
				return;
			}

			//当分组类型更改时，初始化原来存在的分组项节点
			ClearTreeViewNodes(MainFormControlManager.GetPGGroupTreeView);
			TreeNodesManager.InitTreeViewGroupNode(MainFormControlManager.GetPGGroupTreeView, false);

            // The order matters: the nodes are built, then the group message config file is read,
            // then chat sessions are started for those groups, and only then are the menus enabled
            // and the tree refreshed.
            PGGroupsManager._ReadGroupMessageConfigFile();
			//开始初始化回话
			PGGroupChatSessionManager.InitManager();
			//设置现实菜单
			SetPGGroupMenuEnabled(true);
			RefreshTreeView(MainFormControlManager.GetPGGroupTreeView);

            // Each handler is removed before it is added, so calling InitGroupTreeView again does
            // not attach the same static handler twice and fire it twice per event.
            MainFormControlManager.GetPGGroupTreeView.DrawCompleted -= new EventHandler(tvExPGGroupInfo_DrawCompleted);
            MainFormControlManager.GetPGGroupTreeView.DrawCompleted += new EventHandler(tvExPGGroupInfo_DrawCompleted);
            MainFormControlManager.GetPGGroupTreeView.TreeeViewItemCountChanged -= new EventHandler(OnTreeViewItemCountChange);
            MainFormControlManager.GetPGGroupTreeView.TreeeViewItemCountChanged += new EventHandler(OnTreeViewItemCountChange);
		}

        private static void RefreshTreeView(TreeViewEx tvExGroupInfo)
        {
            if (tvExGroupInfo != null)
                tvExGroupInfo.Refresh();
        }

        private static void ClearTreeViewNodes(TreeViewEx tvExGroupInfo)
        {
            if (tvExGroupInfo.TreeNodes.Count != 0)
                tvExGroupInfo.TreeNodes.Clear();
        }

		private static void OnTreeViewItemCountChange(object obj, EventArgs args)
		{
		    // Item-count changes during connecting are ignored, and otherwise the menu follows
		    // whether the tree holds any group.
		    if(MainFormControlManager.IsConnecting)
		        return;
            if (MainFormControlManager.GetPGGroupTreeView.CountGroup > 0)
                SetPGGroupMenuEnabled(true);
            else
                SetPGGroupMenuEnabled(false);
		}

		private static void SetPGGroupMenuEnabled(bool bIsShow)
		{
            // Menu state is worked out from the tree's CountGroup and the selected node.
            if (MainFormControlManager.IsConnecting)
                return;
			// With at least one group, submenu items 0 to 4 are all enabled first. The selected
			// node then narrows this down.
			if(MainFormControlManager.GetPGGroupTreeView.CountGroup > 0)
			{
                MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[0].Enabled = true;
                MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[1].Enabled = true;
                MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[2].Enabled = true;
			    MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[3].Enabled = true;
			    MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[4].Enabled = true;
				TreeNodeEx treeNode = MainFormControlManager.GetPGGroupTreeView.SelectedNode;
				if(treeNode != null)
				{
					// For an authorised group, top item 0 is enabled. Its text, and the text of
					// submenu item 1, depend on IsInceptOrNoIncept. When messages are not being
					// received, submenu item 0 is disabled and the labels switch to receive and
					// unshield.
					if(treeNode.Contact._relation_status == RelationStatus.BeAuthorized)
					{
                        MainFormControlManager.GetGroupsMainMenu.MenuItems[0].Enabled = true;
                        MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[1].Enabled = true;
                        PGGroup pgGroup = PGGroupsManager.GetPGGroupByUri(treeNode.Contact._Uri);
						if(pgGroup != null)
						{
							if(pgGroup.IsInceptOrNoIncept)
							{
                                MainFormControlManager.GetGroupsMainMenu.MenuItems[0].Text = Mobile.Utility.StringTable.StringTable.S_OpenGroupMenuText;
                                MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[1].Text = Mobile.Utility.StringTable.StringTable.S_ShieldingGroupMessageMenuText;
							}
							else
							{
								MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[0].Enabled = false;
								MainFormControlManager.GetGroupsMainMenu.MenuItems[0].Text = Mobile.Utility.StringTable.StringTable.S_ReceiveMessageMenuText;
                                MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[1].Text = Mobile.Utility.StringTable.StringTable.S_UnShieldingGroupMessageMenuText;
							}
						}
					}
					else
					{
                        // For a selected group the user is not authorised in, top item 0 and
                        // submenu items 0 and 1 are disabled.
                        MainFormControlManager.GetGroupsMainMenu.MenuItems[0].Enabled = false;
                        MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[0].Enabled = false;
                        MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[1].Enabled = false;
					}
				}
			}
			else
			{
                // With no groups, every item is disabled except submenu item 2.
                MainFormControlManager.GetGroupsMainMenu.MenuItems[0].Enabled = false;
                MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[0].Enabled = false;
                MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[1].Enabled = false;
                MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[2].Enabled = true;
			    MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[3].Enabled = false;
			    MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[4].Enabled = false;
			}
		}

		private static void SetTreeViewDefaultTipInfo(TreeViewEx tvExGroupInfo)
		{
			// The tip text is looked up by key and set only when the user is online. When offline,
			// the previous tip stays.
			if(Common._loginStatu == Mobile.Util.LoginModel.Online)
				tvExGroupInfo.NoContactTipString = Mobile.Utility.ToolsUtility.GetErrorDescription("PGGroupNoContactTipString");
		}

        //添加群组
        public static void AddPGGroup(HybridDictionary pgGroupArr)
        {
            // Only the first entry of the dictionary is processed. The refresh and the menu update
            // run before that entry is handled.
            IDictionaryEnumerator enumerator = pgGroupArr.GetEnumerator();
            if (enumerator.MoveNext())
            {
                RefreshTreeView(MainFormControlManager.GetPGGroupTreeView);
                SetPGGroupMenuEnabled(true);

                FormGroupSearchResult gsFrom = ShowFormManager.CheckUpShowedForm(FormGroupSearchResult.GetKeyToString()) as FormGroupSearchResult;
                // The group is given the default portrait as its thumbnail before it is checked
                // against the groups already stored.
                PGGroup pGroup = enumerator.Value as PGGroup;
                pGroup.ThumbNail = new System.Drawing.Bitmap(CommonManager.GetPGGroupDefaultPortrait);
                PGGroup pGroupTemp = PGGroupManager._PGGroup.GetPGGroup(pGroup.Uri);
                // For a group that is already known, the node is updated only when its
                // subscription is approved, and the search form, if it is open, gets the join
                // result.
                if (pGroupTemp != null)
                {
                    if (pGroupTemp.SubscriptionStatus == PGGroupSubscriptionStatus.Approved)
                                TreeNodesManager.UpdateGroupTreeNodeInfoByApplyResult(pGroup);

                    if (gsFrom != null)
                        gsFrom.JoinPGGroupResult(pGroup.ValidateType);
                }
                else
                {
                    // For a new group, it is stored, given a node and reported to the search form.
                    // A chat session is opened right away only when joining needs no validation.
                    PGGroupManager._PGGroup.AddPGGroup(pGroup);

                    TreeNodeEx treeNode = TreeNodesManager.CreatePGGroupNode(pGroup);
                    MainFormControlManager.GetPGGroupTreeView.TreeNodes.Add(treeNode);
                    if (gsFrom != null)
                        gsFrom.JoinPGGroupResult(pGroup.ValidateType);

                    if (pGroup.ValidateType == PGGroupValidateType.HaveNoValidateToNeed)
                        PGGroupChatSessionManager.AddPGGroupSession(pGroup.Uri);
                    SetPGGroupMenuEnabled(true);
                }
            }
        }

		//删除群组成功
		public static void DeleGroupSuccess(PGGroup groupInfo)
		{
			// Requests with a null group, a null URI or an empty URI are ignored.
			if(groupInfo == null || groupInfo.Uri == null || groupInfo.Uri == "")
				return;

			foreach(TreeNodeEx treeNode in MainFormControlManager.GetPGGroupTreeView.TreeNodes)
			{
				// The first node with a matching URI is removed from the tree and from the group
				// store. The loop stops right after the removal, so the enumeration does not go on
				// over the changed collection.
				if(treeNode.Contact._Uri == groupInfo.Uri)
				{
					if(MainFormControlManager.GetPGGroupTreeView.TreeNodes.Contains(treeNode))
					{
						MainFormControlManager.GetPGGroupTreeView.TreeNodes.Remove(treeNode);
                        PGGroupManager._PGGroup.DelePGGroup(groupInfo.Uri);
						break;
					}
				}
			}

			RefreshTreeView(MainFormControlManager.GetPGGroupTreeView);
			// Once the store holds no groups, the menus are disabled and the empty-list tip is
			// set.
			if(PGGroupManager._PGGroup.GetPGGroupCount == 0)
			{
				SetPGGroupMenuEnabled(false);
				SetTreeViewDefaultTipInfo(MainFormControlManager.GetPGGroupTreeView);
			}
			SetPGGroupMenuEnabled(true);
		}

		//list绘制完成事件
		private static void tvExPGGroupInfo_DrawCompleted(Object obj, EventArgs args)
		{
			// After each redraw, the menu is enabled or disabled according to whether the tree has
			// any top-level nodes.
			if(MainFormControlManager.GetPGGroupTreeView.TreeNodes.Count == 0)
				SetPGGroupMenuEnabled(false);
			else
				SetPGGroupMenuEnabled(true);
		}

        public static void StatusChangeUpdateMenu()
        {
            // Resets top item 0 and submenu item 1 to their default open and shield labels,
            // enables submenu item 0, and saves the group message config file.
            MainFormControlManager.GetGroupsMainMenu.MenuItems[0].Text = Imps.Client.Mobile.Utility.StringTable.StringTable.S_OpenGroupMenuText;
            MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[1].Text = Imps.Client.Mobile.Utility.StringTable.StringTable.S_ShieldingGroupMessageMenuText;
            MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[0].Enabled = true;
            PGGroupsManager.SaveGroupMessageConfigFile();
        }
	}
}
