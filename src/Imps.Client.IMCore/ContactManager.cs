/*
 * Keeps the client's contact list in the static _Contacts and turns contact commands into
 * NetClient.Send requests. Each request carries a delegate that reads the ServerLine reply,
 * updates _Contacts on success, and then raises OnContactChanged with the reply's call id, status
 * and error text, whether or not the call succeeded. LoadContacts replaces the whole list from a
 * login reply, while RefreshPresence only updates the status of users already held. HandlePush
 * applies server pushes for presence, profile changes and contact notifications. Because _Contacts
 * is static and replaced wholesale, every instance and every static caller reads the same list,
 * and anything used before loading sees the empty list created at startup.
 */
using System;
using System.Collections;
using Imps.Client.Mobile.Utility;
using Imps.Client.Net.Mcp;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 好友列表（分组、好友、黑名单）及其一切变化。
    /// </summary>
    public class ContactManager
    {
        #region 成员

        /// <summary>
        /// 整个好友列表；登录后不为空。
        /// </summary>
        public static RspContacts _Contacts = new RspContacts();

        /// <summary>
        /// The connection every request goes through; it is set once by the constructor.
        /// </summary>
        private NetClient _client;

        /// <summary>
        /// 联系人请求的应答、好友列表载入和好友资料变化。
        /// </summary>
        public event EventHandler<IMContactEventArgs> OnContactChanged;

        /// <summary>
        /// 服务器通知的联系人变化（加好友申请、被加、被删...）。
        /// </summary>
        public event EventHandler<IMContactNotifyArgs> OnContactNotify;

        /// <summary>
        /// 好友在线状态变化。
        /// </summary>
        public event EventHandler<IMPresenceEventArgs> OnPresenceChanged;

        internal ContactManager(NetClient client)
        {
            this._client = client;
        }

        #endregion

        /// <summary>
        /// 好友总数与在线好友数（不含黑名单）。
        /// </summary>
        public static void getContactCount(ref int totalCount, ref int onlineCount)
        {
            // Both counters are reset first, so the values passed in by ref are ignored. Users
            // whose kind is BlackList count toward neither number. For example, 5 users with 1
            // blocked and 2 of the remaining 4 online give totalCount 4 and onlineCount 2.
            totalCount = 0;
            onlineCount = 0;
            foreach (UserInfo user in _Contacts.GetUserInfoArray())
            {
                if (user.contact._friendsType == FriendsType.BlackList)
                {
                    continue;
                }
                totalCount++;
                if (user.contact.IsOnline)
                {
                    onlineCount++;
                }
            }
        }

        #region 分组

        /// <summary>
        /// 新建分组。
        /// </summary>
        public object AddGroup(string name)
        {
            // On success the reply's next record becomes the new group and is added to _Contacts.
            // On failure group stays null, and the event still fires so the caller learns the
            // status.
            return this._client.Send(delegate(ServerLine reply)
            {
                Group group = null;
                if (reply.IsSuccess)
                {
                    group = RecordMapper.ToGroup(reply.NextRecord());
                    _Contacts.AddGroup(group);
                }
                this.RaiseChanged(reply, Event.NONE, RspContacts.Of(group));
            }, "GROUP_ADD", name);
        }

        /// <summary>
        /// 删除（空的）分组。
        /// </summary>
        public object DeleteGroup(string groupId)
        {
            return this._client.Send(delegate(ServerLine reply)
            {
                Group group = null;
                if (reply.IsSuccess)
                {
                    group = RecordMapper.ToGroup(reply.NextRecord());
                    // The id removed is the one in the reply record, not the groupId argument.
                    _Contacts.RemoveGroup(group.id);
                }
                this.RaiseChanged(reply, Event.NONE, RspContacts.Of(group));
            }, "GROUP_DEL", groupId);
        }

        /// <summary>
        /// 分组改名。
        /// </summary>
        public object SetGroups(string groupId, string newName)
        {
            return this._client.Send(delegate(ServerLine reply)
            {
                Group group = null;
                if (reply.IsSuccess)
                {
                    Group renamed = RecordMapper.ToGroup(reply.NextRecord());
                    // Only the lookup runs under the GroupList lock. If the group is not held
                    // locally, the reply's record is added as a new group. Either way the stored
                    // object receives the new name, so existing references to it see the change.
                    lock (_Contacts.GroupList.SyncRoot)
                    {
                        group = _Contacts.GroupList[renamed.id] as Group;
                    }
                    if (group == null)
                    {
                        group = renamed;
                        _Contacts.AddGroup(group);
                    }
                    group.name = renamed.name;
                }
                this.RaiseChanged(reply, Event.NONE, RspContacts.Of(group));
            }, "GROUP_RENAME", groupId, newName);
        }

        #endregion

        #region 好友

        /// <summary>
        /// 取联系人详细资料；是好友时并入本地记录。
        /// </summary>
        public object GetContactsInfo(UserInfo ui)
        {
            return this._client.Send(delegate(ServerLine reply)
            {
                UserInfo result = null;
                if (reply.IsSuccess)
                {
                    Hashtable rec = reply.NextRecord();
                    // The uri comes from the reply record and falls back to the requested
                    // contact's uri when the record has none. For a known contact, friend_type is
                    // removed before the merge, so this reply does not supply a friend kind. An
                    // unknown user is built from the record for the event but is not added to
                    // _Contacts.
                    result = _Contacts.GetUserInfo(LineCodec.Get(rec, "uri", ui.contact._Uri));
                    if (result != null)
                    {
                        rec.Remove("friend_type");
                        RecordMapper.MergeUserInfo(result, rec);
                    }
                    else
                    {
                        result = RecordMapper.ToUserInfo(rec);
                    }
                }
                this.RaiseChanged(reply, Event.NONE, RspContacts.Of(result));
            }, "CONTACT_INFO", ui.contact._Uri);
        }

        /// <summary>
        /// 加好友（"sip:飞信号" 或 "tel:手机号"）。
        /// </summary>
        public object AddContact(string uri, string[] groupIds, string localName, string selfIntro, bool isBuddy, bool showMyMobileNo, bool isMobileBuddy)
        {
            return this._client.Send(delegate(ServerLine reply)
            {
                // Null localName and selfIntro are sent as empty fields, and group ids are sent
                // space-joined by JoinIds.
                this.StoreReplyUser(reply, Event.NONE);
            }, "BUDDY_ADD", uri, JoinIds(groupIds), localName == null ? "" : localName, selfIntro == null ? "" : selfIntro, LineCodec.FromBool(showMyMobileNo));
        }

        /// <summary>
        /// 回答别人的加好友申请。
        /// </summary>
        public object HandleContactRequest(string uri, bool accept, string[] groupIds, string localName)
        {
            return this._client.Send(delegate(ServerLine reply)
            {
                // Only an accepted request yields a user record to store. A refusal reports just
                // the status, with no data.
                if (accept)
                {
                    this.StoreReplyUser(reply, Event.NONE);
                }
                else
                {
                    this.RaiseChanged(reply, Event.NONE, null);
                }
            }, "BUDDY_ANSWER", uri, LineCodec.FromBool(accept), JoinIds(groupIds), localName == null ? "" : localName);
        }

        /// <summary>
        /// 设置好友所在的分组。
        /// </summary>
        public object SetBuddyLists(string uri, string[] groupIds, FriendsType type)
        {
            return this._client.Send(delegate(ServerLine reply)
            {
                // StoreReplyUser merges the reply's user record into the stored contact, or adds
                // the contact if it is not yet in the list.
                this.StoreReplyUser(reply, Event.NONE);
            }, "BUDDY_GROUPS", uri, JoinIds(groupIds));
        }

        /// <summary>
        /// 设置好友的显示名（ui.contact._locationName）。
        /// </summary>
        public object SetBuddyInfo(UserInfo ui)
        {
            // The local name is trimmed when the request is built, and null is sent as an empty
            // string.
            string localName = ui.contact._locationName == null ? "" : ui.contact._locationName.Trim();
            return this._client.Send(delegate(ServerLine reply)
            {
                this.StoreReplyUser(reply, Event.NONE);
            }, "BUDDY_LOCALNAME", ui.contact._Uri, localName);
        }

        /// <summary>
        /// 删除好友。
        /// </summary>
        public object DeleteContact(string uri)
        {
            return this._client.Send(delegate(ServerLine reply)
            {
                UserInfo removed = null;
                if (reply.IsSuccess)
                {
                    // The stored user is preferred so the event carries its full details. The
                    // reply record is read only when the uri is unknown locally. The uri is
                    // removed from _Contacts in both cases.
                    removed = _Contacts.GetUserInfo(uri);
                    if (removed == null)
                    {
                        removed = RecordMapper.ToUserInfo(reply.NextRecord());
                    }
                    _Contacts.RemoveUserInfo(uri);
                }
                this.RaiseChanged(reply, Event.NONE, RspContacts.Of(removed));
            }, "BUDDY_DEL", uri);
        }

        /// <summary>
        /// 加入黑名单。
        /// </summary>
        public object AddToBlackList(UserInfo[] users)
        {
            // The fields are a count followed by each uri; for example, two users give { "2",
            // uriA, uriB }, and an empty array gives just { "0" }.
            string[] fields = new string[users.Length + 1];
            fields[0] = users.Length.ToString();
            for (int i = 0; i < users.Length; i++)
            {
                fields[i + 1] = users[i].contact._Uri;
            }
            return this._client.Send(delegate(ServerLine reply)
            {
                UserInfo first = null;
                if (reply.IsSuccess)
                {
                    // Each user is marked blocked and added to the block list. The stored object
                    // is used when one exists, so other holders of it see the change. Only the
                    // first user is merged with the reply record and sent in the event. With an
                    // empty array, first stays null and the reply record is never read.
                    foreach (UserInfo user in users)
                    {
                        UserInfo stored = _Contacts.GetUserInfo(user.contact._Uri);
                        if (stored == null)
                        {
                            stored = user;
                        }
                        RecordMapper.SetFriendType(stored.contact, "blocked");
                        _Contacts.AddBlock(stored);
                        if (first == null)
                        {
                            first = stored;
                        }
                    }
                    if (first != null)
                    {
                        RecordMapper.MergeUserInfo(first, reply.NextRecord());
                    }
                }
                this.RaiseChanged(reply, Event.NONE, RspContacts.Of(first));
            }, "BLOCK", fields);
        }

        /// <summary>
        /// 移出黑名单。
        /// </summary>
        public object RemoveFromBlackList(string uri)
        {
            return this._client.Send(delegate(ServerLine reply)
            {
                UserInfo user = null;
                if (reply.IsSuccess)
                {
                    user = this.Unblock(uri, reply.NextRecord());
                }
                this.RaiseChanged(reply, Event.NONE, RspContacts.Of(user));
            }, "UNBLOCK", uri);
        }

        /// <summary>
        /// 按条件搜索交友用户（每页 pageSize 个）。
        /// </summary>
        public object MatchFriends(int pageSize, string nick, string startAge, string endAge, GenderType gender, string birthday, string province, string city, ExBool online, ExBool hasPortrait)
        {
            // Only Male or Female is sent as a gender code; any other value sends an empty field.
            // Text trims strings and turns null into an empty string. FromExBool sends "1", "0" or
            // empty.
            string genderCode = (gender == GenderType.Male || gender == GenderType.Female) ? RecordMapper.FromGender(gender) : "";
            return this._client.Send(delegate(ServerLine reply)
            {
                // Search results go into a fresh RspContacts and are never added to _Contacts. The
                // event uses Event.CONTACT instead of NONE.
                RspContacts data = new RspContacts();
                if (reply.IsSuccess)
                {
                    foreach (Hashtable rec in reply.NextRecordList())
                    {
                        data.AddUserInfo(RecordMapper.ToUserInfo(rec));
                    }
                }
                this.RaiseChanged(reply, Event.CONTACT, data);
            }, "MATCH", pageSize.ToString(), Text(nick), Text(startAge), Text(endAge), genderCode, Text(birthday), Text(province), Text(city), FromExBool(online), FromExBool(hasPortrait));
        }

        /// <summary>
        /// 邀请手机好友开通飞信（text 为邀请短信的内容）；应答只有状态。
        /// </summary>
        public object InviteRegister(string uri, string text)
        {
            // The invitation text is trimmed, and null is sent as an empty field.
            return this._client.Send(delegate(ServerLine reply)
            {
                this.RaiseChanged(reply, Event.NONE, null);
            }, "INVITE_REGISTER", uri, Text(text));
        }

        #endregion

        #region 登录时载入

        /// <summary>
        /// 由 CONTACTS 应答（GROUP 列表、好友 USER 列表、黑名单 USER 列表）建立整个好友列表。
        /// </summary>
        internal void LoadContacts(ServerLine reply)
        {
            // The new list is built completely before it is assigned to _Contacts, so readers
            // never see a half-loaded list. The three record lists must be read in reply order:
            // groups, then friends, then blocked users.
            RspContacts contacts = new RspContacts();
            foreach (Hashtable rec in reply.NextRecordList())
            {
                contacts.AddGroup(RecordMapper.ToGroup(rec));
            }
            foreach (Hashtable rec in reply.NextRecordList())
            {
                contacts.AddUserInfo(RecordMapper.ToUserInfo(rec));
            }
            foreach (Hashtable rec in reply.NextRecordList())
            {
                // A blocked user who is already among the friends is reused, so the same object
                // sits in both lists. Otherwise the user is built from the record.
                UserInfo user = contacts.GetUserInfo(LineCodec.Get(rec, "uri", ""));
                if (user == null)
                {
                    user = RecordMapper.ToUserInfo(rec);
                }
                RecordMapper.SetFriendType(user.contact, "blocked");
                contacts.AddBlock(user);
            }
            _Contacts = contacts;
        }

        /// <summary>
        /// 重连后由 CONTACTS 应答更新已有好友的在线状态（好友列表本身不变）。
        /// </summary>
        internal void RefreshPresence(ServerLine reply)
        {
            // The group list is read and discarded so that the next read returns the user records.
            // The group list and block list stay as they are.
            reply.NextRecordList();
            ArrayList changed = new ArrayList();
            foreach (Hashtable rec in reply.NextRecordList())
            {
                // Only users already in _Contacts are updated, and unknown uris are ignored. A
                // user is reported only when the status actually changed, and RaisePresence does
                // nothing for an empty array.
                UserInfo user = _Contacts.GetUserInfo(LineCodec.Get(rec, "uri", ""));
                if (user != null)
                {
                    StatusType old = user.contact._statuType;
                    this.SetPresence(user, rec);
                    if (old != user.contact._statuType)
                    {
                        changed.Add(user);
                    }
                }
            }
            this.RaisePresence((UserInfo[])changed.ToArray(typeof(UserInfo)));
        }

        /// <summary>
        /// 登录完成后：好友列表已载入。
        /// </summary>
        internal void RaiseBuddyListLoaded()
        {
            // There is no reply here, so call id 0, status 200 and an empty tag are used.
            this.RaiseChanged(0, 200, Event.BUDDYLIST, "", null);
        }

        #endregion

        #region 推送

        /// <summary>
        /// PRESENCE、INFO_CHANGED、CONTACT_NOTIFY。
        /// </summary>
        internal void HandlePush(ServerLine line)
        {
            // Push names other than these three fall through without any effect.
            switch (line.Name)
            {
                case "PRESENCE":
                    {
                        // PRESENCE carries positional fields: uri, status, device and impresa.
                        // They are copied into a record under the keys SetPresence reads, so the
                        // same code serves both this push and RefreshPresence. Presence for an
                        // unknown uri is dropped.
                        Hashtable rec = new Hashtable();
                        string uri = line.Next();
                        rec["status"] = line.Next();
                        rec["device"] = line.Next();
                        rec["impresa"] = line.Next();
                        UserInfo user = _Contacts.GetUserInfo(uri);
                        if (user != null)
                        {
                            this.SetPresence(user, rec);
                            this.RaisePresence(new UserInfo[] { user });
                        }
                        break;
                    }
                case "INFO_CHANGED":
                    {
                        Hashtable rec = line.NextRecord();
                        UserInfo user = _Contacts.GetUserInfo(LineCodec.Get(rec, "uri", ""));
                        if (user != null)
                        {
                            // The status comparison is made before the merge, using the incoming
                            // status against the stored one. A record without a status never
                            // raises a presence event.
                            bool presence = rec.ContainsKey("status") && RecordMapper.ToStatus(LineCodec.GetInt(rec, "status", -1)) != user.contact._statuType;
                            rec.Remove("friend_type");
                            RecordMapper.MergeUserInfo(user, rec);
                            this.RaiseChanged(0, 200, Event.BUDDYLIST_CONTACTINFOCHANGED, "", RspContacts.Of(user));
                            if (presence)
                            {
                                this.RaisePresence(new UserInfo[] { user });
                            }
                        }
                        break;
                    }
                case "CONTACT_NOTIFY":
                    // C# evaluates arguments left to right, so kind, record and introduction are
                    // read from the line in that order.
                    this.HandleNotify(line.Next(), line.NextRecord(), line.Next());
                    break;
            }
        }

        /// <summary>
        /// 按通知种类更新好友列表，再触发 OnContactNotify。
        /// </summary>
        private void HandleNotify(string kind, Hashtable rec, string introduction)
        {
            string uri = LineCodec.Get(rec, "uri", "");
            UserInfo user = _Contacts.GetUserInfo(uri);
            switch (kind)
            {
                case "AddBuddyApplication":
                    // An application comes from someone not in the list, so a user is built from
                    // the record and _Contacts is left unchanged.
                    user = RecordMapper.ToUserInfo(rec);
                    break;
                case "AddChatFriend":
                case "AddedContact":
                case "AddMobileBuddy":
                case "UpdateMobileBuddy":
                    {
                        // When changed_uri names an entry held as a different object, that entry
                        // is removed and the contact is stored under its own uri. A newly built
                        // user keeps the old entry's local name unless the record brings its own
                        // local_name.
                        string changedUri = LineCodec.Get(rec, "changed_uri", "");
                        UserInfo old = changedUri.Length > 0 ? _Contacts.GetUserInfo(changedUri) : null;
                        if (user == null)
                        {
                            user = RecordMapper.ToUserInfo(rec);
                            if (old != null && !rec.ContainsKey("local_name"))
                            {
                                user.contact._locationName = old.contact._locationName;
                                user.contact._IsLocalName = old.contact._IsLocalName;
                            }
                        }
                        else
                        {
                            RecordMapper.MergeUserInfo(user, rec);
                        }
                        // The identity check keeps the entry from being removed when both uris
                        // lead to the same object that was just merged.
                        if (old != null && old != user)
                        {
                            _Contacts.RemoveUserInfo(changedUri);
                        }
                        _Contacts.AddUserInfo(user);
                        break;
                    }
                case "ModifiedContact":
                    if (user == null)
                    {
                        // An unknown user is built for the event but is not added to the list.
                        user = RecordMapper.ToUserInfo(rec);
                    }
                    else
                    {
                        RecordMapper.MergeUserInfo(user, rec);
                    }
                    break;
                case "DeleteChatFriend":
                case "DeletedContact":
                case "DeleteMobileBuddy":
                    if (user == null)
                    {
                        user = RecordMapper.ToUserInfo(rec);
                    }
                    // The uri is removed from both the friend list and the block list.
                    _Contacts.RemoveUserInfo(uri);
                    _Contacts.RemoveBlock(uri);
                    break;
                case "AddToBlackList":
                    if (user == null)
                    {
                        user = RecordMapper.ToUserInfo(rec);
                    }
                    RecordMapper.SetFriendType(user.contact, "blocked");
                    _Contacts.AddBlock(user);
                    break;
                case "RemoveFromBlackList":
                    user = this.Unblock(uri, rec);
                    break;
                // Unknown kinds return before the event, so OnContactNotify fires only for the
                // kinds listed above.
                default:
                    return;
            }
            ContactNotifyUserInfos infos = new ContactNotifyUserInfos();
            infos.Set(kind, user);
            infos.Introduction = introduction;
            // Copying the handler to a local keeps an unsubscribe between the null check and the
            // call from causing a NullReferenceException.
            EventHandler<IMContactNotifyArgs> handler = this.OnContactNotify;
            if (handler != null)
            {
                handler(this, new IMContactNotifyArgs(infos));
            }
        }

        #endregion

        #region 内部

        /// <summary>
        /// 应答带一条好友记录：并入（或加入）好友列表，再触发事件。
        /// </summary>
        private void StoreReplyUser(ServerLine reply, Event evt)
        {
            // On failure the user stays null and the event still fires, carrying the status and
            // error text.
            UserInfo user = null;
            if (reply.IsSuccess)
            {
                Hashtable rec = reply.NextRecord();
                user = _Contacts.GetUserInfo(LineCodec.Get(rec, "uri", ""));
                if (user == null)
                {
                    user = RecordMapper.ToUserInfo(rec);
                    _Contacts.AddUserInfo(user);
                }
                else
                {
                    RecordMapper.MergeUserInfo(user, rec);
                }
            }
            this.RaiseChanged(reply, evt, RspContacts.Of(user));
        }

        /// <summary>
        /// 从黑名单中取出 uri，恢复原来的好友种类。
        /// </summary>
        private UserInfo Unblock(string uri, Hashtable rec)
        {
            // The user is looked up in the friend list, then in the block list, and is otherwise
            // built from the record.
            UserInfo user = _Contacts.GetUserInfo(uri);
            if (user == null)
            {
                user = _Contacts.GetBlocked(uri);
            }
            if (user == null)
            {
                user = RecordMapper.ToUserInfo(rec);
            }
            _Contacts.RemoveBlock(uri);
            // The kind held before blocking is restored before the merge. If the kind is still
            // BlackList after the merge, it is set to Stranger, so the returned user is never left
            // marked as blocked.
            if (user.contact._friendsType == FriendsType.BlackList)
            {
                user.contact._friendsType = user.contact.BlockPrevType;
            }
            RecordMapper.MergeUserInfo(user, rec);
            if (user.contact._friendsType == FriendsType.BlackList)
            {
                user.contact._friendsType = FriendsType.Stranger;
            }
            return user;
        }

        /// <summary>
        /// The old status is saved before it is overwritten. A record without status gives
        /// ToStatus(-1). Device and impresa change only when their keys are present, so records
        /// without them keep the old values.
        /// </summary>
        private void SetPresence(UserInfo user, Hashtable rec)
        {
            Contact c = user.contact;
            c.PriviousStatusType = c._statuType;
            c._statuType = RecordMapper.ToStatus(LineCodec.GetInt(rec, "status", -1));
            if (rec.ContainsKey("device"))
            {
                c._deviceType = RecordMapper.ToDevice((string)rec["device"]);
            }
            if (rec.ContainsKey("impresa"))
            {
                c._presence = (string)rec["impresa"];
            }
        }

        /// <summary>
        /// No event is raised for an empty array.
        /// </summary>
        private void RaisePresence(UserInfo[] users)
        {
            EventHandler<IMPresenceEventArgs> handler = this.OnPresenceChanged;
            if (handler != null && users.Length > 0)
            {
                handler(this, new IMPresenceEventArgs(users));
            }
        }

        private void RaiseChanged(ServerLine reply, Event evt, RspContacts data)
        {
            // The reply's error text is passed as the event's tag.
            this.RaiseChanged(reply.CallId, reply.Status, evt, reply.ErrorText, data);
        }

        private void RaiseChanged(int callId, int status, Event evt, string tag, RspContacts data)
        {
            EventHandler<IMContactEventArgs> handler = this.OnContactChanged;
            if (handler != null)
            {
                handler(this, new IMContactEventArgs(callId, status, evt, tag, data));
            }
        }

        private static string JoinIds(string[] ids)
        {
            // Null becomes an empty string; otherwise the ids are space-joined, so { "1", "3" }
            // gives "1 3".
            return ids == null ? "" : string.Join(" ", ids);
        }

        private static string Text(string value)
        {
            return value == null ? "" : value.Trim();
        }

        private static string FromExBool(ExBool value)
        {
            if (value == ExBool.True) return "1";
            if (value == ExBool.False) return "0";
            // Any value other than True or False gives an empty field.
            return "";
        }

        #endregion
    }
}
