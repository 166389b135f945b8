/*
 * Keeps the contacts tree in line with presence changes. PresenceChange first moves each changed
 * buddy to the group matching its state, but only when the tree is grouped by status or by device.
 * It then refreshes every node found for those URIs, recounts online buddies per group, and
 * redraws. The static Is*Status helpers decide between the offline, SMS and online groups, using
 * either the current or the previous status. A single instance is kept in a static field and
 * handed out by GetTreeViewStatusChangeManagerInstance.
 */
using System;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor;
using Imps.Client.Mobile.Utility;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp.Refactoring
{
    /// <summary>
    /// 联系人树（TreeViewEx）上的在线状态变化：刷新好友节点，按状态分组时在“在线/短信/离线”组之间移动好友，
    /// 重算各组的在线人数
    /// </summary>
    public class TreeViewPresenceChangeManager
    {
        #region 单例

        /// <summary>
        /// Created on the first request and reused for every later call.
        /// </summary>
        private static TreeViewPresenceChangeManager _treeViewPresenceChangeManager;

        private TreeViewPresenceChangeManager()
        {
        }

        public static TreeViewPresenceChangeManager GetTreeViewStatusChangeManagerInstance()
        {
            if (_treeViewPresenceChangeManager == null)
            {
                _treeViewPresenceChangeManager = new TreeViewPresenceChangeManager();
            }
            return _treeViewPresenceChangeManager;
        }

        #endregion

        #region 状态变化

        /// <summary>
        /// 这些好友的状态变了：按状态分组时移到对应的组，重算在线人数，重画
        /// </summary>
        public void PresenceChange(string[] uris)
        {
            // The tree is taken from MainFormControlManager. If there is no tree, or the URI array
            // is null, nothing happens.
            TreeViewEx treeView = MainFormControlManager.GetContactsTreeView;
            if (treeView == null || uris == null)
            {
                return;
            }
            // Group membership depends on state only in STATUS and DEVICE grouping. In any other
            // grouping the nodes are refreshed but not moved.
            if (treeView.GroupSortType == GroupSortType.STATUS || treeView.GroupSortType == GroupSortType.DEVICE)
            {
                foreach (string uri in uris)
                {
                    this.MoveBuddy(treeView, uri);
                }
            }
            // Each URI is looked up under every top-level group node, so every node found for it
            // gets UpdateContactInfo.
            foreach (TreeNodeEx groupNode in treeView.TreeNodes)
            {
                foreach (string uri in uris)
                {
                    TreeNodeEx buddyNode = TreeNodesManager.GetNodeByUri(uri, groupNode);
                    if (buddyNode != null)
                    {
                        buddyNode.UpdateContactInfo();
                    }
                }
            }
            // The recount runs after the moves, so the counts reflect the new group membership.
            RecountOnlineBuddies(treeView);
            TreeNodesManager.RefreshTreeView(treeView);
        }

        /// <summary>
        /// 好友的昵称、心情等资料变了：重画所有节点
        /// </summary>
        public void DetailInfoChange(TreeViewEx treeView)
        {
            if (treeView == null)
            {
                return;
            }
            foreach (TreeNodeEx groupNode in treeView.TreeNodes)
            {
                // Group nodes are refreshed too, not just the buddy nodes under them.
                groupNode.UpdateContactInfo();
                foreach (TreeNodeEx buddyNode in groupNode.TreeNodes)
                {
                    buddyNode.UpdateContactInfo();
                }
            }
            TreeNodesManager.RefreshTreeView(treeView);
        }

        /// <summary>
        /// 按状态分组时的组节点（在线、短信、离线），没有时为 null
        /// </summary>
        public TreeNodeEx GetNodeByStatus(TreeViewEx treeView, StatusType statusType)
        {
            // This returns null unless the tree is grouped by status, including when it is grouped
            // by device.
            if (treeView == null || treeView.GroupSortType != GroupSortType.STATUS)
            {
                return null;
            }
            foreach (TreeNodeEx node in treeView.TreeNodes)
            {
                // A status group is a node whose contact is a BuddyGroupContact with a matching
                // _statuType.
                if (node.Contact is BuddyGroupContact && node.Contact._statuType == statusType)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// 按状态或按设备分组时，把好友移到与他现在的状态（设备）相符的组
        /// </summary>
        private void MoveBuddy(TreeViewEx treeView, string uri)
        {
            Contact contact = ContactsManager.GetContactByUri(uri);
            if (contact == null)
            {
                return;
            }
            TreeNodeEx targetNode;
            // Device grouping uses the device group. Otherwise the checks run in a fixed order:
            // offline first, then SMS, then online as the fallback. For example, an Offline
            // contact that accepts SMS fails the offline check, passes the SMS check and goes to
            // the SMS group.
            if (treeView.GroupSortType == GroupSortType.DEVICE)
            {
                targetNode = GetNodeByDevice(treeView, TreeNodesManager.GetUIDeviceType(contact));
            }
            else if (IsOfflineStatus(contact, true))
            {
                targetNode = this.GetNodeByStatus(treeView, StatusType.Offline);
            }
            else if (IsSmsStatus(contact, true))
            {
                targetNode = this.GetNodeByStatus(treeView, StatusType.SMS);
            }
            else
            {
                targetNode = this.GetNodeByStatus(treeView, StatusType.Online);
            }
            // If the target group does not exist, the buddy stays where it is.
            if (targetNode == null)
            {
                return;
            }
            foreach (TreeNodeEx groupNode in treeView.TreeNodes)
            {
                // The buddy is removed from every other group node. Afterwards it sits only under
                // the target, which keeps an existing node or gets a new one added.
                if (groupNode != targetNode && groupNode.Contact is BuddyGroupContact)
                {
                    TreeNodesManager.DeleteBuddyFromRootNode(groupNode, uri);
                }
            }
            if (TreeNodesManager.GetNodeByUri(uri, targetNode) == null)
            {
                targetNode.TreeNodes.Add(TreeNodesManager.CreateBuddyNode(contact));
            }
        }

        /// <summary>
        /// 按设备分组时的组节点（组名即设备名）
        /// </summary>
        private static TreeNodeEx GetNodeByDevice(TreeViewEx treeView, UILoginDeviceType deviceType)
        {
            string groupName;
            switch (deviceType)
            {
                case UILoginDeviceType.PC:
                    groupName = StringTable.StringTable.CommonClass.TreeView_Group_Node_Pc_Text;
                    break;
                case UILoginDeviceType.SmartPhone:
                    groupName = StringTable.StringTable.CommonClass.TreeView_Group_Node_SmartPhone_Text;
                    break;
                case UILoginDeviceType.Wap:
                    groupName = StringTable.StringTable.CommonClass.TreeView_Group_Node_Wap_Text;
                    break;
                case UILoginDeviceType.Sms:
                    groupName = StringTable.StringTable.CommonClass.TreeView_Group_Node_Sms_Text;
                    break;
                case UILoginDeviceType.AddressList:
                    groupName = StringTable.StringTable.CommonClass.TreeView_Group_Node_Mobile_Buddy_Text;
                    break;
                // Any device type not listed maps to the offline group name.
                default:
                    groupName = StringTable.StringTable.CommonClass.TreeView_Group_Node_Offline_Text;
                    break;
            }
            foreach (TreeNodeEx node in treeView.TreeNodes)
            {
                // Device groups are matched by the group contact's nickname being equal to the
                // localized group name.
                if (node.Contact is BuddyGroupContact && node.Contact.GetNickName == groupName)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// 重算每个组的在线好友数
        /// </summary>
        private static void RecountOnlineBuddies(TreeViewEx treeView)
        {
            foreach (TreeNodeEx groupNode in treeView.TreeNodes)
            {
                if (!(groupNode.Contact is BuddyGroupContact))
                {
                    continue;
                }
                // A buddy is counted only if CheckupBuddyOnline says it is online and its relation
                // is Approved.
                int onlineCount = 0;
                foreach (TreeNodeEx buddyNode in groupNode.TreeNodes)
                {
                    Contact contact = buddyNode.Contact;
                    if (contact != null && TreeNodesManager.CheckupBuddyOnline(contact) && contact._relation_status == RelationStatus.Approved)
                    {
                        onlineCount++;
                    }
                }
                groupNode.Contact._onlineCount = onlineCount;
            }
        }

        #endregion

        #region 状态判断

        /// <summary>
        /// 离线但可以收短信的好友
        /// </summary>
        public static bool IsSmsStatus(Contact contact, bool isCurrentStatus)
        {
            if (contact == null)
            {
                return false;
            }
            // isCurrentStatus picks the current status, and false picks the previous one.
            StatusType status = isCurrentStatus ? contact._statuType : contact.PriviousStatusType;
            if (status != StatusType.Offline && status != StatusType.SMS)
            {
                return false;
            }
            // Among Offline or SMS contacts, those that accept SMS are SMS-status and the rest are
            // offline-status, so the two checks never both return true for the same contact.
            return IsAcceptSms(contact);
        }

        public static bool IsSmsStatus(UserInfo userInfo, bool isCurrentStatus)
        {
            if (userInfo == null)
            {
                return false;
            }
            return IsSmsStatus(userInfo.contact, isCurrentStatus);
        }

        /// <summary>
        /// 离线而且不能收短信
        /// </summary>
        public static bool IsOfflineStatus(Contact contact, bool isCurrentStatus)
        {
            if (contact == null)
            {
                // A null contact counts as offline here, while IsSmsStatus returns false for null.
                return true;
            }
            StatusType status = isCurrentStatus ? contact._statuType : contact.PriviousStatusType;
            if (status != StatusType.Offline && status != StatusType.SMS)
            {
                return false;
            }
            return !IsAcceptSms(contact);
        }

        /// <summary>
        /// 是好友，而且接收短信
        /// </summary>
        private static bool IsAcceptSms(Contact contact)
        {
            // SMS is accepted when AcceptSMS is Approved or NoApply and the relation itself is
            // Approved. For example, AcceptSMS NoApply with a pending relation gives false.
            return (contact.AcceptSMS == RelationStatus.Approved || contact.AcceptSMS == RelationStatus.NoApply)
                && contact._relation_status == RelationStatus.Approved;
        }

        #endregion
    }
}
