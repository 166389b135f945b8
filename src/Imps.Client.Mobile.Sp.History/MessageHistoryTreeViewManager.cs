/*
 * Builds and maintains a three-group message-history tree on a TreeViewEx.
 * InitMessageHistoryTreeView must be called first. It stores the tree and adds the group nodes,
 * whose tag data carries the ids "0", "1" and "2" in _Uri. It then reads the history-file
 * dictionary from HistoryManager and adds one leaf for each non-empty file name, under the group
 * whose id matches the dictionary key. When the system message file exists, one extra node is
 * added under the first group. Deletions map a tag's SaveMessageType back to a group id through
 * GetTypeBySaveMessageType and search the top-level nodes for that id.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.Poom;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.Status;
using Imps.Client.UI.Utility.History;
using Imps.Client.IMCore;
using System.Windows.Forms;
using StringTable = Imps.Client.Mobile.Utility.StringTable;
namespace Imps.Client.Mobile.Sp.History
{
    public class MessageHistoryTreeViewManager
    {
        /// <summary>
        /// Lazily created shared instance. Dispose sets it back to null, so the next accessor call
        /// builds a new one.
        /// </summary>
        private static MessageHistoryTreeViewManager _messageHistoryTreeViewManager;
        /// <summary>
        /// Set by InitMessageHistoryTreeView and read by every other instance method, so those
        /// methods depend on that call having run first.
        /// </summary>
        public TreeViewEx _messageHistoryTreeView;
        private MessageHistoryTreeViewManager() { }

        /// <summary>
        /// Returns the shared instance, creating it on first use or after Dispose has cleared it.
        /// </summary>
        public static MessageHistoryTreeViewManager GetHistoryTreeViewManagerInstance()
        {
            if (_messageHistoryTreeViewManager == null)
                _messageHistoryTreeViewManager = new MessageHistoryTreeViewManager();
            return _messageHistoryTreeViewManager;
        }

        /// <summary>
        /// Only clears the static reference. The tree and its nodes stay as they are.
        /// </summary>
        public void Dispose()
        {
            _messageHistoryTreeViewManager = null;
        }

        /// <summary>
        /// Group nodes must exist before CheckupHistoryInfo runs, because leaves are placed by
        /// looking up a group by id. A leaf whose group is not found is dropped without error.
        /// </summary>
        public void InitMessageHistoryTreeView(TreeViewEx messageHistoryTreeView)
        {
            _messageHistoryTreeView = messageHistoryTreeView;
            InitGroupNodes();
            CheckupHistoryInfo();
        }

        private void CheckupHistoryInfo()
        {
            // Dictionary values that are not string arrays, or are empty, are skipped. Keys are
            // compared through ToString against "0" and "1", and every other key goes to the third
            // group.
            HybridDictionary dict = HistoryManager.GetHistoryManagerInstance().GetHistoryFiles();
            if (dict == null || dict.Count == 0)
                return;
            IDictionaryEnumerator enumerator = dict.GetEnumerator();
            while (enumerator.MoveNext())
            {
                String[] fileArray = enumerator.Value as String[];
                if (fileArray == null || fileArray.Length == 0)
                    continue;
                foreach (String fileName in fileArray)
                {
                    if (fileName == null || fileName.Length <= 0)
                        continue;
                    // Files under key "0" are resolved as Fetion contacts by sid, and files under
                    // key "1" as address-book entries by phone number. Any other key gives an
                    // other-SMS leaf whose nick name and uri are the file name. For example, key
                    // "5" with file "x.dat" gives a leaf under group "2" that shows "x.dat".
                    if("0" == enumerator.Key.ToString())
                    {
                        HistoryTreeViewData fetionBuddyInfo = GetFetionBuddyInfo(fileName);
                        if (fetionBuddyInfo != null)
                            InitMessageHistoryNode(fetionBuddyInfo, "0");
                    }
                    else if ("1" == enumerator.Key.ToString())
                    {
                        HistoryTreeViewData addressListInfo = GetAddressListInfo(fileName);
                        if (addressListInfo != null)
                            InitMessageHistoryNode(addressListInfo, "1");
                    }
                    else
                    {
                        HistoryTreeViewData data = GetHistoryData(fileName, fileName, SaveMessageType.OtherSms, String.Empty);
                        if (data != null)
                            InitMessageHistoryNode(data, "2");
                    }
                }
            }
        }

        #region Fetion Friend
        /// <summary>
        /// The file name is used as a phone number. If the address-book lookup gives an empty name,
        /// CreateMessageHistoryNode falls back to _Uri, which here is the number itself.
        /// </summary>
        private HistoryTreeViewData GetAddressListInfo(String mobileno)
        {
            String addressListNickName = PoomLogic.GetPoomLogicInstance().GetAddressListNameByPhoneNumber(mobileno);
           return GetHistoryData(mobileno, addressListNickName, SaveMessageType.AddressListSms, String.Empty);
        }

        /// <summary>
        /// A null or empty uri makes _Uri equal to the file name. For Fetion, address-list and
        /// other-SMS leaves, _Uri therefore holds either the contact uri or the number, and
        /// SendMessage later reads it from there.
        /// </summary>
        private HistoryTreeViewData GetHistoryData(String fileName, String nickName,SaveMessageType type,String uri)
        {
            HistoryTreeViewData data = new HistoryTreeViewData();
            data._historyFileName = fileName;
            if (uri == null || uri == "")
                data._Uri = fileName;
            else
                data._Uri = uri;
            data._NickName = nickName;
            data._NodeType = NodeType.MessageData;
            data._saveMessageType = type;
            return data;
        }
        /// <summary>
        /// When a contact matches, the leaf takes the contact's nick name and uri, so SendMessage
        /// can find the contact again by uri. Without a match, both the shown name and _Uri fall
        /// back to the sid.
        /// </summary>
        private HistoryTreeViewData GetFetionBuddyInfo(String sid)
        {
            Contact RetContact = ContactsManager.GetContactBySid(sid);
            if (RetContact == null)
                return GetHistoryData(sid, sid, SaveMessageType.FetionMessage,String.Empty);
            else
                return GetHistoryData(sid, RetContact.GetNickName, SaveMessageType.FetionMessage,RetContact._Uri);
        }
        #endregion


        /// <summary>
        /// Groups are added in the order Fetion, address list, other SMS. The system-message node
        /// is inserted under TreeNodes[0], which is the Fetion group just added, so this block has
        /// to stay between the first and second Add.
        /// </summary>
        private void InitGroupNodes()
        {
            _messageHistoryTreeView.TreeNodes.Add(CreateGroupNode(
                StringTable.HistoryText.Message_History_Fetion_Message_Text, 
                "0",SaveMessageType.FetionMessage));
            if (File.Exists(HistoryManager.SystemMessageFile))
            {
                HistoryTreeViewData data = new HistoryTreeViewData();
                data._NickName = "";
                data._NodeType = NodeType.SystemMessageData;
                data._Uri = "";
                // The system node's history file name is the signed-in user's own sid, and its
                // display name is that sid as well. Its _Uri is empty, so GetGroupNodeByType never
                // matches it.
                data._historyFileName = AccountsManager._MyUserInfoConfig.userInfo.contact._Sid;
                data._saveMessageType = SaveMessageType.SystemMessage;
                TreeNodeEx desknode = new MessageHistoryGroupTreeNodeEx();
                desknode.Contact = new MessageHistoryBuddyContact() { _locationName = data._historyFileName };
                desknode.Owner = _messageHistoryTreeView;
                desknode.Tag = data;
                _messageHistoryTreeView.TreeNodes[0].TreeNodes.Add(desknode);
            }
            _messageHistoryTreeView.TreeNodes.Add(CreateGroupNode(StringTable.HistoryText.Message_History_AddressList_Sms_Text, 
                "1", SaveMessageType.AddressListSms));
            _messageHistoryTreeView.TreeNodes.Add(CreateGroupNode(StringTable.HistoryText.Message_History_Other_Sms_Text, 
                "2", SaveMessageType.OtherSms));
        }

        #region Add New Node



        /// <summary>
        /// type is a group id ("0", "1" or "2"). If no group carries that id, the data is
        /// discarded.
        /// </summary>
        private void InitMessageHistoryNode(HistoryTreeViewData data,String type)
        {
            TreeNodeEx groupNode = GetGroupNodeByType(type);
            if(groupNode != null)
                groupNode.TreeNodes.Add(CreateMessageHistoryNode(data));
        }

        /// <summary>
        /// Only top-level nodes are scanned, comparing each tag's _Uri with the id. For example,
        /// "1" returns the address-list group. An empty id, which GetTypeBySaveMessageType gives
        /// for unmapped types, matches nothing and returns null.
        /// </summary>
        private TreeNodeEx GetGroupNodeByType(String type)
        {
            foreach (TreeNodeEx node in _messageHistoryTreeView.TreeNodes)
            {
                HistoryTreeViewData data = node.Tag as HistoryTreeViewData;
                if (data != null && data._Uri == type)
                    return node;
            }
            return null;
        }

       
        private TreeNodeEx CreateMessageHistoryNode(HistoryTreeViewData data)
        {
            // An empty or null nick name is replaced by _Uri. This writes into the passed data
            // object itself, so the stored tag keeps the substituted name.
            if (data._NickName == "" || data._NickName == null)
                data._NickName=data._Uri;
            TreeNodeEx node = new MessageHistoryTreeNodeEx();
            node.Contact = new MessageHistoryBuddyContact() { _locationName = data._NickName };
            node.Tag = data;
            return node;
        }


        /// <summary>
        /// The group id is stored in _Uri. GetGroupNodeByType and both deletion paths search on
        /// that field, so the ids here must match the strings used there.
        /// </summary>
        private TreeNodeEx CreateGroupNode(String name, String id,SaveMessageType type)
        {
            TreeNodeEx node = new MessageHistoryGroupTreeNodeEx();
            node.Contact = new MessageHistoryGroupContact() { _locationName = name };
            HistoryTreeViewData data = new HistoryTreeViewData();
            data._NickName = name;
            data._NodeType = NodeType.GroupData;
            data._Uri = id;
            data._saveMessageType = type;
            node.Tag = data;
            return node;
        }
        #endregion


        /// <summary>
        /// Empties all three groups but keeps the group nodes. The system-message node is removed
        /// too, because it is a child of group "0".
        /// </summary>
        public void DeleteAllNodes()
        {
            DeleteAllNodeByGroup("0");
            DeleteAllNodeByGroup("1");
            DeleteAllNodeByGroup("2");
        }

        /// <summary>
        /// Converts the tag's SaveMessageType to its group id. A type outside the three mapped ones
        /// gives an empty id, which matches no group, so nothing is removed.
        /// </summary>
        public void DeletaAllNodeByGroup(HistoryTreeViewData data)
        {
            DeleteAllNodeByGroup(GetTypeBySaveMessageType(data._saveMessageType));
        }

        private void DeleteAllNodeByGroup(String groupType)
        {
            TreeNodeEx groupNode = GetGroupNodeByType(groupType);
            if (groupNode != null)
            {
                // Removing from the last index down keeps the indexes still to visit from
                // shifting.
                for(int i = groupNode.TreeNodes.Count -1 ; i >=0 ; i--)
                    groupNode.TreeNodes.Remove(groupNode.TreeNodes[i]);
                _messageHistoryTreeView.Invalidate();
            }
        }

        /// <summary>
        /// Removes at most one child: the first match, searched from the end, whose tag Equals the
        /// given data. The tree is redrawn even when nothing matched.
        /// </summary>
        public void DeleteNode(HistoryTreeViewData data)
        {
            TreeNodeEx groupNode = GetGroupNodeByType(GetTypeBySaveMessageType(data._saveMessageType));
            if (groupNode != null)
            {
                for (int i = groupNode.TreeNodes.Count - 1; i >= 0; i--)
                {
                    HistoryTreeViewData node = groupNode.TreeNodes[i].Tag as HistoryTreeViewData;
                    if (node != null && node.Equals(data))
                    {
                        groupNode.TreeNodes.Remove(groupNode.TreeNodes[i]);
                        break;
                    }   
                }
                _messageHistoryTreeView.Invalidate();
            }
        }
       
        /// <summary>
        /// Inverse of the ids assigned in InitGroupNodes. SystemMessage and any other type fall
        /// through to String.Empty.
        /// </summary>
        private String GetTypeBySaveMessageType(SaveMessageType type)
        {
            String typeString = String.Empty;
            switch (type)
            {
                case SaveMessageType.FetionMessage:
                    return "0";
                case SaveMessageType.AddressListSms:
                    return "1";
                case SaveMessageType.OtherSms:
                    return "2";
            }
            return typeString;
        }

    }
}
