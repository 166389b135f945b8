/*
 * Holds a contact list as three Hashtables: contacts by URI, groups by ID, and a block list by
 * URI. Every add, remove, keyed lookup and array copy locks the SyncRoot of the table it touches.
 * Key maps null to the empty string, so the table never receives a null key. It also remembers the
 * entry added to an empty table, so GetFirstUserInfo and GetFirstGroup can prefer it while it is
 * still present. The Of methods build one-entry instances for event data.
 */
using System.Collections;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 好友列表：好友（URI → UserInfo）、分组（ID → Group）和黑名单。
    /// ContactManager._Contacts 是整个列表；事件的 Data 只含涉及的记录。
    /// 被加入黑名单的好友仍在 UserInfoList 中（_friendsType = 黑名单），同时在黑名单里。
    /// </summary>
    public class RspContacts
    {
        #region 成员变量

        /// <summary>
        /// Blocked contacts stay in this table as well as in _blockList; AddBlock does not remove
        /// them from here.
        /// </summary>
        private Hashtable _userInfoList = new Hashtable();
        private Hashtable _groupList = new Hashtable();
        private Hashtable _blockList = new Hashtable();
        /// <summary>
        /// Set only when AddUserInfo finds the table empty; it may point to an entry that has since
        /// been removed.
        /// </summary>
        private UserInfo _firstUserInfo;
        private Group _firstGroup;

        #endregion

        #region 好友

        /// <summary>
        /// URI → UserInfo。
        /// </summary>
        public Hashtable UserInfoList
        {
            // This is the live table, not a copy; the array methods below return snapshots
            // instead.
            get { return this._userInfoList; }
        }

        public int UserInfoCount
        {
            get { return this._userInfoList.Count; }
        }

        public UserInfo GetUserInfo(string uri)
        {
            // A null URI returns null, whereas Key-based methods would look up the empty-string
            // key.
            if (uri == null)
            {
                return null;
            }
            lock (this._userInfoList.SyncRoot)
            {
                return this._userInfoList[uri] as UserInfo;
            }
        }

        public UserInfo[] GetUserInfoArray()
        {
            lock (this._userInfoList.SyncRoot)
            {
                // Copied under the lock; the order follows Hashtable enumeration, not insertion.
                UserInfo[] result = new UserInfo[this._userInfoList.Count];
                this._userInfoList.Values.CopyTo(result, 0);
                return result;
            }
        }

        /// <summary>
        /// 第一条（最先加入的）记录；没有返回 null。
        /// </summary>
        public UserInfo GetFirstUserInfo()
        {
            // Returns the entry currently stored under the remembered URI, which may be a later
            // replacement. If that URI is gone, the result is the first entry in enumeration
            // order, not necessarily the oldest remaining.
            if (this._firstUserInfo != null && this._userInfoList.ContainsKey(Key(this._firstUserInfo.contact._Uri)))
            {
                return this._userInfoList[Key(this._firstUserInfo.contact._Uri)] as UserInfo;
            }
            UserInfo[] all = this.GetUserInfoArray();
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>
        /// 加入或替换一条记录。
        /// </summary>
        internal void AddUserInfo(UserInfo user)
        {
            lock (this._userInfoList.SyncRoot)
            {
                // If every contact is removed and new ones are added, the next add becomes the new
                // first entry.
                if (this._userInfoList.Count == 0)
                {
                    this._firstUserInfo = user;
                }
                // A contact with an existing URI replaces the old entry, and the count is
                // unchanged.
                this._userInfoList[Key(user.contact._Uri)] = user;
            }
        }

        internal void RemoveUserInfo(string uri)
        {
            lock (this._userInfoList.SyncRoot)
            {
                // A missing URI is a no-op. _firstUserInfo is not cleared here; GetFirstUserInfo
                // detects the removal itself.
                this._userInfoList.Remove(Key(uri));
            }
        }

        #endregion

        #region 分组

        /// <summary>
        /// 分组 ID → Group。
        /// </summary>
        public Hashtable GroupList
        {
            get { return this._groupList; }
        }

        public Group[] GetGroupArray()
        {
            lock (this._groupList.SyncRoot)
            {
                Group[] result = new Group[this._groupList.Count];
                this._groupList.Values.CopyTo(result, 0);
                return result;
            }
        }

        public Group GetFirstGroup()
        {
            // Same fallback as GetFirstUserInfo, keyed by the group ID.
            if (this._firstGroup != null && this._groupList.ContainsKey(Key(this._firstGroup.id)))
            {
                return this._groupList[Key(this._firstGroup.id)] as Group;
            }
            Group[] all = this.GetGroupArray();
            return all.Length > 0 ? all[0] : null;
        }

        internal void AddGroup(Group group)
        {
            lock (this._groupList.SyncRoot)
            {
                if (this._groupList.Count == 0)
                {
                    this._firstGroup = group;
                }
                this._groupList[Key(group.id)] = group;
            }
        }

        internal void RemoveGroup(string id)
        {
            lock (this._groupList.SyncRoot)
            {
                this._groupList.Remove(Key(id));
            }
        }

        #endregion

        #region 黑名单

        /// <summary>
        /// 黑名单。
        /// </summary>
        public UserInfo[] GetBlockArray()
        {
            lock (this._blockList.SyncRoot)
            {
                UserInfo[] result = new UserInfo[this._blockList.Count];
                this._blockList.Values.CopyTo(result, 0);
                return result;
            }
        }

        public int BlockCount
        {
            get { return this._blockList.Count; }
        }

        internal void AddBlock(UserInfo user)
        {
            lock (this._blockList.SyncRoot)
            {
                // Adds to the block list only; the entry in UserInfoList is left as it is.
                this._blockList[Key(user.contact._Uri)] = user;
            }
        }

        internal void RemoveBlock(string uri)
        {
            lock (this._blockList.SyncRoot)
            {
                this._blockList.Remove(Key(uri));
            }
        }

        internal UserInfo GetBlocked(string uri)
        {
            lock (this._blockList.SyncRoot)
            {
                return this._blockList[Key(uri)] as UserInfo;
            }
        }

        #endregion

        #region 构造

        public RspContacts()
        {
        }

        /// <summary>
        /// 表的键（URI 或分组 ID；null 作空串）。
        /// </summary>
        private static string Key(string key)
        {
            // Null and the empty string map to the same key, so they name one entry.
            return key == null ? "" : key;
        }

        /// <summary>
        /// 只含一条好友记录的列表（事件的 Data）。
        /// </summary>
        internal static RspContacts Of(UserInfo user)
        {
            RspContacts data = new RspContacts();
            // A null argument gives an empty list rather than null, so event handlers always
            // receive a list.
            if (user != null)
            {
                data.AddUserInfo(user);
            }
            return data;
        }

        /// <summary>
        /// 只含一个分组的列表（事件的 Data）。
        /// </summary>
        internal static RspContacts Of(Group group)
        {
            RspContacts data = new RspContacts();
            if (group != null)
            {
                data.AddGroup(group);
            }
            return data;
        }

        #endregion
    }
}
