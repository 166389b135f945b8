/*
 * Keeps the main form's contact tree in step with the static contact model in ContactManager.
 * InitTreeView clears the tree and rebuilds it in full, using the grouping mode it is passed. The
 * other public methods make small changes to the tree returned by
 * MainFormControlManager.GetContactsList when a buddy moves, when a group is renamed, added or
 * deleted, or when a contact is added, and most of them finish with RefreshTreeView(list, true).
 * Group membership comes from a contact's _parentContactListId, a space-separated list of group
 * ids that GetGroupCollByParentId turns into a list.
 */
namespace Imps.Client.Mobile.Sp.Refactoring.ContactListRefactor
{
    using Imps.Client.IMCore;
    using Imps.Client.Mobile.Controls;
    using Imps.Client.Mobile.ControlsEx;
    using Imps.Client.Mobile.Sp.CoreInterface;
    using Imps.Client.Mobile.Sp.FSPMessageService;
    using Imps.Client.Mobile.Sp.HeartBeatService;
    using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;
    using Imps.Client.Mobile.Utility;
    using Imps.Client.Mobile.Utility.Behaviors.Custom;
    using Imps.Client.Mobile.Utility.BusinessTools.ContactManagement;
    using Imps.Client.Mobile.Utility.BusinessTools.PersonalInfoManagement;
    using Imps.Client.Mobile.Utility.StringTable;
    using MMControl;
    using System;
    using System.Collections;
    using System.Windows.Forms;

    /// <summary>
    /// Provide contact list control operation method.
    /// </summary>
    public class ContactListViewManager
    {
        #region InitTreeView (between loginsucceed and contactlistchange)
        /// <summary>
        /// Assigns values to TreeView Control.
        /// </summary>
        public static void InitTreeView(DerivedContactsList tvExContactInfo, GroupType _groupingType)
        {
            // When there is no usable group data, the tree only gets a "no buddy" tip and a
            // refresh, and the method returns before it clears any nodes, so nodes already in the
            // tree are left in place.
            if (!CheckupContactListInfo())
            {
                SetTreeViewDefaultTipInfo(tvExContactInfo);
                return;
            }
            // Removes the logged-in account's own entry from the contact map before the group
            // nodes are built from that map.
            filtData();
            ClearTreeViewNodes(tvExContactInfo);

            // Picks the builder for the grouping mode: any value other than ByContacts or ByStatus
            // is built by device type.
            if (_groupingType == GroupType.ByContacts)
            {
                ContactListItemManager.InitTreeViewGroupNodeByContacts(tvExContactInfo, _groupingType);
            }
            else if (_groupingType == GroupType.ByStatus)
            {
                ContactListItemManager.InitTreeViewGroupNodeByStatus(tvExContactInfo, _groupingType);
            }
            else
            {
                ContactListItemManager.InitTreeViewGroupNodeByDevice(tvExContactInfo, _groupingType);
            }
            MenuItemsControlManager.SetDisplayImpresa();
            if (tvExContactInfo != null)
            {
                tvExContactInfo.LayOutVScroll();
            }
            ContactListItemManager.RefreshTreeView(tvExContactInfo);

            // getContactCount fills both counters through ref. They are stored with
            // AssignContactCount before the text of main menu item 0 is rebuilt from
            // ContactsMenu.GetLeftMenuStr.
            int totalCount = 0;
            int onlineCount = 0;
            ContactManager.getContactCount(ref totalCount, ref onlineCount);
            ContactsManager.AssignContactCount(totalCount, onlineCount);
            MainFormControlManager.GetMainformMainMenu.MenuItems[0].Text = ContactsMenu.GetLeftMenuStr();
        }
        /// <summary>
        /// The ContainsKey guard means a second call with no own entry in the map does nothing.
        /// </summary>
        public static void filtData()
        {
            if (ContactManager._Contacts.UserInfoList.ContainsKey(AccountsManager._MyUserInfoConfig.userInfo.contact._Uri))
            {
                ContactManager._Contacts.UserInfoList.Remove(AccountsManager._MyUserInfoConfig.userInfo.contact._Uri);
            }
        }
        private static void ClearTreeViewNodes(DerivedContactsList tvExContactInfo)
        {
            // Clear is only called when the tree holds at least one group.
            if (tvExContactInfo.GroupCount() != 0)
            {
                tvExContactInfo.Clear();
            }
        }
        private static void SetTreeViewDefaultTipInfo(DerivedContactsList tvExContactInfo)
        {
            // Only the Online status gets the online tip text; every other logon status gets the
            // offline text.
            if (LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus == (int)StatusType.Online)
            {
                tvExContactInfo.NoContactTipString = StringTable.CommonClass.Online_No_Buddy_Info_Msg;
            }
            else
            {
                tvExContactInfo.NoContactTipString = StringTable.CommonClass.Offline_No_Buddy_Info_Msg;
            }
            ContactListItemManager.RefreshTreeView(tvExContactInfo);
        }
        private static bool CheckupContactListInfo()
        {
            // A contact model with 0 or 1 groups counts as empty. For example, GroupList.Count ==
            // 1 returns false, and InitTreeView then shows the tip instead of building nodes.
            if (ContactManager._Contacts == null ||
                  ContactManager._Contacts.GroupList == null ||
                  ContactManager._Contacts.GroupList.Count == 0
                 || ContactManager._Contacts.GroupList.Count == 1)
            {
                return false;
            }
            return true;
        }
        #endregion
        #region Contant Change

        /// <summary>
        /// Matches a buddy's nodes to its current parent group ids. Each group node named in the
        /// list gains the buddy if it lacks it, and each other node that holds the buddy loses it.
        /// For parent id "3 7", groups 3 and 7 get the buddy and group 5 drops it. An empty parent
        /// id, or one that parses to no ids, returns with the tree unchanged.
        /// </summary>
        public static void ByddyMoveToGroup(UserInfo ui)
        {
            if ((ui == null) || (ui.contact == null))
            {
                return;
            }
            if (!CheckupContactTreeViewNodes())
            {
                return;
            }
            ArrayList _GroupCollection = new ArrayList();
            if (ui.contact._parentContactListId != "")
            {
                _GroupCollection = GetGroupCollByParentId(ui.contact._parentContactListId);
                if (_GroupCollection.Count == 0)
                    return;
            }
            else
            {
                return;
            }
            // The loop runs from the last index down because RemoveGroup below can drop the group
            // at index i, and counting down keeps the lower indexes still to be visited valid.
            for (int i = MainFormControlManager.GetContactsList.GroupCount() - 1; i >= 0; i--)
            {
                // A group node whose Uri is "-1" is never added to or removed from here.
                if (!(((DerivedGroupNode)MainFormControlManager.GetContactsList.GetGroup(i)).contact._Uri == "-1"))
                {
                    if (_GroupCollection.Contains(((DerivedGroupNode)MainFormControlManager.GetContactsList.GetGroup(i)).contact._Uri))
                    {
                        if (ContactListItemManager.CheckupUserExistInGroupNode(i, ui.contact._Uri) == null)
                        {
                            EmbodyContactNode bddyDisplayNode = ContactListItemManager.CreateBuddyNode(ui.contact._Uri, (DerivedGroupNode)MainFormControlManager.GetContactsList.GetGroup(i));
                            ((GroupItem)(DerivedGroupNode)MainFormControlManager.GetContactsList.GetGroup(i)).AddContacts(bddyDisplayNode);
                            // The group's online counter goes up only when a newly added buddy is
                            // online, so buddies already in the group are not counted twice.
                            if (ContactListItemManager.CheckupBuddyOnline(bddyDisplayNode.contact))
                            {
                                ((EmbodyGroupNode)(DerivedGroupNode)MainFormControlManager.GetContactsList.GetGroup(i)).contact._onlineCount++;
                            }
                        }
                    }
                    else
                    {
                        EmbodyContactNode bddyDisplayNode = ContactListItemManager.CheckupUserExistInGroupNode(i, ui.contact._Uri);
                        if (bddyDisplayNode != null)
                        {
                            // The online counter is decreased before the node is removed, while
                            // the node's contact is still at hand.
                            if (ContactListItemManager.CheckupBuddyOnline(bddyDisplayNode.contact))
                            {
                                ((EmbodyGroupNode)(DerivedGroupNode)MainFormControlManager.GetContactsList.GetGroup(i)).contact._onlineCount--;
                            }
                            MainFormControlManager.GetContactsList.RemoveContacts(bddyDisplayNode);
                            // The not-in-group group is removed as soon as it has no buddies left;
                            // other groups stay even when empty.
                            if ((((EmbodyGroupNode)(DerivedGroupNode)MainFormControlManager.GetContactsList.GetGroup(i)).contact._Uri == ToolsUtility._NotInGroupIdentity)
                                && ((GroupItem)(DerivedGroupNode)MainFormControlManager.GetContactsList.GetGroup(i)).ContactsCount() == 0)
                            {
                                MainFormControlManager.GetContactsList.RemoveGroup(MainFormControlManager.GetContactsList.GetGroup(i));
                                
                            }

                        }
                    }
                }

            }

            // The tree is refreshed once, after every group has been checked.
            ContactListItemManager.RefreshTreeView(MainFormControlManager.GetContactsList, true);
            
        }
        /// <summary>
        /// Renames only the first group whose id matches. The list is then sorted again and
        /// refreshed even when no group matched.
        /// </summary>
        public static void ModifyGroupName(Group group)
        {
            if (group == null)
            {
                return;
            }
            for (int i = 0; i < MainFormControlManager.GetContactsList.GroupCount(); i++)
            {
                DerivedGroupNode oriGroupNode = (DerivedGroupNode)MainFormControlManager.GetContactsList.GetGroup(i);
                if (oriGroupNode.contact._Uri == group.id)
                {
                    oriGroupNode.contact._locationName = group.name;
                    break;
                }
            }
            MainFormControlManager.GetContactsList.GroupSort(new DerivedGroupNodeCompare());
            ContactListItemManager.RefreshTreeView(MainFormControlManager.GetContactsList, true);
        }
        /// <summary>
        /// New group nodes are added only in ByContacts mode; in other modes the call does nothing.
        /// </summary>
        public static void AddNewGroup(Group gs)
        {
            if (gs == null)
            {
                return;
            }
            if (ToolsUtility.MyFetionConfigure._groupType == GroupType.ByContacts)
            {
                DerivedGroupNode addNewGroupNode = ContactListItemManager.CreateGroupNodeByContacts(gs.name, gs.type, GroupType.ByContacts, gs.id);
                ((GroupItem)addNewGroupNode).owner = MainFormControlManager.GetContactsList;
                // BinaryInsert uses the same comparer as the GroupSort in ModifyGroupName, so the
                // new node lands in the order the rest of the list already has.
                MainFormControlManager.GetContactsList.BinaryInsert(addNewGroupNode, new DerivedGroupNodeCompare());
                ContactListItemManager.RefreshTreeView(MainFormControlManager.GetContactsList, true);
            }
        }
        /// <summary>
        /// Removes only the first matching group, scanning from the end, and refreshes only when a
        /// group was removed.
        /// </summary>
        public static void DeleteGroup(Group group)
        {
            if (group == null)
            {
                return;
            }
            if (MainFormControlManager.GetContactsList.GroupCount() > 0)
            {
                for (int i = MainFormControlManager.GetContactsList.GroupCount() - 1; i >= 0; i--)
                {
                    if (group.id == ((DerivedGroupNode)MainFormControlManager.GetContactsList.GetGroup(i)).contact._Uri)
                    {
                        MainFormControlManager.GetContactsList.RemoveGroup(MainFormControlManager.GetContactsList.GetGroup(i));
                        ContactListItemManager.RefreshTreeView(MainFormControlManager.GetContactsList, true);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Places a newly added contact according to the current grouping mode and refreshes the
        /// tree. On the device and status branches, the method returns without a refresh when no
        /// target group exists or the buddy is already in it.
        /// </summary>
        public static void AddContactSuccess(UserInfo ui)
        {
            if (ui == null)
            {
                return;
            }
            string dName = ui.contact.GetNickName;
            if (ToolsUtility.MyFetionConfigure._groupType == GroupType.ByContacts)
            {
                // In ByContacts mode, an empty parent id sends the contact to the ungrouped node,
                // "-1" sends it to the chat group node, and any other value is matched against the
                // group nodes. Unlike ByddyMoveToGroup, this matching loop does not skip the "-1"
                // group and does not touch online counters.
                if (ui.contact._parentContactListId != "")
                {
                    if (ui.contact._parentContactListId != "-1")
                    {
                        ArrayList _GroupCollection = GetGroupCollByParentId(ui.contact._parentContactListId);
                        // A parent id made only of spaces, such as "  ", parses to no ids, so the
                        // method returns without a refresh.
                        if (_GroupCollection.Count == 0)
                            return;
                        for (int i = MainFormControlManager.GetContactsList.GroupCount() - 1; i >= 0; i--)
                        {
                            if (_GroupCollection.Contains(((DerivedGroupNode)MainFormControlManager.GetContactsList.GetGroup(i)).contact._Uri))
                            {
                                if (ContactListItemManager.CheckupUserExistInGroupNode(i, ui.contact._Uri) == null)
                                {
                                    EmbodyContactNode bddyDisplayNode = ContactListItemManager.CreateBuddyNode(ui.contact, (DerivedGroupNode)MainFormControlManager.GetContactsList.GetGroup(i));
                                    ((GroupItem)(DerivedGroupNode)MainFormControlManager.GetContactsList.GetGroup(i)).AddContacts(bddyDisplayNode);
                                }
                            }
                            else
                            {
                                EmbodyContactNode bddyDisplayNode = ContactListItemManager.CheckupUserExistInGroupNode(i, ui.contact._Uri);
                                if (bddyDisplayNode != null)
                                {
                                    MainFormControlManager.GetContactsList.RemoveContacts(bddyDisplayNode);
                                    // As in ByddyMoveToGroup, the not-in-group group is removed
                                    // once it is empty.
                                    if ((((EmbodyGroupNode)(DerivedGroupNode)MainFormControlManager.GetContactsList.GetGroup(i)).contact._Uri == ToolsUtility._NotInGroupIdentity)
                                        && ((GroupItem)(DerivedGroupNode)MainFormControlManager.GetContactsList.GetGroup(i)).ContactsCount() == 0)
                                    {
                                        MainFormControlManager.GetContactsList.RemoveGroup(MainFormControlManager.GetContactsList.GetGroup(i));

                                    }

                                }
                            }
                        }
                    }
                    else
                    {
                        ContactListItemManager.CreateChatGroupNode(MainFormControlManager.GetContactsList, ui.contact);
                    }

                }
                else
                {
                    ContactListItemManager.CreateUnGroupingNode(MainFormControlManager.GetContactsList, ui.contact);
                }
            }
            else if (ToolsUtility.MyFetionConfigure._groupType == GroupType.ByDeviceType)
            {
                // The contact's device type picks the group by display name, through
                // GetNodeTyDeviceType.
                UILoginDeviceType baddyDivicetype = ContactListItemManager.GetUIDeviceType(ui.contact);
                DerivedGroupNode tmpNode = GetNodeTyDeviceType(MainFormControlManager.GetContactsList, baddyDivicetype);
                if (tmpNode != null)
                {
                    if (ContactListItemManager.GetNodeByUri(ui.contact._Uri, tmpNode) == null)
                    {
                        EmbodyContactNode addNewBuddyNode = ContactListItemManager.CreateBuddyNode(ui.contact, tmpNode);
                        ((GroupItem)tmpNode).AddContacts(addNewBuddyNode);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            else
            {
                DerivedGroupNode tmpNode = null;
                // In status mode, an offline contact goes to the Offline group. Otherwise
                // IsSmsStatus(ui, true) decides between the SmsReceive group and the
                // OnlineSmsReceive group.
                if (ui.contact.IsOffline)
                {
                    tmpNode = ContactsListPresenceChangeManager.gatOwner.GetNodeByStatus(MainFormControlManager.GetContactsList, StatusType.Offline);
                }
                else
                {
                    if (ContactsListPresenceChangeManager.IsSmsStatus(ui, true))
                    {
                        tmpNode = ContactsListPresenceChangeManager.gatOwner.GetNodeByStatus(MainFormControlManager.GetContactsList, StatusType.SmsReceive);
                    }
                    else
                    {
                        tmpNode = ContactsListPresenceChangeManager.gatOwner.GetNodeByStatus(MainFormControlManager.GetContactsList, StatusType.OnlineSmsReceive);
                    }
                }
                if (tmpNode != null)
                {
                    if (ContactListItemManager.GetNodeByUri(ui.contact._Uri, tmpNode) == null)
                    {
                        EmbodyContactNode addNewBuddyNode = ContactListItemManager.CreateBuddyNode(ui.contact, tmpNode);
                        ((GroupItem)tmpNode).AddContacts(addNewBuddyNode);
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }
            // This refresh is reached only after the ByContacts branch, or after a node was
            // actually added in the device or status branch.
            ContactListItemManager.RefreshTreeView(MainFormControlManager.GetContactsList, true);
        }
        /// <summary>
        /// Finds a device group by comparing each group's display name with the string-table
        /// labels. The PC label maps to IMPC, SmartPhone to IMTouch, Wap to IMWEB, Sms to IMSMS,
        /// Mobile_Buddy to IMAndroid and Offline to IMOffline. It returns the first match, and null
        /// when no group matches or the type has no label here. Group names must equal these
        /// strings exactly for the lookup to work.
        /// </summary>
        public static DerivedGroupNode GetNodeTyDeviceType(DerivedContactsList tvContactInfo, UILoginDeviceType type)
        {
            for (int i = 0; i < tvContactInfo.GroupCount(); i++)
            {
                DerivedGroupNode dgNode = (DerivedGroupNode)tvContactInfo.GetGroup(i);
                if (dgNode.contact.GetNickName == StringTable.CommonClass.TreeView_Group_Node_Pc_Text)
                {
                    if (type == UILoginDeviceType.IMPC)
                    {
                        return dgNode;
                    }

                }
                if (dgNode.contact.GetNickName == StringTable.CommonClass.TreeView_Group_Node_SmartPhone_Text)
                {
                    if (type == UILoginDeviceType.IMTouch)
                    {
                        return dgNode;
                    }
                }
                if (dgNode.contact.GetNickName == StringTable.CommonClass.TreeView_Group_Node_Wap_Text)
                {
                    if (type == UILoginDeviceType.IMWEB)
                    {
                        return dgNode;
                    }
                }
                if (dgNode.contact.GetNickName == StringTable.CommonClass.TreeView_Group_Node_Sms_Text)
                {
                    if (type == UILoginDeviceType.IMSMS)
                    {
                        return dgNode;
                    }
                }
                if (dgNode.contact.GetNickName == StringTable.CommonClass.TreeView_Group_Node_Mobile_Buddy_Text)
                {
                    if (type == UILoginDeviceType.IMAndroid)
                    {
                        return dgNode;
                    }
                }
                if (dgNode.contact.GetNickName == StringTable.CommonClass.TreeView_Group_Node_Offline_Text)
                {
                    if (type == UILoginDeviceType.IMOffline)
                    {
                        return dgNode;
                    }
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Returns false when there is no contact tree or the tree has no groups. ByddyMoveToGroup
        /// stops early in that case.
        /// </summary>
        private static bool CheckupContactTreeViewNodes()
        {
            if (MainFormControlManager.GetContactsList == null ||
                MainFormControlManager.GetContactsList.GroupCount() == 0)
            {
                return false;
            }
            return true;
        }

        #region Parse all parent's.

        /// <summary>
        /// Splits on single spaces and drops the empty pieces left by repeated, leading or trailing
        /// spaces. For example, "3  7 " splits into "3", "", "7", "" and returns "3" and "7". Order
        /// is kept and duplicates are not removed.
        /// </summary>
        private static ArrayList GetGroupCollByParentId(string parentId)
        {
            string[] split = parentId.Split(' ');
            ArrayList coll = new ArrayList();
            if (split.Length != 0)
            {
                for (int i = 0; i < split.Length; i++)
                {
                    if (split[i] != "" && split[i] != null)
                    {
                        coll.Add(split[i]);
                    }
                }
            }
            return coll;
        }

        #endregion
    }
}
