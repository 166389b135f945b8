/*
 * Builds and updates the grouped contact list shown in a DerivedContactsList, filling group nodes
 * from the shared ContactManager._Contacts group and user collections while holding their SyncRoot
 * locks. Three initializers split contacts by login device, by presence status, or by the user's
 * own groups; each sets GroupSortType and adds its groups between BeginUpdate and EndUpdate.
 * Helpers create group and contact nodes, choose MobileContactNode or DerivedContactNode by
 * contact type, and find or remove nodes by URI. Sorting is deferred: RefreshTreeView(list) only
 * raises a static flag, and a background loop started on its first call checks that flag every ten
 * seconds and runs the sort on invokeControl's thread.
 */
namespace Imps.Client.Mobile.Sp.Refactoring.ContactListRefactor
{
    using System;
    using System.Collections;
    using System.Windows.Forms;
    using Imps.Client.IMCore;
    using Imps.Client.Mobile.Controls;
    using Imps.Client.Mobile.ControlsEx;
    using Imps.Client.Mobile.Sp.CoreInterface;
    using Imps.Client.Mobile.Util.CommonUtil;
    using Imps.Client.Mobile.Utility;
    using Imps.Client.Mobile.Utility.StringTable;
    using System.Collections.Specialized;

    /// <summary>
    /// Every member that does work is static and the constructor is empty, so all state lives in
    /// static fields shared by every caller and thread.
    /// </summary>
    public class ContactListItemManager
    {
        /// <summary>
        /// Set true at the start of InitTreeViewGroupNodeByContacts and false after the first group
        /// is filled, so InitBuddyNodeByContact adds ungrouped contacts only during the first
        /// group's pass; without it each group's pass would add the same ungrouped contacts to the
        /// not-in-group node again.
        /// </summary>
        private static bool IsFirstLoopUserList;/*是否第一次循环遍历*/
        private static HybridDictionary addressListContactColl;
        
        #region 构造函数
        public ContactListItemManager() 
        {
            
        }
        #endregion 构造函数

        #region 初始化联系人列表Tab分组情况
        /// <summary>
        /// 设备方式初始化联系人列表Tab分组情况
        /// </summary>
        /// <param name="tvExContactInfo"></param>
        public static void InitTreeViewGroupNodeByDevice(DerivedContactsList tvExContactInfo, GroupType _groupingType)
        {
            // Six device groups are added in a fixed order: Pc, SmartPhone, Wap, Sms, MobileBuddy,
            // Offline. GetUIDeviceType returns exactly one of these values per contact, so each
            // contact appears in exactly one group.
            tvExContactInfo.BeginUpdate();
            // The sort type is set before any group is added.
            tvExContactInfo.GroupSortType = GroupSortType.Device;
            tvExContactInfo.AddGroup(CreateGroupNodeByDevice(StringTable.CommonClass.TreeView_Group_Node_Pc_Text, FriendsType.NormalBuddy, _groupingType, UILoginDeviceType.Pc,tvExContactInfo));
            tvExContactInfo.AddGroup(CreateGroupNodeByDevice(StringTable.CommonClass.TreeView_Group_Node_SmartPhone_Text, FriendsType.NormalBuddy, _groupingType, UILoginDeviceType.SmartPhone,tvExContactInfo));
            tvExContactInfo.AddGroup(CreateGroupNodeByDevice(StringTable.CommonClass.TreeView_Group_Node_Wap_Text, FriendsType.NormalBuddy, _groupingType, UILoginDeviceType.Wap,tvExContactInfo));
            tvExContactInfo.AddGroup(CreateGroupNodeByDevice(StringTable.CommonClass.TreeView_Group_Node_Sms_Text, FriendsType.NormalBuddy, _groupingType, UILoginDeviceType.Sms,tvExContactInfo));
            tvExContactInfo.AddGroup(CreateGroupNodeByDevice(StringTable.CommonClass.TreeView_Group_Node_Mobile_Buddy_Text, FriendsType.NormalBuddy, _groupingType, UILoginDeviceType.MobileBuddy,tvExContactInfo));
            tvExContactInfo.AddGroup(CreateGroupNodeByDevice(StringTable.CommonClass.TreeView_Group_Node_Offline_Text, FriendsType.NormalBuddy, _groupingType, UILoginDeviceType.Offline,tvExContactInfo));
            tvExContactInfo.EndUpdate();
        }

        /// <summary>
        /// 状态方式初始化联系人列表分组情况
        /// </summary>
        public static void InitTreeViewGroupNodeByStatus(DerivedContactsList tvExContactInfo, GroupType _groupingType)
        {
            tvExContactInfo.BeginUpdate();
            tvExContactInfo.GroupSortType = GroupSortType.Status;
            // GetBuddyStatu only returns Online, Sms or Offline, so these three groups together
            // cover every contact once.
            tvExContactInfo.AddGroup(CreateGroupNodeByStatus(StringTable.CommonClass.TreeView_Group_Node_Online_Text, FriendsType.NormalBuddy, _groupingType, StatusType.Online, tvExContactInfo));
            tvExContactInfo.AddGroup(CreateGroupNodeByStatus(StringTable.CommonClass.TreeView_Group_Node_Sms_Text, FriendsType.NormalBuddy, _groupingType, StatusType.Sms, tvExContactInfo));
            tvExContactInfo.AddGroup(CreateGroupNodeByStatus(StringTable.CommonClass.TreeView_Group_Node_Offline_Text, FriendsType.NormalBuddy, _groupingType, StatusType.Offline, tvExContactInfo));
            tvExContactInfo.EndUpdate();
        }
        #endregion

        /// <summary>
        /// Reads the selected contact from the search list when the parent tab page reports
        /// IsSearched, otherwise from this list. The list's Parent is expected to be a
        /// ContactTabPage.
        /// </summary>
        public static Contact getSelectContact(DerivedContactsList tvExContactInfo)
        {
            if ((tvExContactInfo.Parent as ContactTabPage).IsSearched == false)
            {
                // Whether the selected index is a group decides whether the selected item is cast
                // to a group node or to a contact node; both expose the Contact through their
                // contact field.
                bool IsGroupSelect = ((ContactsList)tvExContactInfo).GetSelectedIndex().IsGroup();
                if (IsGroupSelect == true)
                {
                    return ((DerivedGroupNode)((ContactsList)tvExContactInfo).GetSelectedItem()).contact;
                }
                else
                {
                    return ((EmbodyContactNode)((ContactsList)tvExContactInfo).GetSelectedItem()).contact;
                }
            }
            else
            {
                // In search mode the selected item is cast with as to EmbodyContactNode, so the
                // search list is expected to hold contact nodes.
                return (((ContactsList)((tvExContactInfo.Parent as ContactTabPage).m_searchlist)).GetSelectedItem() as EmbodyContactNode).contact;
            }
        }

        #region 根据联系人列表初始化
        /// <summary>
        /// 根据联系人列表初始化
        /// </summary>
        /// <param name="tvExContactInfo"></param>
        public static void InitTreeViewGroupNodeByContacts(DerivedContactsList tvExContactInfo, GroupType _groupingType)
        {
            // Reset so the first group's fill collects contacts that have no parent group id.
            IsFirstLoopUserList = true;
            tvExContactInfo.BeginUpdate();
            tvExContactInfo.GroupSortType = GroupSortType.User;
            /*遍历当前分组集合,将每个分组的信息初始化*/

            lock (ContactManager._Contacts.GroupList.SyncRoot)
            {
                // The groups are copied into an ArrayList and sorted with GroupCompare, so they
                // are added to the list in that comparer's order and not in the collection's own
                // order.
                GroupCompare comp = new GroupCompare();
                ArrayList list = new ArrayList();
                foreach (Group _Group in ContactManager._Contacts.GroupList.Values)
                {
                    list.Add(_Group);
                }
                list.Sort(comp);
                foreach (Group _Group in list)
                {
                    // The group id is stored in the node's contact._Uri, which
                    // InitBuddyNodeByContact compares with each contact's parent ids and
                    // GetNodeByUri later uses to find the group.
                    DerivedGroupNode node = CreateGroupNodeByContacts(_Group.name, _Group.type, _groupingType, _Group.id);
                    node.owner = tvExContactInfo;
                    // The node is filled before the add decision because the "-1" group is only
                    // shown when it ends up with contacts.
                    InitBuddyNodeByContact(node, tvExContactInfo);
                    // Groups other than "-1" are always added, even when empty, and get the
                    // offline style only when the login status value is 3. The "-1" group, which
                    // CreateChatGroupNode titles with the last-contacts text, is added only when
                    // it has contacts and always with the offline style.
                    if (_Group.id != "-1")
                    {
                        if (LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus == 3)
                        {
                            node.SetStyle(GroupShowType.OffLine);
                        }
                        tvExContactInfo.AddGroup(node);
                    }
                    else if (_Group.id == "-1" && node.ContactsCount() > 0)
                    {
                        node.SetStyle(GroupShowType.OffLine);
                        tvExContactInfo.AddGroup(node);
                    }
                    // Cleared after the first loop pass whatever that group is, so ungrouped
                    // contacts are collected exactly once per initialization.
                    IsFirstLoopUserList = false;
                }
            }
            tvExContactInfo.EndUpdate();
        }
        #endregion

        #region 方法
        /// <summary>
        /// 创建分组节点(按设备初始化)
        /// </summary>
        /// <returns></returns>
        private static DerivedGroupNode CreateGroupNodeByDevice(string groupName, FriendsType friendType, GroupType groupType, UILoginDeviceType deviceType, DerivedContactsList tvExContactInfo)
        {
            // Device groups are marked as system groups, start with the offline style, and are
            // filled at once with every contact whose GetUIDeviceType equals deviceType.
            DerivedGroupNode groupNode = CreateGroupNode(groupName, friendType, groupType);
            groupNode.owner = tvExContactInfo;
            (groupNode.Tag as BuddyGroupContact).IsSystemGroup = true;
            groupNode.SetStyle(GroupShowType.OffLine);
            InitBuddyNodeByDevice(groupNode, deviceType);
            return groupNode;
        }
        /// <summary>
        /// 创建分组节点(按状态初始化)
        /// </summary>
        /// <param name="groupName">组名</param>
        /// <param name="friendType">联系人类型(好友 好友列表)</param>
        /// <param name="groupType">分组方式(按分组模式,联系人列表模式</param>
        /// <param name="statuType">联系人状态</param>
        /// <returns></returns>
        private static DerivedGroupNode CreateGroupNodeByStatus(string groupName, FriendsType friendType, GroupType groupType, StatusType statuType, DerivedContactsList tvExContactInfo)
        {
            // The target status is stored on the group's contact before filling, because
            // InitBuddyNodeByStatu reads it back from groupNode.contact._statuType to choose
            // members.
            DerivedGroupNode groupNode = CreateGroupNode(groupName, friendType, groupType);
            ((EmbodyGroupNode)groupNode).contact._statuType = statuType;
            groupNode.owner = tvExContactInfo;
            groupNode.SetStyle(GroupShowType.Online);
            (groupNode.Tag as BuddyGroupContact).IsSystemGroup = true;
            InitBuddyNodeByStatu(groupNode);
            return groupNode;
        }
        /// <summary>
        /// 创建分组节点(根据联系人列表初始化)
        /// </summary>
        /// <returns></returns>
        public static DerivedGroupNode CreateGroupNodeByContacts(string groupName, FriendsType friendType, GroupType groupType, string groupId)
        {
            // Replaces the empty Uri set by CreateGroupNode with the group id. Device and status
            // groups keep the empty Uri.
            DerivedGroupNode groupNode = CreateGroupNode(groupName, friendType, groupType);
            groupNode.contact._Uri = groupId;
            return groupNode;
        }
        /// <summary>
        /// 创建分组节点
        /// </summary>
        /// <param name="groupName">组名</param>
        /// <param name="friendType">联系人类型(好友 好友列表)</param>
        /// <param name="groupType">分组方式(按分组模式,联系人列表模式</param>   
        /// <returns></returns>
        private static DerivedGroupNode CreateGroupNode(string groupName, FriendsType friendType, GroupType groupType)
        {
            // The group's display name, grouping mode and friend type are carried by a
            // BuddyGroupContact, which the new DerivedGroupNode wraps.
            BuddyGroupContact _BuddyGroupContact = new BuddyGroupContact();
            _BuddyGroupContact._nickName = groupName;
            _BuddyGroupContact._groupingType = groupType;
            _BuddyGroupContact._friendsType = friendType;
            _BuddyGroupContact._Uri = String.Empty;
            DerivedGroupNode groupNode = new DerivedGroupNode(_BuddyGroupContact);
            return groupNode;
        }

        /// <summary>
        /// Leaves the group empty when UserInfoList is null. Enumeration holds the list's SyncRoot
        /// lock, so other code that locks the same root cannot change it mid-loop. Unlike
        /// InitBuddyNodeByContact, no online count is kept.
        /// </summary>
        private static void InitBuddyNodeByDevice(DerivedGroupNode groupNode, UILoginDeviceType deviceType)
        {
            if (ContactManager._Contacts.UserInfoList == null)
                return;
            lock (ContactManager._Contacts.UserInfoList.SyncRoot)
            {
                foreach (UserInfo _UI in ContactManager._Contacts.UserInfoList.Values)
                {
                    if (CheckupBuddyLoginDevice(deviceType, _UI))
                    {
                        EmbodyContactNode contact;
                        if (_UI.contact is MobileContact)
                        {
                            contact = new MobileContactNode(_UI.contact);
                            
                        }
                        else
                        {
                            contact = new DerivedContactNode(_UI.contact);
                        }
                        contact.Group = groupNode;
                        groupNode.AddContacts(contact);
                    }
                }
            }
        }

        /// <summary>
        /// 核对联系人登录设备
        /// </summary>
        /// <param name="groupNodeDeviceType">分组节点的设备类型</param>
        /// <param name="ui">联系人信息</param>
        /// <returns></returns>
        private static bool CheckupBuddyLoginDevice(UILoginDeviceType groupNodeDeviceType, UserInfo ui)
        {
            // True exactly when the contact's derived device type equals the group's device type.
            UILoginDeviceType buddyDeviceType = GetUIDeviceType(ui.contact);

            if (groupNodeDeviceType == buddyDeviceType)
                return true;
            else
                return false;
        }

        /// <summary>
        /// The checks run in order and the first match wins. A LocalBuddy or a contact whose
        /// relation is Left or unknow is Offline even if its _deviceType is PC. PC, Mobile and Wap
        /// devices map to Pc, SmartPhone and Wap without looking at presence. Otherwise a
        /// MobileBuddy maps to MobileBuddy. An offline or SMS-status contact maps to Sms only when
        /// AcceptSMS is Active or unknow. Every other case is Offline.
        /// </summary>
        public static UILoginDeviceType GetUIDeviceType(Contact c)
        {
            if (c._friendsType == FriendsType.LocalBuddy || c._relation_status == RelationStatus.Left || c._relation_status == RelationStatus.unknow)
            {
                return UILoginDeviceType.Offline;
            }
            if (c._deviceType == DeviceType.PC)
            {
                return UILoginDeviceType.Pc;
            }
            else if (c._deviceType == DeviceType.Mobile)
            {
                return UILoginDeviceType.SmartPhone;
            }
            else if (c._deviceType == DeviceType.Wap)
            {
                return UILoginDeviceType.Wap;
            }
            else if (c._friendsType == FriendsType.MobileBuddy)
            {
                return UILoginDeviceType.MobileBuddy;
            }
            else if (c._statuType == StatusType.Offline || c._statuType == StatusType.Sms)
            {
                if (c.AcceptSMS == RelationStatus.Active || c.AcceptSMS == RelationStatus.unknow)
                {
                    return UILoginDeviceType.Sms;
                }
            }
            return UILoginDeviceType.Offline;
        }



        /// <summary>
        /// Same fill pattern as InitBuddyNodeByDevice, but membership comes from comparing
        /// GetBuddyStatu with the status stored on the group's contact.
        /// </summary>
        private static void InitBuddyNodeByStatu(DerivedGroupNode groupNode)
        {
            if (ContactManager._Contacts.UserInfoList == null)
                return;
            lock (ContactManager._Contacts.UserInfoList.SyncRoot)
            {
                foreach (UserInfo _UI in ContactManager._Contacts.UserInfoList.Values)
                {
                    if (CheckupBuddyStatus(groupNode.contact._statuType, _UI))
                    {
                        EmbodyContactNode contact;
                        if (_UI.contact is MobileContact)
                        {
                            contact = new MobileContactNode(_UI.contact);

                        }
                        else
                        {
                            contact = new DerivedContactNode(_UI.contact);
                        }
                        contact.Group = groupNode;
                        groupNode.AddContacts(contact);
                    }
                }
            }
        }
        /// <summary>
        /// 核对联系人状态
        /// </summary>
        /// <param name="groupNodeStatuType">分组节点的联系人状态类型</param>
        /// <param name="ui">联系人信息</param>
        /// <returns></returns>
        private static bool CheckupBuddyStatus(StatusType groupNodeStatuType, UserInfo ui)
        {
            // True exactly when the contact's derived status equals the group's status.
            if (GetBuddyStatu(ui) == groupNodeStatuType)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 获取联系人状态类型
        /// </summary>
        /// <param name="ui"></param>
        /// <returns></returns>
        private static StatusType GetBuddyStatu(UserInfo ui)
        {
            // Local buddies and contacts whose relation is Left or unknow are Offline first. The
            // IsSmsStatus test comes before IsOffline, so a contact it accepts is placed in Sms
            // even when IsOffline is also true.
            if (ui.contact._friendsType == FriendsType.LocalBuddy || ui.contact._relation_status == RelationStatus.Left||ui.contact._relation_status ==RelationStatus.unknow)
                return StatusType.Offline;
            if (ContactsListPresenceChangeManager.IsSmsStatus(ui.contact, true))
            {
                return StatusType.Sms;
            }
            if (ui.contact.IsOffline)
                return StatusType.Offline;
            return StatusType.Online;
        }
        #region 初始化联系人列表
        /// <summary>
        /// 填充分组中的联系人(依据联系人种类)
        /// </summary>
        /// <param name="groupNode"></param>
        private static void InitBuddyNodeByContact(DerivedGroupNode groupNode, DerivedContactsList tvExContactInfo/*用户列表*/)
        {
            // A contact with a non-empty _parentContactListId joins this group when any of its ids
            // equals the group's Uri, so a contact listed under several groups gets a separate
            // node in each. Each added member that CheckupBuddyOnline accepts raises the group's
            // _onlineCount by one.
            if (ContactManager._Contacts.UserInfoList == null)
                return;
            lock (ContactManager._Contacts.UserInfoList.SyncRoot)
            {
                /*遍历集合,寻找当前分组的成员*/
                foreach (UserInfo _UI in ContactManager._Contacts.UserInfoList.Values)
                {
                    // Contacts with a null or empty parent id belong to no group and go to the
                    // not-in-group node instead.
                    if (_UI.contact._parentContactListId != null && _UI.contact._parentContactListId != "")
                    {
                        if (CheckUpUserInfoParentId(groupNode.contact._Uri,_UI.contact._parentContactListId))
                        {
                            EmbodyContactNode contact = CreateBuddyNode(_UI.contact, groupNode);
                            groupNode.AddContacts(contact);
                            if (CheckupBuddyOnline(_UI))
                            {
                                groupNode.contact._onlineCount++;
                            }
                        }
                    }
                    else
                    {
                        // Only during the first group's pass, so the not-in-group node gets each
                        // ungrouped contact once.
                        if (IsFirstLoopUserList == true)
                            CreateUnGroupingNode(tvExContactInfo, _UI.contact);
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// 创建聊天群组节点
        /// </summary>
        /// <param name="tvExContactInfo"></param>
        /// <param name="buddyContact"></param>
        public static void CreateChatGroupNode(DerivedContactsList tvExContactInfo, Contact buddyContact)
        {
            // Finds the group whose Uri is "-1", or creates it with the last-contacts title and
            // offline style and appends it at the end. The contact node is then added with no
            // check for an existing node with the same URI.
            DerivedGroupNode groupNode = GetNodeByUri("-1", tvExContactInfo);
            if (groupNode == null)
            {
                groupNode = ContactListItemManager.CreateGroupNodeByContacts(StringTable.Contact.TreeView_Last_Contacts_Name, FriendsType.LastContact, GroupType.GroupingBuddy, "-1");
                groupNode.owner = tvExContactInfo;
                groupNode.SetStyle(GroupShowType.OffLine);
                tvExContactInfo.AddGroup(groupNode);
            }
            EmbodyContactNode contact = CreateBuddyNode(buddyContact, groupNode);
            groupNode.AddContacts(contact);
        }

        /// <summary>
        /// 不分组节点
        /// </summary>
        /// <param name="tvExContactInfo"></param>
        /// <param name="buddyContact"></param>
        public static void CreateUnGroupingNode(DerivedContactsList tvExContactInfo, Contact buddyContact)
        {
            // The not-in-group node is found by ToolsUtility._NotInGroupIdentity, or created and
            // inserted at index 0 so it sits above every other group. It gets the offline style
            // only when the login status value is 3.
            DerivedGroupNode groupNode = GetNodeByUri(ToolsUtility._NotInGroupIdentity, tvExContactInfo);
            if (groupNode == null)
            {
                groupNode = ContactListItemManager.CreateGroupNodeByContacts(StringTable.Contact.TreeView_Not_In_Group_Name, FriendsType.NotInGroup, GroupType.GroupingBuddy, ToolsUtility._NotInGroupIdentity);
                groupNode.owner = tvExContactInfo;
                if (LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus == 3)
                {
                    groupNode.SetStyle(GroupShowType.OffLine);
                }
                tvExContactInfo.InsertGroup(0, groupNode);
            }
            EmbodyContactNode contact = CreateBuddyNode(buddyContact, groupNode);
            groupNode.AddContacts(contact);
            // The same statuses CheckupBuddyOnline accepts (Online, Invisible, Away) raise the
            // group's online count.
            if (buddyContact._statuType == StatusType.Online || buddyContact._statuType == StatusType.Invisible || buddyContact._statuType == StatusType.Away)
            {
                groupNode.contact._onlineCount++;
            }
        }

        private static void AddBuddyNodeToRootNode(DerivedContactsList tvExContactInfo, UserInfo ui)
        {
            CreateUnGroupingNode(tvExContactInfo, ui.contact);
        }
        /// <summary>
        /// 创建联系人节点
        /// </summary>
        /// <param name="userinfoContact"></param>
        /// <param name="groupNode"></param>
        /// <returns></returns>
        public static EmbodyContactNode CreateBuddyNode(Contact userinfoContact, DerivedGroupNode groupNode)
        {
            // A MobileContact gets a MobileContactNode and any other contact a DerivedContactNode.
            // The node's Group is set, but the caller must still add it to that group.
            EmbodyContactNode contact;
            if (userinfoContact is MobileContact)
            {
                contact = new MobileContactNode(userinfoContact);
            }
            else
            {
                contact = new DerivedContactNode(userinfoContact);
            }
            contact.Group = groupNode;
            return contact;
        }
        public static EmbodyContactNode CreateBuddyNode(string uri, DerivedGroupNode groupNode)
        {
            // Looks the contact up with ContactsManager.GetContactByUri and passes the result on
            // unchanged.
            return CreateBuddyNode(ContactsManager.GetContactByUri(uri), groupNode);
        }
        /// <summary>
        /// 核对联系人状态
        /// </summary>
        /// <param name="ui">联系人信息</param>
        /// <returns></returns>
        private static bool CheckupBuddyOnline(UserInfo ui)
        {
            return CheckupBuddyOnline(ui.contact);
        }

        /// <summary>
        /// Online, Invisible and Away count as online. Every other status, including Offline and
        /// Sms, returns false.
        /// </summary>
        public static bool CheckupBuddyOnline(Contact tag)
        {
            if (tag._statuType == StatusType.Online || tag._statuType == StatusType.Invisible || tag._statuType == StatusType.Away)
                return true;
            else return false;
        }
        /// <summary>
        /// 核对联系人父Id
        /// </summary>
        /// <param name="groupId">分组Id</param>
        /// <returns></returns>
        private static bool CheckUpUserInfoParentId(string groupId,string parentId)
        {
            // parentId is split with a space separator, and each resulting id is compared whole
            // with groupId, so a match on part of an id does not count.
            string[] userFriendsListIds = MobileString.ParseUri(parentId, ' ');
            foreach (string _id in userFriendsListIds)
                if (_id == groupId)
                    return true;
            return false;
        }

        /// <summary>
        /// 核对联系人是否在组内
        /// </summary>
        /// <param name="groupNodeIndex"></param>
        /// <param name="buddyUri"></param>
        /// <returns></returns>
        public static EmbodyContactNode CheckupUserExistInGroupNode(int groupNodeIndex, string buddyUri)
        {
            // Searches the main form's list, not one passed in, and returns null when it has no
            // groups. groupNodeIndex must be a valid group index. The scan runs from the last
            // contact, so the last node with the URI is returned.
            if (MainFormControlManager.GetContactsList.GroupCount() == 0)
                return null;
            for (int i = MainFormControlManager.GetContactsList.GetGroup(groupNodeIndex).ContactsCount() - 1; i >= 0; i--)
            {
                if (((EmbodyContactNode)MainFormControlManager.GetContactsList.GetGroup(groupNodeIndex).GetContacts(i)).contact._Uri == buddyUri)
                {
                    return (EmbodyContactNode)MainFormControlManager.GetContactsList.GetGroup(groupNodeIndex).GetContacts(i);
                }
            }
            return null;
        }
        /// <summary>
        /// 删除未分组节点的联系人
        /// </summary>
        /// <param name="rootNode"></param>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static Contact DeleteBuddyFromRootNode(DerivedGroupNode rootNode, string uri)
        {
            // Returns null for a null or empty group or when no node matches. Otherwise it removes
            // only the last node with the URI through the group's owner list and returns that
            // node's Contact, so the group's owner must be set.
            if (rootNode == null || rootNode.ContactsCount() == 0)
                return null;

            Contact returnContact = null;
            for (int i = rootNode.ContactsCount() - 1; i >= 0; i--)
            {
                if (((EmbodyContactNode)rootNode.GetContacts(i)).contact._Uri == uri)
                {
                    returnContact = ((EmbodyContactNode)rootNode.GetContacts(i)).contact;
                    rootNode.owner.RemoveContacts(rootNode.GetContacts(i));
                    return returnContact;
                }
            }
            return null;
        }
        /// <summary>
        /// 删除联系人
        /// </summary>
        /// <param name="uri">联系人uri</param>
        public static void DeleteBuddy(string uri)
        {
            // Does nothing for an empty or null URI. Otherwise it removes every node with this URI
            // from every group of the main list, recounts each group's online members, drops the
            // "-1" and not-in-group groups once they are empty, and then sorts at once.
            if (uri == "" || uri == null)
                return;

            DerivedGroupNode gn = null;
            // Both loops run from the end, so removing a contact or a group leaves the indexes
            // still to be visited unchanged.
            for (int i = MainFormControlManager.GetContactsList.GroupCount() - 1; i >= 0; i--)
            {
                int count = 0;
                gn = (DerivedGroupNode)MainFormControlManager.GetContactsList.GetGroup(i);
                if (gn.ContactsCount() != 0)
                {
                    for (int j = gn.ContactsCount() - 1; j >= 0; j--)
                    {
                        if (((EmbodyContactNode)gn.GetContacts(j)).contact._Uri == uri)
                        {
                            gn.owner.RemoveContacts(gn.GetContacts(j));
                            if (gn.contact._Uri == "-1" && gn.ContactsCount() == 0)
                            {
                                MainFormControlManager.GetContactsList.RemoveGroup(gn);
                            }
                            if (gn.contact._Uri == ToolsUtility._NotInGroupIdentity && gn.ContactsCount() == 0)
                            {
                                MainFormControlManager.GetContactsList.RemoveGroup(gn);
                            }
                        }
                        else if (((EmbodyContactNode)gn.GetContacts(j)).contact._statuType == StatusType.Online || ((EmbodyContactNode)gn.GetContacts(j)).contact._statuType == StatusType.Invisible ||
                            ((EmbodyContactNode)gn.GetContacts(j)).contact._statuType == StatusType.Away)
                        {
                            if (((EmbodyContactNode)gn.GetContacts(j)).contact._relation_status == RelationStatus.Active)
                            {
                                count++;
                            }
                        }
                    }
                }
                // The recount replaces the old value and counts only Active contacts with an
                // online status. Example: members Online/Active, Away/Active and Online/Left give
                // 2. Removed nodes are not counted. Empty groups are reset to 0.
                gn.contact._onlineCount = count;
            }

            RefreshTreeView(MainFormControlManager.GetContactsList, true);
        }

        #region 联系人列表排序,分线程
        /// <summary>
        /// 计数器
        /// </summary>
        static int itimercount = 0;

        /// <summary>
        /// 分线程排序标志位
        /// </summary>
        public static bool isStopSortThread = false;

        /// <summary>
        /// Set by RefreshTreeView(list) to ask for a deferred sort. It is cleared by StartTimer
        /// before it sorts, and by RefreshTreeView(list, bool) after a direct sort, which cancels a
        /// pending request.
        /// </summary>
        public static bool isPresencechanged = false;
        public static bool sortFlag = false;

        /// <summary>
        /// 重新排序联系人
        /// </summary>
        public static void StartTimer()
        {
            // Runs on a background thread until isStopSortThread becomes true, which is checked
            // once per second. itimercount reaches 10 after ten one-second sleeps, so the flag is
            // examined every ten seconds and any number of presence changes inside that window
            // produce one sort. Any exception ends the loop and is ignored.
            try
            {
                while (!isStopSortThread)
                {
                    itimercount++;
                    if (itimercount == 10)
                    {
                        itimercount = 0;
                        if (isPresencechanged == true)
                        {
                            // Cleared before the Invoke, so a change that arrives during the sort
                            // raises the flag again and is handled in the next window.
                            isPresencechanged =false;

                            // Invoke runs TreeViewSort on invokeControl's thread rather than this
                            // background thread, and waits until it returns.
                            invokeControl.Invoke(new System.EventHandler(TreeViewSort));
                        }
                    }
                    System.Threading.Thread.Sleep(1000);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sorts the main form's list, not a list tied to the event sender.
        /// </summary>
        private static void TreeViewSort(object sender, System.EventArgs e)
        {
            RefreshTreeView();
        }
        #endregion
        /// <summary>
        /// Static and only ever set to false here, so at most one sort thread is started per
        /// process.
        /// </summary>
        public static bool firstSort = true;
        public static int oldTick = 0;
        /// <summary>
        /// 刷新联系人列表视图[每隔10秒钟进行排序]
        /// </summary>
        public static void RefreshTreeView(DerivedContactsList tvExContactInfo)
        {
            // Does not sort. It only flags that a sort is due; the first call also starts the
            // StartTimer thread and lays out the scrollbar. NullReferenceException and
            // ObjectDisposedException are caught and ignored.
            ToolsUtility.LogWriter("RefreshTreeView start in ",Environment.TickCount.ToString());
            try
            {
                isPresencechanged = true;
                if (firstSort == true)
                {
                    System.Threading.Thread _SortThread = new System.Threading.Thread(new System.Threading.ThreadStart(ContactListItemManager.StartTimer));
                    _SortThread.Start();
                    firstSort = false;
                    tvExContactInfo.LayOutVScroll();
                }
            }
            catch (NullReferenceException)
            {

            }
            catch (ObjectDisposedException)
            {

            }
        }

        /// <summary>
        /// Sorts immediately with ContactCompare.gatOwner and clears the pending flag, so the
        /// background loop skips its next sort unless the flag is raised again. A null list does
        /// nothing.
        /// </summary>
        public static void RefreshTreeView(DerivedContactsList tvExContactInfo, bool refresh)
        {
            try
            {
                if (tvExContactInfo != null)
                {
                    isPresencechanged = false;
                    tvExContactInfo.SortContactList(ContactCompare.gatOwner);
                    tvExContactInfo.LayOutVScroll();
                }
            }
            catch (NullReferenceException)
            {
            }
        }


        public static void RefreshTreeView()
        {
            // Sorts the main form's list at once rather than waiting for the ten-second loop.
            RefreshTreeView(MainFormControlManager.GetContactsList, true);
        }


        /// <summary>
        /// Returns the first contact node from the start of the group whose contact URI matches, or
        /// null when the group is null, empty or has no match.
        /// </summary>
        public static EmbodyContactNode GetNodeByUri(string uri, DerivedGroupNode rootNode)
        {
            if (rootNode != null && rootNode.ContactsCount() != 0)
            {
                for (int i = 0; i < rootNode.ContactsCount(); i++)
                {
                    if (((EmbodyContactNode)rootNode.GetContacts(i)).contact._Uri == uri)
                        return (EmbodyContactNode)rootNode.GetContacts(i);
                }
            }
            return null;
        }
        /// <summary>
        /// Finds a group by the Uri on its contact. CreateChatGroupNode and CreateUnGroupingNode
        /// use it with "-1" and ToolsUtility._NotInGroupIdentity.
        /// </summary>
        private static DerivedGroupNode GetNodeByUri(string uri, DerivedContactsList treeview)
        {
            if (treeview == null || treeview.GroupCount() == 0)
                return null;
            for (int i = 0; i < treeview.GroupCount(); i++)
            {
                if (((DerivedGroupNode)treeview.GetGroup(i)).contact._Uri == uri)
                    return (DerivedGroupNode)treeview.GetGroup(i);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// StartTimer's background thread calls Invoke on this control, so the sort runs on the
        /// control's thread.
        /// </summary>
        private static System.Windows.Forms.Control invokeControl = new Control();
        public static bool _IsReInitAddressList;
    }
}
