/*
 * Decides whether each contact-list menu item is enabled from three things: the connection state,
 * the global group-display setting, and the kind and relation status of the selected contact. It
 * sets MenuItem.Enabled in place, and in one case the item's Text. Each public Set… method takes
 * the Contact from the selected tree node and the item to update, then walks an if/else chain
 * where the first matching rule wins. Every Set… method except SetMiSendMsgEnable tests
 * MainFormControlManager.IsConnecting first, so while connecting those items are disabled. Private
 * predicates classify the contact by _friendsType. IsDisplayByGroup, GetFocusGroupName and
 * CheckupMaxGroupCount read shared static configuration, tree selection and group counts rather
 * than parameters.
 */
using System;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;


using Imps.Client.IMCore;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    public class ContactsMenuLeftMenuItemOperator
    {
        #region public method

        /// <summary>
        /// The whole decision is delegated to MainFormManager's friend-type check; unlike the other
        /// setters, no connection test is made here.
        /// </summary>
        public static void SetMiSendMsgEnable(Contact treeViewTag, MenuItem miSendMsg)
        {
            miSendMsg.Enabled = MainFormManager.CheckupSessionPossibilityByFriendType(treeViewTag);
        }

        ///<summary>
        ///设置加好友菜单的可用性
        ///</summary>
        public static void SetAddBuddyEnable(MenuItem miAddBuddy)
        {
            if (MainFormControlManager.IsConnecting)
                miAddBuddy.Enabled = false;
            else
                miAddBuddy.Enabled = true;
        }

        /// <summary>
        /// Only one case is explicitly allowed: a non-group BuddyFriend whose relation status is
        /// Friend_Alert. For example, a BuddyFriend with Friend_Pending is disabled, and
        /// MobileFriend, ChatFriend and BlackFriend are disabled whatever their status. Any type
        /// not named in the third test falls through to enabled.
        /// </summary>
        public static void SetBuddyAuthEnable(Contact treeViewTag, MenuItem miBuddyManageAuth)
        {
            if (MainFormControlManager.IsConnecting)
            {
                miBuddyManageAuth.Enabled = false;
            }
            else if (IsGroupNodeSelected(treeViewTag))
            {
                miBuddyManageAuth.Enabled = false;
            }
            else if (treeViewTag._friendsType == FriendsType.MobileFriend || treeViewTag._friendsType == FriendsType.ChatFriend || treeViewTag._friendsType == FriendsType.BlackFriend ||
                (treeViewTag._friendsType == FriendsType.BuddyFriend && treeViewTag._relation_status != RelationStatus.Friend_Alert))
            {
                miBuddyManageAuth.Enabled = false;
            }
            else
            {
                miBuddyManageAuth.Enabled = true;
            }
        }
        /// <summary>
        /// 设置加入黑名单菜单的可用性
        /// </summary>
        public static void SetAddBlackListEnable(Contact treeViewTag, MenuItem miBuddyManageAddBlackList)
        {
            if (MainFormControlManager.IsConnecting)
            {
                miBuddyManageAddBlackList.Enabled = false;
            }
            else if (IsGroupNodeSelected(treeViewTag))
            {
                miBuddyManageAddBlackList.Enabled = false;
            }
            else
            {
                miBuddyManageAddBlackList.Enabled = true;
                // Enabled for every non-group contact; only the caption changes, showing the
                // move-out text for a contact already of BlackFriend type and the add text
                // otherwise.
                if (treeViewTag._friendsType == FriendsType.BlackFriend)
                    miBuddyManageAddBlackList.Text = StringTable.LeftMenu.MoveBlackList;
                else
                    miBuddyManageAddBlackList.Text = StringTable.LeftMenu.AddBlackList;

            }
        }
        /// <summary>
        /// 设置转入分组菜单的可用性
        /// </summary>
        public static void SetMoveToGroupEnable(Contact treeViewTag, MenuItem miBuddyManageMove, bool isLocationSearching)
        {
            // Rules apply in order: connecting, a group node, a chat friend, ContactsManager
            // reporting the last group, or an ungrouped display each disable the item.
            if (MainFormControlManager.IsConnecting)
                miBuddyManageMove.Enabled = false;
            else if (IsGroupNodeSelected(treeViewTag))
                miBuddyManageMove.Enabled = false;
            else if (IsChatFriend(treeViewTag))
                miBuddyManageMove.Enabled = false;
            else if (ContactsManager.CheckGroupLastOne())
                miBuddyManageMove.Enabled = false;
            else if (!IsDisplayByGroup())
                miBuddyManageMove.Enabled = false;
            else
                miBuddyManageMove.Enabled = true;
        }
        /// <summary>
        /// 设置复制到分组菜单的可用性
        /// </summary>
        public static void SetCopyToGroupEnable(Contact treeViewTag, MenuItem miBuddyManageCopy, bool isLocationSearching)
        {

            // Same chain as SetMoveToGroupEnable plus one extra rule: a contact whose
            // _parentContactListId is the empty string cannot be copied.
            if (MainFormControlManager.IsConnecting)
                miBuddyManageCopy.Enabled = false;
            else if (IsGroupNodeSelected(treeViewTag))
                miBuddyManageCopy.Enabled = false;
            else if (IsChatFriend(treeViewTag))
                miBuddyManageCopy.Enabled = false;
            else if (treeViewTag._parentContactListId == "")
                miBuddyManageCopy.Enabled = false;
            else if (ContactsManager.CheckGroupLastOne())
                miBuddyManageCopy.Enabled = false;
            else if (!IsDisplayByGroup())
                miBuddyManageCopy.Enabled = false;
            else
                miBuddyManageCopy.Enabled = true;

        }
        /// <summary>
        /// 设置从分组中删除菜单的可用性
        /// </summary>
        public static void SetDeleteFromGroupEnable(Contact treeViewTag, MenuItem miBuddyManageRemoveFromGroup, bool isLocationSearching)
        {
            // Unlike move and copy, an active location search also disables this item. In
            // MultiGroup mode, MenuManager makes the final call based on the contact's group
            // count; every other group type disables it.
            if (MainFormControlManager.IsConnecting || isLocationSearching)
                miBuddyManageRemoveFromGroup.Enabled = false;
            else if (IsGroupNodeSelected(treeViewTag))
                miBuddyManageRemoveFromGroup.Enabled = false;
            else if (IsChatFriend(treeViewTag))
                miBuddyManageRemoveFromGroup.Enabled = false;
            else if (ToolsUtility._Configure._groupType == GroupType.MultiGroup)
                MenuManager.SetDeleteFormGroupMIEnableByGroupNumber(treeViewTag, miBuddyManageRemoveFromGroup);
            else
                miBuddyManageRemoveFromGroup.Enabled = false;
        }
        /// <summary>
        /// 设置删除好友菜单的可用性
        /// </summary>
        public static void SetDeleteBuddyEnable(Contact treeViewTag, MenuItem miBuddyManageDelete)
        {
            if (MainFormControlManager.IsConnecting)
                miBuddyManageDelete.Enabled = false;
            else if (IsGroupNodeSelected(treeViewTag))
                miBuddyManageDelete.Enabled = false;
            else
                miBuddyManageDelete.Enabled = true;
        }
        /// <summary>
        /// 设置邀请注册飞信菜单的可用性
        /// </summary>
        public static void SetInviteRegisterFetionEnable(Contact treeViewTag, MenuItem miBuddyManageInviteRegisterFetion)
        {
            if (MainFormControlManager.IsConnecting)
                miBuddyManageInviteRegisterFetion.Enabled = false;
            else if (IsMobileFriend(treeViewTag))
                miBuddyManageInviteRegisterFetion.Enabled = true;
            else
                miBuddyManageInviteRegisterFetion.Enabled = false;
        }
        /// <summary>
        /// 设置继续添加好友菜单的可用性
        /// </summary>
        public static void SetContinueAddBuddyEnable(Contact treeViewTag, MenuItem miBuddyManageAddBuddy)
        {
            // Chat friends can always be added. Buddy and mobile friends qualify only while their
            // relation is Friend_None or Friend_Pending, so a BuddyFriend with Friend_Alert is
            // disabled.
            if (MainFormControlManager.IsConnecting)
                miBuddyManageAddBuddy.Enabled = false;
            else if (IsChatFriend(treeViewTag))
                miBuddyManageAddBuddy.Enabled = true;
            else
            {
                if ((treeViewTag._friendsType == FriendsType.BuddyFriend || treeViewTag._friendsType == FriendsType.MobileFriend) &&
                    (treeViewTag._relation_status == RelationStatus.Friend_None || treeViewTag._relation_status == RelationStatus.Friend_Pending))
                {
                    miBuddyManageAddBuddy.Enabled = true;
                }
                else
                {
                    miBuddyManageAddBuddy.Enabled = false;
                }
            }
        }
        /// <summary>
        /// 设置添加组菜单的可用性
        /// </summary>
        public static void SetAddGroupEnable(MenuItem miGroupManageAddGroup, bool isLocationgSearching)
        {
            if (MainFormControlManager.IsConnecting || isLocationgSearching)
                miGroupManageAddGroup.Enabled = false;
            else if (!IsDisplayByGroup())
                miGroupManageAddGroup.Enabled = false;
            else if (CheckupMaxGroupCount())
                miGroupManageAddGroup.Enabled = true;
            else
                miGroupManageAddGroup.Enabled = true;
        }
        /// <summary>
        /// 设置多选菜单的可用性
        /// </summary>
        public static void SetMultiOperator(MenuItem miMultiOperato)
        {
            if (MainFormControlManager.IsConnecting)
                miMultiOperato.Enabled = false;
            else if (!IsDisplayByGroup())
                miMultiOperato.Enabled = false;
            else
                miMultiOperato.Enabled = true;
        }
        //分组或分组内容别决定可用性
        static bool IsDisplayByGroup()
        {
            // NoGroup and MobileGroup count as not grouped; any other configured group type,
            // MultiGroup included, returns true.
            if (ToolsUtility._Configure._groupType == GroupType.NoGroup ||
            ToolsUtility._Configure._groupType == GroupType.MobileGroup)
                return false;
            return true;
        }


        /// <summary>
        /// 设置修改组菜单的可用性
        /// </summary>
        public static void SetRenameGroupEnable(Contact treeViewTag, MenuItem miGroupManageRenameGroup)
        {
            // Renaming is offered only on a BuddyGroup node, so chat, address-list and team-member
            // group nodes stay disabled.
            if (MainFormControlManager.IsConnecting)
                miGroupManageRenameGroup.Enabled = false;
            else if (!IsDisplayByGroup())
                miGroupManageRenameGroup.Enabled = false;
            else if (IsBuddyGroup(treeViewTag))
                miGroupManageRenameGroup.Enabled = true;
            else
                miGroupManageRenameGroup.Enabled = false;
        }
        /// <summary>
        /// 设置删除组菜单的可用性
        /// </summary>
        public static void SetDeleteGroupEnable(Contact treeViewTag, MenuItem miGroupManageDeleteGroup)
        {
            if (MainFormControlManager.IsConnecting)
                miGroupManageDeleteGroup.Enabled = false;
            else if (!IsDisplayByGroup())
                miGroupManageDeleteGroup.Enabled = false;
            else if (IsBuddyGroup(treeViewTag))
            {
                // Deletion also requires at least one other group to remain and the selected tree
                // node to have no child nodes. The child check reads the tree's current selection,
                // not treeViewTag, so callers must pass the tag of that same selected node.
                if (ContactsManager.CheckGroupLastOne())
                    miGroupManageDeleteGroup.Enabled = false;
                else if (MainFormControlManager.GetContactsTreeView.SelectedNode.TreeNodes.Count > 0)
                    miGroupManageDeleteGroup.Enabled = false;
                else
                    miGroupManageDeleteGroup.Enabled = true;
            }
            else
                miGroupManageDeleteGroup.Enabled = false;
        }
        /// <summary>
        /// 设置好友资料菜单的可用性
        /// </summary>
        public static void SetBuddyInfoEnable(Contact treeViewTag, MenuItem miBuddyInfo)
        {
            if (MainFormControlManager.IsConnecting)
                miBuddyInfo.Enabled = false;
            else if (IsGroupNodeSelected(treeViewTag))
                miBuddyInfo.Enabled = false;
            else
            {
                // Contact details are looked up by URI; when no details are found the item is
                // disabled.
                UserInfo u = ContactsManager.GetUserDetailsByUri(treeViewTag._Uri);
                if (u == null)
                    miBuddyInfo.Enabled = false;
                else
                    if (u.provsioning == RelationStatus.Friend_Pending)
                        miBuddyInfo.Enabled = true;
                    else
                        miBuddyInfo.Enabled = true;
            }
        }
        /// <summary>
        /// 设置修改备注信息菜单的可用性
        /// </summary>
        public static void SetLocationNameEnable(Contact treeViewTag, MenuItem miBuddyModifyLocationName, bool isLocationSearching)
        {
            // Besides the connection test, only group nodes and chat friends are excluded; an
            // active location search does not affect this item.
            if (MainFormControlManager.IsConnecting)
                miBuddyModifyLocationName.Enabled = false;
            else if (IsGroupNodeSelected(treeViewTag))
                miBuddyModifyLocationName.Enabled = false;
            else if (IsChatFriend(treeViewTag))
                miBuddyModifyLocationName.Enabled = false;
            else
                miBuddyModifyLocationName.Enabled = true;
        }
        /// <summary>
        /// 获取焦点分组名字
        /// </summary>
        public static string GetFocusGroupName()
        {
            // Returns the empty string when nothing is selected. A selected BuddyGroup yields its
            // own node text, and a buddy, mobile or blacklisted friend yields its parent node's
            // text. Any other kind, such as a chat friend, also yields the empty string.
            string groupName = string.Empty;

            if (MainFormControlManager.GetContactsTreeView.SelectedNode == null)
                return String.Empty;

            if (MainFormControlManager.GetContactsTreeView.SelectedNode.Contact._friendsType == FriendsType.BuddyGroup)
                groupName = MainFormControlManager.SelectedTreeNode.Text;
            else if (MainFormControlManager.SelectedTreeNode.Contact._friendsType == FriendsType.BuddyFriend ||
                     MainFormControlManager.SelectedTreeNode.Contact._friendsType == FriendsType.MobileFriend ||
                         MainFormControlManager.SelectedTreeNode.Contact._friendsType == FriendsType.BlackFriend)
                groupName = MainFormControlManager.SelectedTreeNode.Parent.Text;
            return groupName;
        }
        #endregion

        #region other type operation
        //是否选中的节点属于黑名单分组
        static bool IsBlackFriend(Contact treeViewTag)
        {
            if (treeViewTag._friendsType == FriendsType.BlackFriend)
                return true;
            return false;
        }
        //是否选中的节点属于移动好友分组
        static bool IsMobileFriend(Contact treeViewTag)
        {
            if (treeViewTag._friendsType == FriendsType.MobileFriend)
                return true;
            return false;
        }
        //是否选中的节点属于聊天好友分组
        static bool IsChatFriend(Contact treeViewTag)
        {
            if (treeViewTag._friendsType == FriendsType.ChatFriend)
                return true;
            return false;
        }

        static bool IsAddressListGroup(Contact tag)
        {
            if (tag._friendsType == FriendsType.AddressListGroup)
                return true;
            return false;
        }

        //是否选中的节点属于好友分组
        static bool IsBuddyGroup(Contact treeViewTag)
        {
            if (treeViewTag._friendsType == FriendsType.BuddyGroup)
                return true;
            return false;
        }
        //是否选中的节点属于聊天分组
        static bool IsChatFriendGroup(Contact treeViewTag)
        {
            if (treeViewTag._friendsType == FriendsType.ChatFriendGroup)
                return true;
            return false;
        }
        //是否为分组节点
        public static bool IsGroupNodeSelected(Contact treeViewTag)
        {
            // These four kinds count as group nodes; the setters use this to disable contact-only
            // actions on them.
            if (treeViewTag._friendsType == FriendsType.BuddyGroup ||
                treeViewTag._friendsType == FriendsType.ChatFriendGroup ||
                treeViewTag._friendsType == FriendsType.AddressListGroup ||
                treeViewTag._friendsType == FriendsType.TeamMemberGroup)
                return true;
            return false;
        }

        /// <summary>
        /// 检查最多新增分组数量
        /// </summary>
        public static bool CheckupMaxGroupCount()
        {
            // Every link in the chain must be non-null; if any is missing the method reports the
            // limit as not reached.
            if (ContactManager._Contacts != null
                && ContactManager._Contacts.GroupList != null
                && ToolsUtility._systemConfig != null
                && ToolsUtility._systemConfig.Parameters != null
                && ToolsUtility._systemConfig.Parameters.max_buddy_list != null)
            {
                int maxgroup = Convert.ToInt32(ToolsUtility._systemConfig.Parameters.max_buddy_list);
                // The limit counts the group list minus 2. For example, 12 groups against
                // max_buddy_list 10 gives 10 >= 10, so it returns true; 11 groups gives 9 and
                // returns false.
                if ((ContactManager._Contacts.GroupList.Count - 2) >= maxgroup)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion
    }

}
