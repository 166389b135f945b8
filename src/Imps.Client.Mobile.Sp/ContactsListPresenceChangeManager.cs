/*
 * Keeps the contact tree in step with presence events. A single instance, created on the first use
 * of gatOwner, binds to the main contact list that MainFormControlManager holds at that moment.
 * StatusChange2 plays an online sound and recounts each group's online contacts.
 * ChangedPresenceByStatus and ChangePresenceByStatu move contacts between the online, SMS and
 * offline status groups found by GetNodeByStatus, classifying each contact by comparing its
 * current status with PriviousStatusType through IsSmsStatus and IsOfflineStatus. Each of these
 * update methods ends in RefreshTreeView, which hands the list to ContactListItemManager.
 */
using System;
using ImpsInterface;
using Imps.Client.Mobile.ControlsEx;
using System.Windows.Forms;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Sp.Refactoring.ContactListRefactor;
using System.Runtime.CompilerServices;
using Imps.Client.Mobile.Sp.Workflows;
using Imps.Client.Mobile.Sp.Refactoring;
using ContactListRefactor = Imps.Client.Mobile.Sp.Refactoring.ContactListRefactor;

namespace Imps.Client.Mobile.Sp
{ 
    public class ContactsListPresenceChangeManager
    {
        /// <summary>
        /// Set once in the constructor from MainFormControlManager.GetContactsList, so gatOwner
        /// should first be read after that list exists.
        /// </summary>
        DerivedContactsList _tvContact;
        static ContactsListPresenceChangeManager _owner;
        private ContactsListPresenceChangeManager()
        {
            _tvContact = MainFormControlManager.GetContactsList;
        }

        /// <summary>
        /// Creates the instance on first read; the constructor is private, so this property is the
        /// only way to obtain one.
        /// </summary>
        public static ContactsListPresenceChangeManager gatOwner
        {
            get
            {
                if (_owner == null)
                {
                    _owner = new ContactsListPresenceChangeManager();
                }
                return _owner;
            }
        }

        /// <summary>
        /// Refreshes the whole main list whichever Uris changed.
        /// </summary>
        public void PresenceChange(string[] Uris)
        {
            RefreshTreeView(_tvContact);
        }

        /// <summary>
        /// Refreshes the list passed in, which need not be the main list held by this instance.
        /// </summary>
        public void DetailInfoChange(DerivedContactsList tvContactInfo)
        {
            RefreshTreeView(tvContactInfo);
        }

        public void StatusChange2(IMPresenceEventArgs p_imPresenceEventArgs, bool IsDisplayOffline)
        {
            // After a forced logout no update is applied, not even a refresh.
            if (Common._MyLogtouType == LogoutType.ForceLogout)
            {
                return;
            }
            if (null == p_imPresenceEventArgs || p_imPresenceEventArgs.TargetUserInfoList == null || p_imPresenceEventArgs.TargetUserInfoList.Length == 0)
            {
                return;
            }
            // The loop stops at the first contact that went from ST_OFFLINE to busy, away or
            // online, so one event plays at most one sound however many contacts came online. A
            // previous ST_INVALID_STATE does not trigger it.
            for (int i = 0; i < p_imPresenceEventArgs.TargetUserInfoList.Length; i++)
            {
                if (p_imPresenceEventArgs.TargetUserInfoList[i].contact.PriviousStatusType == StatusType.ST_OFFLINE)
                {
                    if (p_imPresenceEventArgs.TargetUserInfoList[i].contact._statuType == StatusType.ST_BUSY
                       || p_imPresenceEventArgs.TargetUserInfoList[i].contact._statuType == StatusType.ST_AWAY
                       || p_imPresenceEventArgs.TargetUserInfoList[i].contact._statuType == StatusType.ST_ONLINE
                        )
                    {
                        NotifyManager.GetNotifyManagerInstance().SoundNotifyByOnline();
                        break;
                    }
                }
            }
            // Recounts every group of the main list, not only the groups holding changed contacts.
            // A contact counts when its status is neither ST_OFFLINE nor ST_INVALID_STATE and its
            // relation is RS_FRIEND. For example, a group with an online friend, a busy friend and
            // an online non-friend gets 2. The count is stored on the group node's own contact.
            for (int i = 0; i < _tvContact.GroupCount(); i++)
            {
                DerivedGroupNode tempResNode = _tvContact.GetGroup(i) as DerivedGroupNode;
                int onlinecount = 0;
                if (tempResNode.ContactsCount()==0)
                {
                    tempResNode.contact._onlineCount = 0;
                    continue;
                }
                for (int j = 0; j < tempResNode.ContactsCount(); j++)
                {
                    EmbodyContactNode resContactNode = tempResNode.GetContacts(j) as EmbodyContactNode;
                    if (resContactNode.contact._statuType != StatusType.ST_OFFLINE &&
                        resContactNode.contact._statuType != StatusType.ST_INVALID_STATE &&
                        resContactNode.contact._relation_status==RelationStatus.RS_FRIEND
                        )
                    {
                        onlinecount++;
                    }
                }
                tempResNode.contact._onlineCount = onlinecount;
            }
            RefreshTreeView(_tvContact);
        }
        static Object lockPresenceChangeobj = new object();
        /// <summary>
        /// MethodImplOptions.Synchronized locks this instance for the call, so refreshes requested
        /// from different threads run one at a time.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void RefreshTreeView(DerivedContactsList tvContact)
        {
            ContactListRefactor.ContactListItemManager.RefreshTreeView(tvContact);
        }

        public static bool IsSmsStatus(UserInfo ui, bool isCurrentStatus)
        {
            return IsSmsStatus(ui.contact, isCurrentStatus);
        }

        /// <summary>
        /// Treats a contact as SMS-reachable when three things hold: the chosen status (current or
        /// previous) is ST_OFFLINE or ST_INVALID_STATE, AcceptSMS is RS_FRIEND or RS_NONE, and the
        /// relation is RS_FRIEND. For example, an offline friend with AcceptSMS RS_NONE gives true,
        /// while the same contact with status ST_BUSY gives false.
        /// </summary>
        public static bool IsSmsStatus(Contact c, bool isCurrentStatus)
        {
            StatusType stype = StatusType.ST_INVALID_STATE;
            if (isCurrentStatus)
            {
                stype = c._statuType;
            }
            else
            {
                stype = c.PriviousStatusType;
            }
            if (stype == StatusType.ST_OFFLINE || stype == StatusType.ST_INVALID_STATE)
            {
                if (c.AcceptSMS == RelationStatus.RS_FRIEND || c.AcceptSMS == RelationStatus.RS_NONE)
                {
                    if (c._relation_status == RelationStatus.RS_FRIEND)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same status test as IsSmsStatus, but returns true when the contact refuses SMS
        /// (RS_NOT_ACCEPT) or is not a friend. An offline friend whose AcceptSMS is RS_FRIEND is
        /// therefore SMS, not offline.
        /// </summary>
        public static bool IsOfflineStatus(Contact contact, bool isCurrentStatus)
        {
            StatusType stype = StatusType.ST_INVALID_STATE;
            if (isCurrentStatus)
            {
                stype = contact._statuType;
            }
            else
            {
                stype = contact.PriviousStatusType;
            }
            if (stype == StatusType.ST_OFFLINE || stype == StatusType.ST_INVALID_STATE)
            {
                if (contact.AcceptSMS == RelationStatus.RS_NOT_ACCEPT ||
                    contact._relation_status != RelationStatus.RS_FRIEND)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Status groups are recognised by the status stored on each group node's contact, and the
        /// first matching group in list order wins. Only ST_ONLINE, ST_OFFLINE and ST_INVALID_STATE
        /// can match; any other status returns null. The SMS group is the ST_INVALID_STATE group
        /// whose _Uri is not "-3".
        /// </summary>
        public DerivedGroupNode GetNodeByStatus(DerivedContactsList tvContactInfo, StatusType statutype)
        {
            for (int i = 0; i < tvContactInfo.GroupCount(); i++)
            {
                DerivedGroupNode tempResNode = tvContactInfo.GetGroup(i) as DerivedGroupNode;
                if (statutype == StatusType.ST_OFFLINE || statutype == StatusType.ST_ONLINE)
                {
                    if (tempResNode.contact._statuType == statutype)
                    {
                        return tempResNode;
                    }
                }
                if (statutype == StatusType.ST_INVALID_STATE)
                {
                    if (tempResNode.contact._statuType == statutype &&
                        tempResNode.contact._Uri != "-3")
                    {
                        return tempResNode;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// For each contact in the event, nodeResFrom is the group it should end up in: online when
        /// OfflineToOnline holds, the SMS group when IsSmsStatus holds now, otherwise offline.
        /// nodeResTo is the status group that holds the contact now. The contact is removed from
        /// nodeResTo and added as a new DerivedContactNode under nodeResFrom.
        /// </summary>
        public void ChangedPresenceByStatus(IMPresenceEventArgs myImPresenceEventArgs)
        {
            DerivedGroupNode nodeResFrom = null;
            DerivedGroupNode nodeResTo = null;

            DerivedGroupNode nodeResonline = GetNodeByStatus(_tvContact, StatusType.ST_ONLINE);
            DerivedGroupNode nodeResSms = GetNodeByStatus(_tvContact, StatusType.ST_INVALID_STATE);
            DerivedGroupNode nodeResOffline = GetNodeByStatus(_tvContact, StatusType.ST_OFFLINE);

            for (int j = 0; j < myImPresenceEventArgs.TargetUserInfoList.Length; j++)
            {
                if (OfflineToOnline(myImPresenceEventArgs.TargetUserInfoList[j].contact))
                {
                    nodeResFrom = nodeResonline;
                }
                else if (IsSmsStatus(myImPresenceEventArgs.TargetUserInfoList[j].contact, true))
                {
                    nodeResFrom = nodeResSms;
                }
                else
                {
                    nodeResFrom = nodeResOffline;
                }
                // A contact is skipped when its target group is missing or already lists its Uri.
                if (nodeResFrom == null)
                {
                    continue;
                }
                if (IsIncludeUser(nodeResFrom, myImPresenceEventArgs.TargetUserInfoList[j].contact._Uri))
                {
                    continue;
                }

                string strUserUri = myImPresenceEventArgs.TargetUserInfoList[j].contact._Uri;
                // Searched in online, SMS, offline order; the first group containing the Uri is
                // the one the contact is removed from.
                nodeResTo = SearchResNode(strUserUri, nodeResonline, nodeResSms, nodeResOffline);
                if (null == nodeResTo)
                {
                    continue;
                }


                // A new node is built only when the delete returned a Contact, so a failed delete
                // adds nothing.
                Contact tmpContactOut = ContactListItemManager.DeleteBuddyFromRootNode(nodeResTo,
                    myImPresenceEventArgs.TargetUserInfoList[j].contact._Uri);
                if (null != tmpContactOut)
                {
                    DerivedContactNode tmpNodeRes = new DerivedContactNode(tmpContactOut);
                    tmpNodeRes.Group = nodeResFrom;
                    nodeResFrom.AddContacts(tmpNodeRes);
                }
                // The online group's count is refreshed after each contact, counting IsOnline
                // rather than using the rule in StatusChange2.
                nodeResonline.contact._onlineCount = GetOnlineCount(nodeResonline);
            }

            RefreshTreeView(_tvContact);
        }

        /// <summary>
        /// Returns 0 for a null or empty group; children are cast to EmbodyContactNode.
        /// </summary>
        private int GetOnlineCount(DerivedGroupNode node)
        {
            if (node==null||node.ContactsCount()==0)
            {
                return 0;
            }
            int res = 0;
            for (int i = 0; i < node.ContactsCount(); i++)
            {
                if (((EmbodyContactNode)node.GetContacts(i)).contact.IsOnline)
                {
                    res++;
                }
            }
            return res;
        }
        /// <summary>
        /// Takes the groups as params so callers list candidates in priority order; no groups, or a
        /// null or empty Uri, gives null.
        /// </summary>
        private DerivedGroupNode SearchResNode(string uri, params DerivedGroupNode[] resNodes)
        {
            if (resNodes.Length == 0 || uri == null || uri.Length == 0)
            {
                return null;
            }
            foreach (DerivedGroupNode node in resNodes)
            {
                if (IsIncludeUser(node, uri))
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Linear scan comparing _Uri on each child cast to EmbodyContactNode; a null or empty
        /// group gives false.
        /// </summary>
        private bool IsIncludeUser(DerivedGroupNode node, string uri)
        {
            if (node != null && node.ContactsCount() > 0)
            {
                for (int i = 0; i < node.ContactsCount(); i++)
                {
                    if (((EmbodyContactNode)node.GetContacts(i)).contact._Uri == uri)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when the previous status fell in the SMS or offline category and the contact is now
        /// online. It also plays the online sound, but only when the previous status was exactly
        /// ST_OFFLINE, so each call can have that side effect.
        /// </summary>
        private bool OfflineToOnline(Contact buddyContact)
        {
            if (IsSmsStatus(buddyContact, false) ||
                        IsOfflineStatus(buddyContact, false)
                        )
            {
                if (buddyContact.IsOnline)
                {
                    if (buddyContact.PriviousStatusType == StatusType.ST_OFFLINE)
                    {
                        NotifyManager.GetNotifyManagerInstance().SoundNotifyByOnline();
                    }
                    return true;
                }
            }
            return false;

        }
        /// <summary>
        /// Classifies each contact with four flags and moves it between the status groups of
        /// tvContact. The flags are tested in a fixed priority, so only the first true one picks
        /// the move. Offline-to-online moves the contact from the offline or SMS group to online,
        /// and online-to-offline moves it from online to the offline or SMS group. SmsToOnline
        /// moves it from offline to SMS, and OnlineToSms moves it from SMS to offline.
        /// </summary>
        public void ChangePresenceByStatu(IMPresenceEventArgs myImPresenceEventArgs, DerivedContactsList tvContact)
        {
            if (null == myImPresenceEventArgs)
            {
                return;
            }


            for (int i = 0; i < myImPresenceEventArgs.TargetUserInfoList.Length; i++)
            {
                bool IsFromOfflineToOnline = false;
                bool IsFromOnlineToOffline = false;
                bool IsFromSmsToOnline = false;
                bool IsFromOnlineToSms = false;
                // Previous status ST_OFFLINE or ST_INVALID_STATE and now busy, away or online; the
                // sound plays only when the previous status was ST_OFFLINE.
                if ((myImPresenceEventArgs.TargetUserInfoList[i].contact.PriviousStatusType == StatusType.ST_OFFLINE
                     || myImPresenceEventArgs.TargetUserInfoList[i].contact.PriviousStatusType == StatusType.ST_INVALID_STATE
                    ))
                {
                    if (myImPresenceEventArgs.TargetUserInfoList[i].contact._statuType == StatusType.ST_BUSY
                    || myImPresenceEventArgs.TargetUserInfoList[i].contact._statuType == StatusType.ST_AWAY
                    || myImPresenceEventArgs.TargetUserInfoList[i].contact._statuType == StatusType.ST_ONLINE
                     )
                    {
                        IsFromOfflineToOnline = true;
                        if (myImPresenceEventArgs.TargetUserInfoList[i].contact.PriviousStatusType == StatusType.ST_OFFLINE)
                        {
                            NotifyManager.GetNotifyManagerInstance().SoundNotifyByOnline();
                        }
                    }
                }
                // Set when the previous status was busy, away or online and the contact is now
                // SMS-reachable or IsOffline.
                if (IsSmsStatus(myImPresenceEventArgs.TargetUserInfoList[i], true) ||
                    myImPresenceEventArgs.TargetUserInfoList[i].contact.IsOffline)
                {
                    if (myImPresenceEventArgs.TargetUserInfoList[i].contact.PriviousStatusType == StatusType.ST_BUSY
                    || myImPresenceEventArgs.TargetUserInfoList[i].contact.PriviousStatusType == StatusType.ST_AWAY
                    || myImPresenceEventArgs.TargetUserInfoList[i].contact.PriviousStatusType == StatusType.ST_ONLINE
                     )
                    {
                        IsFromOnlineToOffline = true;

                    }
                }
                // Set when the contact is SMS-reachable now and IsOfflineStatus held for its
                // previous status.
                if (IsSmsStatus(myImPresenceEventArgs.TargetUserInfoList[i], true) &&
                    IsOfflineStatus(myImPresenceEventArgs.TargetUserInfoList[i].contact,false)
                    )
                {
                    IsFromSmsToOnline = true;
                }
                // Set when the contact is now IsOffline and was SMS-reachable under its previous
                // status.
                if (myImPresenceEventArgs.TargetUserInfoList[i].contact.IsOffline &&
                    IsSmsStatus(myImPresenceEventArgs.TargetUserInfoList[i], false)
                    )
                {
                    IsFromOnlineToSms = true;
                }
                // Looked up again for each contact, so moves made for earlier contacts in the same
                // event are seen.
                DerivedGroupNode nodeResonline = GetNodeByStatus(tvContact, StatusType.ST_ONLINE);
                DerivedGroupNode nodeResSms = GetNodeByStatus(tvContact, StatusType.ST_INVALID_STATE);
                DerivedGroupNode nodeResOffline = GetNodeByStatus(tvContact, StatusType.ST_OFFLINE);

                DerivedGroupNode nodeResTo = null;
                DerivedGroupNode nodeResFrom = null;
                Contact tmpContact = null;
                bool IsFindUser = false;
                if (IsFromOfflineToOnline || IsFromOnlineToOffline ||
                    IsFromSmsToOnline || IsFromOnlineToSms)
                {
                    if (IsFromOfflineToOnline)
                    {
                        // If the previous status is in neither category, nodeResFrom stays null
                        // and the contact is not moved.
                        if (IsOfflineStatus(myImPresenceEventArgs.TargetUserInfoList[i].contact, false))
                        {
                            nodeResFrom = nodeResOffline;
                        }
                        else if (IsSmsStatus(myImPresenceEventArgs.TargetUserInfoList[i].contact, false))
                        {
                            nodeResFrom = nodeResSms;
                        }
                        nodeResTo = nodeResonline;
                    }
                    else if (IsFromOnlineToOffline)
                    {
                        if (myImPresenceEventArgs.TargetUserInfoList[i].contact.IsOffline)
                        {
                            nodeResTo = nodeResOffline;
                        }
                        else if (IsSmsStatus(myImPresenceEventArgs.TargetUserInfoList[i].contact, true))
                        {
                            nodeResTo = nodeResSms;
                        }
                        nodeResFrom = nodeResonline;
                    }
                    else if (IsFromSmsToOnline)
                    {
                        nodeResFrom = nodeResOffline;
                        nodeResTo = nodeResSms;
                    }
                    else if (IsFromOnlineToSms)
                    {
                        nodeResFrom = nodeResSms;
                        nodeResTo = nodeResOffline;
                    }
                    if (null != nodeResFrom)
                    {
                        // Scans from the end and stops at the first match, removing it through the
                        // group's owner; null children are skipped.
                        for (int j = nodeResFrom.ContactsCount() - 1; j >= 0; j--)
                        {
                            EmbodyContactNode resNode = (EmbodyContactNode)nodeResFrom.GetContacts(j);
                            if (null == resNode)
                            {
                                continue;
                            }
                            if (resNode.contact._Uri == myImPresenceEventArgs.TargetUserInfoList[i].contact._Uri)
                            {
                                tmpContact = resNode.contact;
                                nodeResFrom.owner.RemoveContacts(resNode);
                                IsFindUser = true;
                                break;
                            }
                        }
                        // The contact is added to the target only when it was found and the target
                        // group exists.
                        if (null != nodeResTo)
                        {
                            if (IsFindUser)
                            {
                                DerivedContactNode tmpNode = new DerivedContactNode(tmpContact);
                                tmpNode.Group = nodeResTo;
                                nodeResTo.AddContacts(tmpNode);
                            }
                        }
                    }
                }
            }

            // One refresh covers every contact in the event.
            RefreshTreeView(tvContact); ;
        }
    }
}
