/*
 * Tracks one voice conference call, outgoing or incoming, and talks to the server through
 * NetClient. Invite sends IVR_START with a count-prefixed URI list. On success it stores the
 * server id and registers the call with Messenger; on failure it ends the call and raises
 * IVRCancel. Answer and Cancel need that server id, and a Cancel issued before the id arrives is
 * remembered and replayed by Invite's reply. End removes the call from Messenger only once,
 * guarded by _ended under _lock.
 */
using System.Collections;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 一次 IVR（语音会议）呼叫，呼出或呼入。
    /// </summary>
    public class IVRManager
    {
        #region 成员变量

        private Messenger _messenger;
        private NetClient _client;
        private int _ivrId;
        private string[] _uris;
        private bool _incoming;
        /// <summary>
        /// Null until IVR_START succeeds or the ServerId setter assigns it. Answer and Cancel
        /// depend on it.
        /// </summary>
        private string _serverId = null;
        private bool _ended = false;
        /// <summary>
        /// Set when Cancel runs before the server id is known. Invite's reply checks it and calls
        /// Cancel again.
        /// </summary>
        private bool _cancelRequested = false;
        private readonly object _lock = new object();

        #endregion

        #region 构造

        internal IVRManager(Messenger messenger, NetClient client, int ivrId, string[] uris, bool incoming)
        {
            this._messenger = messenger;
            this._client = client;
            this._ivrId = ivrId;
            // Null becomes an empty array, so Invite then sends a count of "0" and no URIs.
            this._uris = uris == null ? new string[0] : uris;
            this._incoming = incoming;
        }

        #endregion

        #region 属性

        /// <summary>
        /// 本地 IVR 号（= IMMessengerEventArgs.IVRID，IVRManagerList 的键）。
        /// </summary>
        public int IVRID
        {
            get { return this._ivrId; }
        }

        /// <summary>
        /// 是否别人邀请我。
        /// </summary>
        internal bool Incoming
        {
            get { return this._incoming; }
        }

        /// <summary>
        /// 呼出时被邀请的人；呼入时为邀请者。
        /// </summary>
        internal string[] Uris
        {
            get { return this._uris; }
        }

        internal string ServerId
        {
            get { return this._serverId; }
            set { this._serverId = value; }
        }

        #endregion

        #region 操作

        /// <summary>
        /// 发起呼叫。
        /// </summary>
        public void Invite()
        {
            // Fields are the count followed by the URIs, e.g. two invitees give ["2", uriA, uriB].
            string[] fields = new string[this._uris.Length + 1];
            fields[0] = this._uris.Length.ToString();
            this._uris.CopyTo(fields, 1);
            this._client.Send(delegate(ServerLine reply)
            {
                if (!reply.IsSuccess)
                {
                    // The call is ended before the event is raised. The event uses session id 0
                    // and identifies the call by IVRID.
                    this.End();
                    IMMessengerEventArgs args = new IMMessengerEventArgs(MessengerStatus.IVRCancel, 0);
                    args.IVRID = this._ivrId;
                    args.ErrorCode = reply.Status;
                    args.Message = reply.ErrorText;
                    this._messenger.RaiseMessenger(args);
                    return;
                }
                bool cancel;
                // Storing the id and reading the flag under the same lock Cancel uses means a
                // Cancel either sees the id or leaves the flag for this check.
                lock (this._lock)
                {
                    this._serverId = reply.Next();
                    cancel = this._cancelRequested;
                }
                this._messenger.RegisterIVR(this);
                if (cancel)
                {
                    // Replays the early Cancel. Now that the id is set, it sends IVR_CANCEL and
                    // ends the call.
                    this.Cancel();
                }
            }, "IVR_START", fields);
        }

        /// <summary>
        /// 接受邀请。
        /// </summary>
        public void Accept()
        {
            this.Answer(true);
        }

        /// <summary>
        /// 拒绝邀请。
        /// </summary>
        public void Decline()
        {
            this.Answer(false);
            this.End();
        }

        private void Answer(bool accept)
        {
            // Without a server id nothing is sent; Decline still ends the call locally.
            if (this._serverId != null)
            {
                this._client.Send(null, "IVR_ANSWER", this._serverId, LineCodec.FromBool(accept));
            }
        }

        /// <summary>
        /// 挂断（呼出者：结束整个呼叫；被邀请者：只退出自己）。
        /// </summary>
        public void Cancel()
        {
            string serverId;
            lock (this._lock)
            {
                serverId = this._serverId;
                if (serverId == null)
                {
                    this._cancelRequested = true;
                    return;
                }
            }
            this._client.Send(null, "IVR_CANCEL", serverId);
            this.End();
        }

        /// <summary>
        /// 呼叫结束：从 IVRManagerList 中去掉。
        /// </summary>
        internal void End()
        {
            lock (this._lock)
            {
                // Decline, Cancel and a failed Invite can all reach End, but RemoveIVR runs only
                // the first time.
                if (this._ended)
                {
                    return;
                }
                this._ended = true;
            }
            this._messenger.RemoveIVR(this);
        }

        #endregion
    }
}
