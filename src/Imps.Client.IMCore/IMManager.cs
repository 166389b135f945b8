/*
 * Manages one chat session with the server. It opens the server session on demand, queues work
 * until the session number arrives, and sends text, files, keep-alives and participant changes
 * through NetClient with reply callbacks. _serverSession and _opening, guarded by _lock, hold the
 * open state. WhenOpen queues actions in _pending and starts InviteIM, whose reply either attaches
 * the session and runs the queue, or raises NetError and drops the queue. A 404 reply means the
 * server no longer knows the session: text and file sends reset and retry once, SESSION_ADD
 * reopens with everyone, and keep-alive only resets.
 */
using System;
using System.Collections;
using System.IO;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 一个会话（一对一、多方或飞信群的聊天通道）：在服务器上打开它、发送文字和文件、离开它。
    /// </summary>
    public class IMManager
    {
        #region 成员变量

        /// <summary>
        /// 会话打开后要做的事。
        /// </summary>
        private delegate void PendingAction();

        private Messenger _messenger;
        private NetClient _client;
        private string _id;
        /// <summary>
        /// Participant URIs, guarded by their own SyncRoot rather than _lock. The list may include
        /// the user's own URI once UpdateParticipants has run.
        /// </summary>
        private ArrayList _uriList = new ArrayList();
        private bool _multiParty;
        /// <summary>
        /// Non-empty only for group sessions. When set, InviteIM opens with this URI instead of the
        /// participant list.
        /// </summary>
        private string _groupUri = "";
        /// <summary>
        /// Null means no server session. Set only through AttachSession, and cleared by
        /// ResetIMStatus and Bye.
        /// </summary>
        private string _serverSession = null;
        /// <summary>
        /// True while a SESSION_OPEN request is outstanding, so concurrent callers do not start a
        /// second open.
        /// </summary>
        private bool _opening = false;
        /// <summary>
        /// Actions waiting for the session to open. They run in order after a successful open and
        /// are discarded on failure or on Bye.
        /// </summary>
        private ArrayList _pending = new ArrayList();
        /// <summary>
        /// Maps item id to the server URL of each successfully uploaded file, so CancelFile(itemId)
        /// can find what to cancel.
        /// </summary>
        private Hashtable _uploads = new Hashtable();
        /// <summary>
        /// Guards _serverSession, _opening and _pending together.
        /// </summary>
        private readonly object _lock = new object();

        #endregion

        #region 构造

        internal IMManager(Messenger messenger, NetClient client, string id)
        {
            this._messenger = messenger;
            this._client = client;
            this._id = id;
        }

        #endregion

        #region 属性

        /// <summary>
        /// 本地会话 ID（十进制），MessengerList 的键，也是本会话事件的 IMMessengerEventArgs.ID。
        /// </summary>
        public string ID
        {
            get { return this._id; }
        }

        /// <summary>
        /// 参与者 URI（多方会话包括自己）。
        /// </summary>
        public ArrayList uriList
        {
            get { return this._uriList; }
        }

        public bool MultiParty
        {
            get { return this._multiParty; }
            set { this._multiParty = value; }
        }

        /// <summary>
        /// 飞信群会话的群 URI；其它会话为空串。
        /// </summary>
        internal string GroupUri
        {
            get { return this._groupUri; }
            // Null is stored as an empty string, so the Length checks in InviteIM and ReInviteIM
            // never meet null.
            set { this._groupUri = value == null ? "" : value; }
        }

        /// <summary>
        /// 服务器上的会话号；未打开时为 null。
        /// </summary>
        internal string ServerSession
        {
            get { return this._serverSession; }
        }

        /// <summary>
        /// 一对一会话的对方。
        /// </summary>
        internal string Partner
        {
            get
            {
                // Returns the first participant that is not the user, or an empty string when
                // there is none.
                foreach (string uri in this.OtherUris())
                {
                    return uri;
                }
                return "";
            }
        }

        #endregion

        #region 会话

        /// <summary>
        /// 在服务器上打开会话（群会话用群 URI）。
        /// </summary>
        public void InviteIM()
        {
            lock (this._lock)
            {
                // Only one open runs at a time. An existing session or an open already in flight
                // makes this call return, and queued actions wait for that reply.
                if (this._serverSession != null || this._opening)
                {
                    return;
                }
                this._opening = true;
            }
            // Fields are a count followed by the targets. For example, participants A and B plus
            // self give ["2", A, B], while a group session gives ["1", groupUri].
            string[] targets = this._groupUri.Length > 0 ? new string[] { this._groupUri } : this.OtherUris();
            string[] fields = new string[targets.Length + 1];
            fields[0] = targets.Length.ToString();
            targets.CopyTo(fields, 1);
            this._client.Send(delegate(ServerLine reply)
            {
                ArrayList actions;
                // Clearing _opening, attaching the session and snapshotting the queue all happen
                // under one lock. The queued actions run only after the lock is released.
                lock (this._lock)
                {
                    this._opening = false;
                    if (reply.IsSuccess)
                    {
                        this.AttachSession(reply.Next());
                    }
                    actions = new ArrayList(this._pending);
                    this._pending.Clear();
                }
                if (reply.IsSuccess)
                {
                    // A group session announces a successful open with GetStatusCodeNotity,
                    // carrying the group URI in endpoints.
                    if (this._groupUri.Length > 0)
                    {
                        IMMessengerEventArgs args = new IMMessengerEventArgs(MessengerStatus.GetStatusCodeNotity, this.IntId);
                        args.endpoints = this._groupUri;
                        this._messenger.RaiseMessenger(args);
                    }
                    foreach (PendingAction action in actions)
                    {
                        action();
                    }
                }
                else
                {
                    // On failure the queued actions are dropped, and a single NetError event
                    // reports the status and error text.
                    IMMessengerEventArgs args = new IMMessengerEventArgs(MessengerStatus.NetError, this.IntId);
                    args.ErrorCode = reply.Status;
                    args.Message = reply.ErrorText;
                    this._messenger.RaiseMessenger(args);
                }
            }, "SESSION_OPEN", fields);
        }

        /// <summary>
        /// 重连后重新打开会话。
        /// </summary>
        public void ReInviteIM()
        {
            this.ResetIMStatus();
            // Reopens only when there is a group or at least one other participant; otherwise the
            // reset alone stands.
            if (this._groupUri.Length > 0 || this.OtherUris().Length > 0)
            {
                this.InviteIM();
            }
        }

        /// <summary>
        /// 连接断开后：忘记服务器会话号，下次发送时重新打开。
        /// </summary>
        public void ResetIMStatus()
        {
            lock (this._lock)
            {
                if (this._serverSession != null)
                {
                    // Paired with RegisterSession in AttachSession, so Messenger stops holding the
                    // old session number.
                    this._messenger.ForgetSession(this._serverSession);
                }
                this._serverSession = null;
                // Clearing _opening lets the next WhenOpen start a fresh open, even if an older
                // SESSION_OPEN is still outstanding; that older reply can still attach a session.
                this._opening = false;
            }
        }

        /// <summary>
        /// 离开会话。
        /// </summary>
        public void Bye()
        {
            string session;
            lock (this._lock)
            {
                // The session is taken and cleared, and the queue dropped, under the lock, so
                // queued work is not sent after leaving. The network call happens outside the
                // lock.
                session = this._serverSession;
                this._serverSession = null;
                this._pending.Clear();
            }
            if (session != null)
            {
                this._messenger.ForgetSession(session);
                this._client.Send(null, "SESSION_BYE", session);
            }
            // The manager is removed from Messenger even when no server session was ever open.
            this._messenger.Remove(this);
        }

        /// <summary>
        /// 离开会话（同 Bye）。
        /// </summary>
        public void SendBye()
        {
            this.Bye();
        }

        /// <summary>
        /// 一对一会话变为多方会话。
        /// </summary>
        public void UpgradeSession(string[] uris)
        {
            this.AddUris(uris);
        }

        /// <summary>
        /// 邀请一人加入会话。
        /// </summary>
        public void AddParticipant(string uri)
        {
            this.AddUris(new string[] { uri });
        }

        private void AddUris(string[] uris)
        {
            ArrayList added = new ArrayList();
            // Collects only non-empty URIs that are new to the list, also skipping duplicates
            // within the argument itself.
            lock (this._uriList.SyncRoot)
            {
                foreach (string uri in uris)
                {
                    if (uri != null && uri.Length > 0 && !this._uriList.Contains(uri) && !added.Contains(uri))
                    {
                        added.Add(uri);
                    }
                }
            }
            // The local list is updated, and the session marked multi-party, even when nothing is
            // then sent to the server.
            this.UpdateParticipants((string[])added.ToArray(typeof(string)));
            lock (this._lock)
            {
                // With nothing added, or with no session open and none being opened, nothing is
                // sent. A later open includes the new URIs anyway, because InviteIM reads
                // _uriList.
                if (added.Count == 0 || (this._serverSession == null && !this._opening))
                {
                    return;
                }
            }
            string[] fields = new string[added.Count + 1];
            fields[0] = added.Count.ToString();
            added.CopyTo(fields, 1);
            this.WhenOpen(delegate
            {
                // The session number is read when the action runs, after the open, and goes before
                // the count and URIs, e.g. [session, "1", uri].
                string[] all = new string[fields.Length + 1];
                all[0] = this._serverSession;
                fields.CopyTo(all, 1);
                this._client.Send(delegate(ServerLine reply)
                {
                    // 服务器已不认得这个会话（例如对方重新登录过）：和全体成员重开会话
                    if (reply.Status == 404)
                    {
                        // ResetIMStatus followed by InviteIM reopens with every participant in
                        // _uriList, which already holds the added ones.
                        this.ResetIMStatus();
                        this.InviteIM();
                    }
                }, "SESSION_ADD", all);
            });
        }

        /// <summary>
        /// 服务器告知的多方会话成员（一对一会话被升级为多方会话时）。
        /// </summary>
        internal void UpdateParticipants(string[] uris)
        {
            lock (this._uriList.SyncRoot)
            {
                foreach (string uri in uris)
                {
                    if (uri != null && uri.Length > 0 && !this._uriList.Contains(uri))
                    {
                        this._uriList.Add(uri);
                    }
                }
                // Adds the user's own URI so a multi-party list holds everyone; OtherUris filters
                // it out again whenever targets are needed.
                string me = Messenger.MyUri;
                if (me.Length > 0 && !this._uriList.Contains(me))
                {
                    this._uriList.Add(me);
                }
            }
            this._multiParty = true;
        }

        /// <summary>
        /// 会话保活；服务器不认识会话时下次重新打开。
        /// </summary>
        public void SendKeepAliveMessage()
        {
            // Read once without the lock. With no session there is nothing to keep alive.
            string session = this._serverSession;
            if (session == null)
            {
                return;
            }
            this._client.Send(delegate(ServerLine reply)
            {
                // Only resets; the next WhenOpen reopens the session.
                if (reply.Status == 404)
                {
                    this.ResetIMStatus();
                }
            }, "SESSION_KEEPALIVE", session);
        }

        #endregion

        #region 消息

        /// <summary>
        /// 发送文字（viaSms：对方不在线时以短信送达）。
        /// </summary>
        public void SendMessage(string text, bool saveHistory, bool viaSms)
        {
            this.Send(text, viaSms, false);
        }

        private void Send(string text, bool viaSms, bool retried)
        {
            // Runs at once if the session is open, otherwise it is queued until InviteIM succeeds.
            this.WhenOpen(delegate
            {
                this._client.Send(delegate(ServerLine reply)
                {
                    if (reply.IsSuccess)
                    {
                        return;
                    }
                    // retried limits the reset-and-resend to one attempt, so a session the server
                    // keeps rejecting cannot loop.
                    if (reply.Status == 404 && !retried)
                    {
                        this.ResetIMStatus();
                        this.Send(text, viaSms, true);
                        return;
                    }
                    // NetClient.NoAnswerStatus maps to NetError and any other failure status to
                    // Warning. The unsent text goes in Message.
                    IMMessengerEventArgs args = new IMMessengerEventArgs(reply.Status == NetClient.NoAnswerStatus ? MessengerStatus.NetError : MessengerStatus.Warning, this.IntId);
                    args.ErrorCode = reply.Status;
                    args.Message = text;
                    this._messenger.RaiseMessenger(args);
                }, "MSG_SEND", this._serverSession, text, LineCodec.FromBool(viaSms));
            });
        }

        /// <summary>
        /// 查询对方是否接收语音片段和共享内容。
        /// </summary>
        public void OptionsVoiceClipUAC()
        {
            // Partner is the first other participant; with none, no query is sent.
            string partner = this.Partner;
            if (partner.Length == 0)
            {
                return;
            }
            this._client.Send(delegate(ServerLine reply)
            {
                if (!reply.IsSuccess)
                {
                    return;
                }
                // The reply's next two fields are the voice clip option and then the shared
                // content option, read in that order.
                bool voiceClip = RecordMapper.ToOption(reply.Next()) == OptionType.On;
                bool share = RecordMapper.ToOption(reply.Next()) == OptionType.On;
                // The contact is updated only if it is known locally, but both events are raised
                // either way.
                UserInfo user = ContactManager._Contacts.GetUserInfo(partner);
                if (user != null)
                {
                    user.contact.m_VoiceClip = voiceClip ? OptionType.On : OptionType.Off;
                    user.contact.m_SharedContent = share ? OptionType.On : OptionType.Off;
                }
                IMMessengerEventArgs args = new IMMessengerEventArgs(MessengerStatus.VoiceClipOption, this.IntId);
                args.endpoints = partner;
                this._messenger.RaiseMessenger(args);
                args = new IMMessengerEventArgs(MessengerStatus.SharedMsgNotify, this.IntId);
                args.endpoints = partner;
                this._messenger.RaiseMessenger(args);
            }, "OPTIONS", partner);
        }

        #endregion

        #region 文件

        /// <summary>
        /// 发送文件。
        /// </summary>
        public void SendFile(string uri, string fileName, string path, long size, int itemId)
        {
            this.SendFileCore(uri, fileName, path, size, itemId, false, false);
        }

        /// <summary>
        /// 发送语音片段（toUri 为空时发给 uri）。
        /// </summary>
        public void SendFile_VoiceClip(string uri, string toUri, string fileName, string path, long size, int itemId)
        {
            // A null or empty toUri falls back to uri.
            this.SendFileCore((toUri == null || toUri.Length == 0) ? uri : toUri, fileName, path, size, itemId, true, false);
        }

        /// <summary>
        /// 上传文件或语音片段；服务器已不认得这个会话（404，例如对方重新登录过）时重开会话再发一次，和 Send 一样。
        /// </summary>
        private void SendFileCore(string toUri, string fileName, string path, long size, int itemId, bool voiceClip, bool retried)
        {
            byte[] data;
            try
            {
                // The whole file is read into memory and later sent as Base64 in a single
                // FILE_SEND request.
                data = File.ReadAllBytes(path);
            }
            catch (Exception)
            {
                data = null;
            }
            if (data == null)
            {
                ShareContentEventArgs failed = NewShareArgs(toUri, fileName, size, itemId, voiceClip);
                failed.StatusType = ShareContentEventType.uploadfailed;
                // A file that cannot be read is reported as uploadfailed with code 404, through
                // RaiseShareLater rather than RaiseShare.
                failed.ErrorCode = 404;
                this._messenger.RaiseShareLater(failed);
                return;
            }
            this.WhenOpen(delegate
            {
                this._client.Send(delegate(ServerLine reply)
                {
                    // The retry goes back through SendFileCore, so the file is read again from
                    // path.
                    if (reply.Status == 404 && !retried)
                    {
                        this.ResetIMStatus();
                        this.SendFileCore(toUri, fileName, path, size, itemId, voiceClip, true);
                        return;
                    }
                    // The size reported is the number of bytes actually read, not the size
                    // argument.
                    ShareContentEventArgs args = NewShareArgs(toUri, fileName, data.Length, itemId, voiceClip);
                    if (reply.IsSuccess)
                    {
                        args.url = reply.Next();
                        args.StatusType = ShareContentEventType.uploadsuccess;
                        lock (this._uploads.SyncRoot)
                        {
                            // Recorded so CancelFile(itemId) can find the URL. The URL is also
                            // handed to Messenger along with the target and file name.
                            this._uploads[itemId] = args.url;
                        }
                        this._messenger.RememberTransfer(args.url, itemId, toUri, fileName);
                    }
                    else
                    {
                        args.StatusType = ShareContentEventType.uploadfailed;
                        args.ErrorCode = reply.Status;
                    }
                    this._messenger.RaiseShare(args);
                }, "FILE_SEND", this._serverSession, toUri, fileName, data.Length.ToString(), LineCodec.FromBool(voiceClip), Convert.ToBase64String(data));
            });
        }

        private static ShareContentEventArgs NewShareArgs(string toUri, string fileName, long size, int itemId, bool voiceClip)
        {
            ShareContentEventArgs args = new ShareContentEventArgs();
            args.type = voiceClip ? SendItemType.shareVoiceClip : SendItemType.shareFileItem;
            args.fileid = itemId;
            args.filename = fileName;
            // The size is stored as a decimal string.
            args.size = size.ToString();
            args.uri = toUri;
            return args;
        }

        /// <summary>
        /// 取消本会话中发出的文件。
        /// </summary>
        public void CancelFile(int itemId)
        {
            string url;
            lock (this._uploads.SyncRoot)
            {
                // An unknown item gives null, and the overload then only clears the map entry.
                url = this._uploads[itemId] as string;
            }
            this.CancelFile(itemId, url);
        }

        /// <summary>
        /// 取消一个文件传送（url 为服务器上的地址）。
        /// </summary>
        public void CancelFile(int itemId, string url)
        {
            lock (this._uploads.SyncRoot)
            {
                // The local entry is removed first. FILE_CANCEL is sent only when a URL is known.
                this._uploads.Remove(itemId);
            }
            if (url != null && url.Length > 0)
            {
                this._client.Send(null, "FILE_CANCEL", url);
            }
        }

        #endregion

        #region 内部

        internal int IntId
        {
            // Convert.ToInt32 throws if the id is not a decimal int string. Events carry this
            // numeric form.
            get { return Convert.ToInt32(this._id); }
        }

        /// <summary>
        /// 服务器会话已知：记下并登记。
        /// </summary>
        internal void AttachSession(string session)
        {
            // Moving to a different session number unregisters the old one first. The same number
            // is simply registered again.
            if (this._serverSession != null && this._serverSession != session)
            {
                this._messenger.ForgetSession(this._serverSession);
            }
            this._serverSession = session;
            this._messenger.RegisterSession(session, this);
        }

        /// <summary>
        /// 除自己以外的参与者。
        /// </summary>
        internal string[] OtherUris()
        {
            ArrayList others = new ArrayList();
            string me = Messenger.MyUri;
            lock (this._uriList.SyncRoot)
            {
                foreach (string uri in this._uriList)
                {
                    // The user's own URI is filtered out by string equality.
                    if (uri != me)
                    {
                        others.Add(uri);
                    }
                }
            }
            return (string[])others.ToArray(typeof(string));
        }

        /// <summary>
        /// 会话已打开时立即执行，否则先打开会话。
        /// </summary>
        private void WhenOpen(PendingAction action)
        {
            bool open;
            lock (this._lock)
            {
                // The check and the enqueue share a lock with InviteIM's reply, so an action
                // either runs now or is in the snapshot that the reply takes.
                open = this._serverSession != null;
                if (!open)
                {
                    this._pending.Add(action);
                }
            }
            if (open)
            {
                action();
            }
            else
            {
                // InviteIM returns at once if an open is already under way, and the queued action
                // waits for that reply.
                this.InviteIM();
            }
        }

        #endregion
    }
}
