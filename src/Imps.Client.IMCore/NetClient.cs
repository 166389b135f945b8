/*
 * Owns the single TCP connection to the server, sends request lines and routes every incoming line
 * to the right handler. Send numbers each request from a shared counter and records its reply
 * handler; a background reader thread parses lines, completing pending requests for replies and
 * passing pushes to the managers under one dispatch lock. A connection serial, bumped on every
 * connect and disconnect, lets a stale reader thread stop quietly instead of reporting a lost
 * connection. Pushes can be held during login and replayed later, and a timer sends PING
 * periodically while logged in.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 客户端核心：一个到服务器的 TCP 连接、读线程、请求号计数、待应答表和心跳定时器；
    /// 把服务器发来的每一行交给相应的管理器，由它更新数据并在网络线程上触发事件。
    /// </summary>
    public class NetClient
    {
        #region 常量

        /// <summary>
        /// 心跳间隔（毫秒）。
        /// </summary>
        private const int PulseInterval = 30000;

        /// <summary>
        /// 没有得到服务器回答时应答的状态码。
        /// </summary>
        internal const int NoAnswerStatus = 408;

        #endregion

        #region 成员变量

        private TcpClient _tcp = null;
        /// <summary>
        /// A non-null writer is what IsConnected reports as being connected.
        /// </summary>
        private StreamWriter _writer = null;
        /// <summary>
        /// Incremented on every Connect and Disconnect; a reader thread compares it with the value
        /// it started with to know whether it is still current.
        /// </summary>
        private volatile int _connectionSerial = 0;
        private readonly object _connectLock = new object();
        /// <summary>
        /// Serialises whole lines so concurrent Send calls never interleave their output.
        /// </summary>
        private readonly object _writeLock = new object();

        /// <summary>
        /// One counter for both request numbers and local IDs, so neither ever repeats the other.
        /// </summary>
        private int _lastCallId = 0;
        /// <summary>
        /// Request number → handler; a null handler is stored too, so Complete uses ContainsKey to
        /// tell pending requests from unknown ones.
        /// </summary>
        private readonly Hashtable _pending = new Hashtable();

        private bool _holdPushes = false;
        private readonly ArrayList _heldPushes = new ArrayList();
        /// <summary>
        /// Every push and every reply handler runs under this lock, so managers see server events
        /// strictly one at a time.
        /// </summary>
        private readonly object _dispatchLock = new object();

        private Timer _pulseTimer = null;

        private RegistrationManager _registrationManager;
        private AccountsManager _accountsManager;
        private ContactManager _contactManager;
        private Messenger _messenger;
        private PermissionManager _permissionManager;
        private HttpManager _httpManager;
        private PGGroupManager _pgGroupManager;
        private NewsInfoManager _newsInfoManager;
        private AddressBookManager _addressBookManager;

        #endregion

        #region 事件

        /// <summary>
        /// 登录期间约每 30 秒在定时器线程上触发一次（会话保活）。
        /// </summary>
        public event EventHandler OnIMCorePulse;

        #endregion

        #region 构造

        /// <summary>
        /// 建立各管理器；连接在登录时建立。
        /// </summary>
        public NetClient()
        {
            this._registrationManager = new RegistrationManager(this);
            this._accountsManager = new AccountsManager(this);
            this._contactManager = new ContactManager(this);
            this._messenger = new Messenger(this);
            this._permissionManager = new PermissionManager(this);
            this._httpManager = new HttpManager(this);
            this._pgGroupManager = new PGGroupManager(this);
            this._newsInfoManager = new NewsInfoManager(this);
            this._addressBookManager = new AddressBookManager(this);
        }

        #endregion

        #region 管理器

        public RegistrationManager GetRegistrationManager()
        {
            return this._registrationManager;
        }

        public AccountsManager GetAccountsManager()
        {
            return this._accountsManager;
        }

        public ContactManager GetContactManager()
        {
            return this._contactManager;
        }

        public Messenger GetMessenger()
        {
            return this._messenger;
        }

        public PermissionManager GetPermissionManager()
        {
            return this._permissionManager;
        }

        public HttpManager GetHttpManager()
        {
            return this._httpManager;
        }

        public PGGroupManager GetPGGroupManager()
        {
            return this._pgGroupManager;
        }

        public NewsInfoManager GetNewsInfoManager()
        {
            return this._newsInfoManager;
        }

        public AddressBookManager GetAddressBookManager()
        {
            return this._addressBookManager;
        }

        #endregion

        #region 连接

        /// <summary>
        /// 是否已连接。
        /// </summary>
        internal bool IsConnected
        {
            get
            {
                lock (this._connectLock)
                {
                    return this._writer != null;
                }
            }
        }

        /// <summary>
        /// 建立（新的）连接并启动读线程；失败时返回 false 并给出原因。
        /// 服务器地址取自 Fetion.config（ApplicationConfiguration.ServerHost / ServerPort）。
        /// </summary>
        internal bool Connect(out string error)
        {
            error = "";
            // Any old connection is closed first, which also fails its pending requests.
            this.Disconnect();
            TcpClient tcp = new TcpClient();
            try
            {
                tcp.Connect(ApplicationConfiguration.ServerHost, ApplicationConfiguration.ServerPort);
            }
            catch (Exception ex)
            {
                tcp.Close();
                error = ex.Message;
                return false;
            }
            NetworkStream stream = tcp.GetStream();
            // UTF-8 without a byte order mark, and "\n" as line end, match the protocol's
            // LF-terminated lines; AutoFlush sends each line at once.
            StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false));
            writer.NewLine = "\n";
            writer.AutoFlush = true;
            StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
            int serial;
            lock (this._connectLock)
            {
                this._tcp = tcp;
                this._writer = writer;
                // The new serial is passed to the reader thread so it can later tell whether it
                // has been superseded.
                serial = ++this._connectionSerial;
            }
            Thread thread = new Thread(new ParameterizedThreadStart(this.ReaderLoop));
            thread.IsBackground = true;
            thread.Name = "IMCore reader";
            // A background thread does not keep the process alive on exit.
            thread.Start(new object[] { reader, serial });
            return true;
        }

        /// <summary>
        /// 主动关闭连接（不算掉线）；未完成的请求得到“无回答”应答。
        /// </summary>
        internal void Disconnect()
        {
            TcpClient tcp;
            lock (this._connectLock)
            {
                tcp = this._tcp;
                this._tcp = null;
                this._writer = null;
                // Bumping the serial makes the old reader stop, and the check in ReaderLoop then
                // treats the close as deliberate rather than as a lost connection.
                this._connectionSerial++;
            }
            if (tcp != null)
            {
                try
                {
                    tcp.Close();
                }
                catch (Exception)
                {
                }
                // Pending requests are failed only when a connection actually existed.
                this.FailPending();
            }
        }

        /// <summary>
        /// 读线程：逐行读取并分派，连接断开时报告掉线。
        /// </summary>
        private void ReaderLoop(object state)
        {
            object[] args = (object[])state;
            StreamReader reader = (StreamReader)args[0];
            int serial = (int)args[1];
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // A line read after the connection was replaced is discarded and the thread
                    // exits.
                    if (serial != this._connectionSerial)
                    {
                        break;
                    }
                    if (line.Length == 0)
                    {
                        continue;
                    }
                    this.Dispatch(ServerLine.Parse(line));
                }
            }
            catch (Exception)
            {
            }
            bool lost = false;
            lock (this._connectLock)
            {
                // Loss is reported only if this reader is still current and the connection was not
                // closed by Disconnect.
                if (serial == this._connectionSerial && this._tcp != null)
                {
                    try
                    {
                        this._tcp.Close();
                    }
                    catch (Exception)
                    {
                    }
                    this._tcp = null;
                    this._writer = null;
                    lost = true;
                }
            }
            if (lost)
            {
                // Pending requests are failed before the registration manager is told about the
                // loss.
                this.FailPending();
                this._registrationManager.OnConnectionLost();
            }
        }

        #endregion

        #region 请求

        /// <summary>
        /// 发送一个请求，应答到来时在网络线程上调用 handler（可为 null）；返回本次请求号。
        /// 未连接或写出失败时，handler 稍后（不在本调用内）得到 408 应答。
        /// </summary>
        internal int Send(ReplyHandler handler, string verb, params string[] fields)
        {
            int callId = Interlocked.Increment(ref this._lastCallId);
            // The handler is registered before the line is written, so a fast reply always finds
            // it.
            lock (this._pending.SyncRoot)
            {
                this._pending[callId] = handler;
            }
            string[] all = new string[fields.Length + 2];
            all[0] = verb;
            all[1] = callId.ToString();
            Array.Copy(fields, 0, all, 2, fields.Length);
            // Line layout is verb, request number, then fields; e.g. with the counter at 6,
            // Send(h, "PING") writes "PING\t7".
            string line = LineCodec.JoinLine(all);

            bool written = false;
            StreamWriter writer;
            lock (this._connectLock)
            {
                // The writer is taken under the connection lock but written under the write lock;
                // if a disconnect happens in between, the write throws and is treated as not
                // written.
                writer = this._writer;
            }
            if (writer != null)
            {
                lock (this._writeLock)
                {
                    try
                    {
                        writer.WriteLine(line);
                        written = true;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            if (!written)
            {
                // The 408 failure goes through the thread pool so the handler is never invoked
                // inside the Send call itself.
                ThreadPool.QueueUserWorkItem(new WaitCallback(this.FailLater), callId);
            }
            return callId;
        }

        /// <summary>
        /// 新的本地编号（会话 ID 等），与请求号同一序列，不会重复。
        /// </summary>
        internal int NewLocalId()
        {
            return Interlocked.Increment(ref this._lastCallId);
        }

        private void FailLater(object state)
        {
            this.Complete(ServerLine.Failure((int)state, NoAnswerStatus, CoreTexts.NoConnection));
        }

        /// <summary>
        /// 所有未完成的请求以“无回答”结束。
        /// </summary>
        private void FailPending()
        {
            ArrayList ids = new ArrayList();
            lock (this._pending.SyncRoot)
            {
                // Keys are copied so Complete, which takes the same lock, runs outside it.
                ids.AddRange(this._pending.Keys);
            }
            foreach (int id in ids)
            {
                this.Complete(ServerLine.Failure(id, NoAnswerStatus, CoreTexts.NoConnection));
            }
        }

        /// <summary>
        /// 取出并调用请求的应答处理。
        /// </summary>
        private void Complete(ServerLine reply)
        {
            ReplyHandler handler;
            lock (this._pending.SyncRoot)
            {
                // Removing the entry under the lock makes each handler run at most once, even if a
                // real reply and a failure race; later ones for the same number are ignored.
                if (!this._pending.ContainsKey(reply.CallId))
                {
                    return;
                }
                handler = this._pending[reply.CallId] as ReplyHandler;
                this._pending.Remove(reply.CallId);
            }
            if (handler == null)
            {
                return;
            }
            lock (this._dispatchLock)
            {
                try
                {
                    // Handler exceptions are logged and swallowed so the reader thread and the
                    // other handlers keep running.
                    handler(reply);
                }
                catch (Exception ex)
                {
                    ToolsUtility.LogWriter(ex.ToString(), "NetClient.Complete");
                }
            }
        }

        #endregion

        #region 分派

        private void Dispatch(ServerLine line)
        {
            // Replies are never held; only pushes wait while HoldPushes(true) is in effect.
            if (line.IsReply)
            {
                this.Complete(line);
                return;
            }
            lock (this._heldPushes.SyncRoot)
            {
                if (this._holdPushes)
                {
                    this._heldPushes.Add(line);
                    return;
                }
            }
            this.DispatchPush(line);
        }

        /// <summary>
        /// 登录过程中暂存推送，登录完成（列表都已载入）后再处理。
        /// </summary>
        internal void HoldPushes(bool hold)
        {
            ArrayList release = new ArrayList();
            lock (this._heldPushes.SyncRoot)
            {
                this._holdPushes = hold;
                if (!hold)
                {
                    // Held lines are released in arrival order and dispatched outside the hold
                    // lock.
                    release.AddRange(this._heldPushes);
                    this._heldPushes.Clear();
                }
            }
            foreach (ServerLine line in release)
            {
                this.DispatchPush(line);
            }
        }

        private void DispatchPush(ServerLine line)
        {
            lock (this._dispatchLock)
            {
                try
                {
                    // Routing is by line name only; each manager then parses its own fields.
                    switch (line.Name)
                    {
                        case "KICKED":
                            this._registrationManager.HandlePush(line);
                            break;
                        case "PRESENCE":
                        case "INFO_CHANGED":
                        case "CONTACT_NOTIFY":
                            this._contactManager.HandlePush(line);
                            break;
                        case "MSG":
                        case "SYS":
                        case "SESSION_INVITED":
                        case "SESSION_JOINED":
                        case "SESSION_LEFT":
                        case "FILE_OFFER":
                        case "FILE_STATE":
                        case "IVR_INVITED":
                        case "IVR_STATE":
                            this._messenger.HandlePush(line);
                            break;
                        case "PG_EVENT":
                            this._pgGroupManager.HandlePush(line);
                            break;
                        default:
                            ToolsUtility.LogWriter("unknown push " + line.Name, "NetClient.DispatchPush");
                            break;
                    }
                }
                catch (Exception ex)
                {
                    ToolsUtility.LogWriter(ex.ToString(), "NetClient.DispatchPush");
                }
            }
        }

        #endregion

        #region 心跳

        /// <summary>
        /// 登录成功后开始心跳。
        /// </summary>
        internal void StartPulse()
        {
            lock (this._connectLock)
            {
                // Calling StartPulse again while the timer exists does nothing; the first tick
                // comes one interval after starting.
                if (this._pulseTimer == null)
                {
                    this._pulseTimer = new Timer(new TimerCallback(this.Pulse), null, PulseInterval, PulseInterval);
                }
            }
        }

        /// <summary>
        /// 登出时停止心跳。
        /// </summary>
        internal void StopPulse()
        {
            lock (this._connectLock)
            {
                if (this._pulseTimer != null)
                {
                    this._pulseTimer.Dispose();
                    this._pulseTimer = null;
                }
            }
        }

        private void Pulse(object state)
        {
            if (!this.IsConnected)
            {
                return;
            }
            // PING is sent with a null handler, so its reply is dropped by Complete.
            this.Send(null, "PING");
            EventHandler handler = this.OnIMCorePulse;
            if (handler != null)
            {
                try
                {
                    // Pulse subscribers run on the timer thread, outside the dispatch lock, and
                    // their exceptions are logged.
                    handler(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    ToolsUtility.LogWriter(ex.ToString(), "NetClient.Pulse");
                }
            }
        }

        #endregion
    }
}
