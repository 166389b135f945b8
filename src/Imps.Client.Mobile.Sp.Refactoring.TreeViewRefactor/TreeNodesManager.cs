/*
 * Builds and keeps up to date the nodes of the contact tree views and the group tree view: buddies
 * grouped by contact-list group, by login device or by presence status, a phone address-list
 * group, and one node per group from PGGroupManager. The Init methods fill a view from the shared
 * ContactManager and PGGroupManager data, locking the SyncRoot of those collections while they
 * iterate. The Add, Delete and Update methods then patch single nodes and repaint the view. All
 * state is static and shared by every caller: a flag used only while grouping by contacts, and a
 * cached address-list collection that is loaded lazily or reloaded on demand.
 */
namespace Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor
{
    using Imps.Client.IMCore;
    using Imps.Client.Mobile.Controls.TreeViewEx;
    using Imps.Client.Mobile.Poom;
    using Imps.Client.Mobile.Sp.Chatting;
    using Imps.Client.Mobile.Util.CommonUtil;
    using Imps.Client.Mobile.Utility;
    using Imps.Client.Mobile.Utility.StringTable;
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using Group = Imps.Client.Mobile.Utility.Group;

    public class TreeNodesManager
    {
        /// <summary>
        /// True only while InitTreeViewGroupNodeByContacts handles its first group, so contacts
        /// with no parent group go into the not-in-group node once and not once per group.
        /// </summary>
        private static bool IsFirstLoopUserList;
        /// <summary>
        /// Cache of address-list contacts from PoomLogic, keyed by the contact id as a string,
        /// which is also the _Uri given to their nodes, so a node's uri can be used to remove the
        /// cache entry. It is null until loaded, and InitAddressListUserNode replaces it.
        /// </summary>
        private static HybridDictionary addressListContactColl;
        /// <summary>
        /// Cleared after a successful address-list load in InitAddressListUserNode; this class
        /// never sets it to true.
        /// </summary>
        public static bool _IsReInitAddressList;

        /// <summary>
        /// Appends a node for one phone contact to the address-list group and repaints. It does
        /// nothing when that group node is absent. The display name is taken from the contact's
        /// name field, not FullName, and the node gets the default phone portrait.
        /// </summary>
        public static void AddAddressListContactNode(AddressListContactBase contact)
        {
            TreeNodeEx addressListGroupNode = GetAddressListGroupNode();
            if (addressListGroupNode != null)
            {
                TreeNodeEx tn = CreateAddresslistUserNode(InitAddressListUserContact(contact as CFetionContact, false));
                tn.Contact._userFace = ToolsUtility.GetDefaultPhoneContactProtrait();
                addressListGroupNode.TreeNodes.Add(tn);
                RefreshTreeView(MainFormControlManager.GetContactsTreeView);
            }
        }

        /// <summary>
        /// The node and the cache entry are added only when the address-list cache has already been
        /// loaded; otherwise only the group name is reset and the view repainted.
        /// </summary>
        public static void AddNewContactNode(CFetionContact contact)
        {
            if (addressListContactColl != null)
            {
                AddAddressListContactNode(contact);
                GetAddressListContactColl().Add(contact.Id.ToString(), contact);
            }
            UpdateAddressListGroupNodeName(GetAddressListGroupNode());
            RefreshTreeView(MainFormControlManager.GetContactsTreeView);
        }

        /// <summary>
        /// Puts a buddy with no parent group under the shared not-in-group node, creating that node
        /// at the end of the top level the first time it is needed. The node's online count goes up
        /// for the three statuses treated as online everywhere in this class: Online,
        /// Chat_With_Friends and On_the_Phone.
        /// </summary>
        public static void CreateUnGroupingNode(TreeViewEx tvExContactInfo, Contact buddyContact)
        {
            TreeNodeEx nodeByUri = GetNodeByUri(ToolsUtility._NotInGroupIdentity, tvExContactInfo);
            if (nodeByUri == null)
            {
                nodeByUri = CreateGroupNodeByContacts(global::Imps.Client.Mobile.Utility.StringTable.StringTable.Contact.TreeView_Not_In_Group_Name, FriendsType.NotInGroup, GroupType.NotInGroup, ToolsUtility._NotInGroupIdentity);
                tvExContactInfo.TreeNodes.Add(nodeByUri);
            }
            TreeNodeEx tn = CreateBuddyNode(buddyContact);
            nodeByUri.TreeNodes.Add(tn);
            if ((buddyContact._statuType == StatusType.Online) || (buddyContact._statuType == StatusType.Chat_With_Friends) || (buddyContact._statuType == StatusType.On_the_Phone))
            {
                nodeByUri.Contact._onlineCount++;
            }
        }

        /// <summary>
        /// Adds a buddy directly at the top level and marks it NotInGroup; DeleteBuddyNode clears
        /// that mark when it removes such a node.
        /// </summary>
        private static void AddBuddyNodeToRootNode(TreeViewEx tvExContactInfo, UserInfo ui)
        {
            TreeNodeEx node = CreateBuddyNode(ui.contact);
            node.NotInGroup = true;
            tvExContactInfo.TreeNodes.Add(node);
        }

        private static TreeNodeEx CreateAddresslistUserNode(Contact addresslistUserContact)
        {
            return new AddreslistTreeNodeEx { Contact = addresslistUserContact };
        }

        /// <summary>
        /// Looks the contact up through ContactsManager by uri and builds its node with the
        /// overload below.
        /// </summary>
        public static TreeNodeEx CreateBuddyNode(string uri)
        {
            return CreateBuddyNode(ContactsManager.GetContactByUri(uri));
        }

        /// <summary>
        /// MobileContact instances get a MobileBuddyTreeNodeEx, and every other contact gets a
        /// BuddyContactTreeNodeEx. The Init...ByDevice and Init...ByStatu methods repeat the same
        /// choice inline.
        /// </summary>
        public static TreeNodeEx CreateBuddyNode(Contact userinfoContact)
        {
            TreeNodeEx node;
            if (userinfoContact is MobileContact)
            {
                node = new MobileBuddyTreeNodeEx();
            }
            else
            {
                node = new BuddyContactTreeNodeEx();
            }
            node.Contact = userinfoContact;
            return node;
        }

        /// <summary>
        /// Base for every buddy group node. It gets an empty _Uri, and the ByContacts, ByDevice and
        /// ByStatus variants then add their own key before any children are filled in.
        /// </summary>
        private static TreeNodeEx CreateGroupNode(string groupName, FriendsType friendType, GroupType groupType)
        {
            TreeNodeEx tne = new BuddyGroupTreeNodeEx(MainFormControlManager.GetContactsTreeView);
            Contact contact = new BuddyGroupContact();
            contact._nickName = groupName;
            contact._groupingType = groupType;
            contact._friendsType = friendType;
            contact._Uri = string.Empty;
            tne.Contact = contact;
            return tne;
        }

        /// <summary>
        /// The address-list group is a level-0 node whose contact has _friendsType Addresslist.
        /// GetAddressListGroupNode finds it by that type, so at most the first such top-level node
        /// is ever used.
        /// </summary>
        private static TreeNodeEx CreateAddressGroupNode(string groupName, GroupType groupType)
        {
            TreeNodeEx tne = new AddresslistGroupTreeNodeEx(MainFormControlManager.GetContactsTreeView)
            {
                TreeLevel = 0
            };
            Contact contact = new AddressListGroupContact();
            contact._nickName = groupName;
            contact._Uri = "-3";
            contact._friendsType = FriendsType.Addresslist;
            contact._groupingType = groupType;
            tne.Contact = contact;
            return tne;
        }

        public static TreeNodeEx CreateGroupNodeByContacts(string groupName, FriendsType friendType, GroupType groupType, string groupId)
        {
            // The group id must be set as _Uri before InitBuddyNodeByContact runs, because that
            // method matches buddies against the group node's _Uri.
            TreeNodeEx tne = CreateGroupNode(groupName, friendType, groupType);
            tne.Contact._Uri = groupId;
            return tne;
        }

        private static TreeNodeEx CreateGroupNodeByDevice(string groupName, FriendsType friendType, GroupType groupType, UILoginDeviceType deviceType)
        {
            TreeNodeEx tne = CreateGroupNode(groupName, friendType, groupType);
            InitBuddyNodeByDevice(tne, deviceType);
            return tne;
        }

        private static TreeNodeEx CreateGroupNodeByStatus(string groupName, FriendsType friendType, GroupType groupType, StatusType statuType)
        {
            // The status must be stored on the group contact before InitBuddyNodeByStatu, which
            // reads it back to decide which buddies belong here.
            TreeNodeEx tne = CreateGroupNode(groupName, friendType, groupType);
            tne.Contact._statuType = statuType;
            InitBuddyNodeByStatu(tne);
            return tne;
        }

        /// <summary>
        /// Builds the top-level node for one group, keyed by its Sid; FindTreeNodeByGroupID later
        /// finds it by that Sid. The Sid is used as name and text until
        /// UpdateGroupTreeNodeInfoByPGGroupInfo puts in the real name and counts.
        /// </summary>
        public static TreeNodeEx CreatePGGroupNode(PGGroup pgGroup)
        {
            TreeNodeEx tne = new FetionGroupTreeNodeEx(pgGroup)
            {
                Sid = pgGroup.Sid,
                NotInGroup = true
            };
            FetionGroupContact contact = new FetionGroupContact();
            contact._Sid = pgGroup.Sid;
            contact._nickName = pgGroup.Sid;
            contact._locationName = pgGroup.Sid;
            contact._Uri = pgGroup.Uri;
            contact._statuType = StatusType.Online;
            contact._friendsType = FriendsType.Fetion_Group;
            // Any subscription state other than NOT_MEMBER, UNSUBSCRIPTION and REJECT counts as
            // approved. REJECT maps to Rrejected, and the other two leave the contact's default
            // relation status.
            if ((pgGroup.SubscriptionStatus != PGGroupSubscriptionStatus.NOT_MEMBER) && ((pgGroup.SubscriptionStatus != PGGroupSubscriptionStatus.UNSUBSCRIPTION) && (pgGroup.SubscriptionStatus != PGGroupSubscriptionStatus.REJECT)))
            {
                contact._relation_status = RelationStatus.Approved;
            }
            else if (pgGroup.SubscriptionStatus == PGGroupSubscriptionStatus.REJECT)
            {
                contact._relation_status = RelationStatus.Rrejected;
            }
            contact._userFace = pgGroup.ThumbNail;
            tne.Contact = contact;
            tne.Tag = pgGroup;
            tne.Contact._userFace = pgGroup.ThumbNail;
            tne.Text = pgGroup.Sid;
            return tne;
        }

        /// <summary>
        /// Removes one address-list contact by uri. The scan runs from the last child backwards and
        /// stops at the first match. It lowers the group's Count, drops the cached entry under the
        /// same uri key, restores the group name and repaints.
        /// </summary>
        public static void DeleteAddressListContactNode(string uri)
        {
            TreeNodeEx addressListGroupNode = GetAddressListGroupNode();
            if ((addressListGroupNode != null) && (addressListGroupNode.TreeNodes.Count != 0))
            {
                for (int i = addressListGroupNode.TreeNodes.Count - 1; i >= 0; i--)
                {
                    if (addressListGroupNode.TreeNodes[i].Contact._Uri == uri)
                    {
                        addressListGroupNode.TreeNodes.Remove(addressListGroupNode.TreeNodes[i]);
                        AddressListGroupContact contact = (AddressListGroupContact) addressListGroupNode.Contact;
                        contact.Count--;
                        addressListContactColl.Remove(uri);
                        UpdateAddressListGroupNodeName(GetAddressListGroupNode());
                        RefreshTreeView(MainFormControlManager.GetContactsTreeView);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes every node of the buddy with this uri from every top-level group, scanning
        /// groups and children from last to first so that removal does not shift indexes still to
        /// be visited. An empty or null uri does nothing.
        /// </summary>
        public static void DeleteBuddy(string uri)
        {
            if ((uri != "") && (uri != null))
            {
                TreeNodeEx rootNode = null;
                for (int listGroupIndex = MainFormControlManager.GetContactsTreeView.TreeNodes.Count - 1; listGroupIndex >= 0; listGroupIndex--)
                {
                    // Each group's online count is rebuilt from scratch during this pass. It
                    // counts only remaining children that are online and Approved. For example, a
                    // group with three online approved buddies, one of which is deleted, ends with
                    // 2.
                    int onlineCount = 0;
                    rootNode = MainFormControlManager.GetContactsTreeView.TreeNodes[listGroupIndex];
                    if (rootNode.TreeNodes.Count != 0)
                    {
                        for (int buddyIndex = rootNode.TreeNodes.Count - 1; buddyIndex >= 0; buddyIndex--)
                        {
                            if (rootNode.TreeNodes[buddyIndex].Contact._Uri == uri)
                            {
                                rootNode.TreeNodes.Remove(rootNode.TreeNodes[buddyIndex]);
                                MainFormControlManager.GetContactsTreeView.AfterRemove();
                                // The group with id "-1" is hidden rather than removed when it
                                // empties, following the same rule as SetLastContactsGroupVisible.
                                // The not-in-group node is removed outright.
                                if (rootNode.Contact._Uri == "-1" && rootNode.TreeNodes.Count == 0)
                                {
                                    rootNode.Visible = false;
                                }
                                if (rootNode.Contact._Uri == ToolsUtility._NotInGroupIdentity && rootNode.TreeNodes.Count == 0)
                                {
                                    MainFormControlManager.GetContactsTreeView.TreeNodes.Remove(rootNode);
                                }
                            }
                            else if ((rootNode.TreeNodes[buddyIndex].Contact._statuType == StatusType.Online) || ((rootNode.TreeNodes[buddyIndex].Contact._statuType == StatusType.On_the_Phone) || (rootNode.TreeNodes[buddyIndex].Contact._statuType == StatusType.Chat_With_Friends)))
                            {
                                if (rootNode.TreeNodes[buddyIndex].Contact._relation_status == RelationStatus.Approved)
                                {
                                    onlineCount++;
                                }
                            }
                        }
                    }
                    rootNode.Contact._onlineCount = onlineCount;
                }
                // A second pass removes a matching node at the top level itself, such as one added
                // by AddBuddyNodeToRootNode. It stops after the first match because removing while
                // enumerating cannot go on.
                foreach (TreeNodeEx node in MainFormControlManager.GetContactsTreeView.TreeNodes)
                {
                    if (node.Contact._Uri == uri)
                    {
                        MainFormControlManager.GetContactsTreeView.TreeNodes.Remove(node);
                        MainFormControlManager.GetContactsTreeView.AfterRemove();
                        break;
                    }
                }
                RefreshTreeView(MainFormControlManager.GetContactsTreeView);
            }
        }

        /// <summary>
        /// nodeIndex is a top-level index. The NotInGroup flag is cleared on the node before it
        /// leaves the view.
        /// </summary>
        public static void DeleteBuddyNode(int nodeIndex)
        {
            MainFormControlManager.GetContactsTreeView.TreeNodes[nodeIndex].NotInGroup = false;
            MainFormControlManager.GetContactsTreeView.TreeNodes.Remove(MainFormControlManager.GetContactsTreeView.TreeNodes[nodeIndex]);
        }

        /// <summary>
        /// Removes only the last child whose uri matches and returns its contact. It returns null
        /// when rootNode is null, has no children, or holds no match.
        /// </summary>
        public static Contact DeleteBuddyFromRootNode(TreeNodeEx rootNode, string uri)
        {
            if ((rootNode == null) || (rootNode.TreeNodes.Count == 0))
            {
                return null;
            }
            Contact contact = null;
            for (int buddyIndex = rootNode.TreeNodes.Count - 1; buddyIndex >= 0; buddyIndex--)
            {
                if (rootNode.TreeNodes[buddyIndex].Contact._Uri == uri)
                {
                    contact = rootNode.TreeNodes[buddyIndex].Contact;
                    rootNode.TreeNodes.RemoveAt(buddyIndex);
                    return contact;
                }
            }
            return null;
        }

        /// <summary>
        /// groupNodeIndex must address an existing top-level node. The method returns the last
        /// child with the given uri, or null.
        /// </summary>
        public static TreeNodeEx CheckupUserExistInGroupNode(int groupNodeIndex, string buddyUri)
        {
            if (MainFormControlManager.GetContactsTreeView.TreeNodes[groupNodeIndex].TreeNodes.Count == 0)
            {
                return null;
            }
            for (int buddyIndex = MainFormControlManager.GetContactsTreeView.TreeNodes[groupNodeIndex].TreeNodes.Count - 1; buddyIndex >= 0; buddyIndex--)
            {
                if (MainFormControlManager.GetContactsTreeView.TreeNodes[groupNodeIndex].TreeNodes[buddyIndex].Contact._Uri == buddyUri)
                {
                    return MainFormControlManager.GetContactsTreeView.TreeNodes[groupNodeIndex].TreeNodes[buddyIndex];
                }
            }
            return null;
        }

        /// <summary>
        /// parentId can list several group ids. It is broken into parts by ParseUri with a space
        /// separator, and the buddy belongs to groupId when any part equals it exactly. For
        /// example, "2 5" matches group "5" but not "25".
        /// </summary>
        private static bool CheckUpUserInfoParentId(string groupId, string parentId)
        {
            string[] uriSplitArr = Imps.Client.Mobile.Util.CommonUtil.MobileString.ParseUri(parentId, ' ');
            foreach (string g in uriSplitArr)
            {
                if (g == groupId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the contact's derived device bucket from GetUIDeviceType equals the group
        /// node's bucket.
        /// </summary>
        private static bool CheckupBuddyLoginDevice(UILoginDeviceType groupNodeDeviceType, UserInfo ui)
        {
            UILoginDeviceType uiDeviceType = GetUIDeviceType(ui.contact);
            if (groupNodeDeviceType == uiDeviceType)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Online here means Online, Chat_With_Friends or On_the_Phone. The public overload below
        /// applies the same test to a Contact.
        /// </summary>
        private static bool CheckupBuddyOnline(UserInfo ui)
        {
            if ((ui.contact._statuType == StatusType.Online) || ((ui.contact._statuType == StatusType.Chat_With_Friends) || (ui.contact._statuType == StatusType.On_the_Phone)))
            {
                return true;
            }
            return false;
        }

        public static bool CheckupBuddyOnline(Contact tag)
        {
            if (tag._statuType == StatusType.Online || tag._statuType == StatusType.Chat_With_Friends || tag._statuType == StatusType.On_the_Phone)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// GetBuddyStatu always returns one of SMS, Offline or Online, so each buddy matches
        /// exactly one of the three status groups.
        /// </summary>
        private static bool CheckupBuddyStatus(StatusType groupNodeStatuType, UserInfo ui)
        {
            if (GetBuddyStatu(ui) == groupNodeStatuType)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps a contact to exactly one device bucket. The checks run in order and the first hit
        /// wins: device type Mobile, PC or AP first, then a Mobile friend type, then offline or SMS
        /// status with SMS accepted (Approved or NoApply), else Offline. For example, a contact
        /// with _deviceType PC and _friendsType Mobile lands in PC, not AddressList.
        /// </summary>
        public static UILoginDeviceType GetUIDeviceType(Contact c)
        {
            if (c._deviceType == DeviceType.Mobile)
            {
                return UILoginDeviceType.SmartPhone;
            }
            if (c._deviceType == DeviceType.PC)
            {
                return UILoginDeviceType.PC;
            }
            if (c._deviceType == DeviceType.AP)
            {
                return UILoginDeviceType.Wap;
            }
            if (c._friendsType == FriendsType.Mobile)
            {
                return UILoginDeviceType.AddressList;
            }
            if ((c._statuType == StatusType.Offline || c._statuType == StatusType.SMS) && (c.AcceptSMS == RelationStatus.Approved || c.AcceptSMS == RelationStatus.NoApply))
            {
                return UILoginDeviceType.Sms;
            }
            return UILoginDeviceType.Offline;
        }

        /// <summary>
        /// Returns the first top-level node whose contact has _friendsType Addresslist, or null
        /// when the address-list group has not been added to the contacts view.
        /// </summary>
        public static TreeNodeEx GetAddressListGroupNode()
        {
            foreach (TreeNodeEx nodeEx in MainFormControlManager.GetContactsTreeView.TreeNodes)
            {
                if (nodeEx.Contact._friendsType == FriendsType.Addresslist)
                {
                    return nodeEx;
                }
            }
            return null;
        }

        /// <summary>
        /// Loads the cache from PoomLogic the first time it is needed and reuses it after that.
        /// </summary>
        private static HybridDictionary GetAddressListContactColl()
        {
            if (addressListContactColl == null)
            {
                addressListContactColl = PoomLogic.GetPoomLogicInstance().CreateAddressListContactColl();
            }
            return addressListContactColl;
        }

        /// <summary>
        /// SMS is tested before offline, so a contact that passes both tests counts as SMS.
        /// Anything that is neither counts as Online.
        /// </summary>
        private static StatusType GetBuddyStatu(UserInfo ui)
        {
            if (TreeViewPresenceChangeManager.IsSmsStatus(ui.contact, true))
            {
                return StatusType.SMS;
            }
            if (TreeViewPresenceChangeManager.IsOfflineStatus(ui.contact, true))
            {
                return StatusType.Offline;
            }
            return StatusType.Online;
        }

        /// <summary>
        /// Searches only the direct children of rootNode, not deeper levels, and returns the first
        /// child whose _Uri matches.
        /// </summary>
        public static TreeNodeEx GetNodeByUri(string uri, TreeNodeEx rootNode)
        {
            if ((rootNode != null) && (rootNode.TreeNodes.Count != 0))
            {
                foreach (TreeNodeEx node in rootNode.TreeNodes)
                {
                    if (node.Contact._Uri == uri)
                    {
                        return node;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Searches only the top-level nodes of the view. A null view, a null node list or an empty
        /// one gives null.
        /// </summary>
        private static TreeNodeEx GetNodeByUri(string uri, TreeViewEx treeview)
        {
            if (((treeview == null) || (treeview.TreeNodes == null)) || (treeview.TreeNodes.Count == 0))
            {
                return null;
            }
            foreach (TreeNodeEx node in treeview.TreeNodes)
            {
                if (node.Contact._Uri == uri)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Turns a phone address-list entry into a contact for a tree node. Sim entries take their
        /// name and id directly and get a new phone collection holding their single number under a
        /// fixed key. Other entries must be CFetionContact to get a name and uri; then, when
        /// isNeedReloadName is true, FullName is used in place of the stored name. Every result is
        /// Approved and has _friendsType Sim.
        /// </summary>
        private static Contact InitAddressListUserContact(AddressListContactBase addressListContact, bool isNeedReloadName)
        {
            Contact contact = new AddressListUserContact();
            contact._friendsType = FriendsType.Sim;
            if (addressListContact._type == AddressListType.Sim)
            {
                contact._locationName = addressListContact.name;
                contact._Uri = addressListContact._id.ToString();
                contact._AddressListPhoneColl = new HybridDictionary();
                contact._AddressListPhoneColl.Add("Sim卡号码", addressListContact.phoneNumber);
            }
            else
            {
                CFetionContact contactBase = addressListContact as CFetionContact;
                if (contactBase != null)
                {
                    if (isNeedReloadName)
                    {
                        contact._locationName = contactBase.FullName;
                    }
                    else
                    {
                        contact._locationName = addressListContact.name;
                    }
                    contact._Uri = contactBase.Id.ToString();
                }
                contact._AddressListPhoneColl = addressListContact._PhoneColl;
                // Flags entries whose phone numbers ContactsManager recognises as belonging to a
                // buddy.
                if (ContactsManager.IsFetionBuddy(addressListContact._PhoneColl))
                {
                    contact._isAddressListContactAndFetionBuddy = true;
                }
            }
            contact._addressListType = addressListContact._type;
            contact._relation_status = RelationStatus.Approved;
            return contact;
        }

        /// <summary>
        /// Adds under groupNode every user whose parent-list ids include the group's _Uri, and
        /// counts the online ones. The UserInfoList lock is taken while the caller already holds
        /// the GroupList lock, so the order is GroupList first, then UserInfoList.
        /// </summary>
        private static void InitBuddyNodeByContact(TreeNodeEx groupNode, TreeViewEx tvExContactInfo)
        {
            if (ContactManager._Contacts.UserInfoList != null)
            {
                object syncObject;
                Monitor.Enter(syncObject = ContactManager._Contacts.UserInfoList.SyncRoot);
                try
                {
                    foreach (UserInfo ui in ContactManager._Contacts.UserInfoList.Values)
                    {
                        if (!string.IsNullOrEmpty(ui.contact._parentContactListId))
                        {
                            if (CheckUpUserInfoParentId(groupNode.Contact._Uri, ui.contact._parentContactListId))
                            {
                                TreeNodeEx tn = CreateBuddyNode(ui.contact);
                                groupNode.TreeNodes.Add(tn);
                                if (CheckupBuddyOnline(ui))
                                {
                                    groupNode.Contact._onlineCount++;
                                }
                            }
                        }
                        else if (IsFirstLoopUserList)
                        {
                            CreateUnGroupingNode(tvExContactInfo, ui.contact);
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(syncObject);
                }
            }
        }

        /// <summary>
        /// Scans every user and adds those whose derived device bucket equals deviceType. Because
        /// GetUIDeviceType yields one bucket per contact, each user appears under exactly one
        /// device group.
        /// </summary>
        private static void InitBuddyNodeByDevice(TreeNodeEx groupNode, UILoginDeviceType deviceType)
        {
            if (ContactManager._Contacts.UserInfoList != null)
            {
                object syncObject;
                Monitor.Enter(syncObject = ContactManager._Contacts.UserInfoList.SyncRoot);
                try
                {
                    foreach (UserInfo ui in ContactManager._Contacts.UserInfoList.Values)
                    {
                        if (CheckupBuddyLoginDevice(deviceType, ui))
                        {
                            TreeNodeEx tn;
                            if (ui.contact is MobileContact)
                            {
                                tn = new MobileBuddyTreeNodeEx();
                            }
                            else
                            {
                                tn = new BuddyContactTreeNodeEx();
                            }
                            tn.Contact = ui.contact;
                            groupNode.TreeNodes.Add(tn);
                            if (CheckupBuddyOnline(ui))
                            {
                                groupNode.Contact._onlineCount++;
                            }
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(syncObject);
                }
            }
        }

        /// <summary>
        /// Same pattern as the device variant, but each user is matched against the status stored
        /// on the group contact.
        /// </summary>
        private static void InitBuddyNodeByStatu(TreeNodeEx groupNode)
        {
            if (ContactManager._Contacts.UserInfoList != null)
            {
                object syncObject;
                Monitor.Enter(syncObject = ContactManager._Contacts.UserInfoList.SyncRoot);
                try
                {
                    foreach (UserInfo ui in ContactManager._Contacts.UserInfoList.Values)
                    {
                        if (CheckupBuddyStatus(groupNode.Contact._statuType, ui))
                        {
                            TreeNodeEx tn;
                            if (ui.contact is MobileContact)
                            {
                                tn = new MobileBuddyTreeNodeEx();
                            }
                            else
                            {
                                tn = new BuddyContactTreeNodeEx();
                            }
                            tn.Contact = ui.contact;
                            groupNode.TreeNodes.Add(tn);
                            if (CheckupBuddyOnline(ui))
                            {
                                groupNode.Contact._onlineCount++;
                            }
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(syncObject);
                }
            }
        }

        /// <summary>
        /// Appends the address-list group node at the end of the top level. Its children are filled
        /// later by InitAddressListUserNode.
        /// </summary>
        public static void InitAddressListNode(TreeViewEx tvExContactInfo, GroupType grouptype)
        {
            TreeNodeEx node = CreateAddressGroupNode(MobileContactMenuText.Mobile_Address_List_String, grouptype);
            tvExContactInfo.TreeNodes.Add(node);
        }

        /// <summary>
        /// Fills the address-list group from PoomLogic when IsNeedRefreshAddressList says so. A
        /// reload clears the existing children and the cache first. Either way the collection is
        /// read again, and one node per entry is appended, named by FullName and sharing a single
        /// default portrait image.
        /// </summary>
        public static void InitAddressListUserNode(TreeNodeEx rootNode, bool isReloadAddressListNodes)
        {
            if (IsNeedRefreshAddressList(isReloadAddressListNodes, rootNode))
            {
                if (isReloadAddressListNodes)
                {
                    rootNode.TreeNodes.Clear();
                    addressListContactColl = null;
                }
                addressListContactColl = PoomLogic.GetPoomLogicInstance().CreateAddressListContactColl();
                if (addressListContactColl != null)
                {
                    Image image = ToolsUtility.GetDefaultPhoneContactProtrait();
                    foreach (DictionaryEntry entry in addressListContactColl)
                    {
                        TreeNodeEx node = CreateAddresslistUserNode(InitAddressListUserContact(entry.Value as CFetionContact, true));
                        if (node != null)
                        {
                            node.Contact._userFace = image;
                        }
                        rootNode.TreeNodes.Add(node);
                    }
                    _IsReInitAddressList = false;
                    RefreshTreeView(MainFormControlManager.GetContactsTreeView);
                }
            }
        }

        /// <summary>
        /// Adds one node per PGGroup in the manager's hash and skips entries that are not PGGroup.
        /// With bRefresh, details are filled by finding the node by Sid in
        /// MainFormControlManager.GetPGGroupTreeView, so that step only takes effect when
        /// tvGroupInfo is that view.
        /// </summary>
        public static void InitTreeViewGroupNode(TreeViewEx tvGroupInfo, bool bRefresh)
        {
            foreach (DictionaryEntry de in PGGroupManager._PGGroup.GetPGGroupHash)
            {
                PGGroup pgGroup = de.Value as PGGroup;
                if (pgGroup != null)
                {
                    TreeNodeEx node = CreatePGGroupNode(pgGroup);
                    tvGroupInfo.TreeNodes.Add(node);
                    if (bRefresh)
                    {
                        UpdateGroupTreeNodeInfoByPGGroupInfo(pgGroup);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one top-level node per contact-list group, in the order of the GroupList values,
        /// holding the GroupList lock for the whole pass. The flag is raised before the loop and
        /// dropped after the first group, so ungrouped contacts are placed exactly once.
        /// </summary>
        public static void InitTreeViewGroupNodeByContacts(TreeViewEx tvExContactInfo, GroupType _groupingType)
        {
            IsFirstLoopUserList = true;
            tvExContactInfo.TreeNodeShowMode = MenuItemsControlManager.IsDisplayDouble;
            tvExContactInfo.GroupSortType = GroupSortType.USER_DEFINED;
            object syncObject;
            Monitor.Enter(syncObject = ContactManager._Contacts.GroupList.SyncRoot);
            try
            {
                foreach (Group group in ContactManager._Contacts.GroupList.Values)
                {
                    TreeNodeEx parentNode = CreateGroupNodeByContacts(group.name, group.type, _groupingType, group.id);
                    tvExContactInfo.TreeNodes.Add(parentNode);
                    InitBuddyNodeByContact(parentNode, tvExContactInfo);
                    // After its buddies are added, the group with id "-1" is shown only if it has
                    // children.
                    if (group.id == "-1")
                    {
                        SetLastContactsGroupVisible(parentNode);
                    }
                    IsFirstLoopUserList = false;
                }
            }
            finally
            {
                Monitor.Exit(syncObject);
            }
        }

        /// <summary>
        /// Creates six fixed device groups in this order: PC, SmartPhone, Wap, Sms, AddressList and
        /// Offline. Each one scans all users while it is built.
        /// </summary>
        public static void InitTreeViewGroupNodeByDevice(TreeViewEx tvExContactInfo, GroupType _groupingType)
        {
            tvExContactInfo.TreeNodeShowMode = MenuItemsControlManager.IsDisplayDouble;
            tvExContactInfo.GroupSortType = GroupSortType.DEVICE;
            tvExContactInfo.TreeNodes.Add(CreateGroupNodeByDevice(global::Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.TreeView_Group_Node_Pc_Text, FriendsType.Fetion, _groupingType, UILoginDeviceType.PC));
            tvExContactInfo.TreeNodes.Add(CreateGroupNodeByDevice(global::Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.TreeView_Group_Node_SmartPhone_Text, FriendsType.Fetion, _groupingType, UILoginDeviceType.SmartPhone));
            tvExContactInfo.TreeNodes.Add(CreateGroupNodeByDevice(global::Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.TreeView_Group_Node_Wap_Text, FriendsType.Fetion, _groupingType, UILoginDeviceType.Wap));
            tvExContactInfo.TreeNodes.Add(CreateGroupNodeByDevice(global::Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.TreeView_Group_Node_Sms_Text, FriendsType.Fetion, _groupingType, UILoginDeviceType.Sms));
            tvExContactInfo.TreeNodes.Add(CreateGroupNodeByDevice(global::Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.TreeView_Group_Node_Mobile_Buddy_Text, FriendsType.Fetion, _groupingType, UILoginDeviceType.AddressList));
            tvExContactInfo.TreeNodes.Add(CreateGroupNodeByDevice(global::Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.TreeView_Group_Node_Offline_Text, FriendsType.Fetion, _groupingType, UILoginDeviceType.Offline));
        }

        /// <summary>
        /// Creates three fixed status groups, Online, SMS and Offline, which together cover every
        /// value GetBuddyStatu can return.
        /// </summary>
        public static void InitTreeViewGroupNodeByStatus(TreeViewEx tvExContactInfo, GroupType _groupingType)
        {
            tvExContactInfo.TreeNodeShowMode = MenuItemsControlManager.IsDisplayDouble;
            tvExContactInfo.GroupSortType = GroupSortType.STATUS;
            tvExContactInfo.TreeNodes.Add(CreateGroupNodeByStatus(global::Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.TreeView_Group_Node_Online_Text, FriendsType.Fetion, _groupingType, StatusType.Online));
            tvExContactInfo.TreeNodes.Add(CreateGroupNodeByStatus(global::Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.TreeView_Group_Node_Sms_Text, FriendsType.Fetion, _groupingType, StatusType.SMS));
            tvExContactInfo.TreeNodes.Add(CreateGroupNodeByStatus(global::Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.TreeView_Group_Node_Offline_Text, FriendsType.Fetion, _groupingType, StatusType.Offline));
        }

        /// <summary>
        /// Returns false only when no reload is asked for, the cache is non-null and non-empty, and
        /// the given root node already has children. Every other case, including a null root node,
        /// asks for a refresh.
        /// </summary>
        private static bool IsNeedRefreshAddressList(bool isReloadAddressListNodes, TreeNodeEx addresslistRootNode)
        {
            if (isReloadAddressListNodes)
            {
                return true;
            }
            if ((addressListContactColl == null) || (addressListContactColl.Count == 0))
            {
                return true;
            }
            if ((addresslistRootNode != null) && (addresslistRootNode.TreeNodes.Count > 0))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only asks the view to repaint. A NullReferenceException raised during Invalidate is
        /// swallowed, so callers never see it.
        /// </summary>
        public static void RefreshTreeView(TreeViewEx tvExContactInfo)
        {
            try
            {
                if (tvExContactInfo != null)
                {
                    tvExContactInfo.Invalidate();
                }
            }
            catch (NullReferenceException)
            {
            }
        }

        /// <summary>
        /// Hides the group when it has no children and shows it otherwise.
        /// </summary>
        private static void SetLastContactsGroupVisible(TreeNodeEx tne)
        {
            if (tne.TreeNodes.Count == 0)
            {
                tne.Visible = false;
            }
            else
            {
                tne.Visible = true;
            }
        }

        /// <summary>
        /// Copies a group's stored details onto its node in the group tree view, which it finds by
        /// Sid. It does nothing when no node has that Sid. Fields that are null on the group leave
        /// the node's value in place.
        /// </summary>
        private static void UpdateGroupTreeNodeInfoByPGGroupInfo(PGGroup pgGroup)
        {
            TreeNodeEx node = FindTreeNodeByGroupID(MainFormControlManager.GetPGGroupTreeView, pgGroup.Sid);
            if (node != null)
            {
                if (pgGroup.Introduction != null)
                {
                    node.Contact._presence = pgGroup.Introduction;
                }
                if (pgGroup.Bulletin != null)
                {
                    node.Contact._extend_statuType = pgGroup.Bulletin;
                }
                if (pgGroup.ThumbNail != null)
                {
                    node.Contact._userFace = pgGroup.ThumbNail;
                }
                // NOT_MEMBER leaves the relation status as it is. REJECT becomes Rrejected,
                // UNSUBSCRIPTION becomes NoApply, and every other state becomes Approved.
                if (pgGroup.SubscriptionStatus == PGGroupSubscriptionStatus.NOT_MEMBER)
                {
                    //No Change
                }
                else if ((pgGroup.SubscriptionStatus != PGGroupSubscriptionStatus.UNSUBSCRIPTION) && (pgGroup.SubscriptionStatus != PGGroupSubscriptionStatus.REJECT))
                {
                    node.Contact._relation_status = RelationStatus.Approved;
                }
                else if (pgGroup.SubscriptionStatus == PGGroupSubscriptionStatus.REJECT)
                {
                    node.Contact._relation_status = RelationStatus.Rrejected;
                }
                else
                {
                    node.Contact._relation_status = RelationStatus.NoApply;
                }
                if (pgGroup.Name != null)
                {
                    // Approved groups show counts as "(online/total)", so 3 online of 20 members
                    // reads "(3/20)". Rejected or pending groups get counts of -1 and a status
                    // text in place of the counts.
                    if (node.Contact._relation_status == RelationStatus.Approved)
                    {
                        node.Contact._locationName = pgGroup.Name;
                        SetDefaultMemberCount(node.Contact, pgGroup.MemberOnlineCount, pgGroup.CurrentMemberCount);
                        node.GroupFriendCountText = string.Format("({0}/{1})", pgGroup.MemberOnlineCount, pgGroup.CurrentMemberCount);
                        node.Text = node.Contact._locationName;
                    }
                    else if (node.Contact._relation_status == RelationStatus.Rrejected)
                    {
                        node.Contact._locationName = pgGroup.Name;
                        node.Text = pgGroup.Name;
                        SetDefaultMemberCount(node.Contact, -1, -1);
                        node.GroupFriendCountText = global::Imps.Client.Mobile.Utility.StringTable.StringTable.Contact.Rejected;
                    }
                    else
                    {
                        node.Contact._locationName = pgGroup.Name;
                        node.Text = pgGroup.Name;
                        SetDefaultMemberCount(node.Contact, -1, -1);
                        node.GroupFriendCountText = global::Imps.Client.Mobile.Utility.StringTable.StringTable.Contact.WaitValidate;
                    }
                }
                // The chatting list entry for this group uri is renamed even when pgGroup.Name is
                // null.
                ChattingListControlItems.UpdateChattingItemTextByUri(pgGroup.Uri, pgGroup.Name);
            }
        }

        /// <summary>
        /// Only the subscription status is copied from the incoming group onto the locally stored
        /// one with the same uri. The node is then redrawn from the local copy. Unknown uris are
        /// ignored.
        /// </summary>
        public static void UpdateGroupTreeNodeInfoByApplyResult(PGGroup pgGroup)
        {
            PGGroup localGroup = PGGroupManager._PGGroup.GetPGGroup(pgGroup.Uri);
            if (localGroup != null)
            {
                localGroup.SubscriptionStatus = pgGroup.SubscriptionStatus;
                UpdateGroupTreeNodeInfoByPGGroupInfo(localGroup);
                MainFormControlManager.GetPGGroupTreeView.Refresh();
            }
        }

        /// <summary>
        /// Merges each incoming group into the locally stored group with the same uri, skipping
        /// unknown ones, and then updates that group's node. The tree is refreshed once after all
        /// groups instead of once per group. An open properties form whose PGGroupID equals the Sid
        /// gets the incoming data before the merge.
        /// </summary>
        public static void UpdateGroupTreeNodeInfoByPGGroupInfo(HybridDictionary pgGroupHash)
        {
            IDictionaryEnumerator it = pgGroupHash.GetEnumerator();
            TreeViewEx tvGroupInfo = MainFormControlManager.GetPGGroupTreeView;
            GroupPropertiesForm pgGroupForm = ShowFormManager.CheckUpShowedForm(GroupPropertiesForm.GetKeyToString()) as GroupPropertiesForm;
            while (it.MoveNext())
            {
                PGGroup pgGroup = it.Value as PGGroup;
                if ((pgGroupForm != null) && (pgGroupForm.PGGroupID == pgGroup.Sid))
                {
                    pgGroupForm.AsyncUpdateGroupInfoDetails(pgGroup);
                }
                PGGroup localGroup = PGGroupManager._PGGroup.GetPGGroup(pgGroup.Uri);
                if (localGroup == null)
                {
                    continue;
                }
                if (pgGroup.Name != null)
                {
                    localGroup.Name = pgGroup.Name;
                }
                if (pgGroup.Introduction != null)
                {
                    localGroup.Introduction = pgGroup.Introduction;
                }
                // A changed ThumbCRC means the portrait changed, so the stored CRC is replaced and
                // a large portrait is requested over HTTP.
                if (pgGroup.ThumbCRC != localGroup.ThumbCRC)
                {
                    localGroup.ThumbCRC = pgGroup.ThumbCRC;
                    Common.GetHttpManagerInstance().GetGroupPortrait(localGroup.Uri, PortraitSize.Large);
                }
                if (pgGroup.Bulletin != null)
                {
                    localGroup.Bulletin = pgGroup.Bulletin;
                }
                if (pgGroup.Category != null)
                {
                    localGroup.Category = pgGroup.Category;
                }
                localGroup.SubscriptionStatus = pgGroup.SubscriptionStatus;
                // Member counts are taken from the incoming group only while the merged state is a
                // subscribed one. Otherwise the stored counts are kept, and the node update then
                // shows -1 for non-approved groups.
                if ((localGroup.SubscriptionStatus != PGGroupSubscriptionStatus.REJECT) && ((localGroup.SubscriptionStatus != PGGroupSubscriptionStatus.UNSUBSCRIPTION) && (localGroup.SubscriptionStatus != PGGroupSubscriptionStatus.NOT_MEMBER)))
                {
                    localGroup.MemberOnlineCount = pgGroup.MemberOnlineCount;
                    localGroup.CurrentMemberCount = pgGroup.CurrentMemberCount;
                }
                UpdateGroupTreeNodeInfoByPGGroupInfo(localGroup);
            }
            tvGroupInfo.Refresh();
        }

        /// <summary>
        /// Redraws one group's node from its stored PGGroup and refreshes the group view. It does
        /// nothing when the uri is unknown.
        /// </summary>
        public static void UpdateGroopTreeNodeInfoByPGGroupInfo(string sUri)
        {
            PGGroup pgGroup = PGGroupManager._PGGroup.GetPGGroup(sUri);
            if (pgGroup == null)
            {
                return;
            }
            UpdateGroupTreeNodeInfoByPGGroupInfo(pgGroup);
            MainFormControlManager.GetPGGroupTreeView.Refresh();
        }

        /// <summary>
        /// Counts are written only when the contact is a FetionGroupContact; any other contact is
        /// left unchanged.
        /// </summary>
        private static void SetDefaultMemberCount(Contact c, int onlineCount, int memberCount)
        {
            FetionGroupContact contact = c as FetionGroupContact;
            if (contact != null)
            {
                contact.OnlineCount = onlineCount;
                contact.MemberCount = memberCount;
            }
        }

        /// <summary>
        /// Copies the stored thumbnail of the group onto its node and refreshes the view. It does
        /// nothing when the group or its node is missing.
        /// </summary>
        public static void UpdatePGGroupTreeNodePortrait(string sUri)
        {
            PGGroup pgGroup = PGGroupManager._PGGroup.GetPGGroup(sUri);
            if (pgGroup == null)
            {
                return;
            }
            TreeNodeEx tnexPGGroupInfo = FindTreeNodeByGroupID(MainFormControlManager.GetPGGroupTreeView, pgGroup.Sid);
            if (tnexPGGroupInfo != null)
            {
                tnexPGGroupInfo.Contact._userFace = pgGroup.ThumbNail;
                MainFormControlManager.GetPGGroupTreeView.Refresh();
            }
        }

        /// <summary>
        /// Checks only the top-level nodes, in order, and returns the first whose Sid equals sSID,
        /// or null.
        /// </summary>
        private static TreeNodeEx FindTreeNodeByGroupID(TreeViewEx tvExGroupInfo, string sSID)
        {
            int nCnt = tvExGroupInfo.TreeNodes.Count;
            for (int nIndex = 0; nIndex < nCnt; nIndex++)
            {
                if (tvExGroupInfo.TreeNodes[nIndex].Sid == sSID)
                {
                    return tvExGroupInfo.TreeNodes[nIndex];
                }
            }
            return null;
        }

        /// <summary>
        /// Renames an address-list child and replaces its phone collection. It then forces
        /// UpdateContactInfo whether or not the group is expanded.
        /// </summary>
        private static void UpdateNodeInfo(string uri, TreeNodeEx rootNode, string name, HybridDictionary coll)
        {
            TreeNodeEx node = GetNodeByUri(uri, rootNode);
            if (node != null)
            {
                node.Contact._locationName = name;
                node.Contact._AddressListPhoneColl = coll;
                node.Text = name;
                UpdateNodeInfo(true, node);
            }
        }

        /// <summary>
        /// Refreshes a child's displayed info only while its parent group is expanded.
        /// </summary>
        public static void UpdateNodeInfo(string uri, TreeNodeEx rootNode)
        {
            TreeNodeEx node = GetNodeByUri(uri, rootNode);
            if (node != null)
            {
                UpdateNodeInfo(rootNode.IsExpand, node);
            }
        }

        private static void UpdateNodeInfo(bool isRootNodeExpand, TreeNodeEx childNode)
        {
            if (isRootNodeExpand)
            {
                childNode.UpdateContactInfo();
            }
        }

        /// <summary>
        /// Does nothing when the contacts view has no address-list group.
        /// </summary>
        public static void UpdateAddressListContactNode(string uri, string name, HybridDictionary coll)
        {
            TreeNodeEx addressListGroupNode = GetAddressListGroupNode();
            if (addressListGroupNode != null)
            {
                UpdateNodeInfo(uri, addressListGroupNode, name, coll);
            }
        }

        /// <summary>
        /// Resets the group's display name to the fixed address-list text. nodeEx must not be null.
        /// </summary>
        public static void UpdateAddressListGroupNodeName(TreeNodeEx nodeEx)
        {
            nodeEx.Contact._locationName = MobileContactMenuText.Mobile_Address_List_String;
        }
    }
}
