/*
 * Maps server push lines about messages, sessions, file transfers and IVR calls onto IMManager and
 * IVRManager objects and reports them through two events. NetClient hands each push to HandlePush,
 * which parses the fields, finds or creates the matching manager through SessionFor or the IVR
 * tables, and raises OnMessengerNotify or OnShareContent on the calling thread. Managers are
 * listed twice: in static tables keyed by local ID, shared by all instances, and in per-instance
 * tables keyed by the server's session or IVR number. A transfer table links file URLs from offers
 * or RememberTransfer to later FILE_STATE notices. Each table is guarded by its own SyncRoot lock.
 */
using System;
using System.Collections;
using System.Threading;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 建立并索引会话（IMManager）和 IVR 呼叫（IVRManager），触发所有消息级事件。
    /// </summary>
    public class Messenger
    {
        #region 成员变量

        /// <summary>
        /// 系统消息发送者的 URI。
        /// </summary>
        internal const string SystemUri = "sip:10000@fetion.com.cn";

        /// <summary>
        /// Static, so these lists are shared by every Messenger instance and survive only until
        /// Clear.
        /// </summary>
        private static Hashtable _messengerList = new Hashtable();
        private static Hashtable _ivrManagerList = new Hashtable();

        private NetClient _client;

        /// <summary>
        /// 服务器会话号 → IMManager。
        /// </summary>
        private Hashtable _sessions = new Hashtable();

        /// <summary>
        /// 服务器 IVR 号 → IVRManager。
        /// </summary>
        private Hashtable _ivrs = new Hashtable();

        /// <summary>
        /// 传送中的文件地址 → { 界面的条目号（收到的邀请：其 ShareContentEventArgs）, URI, 文件名 }（取消、超时通知时用）。
        /// </summary>
        private Hashtable _transfers = new Hashtable();

        /// <summary>
        /// 消息、系统消息、多方会话通知、IVR 状态、出错。
        /// </summary>
        public event EventHandler<IMMessengerEventArgs> OnMessengerNotify;

        /// <summary>
        /// 文件与语音片段的传送。
        /// </summary>
        public event EventHandler<ShareContentEventArgs> OnShareContent;

        internal Messenger(NetClient client)
        {
            this._client = client;
        }

        #endregion

        #region 列表

        /// <summary>
        /// 本地会话 ID（字符串）→ IMManager；访问时锁 SyncRoot。
        /// </summary>
        public static Hashtable MessengerList
        {
            get { return _messengerList; }
        }

        /// <summary>
        /// IVR 号（字符串）→ IVRManager；访问时锁 SyncRoot。
        /// </summary>
        public static Hashtable IVRManagerList
        {
            get { return _ivrManagerList; }
        }

        /// <summary>
        /// 自己的 URI（未登录时为空串）。
        /// </summary>
        internal static string MyUri
        {
            get
            {
                UserInfoConfig cfg = AccountsManager._MyUserInfoConfig;
                return (cfg == null || cfg.userInfo.contact._Uri == null) ? "" : cfg.userInfo.contact._Uri;
            }
        }

        #endregion

        #region 取会话

        /// <summary>
        /// 与 uri 的一对一会话（已有的，否则新建，尚未打开）。uri 是飞信群时为群会话。
        /// </summary>
        public IMManager GetIMManager(string uri)
        {
            // Only one-to-one and group sessions are reused; a manager matches either by group
            // URI, or by partner when it is not a group session.
            lock (_messengerList.SyncRoot)
            {
                foreach (IMManager im in _messengerList.Values)
                {
                    if (im.MultiParty)
                    {
                        continue;
                    }
                    if (im.GroupUri == uri || (im.GroupUri.Length == 0 && im.Partner == uri))
                    {
                        return im;
                    }
                }
            }
            // The new manager is already listed in MessengerList before its URI or group is set.
            IMManager manager = this.NewIMManager();
            // When uri names a known group, the session becomes a group session rather than a
            // one-to-one chat.
            if (PGGroupManager._PGGroup != null && PGGroupManager._PGGroup.GetPGGroup(uri) != null)
            {
                manager.GroupUri = uri;
            }
            manager.uriList.Add(uri);
            return manager;
        }

        /// <summary>
        /// 新的多方会话。
        /// </summary>
        public IMManager GetIMManager(string[] uris)
        {
            // Always creates a fresh multi-party session; existing ones are never reused.
            // Duplicate URIs are dropped, and the user's own URI is added once when logged in.
            IMManager manager = this.NewIMManager();
            manager.MultiParty = true;
            foreach (string uri in uris)
            {
                if (!manager.uriList.Contains(uri))
                {
                    manager.uriList.Add(uri);
                }
            }
            if (MyUri.Length > 0 && !manager.uriList.Contains(MyUri))
            {
                manager.uriList.Add(MyUri);
            }
            return manager;
        }

        /// <summary>
        /// 以 callId 登记的会话；没有返回 null。
        /// </summary>
        public IMManager GetIMManager(int callId, string uri)
        {
            lock (_messengerList.SyncRoot)
            {
                // Works because manager IDs are local IDs turned into strings by NewIMManager.
                return _messengerList[callId.ToString()] as IMManager;
            }
        }

        /// <summary>
        /// 新的（呼出）IVR 呼叫；调用 Invite() 后开始。
        /// </summary>
        public IVRManager GetIVRManager(string[] uris)
        {
            // Outgoing calls are only listed by local ID here; they enter _ivrs through
            // RegisterIVR once a ServerId is known.
            IVRManager ivr = new IVRManager(this, this._client, this._client.NewLocalId(), uris, false);
            lock (_ivrManagerList.SyncRoot)
            {
                _ivrManagerList[ivr.IVRID.ToString()] = ivr;
            }
            return ivr;
        }

        private IMManager NewIMManager()
        {
            // The ID comes from the same counter as request numbers, so it cannot collide with
            // another local ID.
            IMManager manager = new IMManager(this, this._client, this._client.NewLocalId().ToString());
            lock (_messengerList.SyncRoot)
            {
                _messengerList[manager.ID] = manager;
            }
            return manager;
        }

        #endregion

        #region 登记

        internal void RegisterSession(string session, IMManager manager)
        {
            lock (this._sessions.SyncRoot)
            {
                this._sessions[session] = manager;
            }
            // Re-adds the manager to MessengerList, so a manager earlier removed with Remove
            // becomes visible again.
            lock (_messengerList.SyncRoot)
            {
                _messengerList[manager.ID] = manager;
            }
        }

        internal void ForgetSession(string session)
        {
            lock (this._sessions.SyncRoot)
            {
                this._sessions.Remove(session);
            }
        }

        internal void Remove(IMManager manager)
        {
            lock (_messengerList.SyncRoot)
            {
                _messengerList.Remove(manager.ID);
            }
        }

        internal void RegisterIVR(IVRManager ivr)
        {
            lock (this._ivrs.SyncRoot)
            {
                this._ivrs[ivr.ServerId] = ivr;
            }
        }

        internal void RemoveIVR(IVRManager ivr)
        {
            lock (_ivrManagerList.SyncRoot)
            {
                _ivrManagerList.Remove(ivr.IVRID.ToString());
            }
        }

        /// <summary>
        /// 记下传送中的文件的界面条目号（取消、超时通知时用）。
        /// </summary>
        internal void RememberTransfer(string url, int itemId, string uri, string fileName)
        {
            if (url == null)
            {
                return;
            }
            lock (this._transfers.SyncRoot)
            {
                // Slot 0 holds a plain int here, whereas FILE_OFFER stores the
                // ShareContentEventArgs itself; FILE_STATE handles both forms.
                this._transfers[url] = new object[] { itemId, uri, fileName };
            }
        }

        /// <summary>
        /// 登出：所有会话和呼叫作废。
        /// </summary>
        internal void Clear()
        {
            // Each table is cleared under its own lock, one after another, so no two locks are
            // ever held together.
            lock (_messengerList.SyncRoot)
            {
                _messengerList.Clear();
            }
            lock (_ivrManagerList.SyncRoot)
            {
                _ivrManagerList.Clear();
            }
            lock (this._sessions.SyncRoot)
            {
                this._sessions.Clear();
            }
            lock (this._ivrs.SyncRoot)
            {
                this._ivrs.Clear();
            }
        }

        /// <summary>
        /// 重连之后：所有会话都要重新打开。
        /// </summary>
        internal void ResetSessions()
        {
            ArrayList all = new ArrayList();
            lock (_messengerList.SyncRoot)
            {
                // The snapshot lets each manager be reset without holding the list lock.
                all.AddRange(_messengerList.Values);
            }
            foreach (IMManager im in all)
            {
                im.ResetIMStatus();
            }
        }

        /// <summary>
        /// 重连登录完成后：重新加入飞信群会话（服务器只把群消息发给群会话中的成员；聊天列表中的会话界面也会重新邀请）。
        /// </summary>
        internal void ReopenGroupSessions()
        {
            ArrayList all = new ArrayList();
            lock (_messengerList.SyncRoot)
            {
                all.AddRange(_messengerList.Values);
            }
            foreach (IMManager im in all)
            {
                // Only group sessions are re-invited; one-to-one and multi-party sessions are left
                // alone.
                if (im.GroupUri.Length > 0)
                {
                    im.InviteIM();
                }
            }
        }

        #endregion

        #region 推送

        /// <summary>
        /// MSG、SYS、SESSION_*、FILE_*、IVR_*。
        /// </summary>
        internal void HandlePush(ServerLine line)
        {
            switch (line.Name)
            {
                case "MSG":
                    this.OnMsg(line);
                    break;
                case "SYS":
                    {
                        IMMessengerEventArgs args = new IMMessengerEventArgs(MessengerStatus.SystemNotify, 0);
                        args.Message = line.Next();
                        string sender = line.Next();
                        // The sender is used only if it has an '@' after its first character;
                        // otherwise the message is attributed to SystemUri.
                        args.endpoints = sender.IndexOf('@') > 0 ? sender : SystemUri;
                        args.m_sNickName = CoreTexts.SystemSender;
                        this.RaiseMessenger(args);
                        break;
                    }
                case "SESSION_INVITED":
                    {
                        string session = line.Next();
                        // Second field is skipped.
                        line.Next();
                        bool multi = line.NextBool();
                        string[] participants = line.NextList();
                        IMManager im = this.SessionFor(session, participants, multi, "");
                        // For multi-party invitations the participant list is applied even when
                        // the session already existed.
                        if (multi)
                        {
                            im.UpdateParticipants(participants);
                        }
                        break;
                    }
                case "SESSION_JOINED":
                case "SESSION_LEFT":
                    this.OnMembership(line);
                    break;
                case "FILE_OFFER":
                    {
                        // The first field of an offer is skipped.
                        line.Next();
                        ShareContentEventArgs args = new ShareContentEventArgs();
                        args.uri = line.Next();
                        args.filename = line.Next();
                        args.size = line.Next();
                        args.url = line.Next();
                        // The boolean field decides voice clip versus ordinary file.
                        args.type = line.NextBool() ? SendItemType.receiveShareVoiceClip : SendItemType.receiveShareFileItem;
                        args.StatusType = ShareContentEventType.downloadinit;
                        args.fileid = 0;
                        // 记下这份参数本身：界面收到后才把自己的条目号写进 args.fileid，取消、超时通知时从这里读
                        lock (this._transfers.SyncRoot)
                        {
                            this._transfers[args.url] = new object[] { args, args.uri, args.filename };
                        }
                        this.RaiseShare(args);
                        break;
                    }
                case "FILE_STATE":
                    {
                        ShareContentEventArgs args = new ShareContentEventArgs();
                        args.url = line.Next();
                        // Any state other than "timeout", including unknown ones, is reported as a
                        // cancel.
                        args.StatusType = line.Next() == "timeout" ? ShareContentEventType.timeout : ShareContentEventType.cancel;
                        lock (this._transfers.SyncRoot)
                        {
                            object[] transfer = this._transfers[args.url] as object[];
                            if (transfer != null)
                            {
                                ShareContentEventArgs offer = transfer[0] as ShareContentEventArgs;
                                // Slot 0 is either the offer's args (incoming transfer) or an int
                                // item number from RememberTransfer. For an unknown URL the event
                                // goes out with only url and status filled.
                                args.fileid = offer != null ? offer.fileid : (int)transfer[0];
                                args.uri = (string)transfer[1];
                                args.filename = (string)transfer[2];
                            }
                        }
                        this.RaiseShare(args);
                        break;
                    }
                case "IVR_INVITED":
                    this.OnIVRInvited(line);
                    break;
                case "IVR_STATE":
                    this.OnIVRState(line);
                    break;
            }
        }

        /// <summary>
        /// MSG：会话号, 发送者 URI, 昵称, 文字, 多方(0/1), 群 URI, 时间, 短信(0/1), 参与者列表。
        /// </summary>
        private void OnMsg(ServerLine line)
        {
            string session = line.Next();
            string sender = line.Next();
            string nick = line.Next();
            string text = line.Next();
            bool multi = line.NextBool();
            string group = line.Next();
            // Time and SMS flag fields are read past but not used.
            line.Next();
            line.Next();
            string[] participants = line.NextList();

            // With no participant list, the sender alone stands in for it, so a one-to-one message
            // still finds its partner.
            IMManager im = this.SessionFor(session, participants.Length > 0 ? participants : new string[] { sender }, multi, group);
            AccountsManager._fastInputMessage.AddReceived(text);

            IMMessengerEventArgs args = new IMMessengerEventArgs(MessengerStatus.MessageNotify, im.IntId);
            args.endpoints = sender;
            args.Message = text;
            args.m_sNickName = nick;
            args.multiParty = im.MultiParty;
            args.bIsPGGroupMsg = group.Length > 0;
            args.sPGGroupUrl = group;
            this.RaiseMessenger(args);
        }

        /// <summary>
        /// 服务器会话对应的 IMManager；没有时新建（一对一时先找与对方已有的会话）。
        /// </summary>
        private IMManager SessionFor(string session, string[] participants, bool multi, string group)
        {
            IMManager im;
            lock (this._sessions.SyncRoot)
            {
                im = this._sessions[session] as IMManager;
            }
            if (im != null)
            {
                return im;
            }
            // Group messages take priority over the multi flag and reuse the group session found
            // or created by GetIMManager(string).
            if (group.Length > 0)
            {
                im = this.GetIMManager(group);
                im.GroupUri = group;
            }
            else if (!multi)
            {
                // The partner is the last participant that is not the user; e.g. { me, a } gives
                // "a". If every entry equals MyUri, partner stays "".
                string partner = "";
                foreach (string uri in participants)
                {
                    if (uri != MyUri)
                    {
                        partner = uri;
                    }
                }
                im = this.GetIMManager(partner);
            }
            else
            {
                im = this.GetIMManager(participants);
            }
            // Binds the server session number to the chosen manager, whichever branch produced it.
            im.AttachSession(session);
            return im;
        }

        /// <summary>
        /// SESSION_JOINED（会话号, URI, 昵称, 文字）/ SESSION_LEFT（会话号, URI, 文字）。
        /// </summary>
        private void OnMembership(ServerLine line)
        {
            bool joined = line.Name == "SESSION_JOINED";
            string session = line.Next();
            string uri = line.Next();
            // SESSION_LEFT carries no nickname field; "0" fills its place so the text field is
            // still read next.
            string nick = joined ? line.Next() : "0";
            string text = line.Next();
            IMManager im;
            lock (this._sessions.SyncRoot)
            {
                im = this._sessions[session] as IMManager;
            }
            // Notices for sessions this client does not know are ignored.
            if (im == null)
            {
                return;
            }
            lock (im.uriList.SyncRoot)
            {
                if (joined && !im.uriList.Contains(uri))
                {
                    im.uriList.Add(uri);
                }
                else if (!joined)
                {
                    im.uriList.Remove(uri);
                }
            }
            // Any join or leave turns the session into a multi-party one.
            im.MultiParty = true;
            IMMessengerEventArgs args = new IMMessengerEventArgs(MessengerStatus.MuiliPartyNotify, im.IntId);
            // "1" marks a join, "0" a leave.
            args.endpoints = joined ? "1" : "0";
            // Fields are joined with ':', so colons inside nick and text are replaced by a
            // full-width colon to keep the three parts splittable; e.g. nick "a:b" becomes "a：b".
            args.Message = uri + ":" + NoColon(nick) + ":" + NoColon(text);
            args.multiParty = true;
            this.RaiseMessenger(args);
        }

        private static string NoColon(string text)
        {
            return text == null ? "" : text.Replace(':', '：');
        }

        /// <summary>
        /// IVR_INVITED：IVR 号, 邀请者 URI, 自动接听(0/1)。
        /// </summary>
        private void OnIVRInvited(ServerLine line)
        {
            string serverId = line.Next();
            string inviter = line.Next();
            bool auto = line.NextBool();
            IVRManager ivr = new IVRManager(this, this._client, this._client.NewLocalId(), new string[] { inviter }, true);
            ivr.ServerId = serverId;
            // An incoming call is entered in both tables: by server number for later IVR_STATE
            // lines and by local ID for the UI.
            this.RegisterIVR(ivr);
            lock (_ivrManagerList.SyncRoot)
            {
                _ivrManagerList[ivr.IVRID.ToString()] = ivr;
            }
            IMMessengerEventArgs args = new IMMessengerEventArgs(auto ? MessengerStatus.IVRAutoAccept : MessengerStatus.IVRInvite, 0);
            args.IVRID = ivr.IVRID;
            args.endpoints = inviter;
            this.RaiseMessenger(args);
        }

        /// <summary>
        /// IVR_STATE：IVR 号, 状态（accept / reject / allrejected / timeout / cancelled / ended）, 涉及的 URI。
        /// </summary>
        private void OnIVRState(ServerLine line)
        {
            string serverId = line.Next();
            string state = line.Next();
            string uri = line.Next();
            IVRManager ivr;
            lock (this._ivrs.SyncRoot)
            {
                ivr = this._ivrs[serverId] as IVRManager;
            }
            // States for unknown IVR numbers are dropped.
            if (ivr == null)
            {
                return;
            }
            MessengerStatus status;
            switch (state)
            {
                case "accept": status = MessengerStatus.IVRAccept; break;
                case "reject": status = MessengerStatus.IVRReject; break;
                case "allrejected": status = MessengerStatus.IVRCancel; break;
                case "timeout": status = MessengerStatus.IVRTimeout; break;
                // The same "cancelled" state is reported as IVRAllCancel to the called side and
                // IVRCancel to the caller.
                case "cancelled": status = ivr.Incoming ? MessengerStatus.IVRAllCancel : MessengerStatus.IVRCancel; break;
                case "ended": status = MessengerStatus.IVRFinishCall; break;
                // Unrecognised states are ignored without ending the call or raising an event.
                default: return;
            }
            // Every state except accept and reject ends the call before the event is raised.
            if (state != "accept" && state != "reject")
            {
                ivr.End();
            }
            IMMessengerEventArgs args = new IMMessengerEventArgs(status, 0);
            args.IVRID = ivr.IVRID;
            // Falls back to the call's first URI, then "", when the server gives no URI.
            args.endpoints = uri.Length > 0 ? uri : (ivr.Uris.Length > 0 ? ivr.Uris[0] : "");
            this.RaiseMessenger(args);
        }

        #endregion

        #region 事件

        internal void RaiseMessenger(IMMessengerEventArgs args)
        {
            // Copying the delegate first keeps a concurrent unsubscribe from making it null
            // between the check and the call. Handlers run on the calling thread, and their
            // exceptions propagate to it.
            EventHandler<IMMessengerEventArgs> handler = this.OnMessengerNotify;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        internal void RaiseShare(ShareContentEventArgs args)
        {
            EventHandler<ShareContentEventArgs> handler = this.OnShareContent;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// 在调用返回之后（另一线程上）触发 OnShareContent。
        /// </summary>
        internal void RaiseShareLater(ShareContentEventArgs args)
        {
            // Queued on the thread pool, so handlers run after the current call has returned and
            // without any lock the caller holds.
            ThreadPool.QueueUserWorkItem(delegate(object state)
            {
                this.RaiseShare((ShareContentEventArgs)state);
            }, args);
        }

        #endregion
    }
}
