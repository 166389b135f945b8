/*
 * Runs one account's session over a NetClient. Login saves the credentials and starts a background
 * thread that connects and sends LOGIN. The follow-up requests run as a chain of reply callbacks:
 * LOGIN, then CONTACTS, then PG_LIST on first login, each sent only after the previous reply
 * arrives. Pushes are held from LOGIN until LoginDone or LoginFailed releases them. Four volatile
 * flags hold the session state; the caller, the login and reconnect threads and the reply and push
 * handlers all read and change them. Results reach the caller only through the
 * OnRegstrationStageChanged and OnUpdateNotify events, which are raised from background threads or
 * reply callbacks.
 */
using System;
using System.Collections;
using System.Threading;
using Imps.Client.Mobile.Utility;
using Imps.Client.Net.Mcp;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 连接、登录、登出、重连，开通与注销飞信服务。
    /// </summary>
    public class RegistrationManager
    {
        #region 常量

        /// <summary>
        /// 客户端版本（LOGIN 时告诉服务器）：本程序的版本，即关于飞信所示的版本。
        /// </summary>
        private static readonly string ClientVersion = typeof(RegistrationManager).Assembly.GetName().Version.ToString();

        /// <summary>
        /// 本客户端所在的设备种类。
        /// </summary>
        private const string ClientDevice = "Mobile";

        /// <summary>
        /// 重连间隔（毫秒）。
        /// </summary>
        private const int ReconnectInterval = 5000;

        #endregion

        #region 成员变量

        /// <summary>
        /// Carries every request this class sends, and gives access to the accounts, contact, group
        /// and messenger managers.
        /// </summary>
        private NetClient _client;
        /// <summary>
        /// Credentials from the last Login call, reused by SendLogin on reconnect and by
        /// SubscribeIIC; both stay empty until Login runs.
        /// </summary>
        private string _account = "";
        private string _password = "";
        private volatile bool _loggedIn = false;
        private volatile bool _loggingIn = false;
        private volatile bool _reconnecting = false;
        /// <summary>
        /// Starts true, so OnConnectionLost and ReConnect do nothing before the first Login.
        /// Logout, KICKED and a successful UNREGISTER set it back to true.
        /// </summary>
        private volatile bool _userLogout = true;
        /// <summary>
        /// Guards the flag reset in Login and the test-and-set in StartReconnect.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// 连接与登录阶段的变化。
        /// </summary>
        public event RegistrationStageEventHandler OnRegstrationStageChanged;

        /// <summary>
        /// 登录时服务器提供了新版本（参数为 UpdateEventArgs）。
        /// </summary>
        public event EventHandler OnUpdateNotify;

        internal RegistrationManager(NetClient client)
        {
            this._client = client;
        }

        #endregion

        #region 登录与登出

        /// <summary>
        /// 登录（account 为手机号或飞信号）。结果由 OnRegstrationStageChanged 给出：
        /// 成功时依次为 Connected、自己的资料（myinfo）、好友列表（BUDDYLIST）、飞信群（GetList）；失败时 Error。
        /// </summary>
        public void Login(string account, string password)
        {
            // Resetting under the lock keeps a StartReconnect running at the same time from seeing
            // a half-reset state. Clearing _reconnecting makes a running reconnect loop exit at
            // its next check.
            lock (this._lock)
            {
                this._account = account == null ? "" : account.Trim();
                this._password = password == null ? "" : password;
                this._userLogout = false;
                this._loggedIn = false;
                this._loggingIn = true;
                this._reconnecting = false;
            }
            // Connect blocks, so Login returns at once and the outcome arrives only through
            // events.
            Thread thread = new Thread(new ThreadStart(this.LoginThread));
            thread.IsBackground = true;
            thread.Name = "IMCore login";
            thread.Start();
        }

        private void LoginThread()
        {
            string error;
            if (!this._client.Connect(out error))
            {
                this._loggingIn = false;
                this.RaiseStage(RegistrationManagerEvent.Error, CoreTexts.ConnectFailed);
                return;
            }
            this.SendLogin(false);
        }

        /// <summary>
        /// 发送 LOGIN；成功后载入好友列表和飞信群（重连时只刷新在线状态）。
        /// </summary>
        private void SendLogin(bool reconnect)
        {
            // The account is captured once, so FillFromLogin gets the account that was actually
            // sent in LOGIN even if Login runs again before the reply arrives.
            string account = this._account;
            // Held pushes wait until LoginDone has loaded the lists; every exit path releases
            // them, through LoginDone or LoginFailed.
            this._client.HoldPushes(true);
            this._client.Send(delegate(ServerLine reply)
            {
                if (!reply.IsSuccess)
                {
                    this.LoginFailed(reply, reconnect);
                    return;
                }
                if (reconnect)
                {
                    // On reconnect the reply updates the user's own record, but the status field
                    // is dropped first, so the status kept locally survives the merge.
                    Hashtable own = reply.NextRecord();
                    if (AccountsManager._MyUserInfoConfig != null)
                    {
                        own.Remove("status");
                        RecordMapper.MergeUserInfo(AccountsManager._MyUserInfoConfig.userInfo, own);
                    }
                }
                else
                {
                    // On first login, FillFromLogin fills the account from the reply. Its returned
                    // record is what CheckUpdate reads for update_url and update_force.
                    this.CheckUpdate(this._client.GetAccountsManager().FillFromLogin(reply, account));
                }
                this._client.Send(delegate(ServerLine contacts)
                {
                    // Only a missing answer aborts the login here; any other error status carries
                    // on with an empty contact list.
                    if (contacts.Status == NetClient.NoAnswerStatus)
                    {
                        this.LoginFailed(contacts, reconnect);
                        return;
                    }
                    // A reconnect only refreshes presence and stops; it does not send PG_LIST.
                    if (reconnect)
                    {
                        if (contacts.IsSuccess)
                        {
                            this._client.GetContactManager().RefreshPresence(contacts);
                        }
                        this.LoginDone(true, null);
                        return;
                    }
                    if (contacts.IsSuccess)
                    {
                        this._client.GetContactManager().LoadContacts(contacts);
                    }
                    else
                    {
                        // Gives later code a non-null, empty list when CONTACTS fails with a
                        // server status.
                        ContactManager._Contacts = new RspContacts();
                    }
                    this._client.Send(delegate(ServerLine groups)
                    {
                        if (groups.Status == NetClient.NoAnswerStatus)
                        {
                            // False is passed because this callback is reached only on first
                            // login.
                            this.LoginFailed(groups, false);
                            return;
                        }
                        // Any answered reply, success or not, goes to ListFromReply. If the result
                        // is null, LoginDone raises no group events.
                        this.LoginDone(false, this._client.GetPGGroupManager().ListFromReply(groups));
                    }, "PG_LIST");
                }, "CONTACTS");
            }, "LOGIN", account, this._password, ClientVersion, ClientDevice);
        }

        /// <summary>
        /// 登录（或重连）完成：开始心跳，触发事件，再处理登录期间暂存的推送。
        /// </summary>
        private void LoginDone(bool reconnect, PGGroupEventArgs groups)
        {
            // Logout happened while the chain was running: the session is not marked logged in and
            // no events are raised, but the held pushes are still released.
            if (this._userLogout)
            {
                this._client.HoldPushes(false);
                return;
            }
            this._loggedIn = true;
            this._loggingIn = false;
            this._reconnecting = false;
            this._client.StartPulse();
            // Connected comes before the myinfo, buddy-list and group events, in the order that
            // the Login summary promises.
            this.RaiseStage(RegistrationManagerEvent.Connected, "");
            if (reconnect)
            {
                // Reopens the group sessions that StartReconnect reset.
                this._client.GetMessenger().ReopenGroupSessions();
            }
            if (!reconnect)
            {
                // 空的群表：没有群的用户也要能搜索、加入群（界面读 _PGGroup 而不判空）
                PGGroupManager._PGGroup = new RspPGGroup();
                this._client.GetAccountsManager().Raise(0, 200, Event.myinfo, "");
                this._client.GetContactManager().RaiseBuddyListLoaded();
                if (groups != null)
                {
                    this._client.GetPGGroupManager().Raise(groups);
                    this._client.GetPGGroupManager().RaiseListInfo();
                }
            }
            // Released last, so the held pushes are processed against the lists just loaded.
            this._client.HoldPushes(false);
        }

        private void LoginFailed(ServerLine reply, bool reconnect)
        {
            this._client.HoldPushes(false);
            // Server text wins. With no text the status picks one, for example 401 gives
            // WrongPassword, and an unknown status gives LoginFailed.
            string text = reply.ErrorText;
            if (text.Length == 0)
            {
                switch (reply.Status)
                {
                    case 401: text = CoreTexts.WrongPassword; break;
                    case 404: text = CoreTexts.UnknownAccount; break;
                    case NetClient.NoAnswerStatus: text = CoreTexts.NoConnection; break;
                    default: text = CoreTexts.LoginFailed; break;
                }
            }
            // During a reconnect, a missing answer means retrying. _reconnecting stays true, so
            // the new thread's loop keeps running.
            if (reply.Status == NetClient.NoAnswerStatus && reconnect)
            {
                Thread thread = new Thread(new ThreadStart(this.ReconnectThread));
                thread.IsBackground = true;
                thread.Start();
                return;
            }
            // Every other failure is final: the connection closes, and the caller sees
            // Disconnected on reconnect or Error on first login.
            this._client.Disconnect();
            this._loggingIn = false;
            if (reconnect)
            {
                this._loggedIn = false;
                this._reconnecting = false;
                this.RaiseStage(RegistrationManagerEvent.Disconnected, text);
            }
            else
            {
                this.RaiseStage(RegistrationManagerEvent.Error, text);
            }
        }

        /// <summary>
        /// LOGIN 应答的 INFO 记录中的新版本地址（update_url）和是否必须升级（update_force）。
        /// </summary>
        private void CheckUpdate(Hashtable info)
        {
            string url = LineCodec.Get(info, "update_url", "");
            // Only "1" means forced; any other value, or a missing one, gives a normal update. An
            // empty url raises no event at all.
            bool force = LineCodec.Get(info, "update_force", "0") == "1";
            if (url.Length == 0)
            {
                return;
            }
            EventHandler handler = this.OnUpdateNotify;
            if (handler != null)
            {
                handler(this, new UpdateEventArgs(force ? UpdateType.UPDATE_TYPE_FORCE : UpdateType.UPDATE_TYPE_NORMAL, url));
            }
        }

        /// <summary>
        /// 登出并关闭连接（不触发事件）。
        /// </summary>
        public void Logout()
        {
            // The flags are set first, so the reconnect loop, the reply callbacks and
            // OnConnectionLost all see the logout before the connection goes down.
            this._userLogout = true;
            this._loggedIn = false;
            this._loggingIn = false;
            this._reconnecting = false;
            this._client.StopPulse();
            // LOGOUT is sent only over a live connection and waited on for at most 1000 ms. The
            // client disconnects whether or not a reply came.
            if (this._client.IsConnected)
            {
                ManualResetEvent done = new ManualResetEvent(false);
                this._client.Send(delegate(ServerLine reply)
                {
                    done.Set();
                }, "LOGOUT");
                done.WaitOne(1000, false);
            }
            this._client.Disconnect();
            this._client.GetMessenger().Clear();
            AccountsManager.SetOwnSmsStatus();
        }

        #endregion

        #region 掉线与重连

        /// <summary>
        /// 连接意外断开（由读线程调用）。
        /// </summary>
        internal void OnConnectionLost()
        {
            // The heartbeat stops on every drop, including the cases that return early.
            this._client.StopPulse();
            if (this._userLogout)
            {
                return;
            }
            // A drop during first login becomes an Error with NoConnection text. There is no
            // reconnect because the session never logged in.
            if (this._loggingIn && !this._loggedIn)
            {
                this._loggingIn = false;
                this._client.HoldPushes(false);
                this.RaiseStage(RegistrationManagerEvent.Error, CoreTexts.NoConnection);
                return;
            }
            // Only a logged-in session reconnects. If neither flag is set, the drop is ignored.
            if (this._loggedIn)
            {
                this.StartReconnect();
            }
        }

        /// <summary>
        /// 立即重连（AMS 等外部要求）。
        /// </summary>
        public void ReConnect()
        {
            // Ignored before the first Login, after logout, or when the account is empty.
            if (this._userLogout || this._account.Length == 0)
            {
                return;
            }
            this._client.StopPulse();
            this._client.Disconnect();
            this.StartReconnect();
        }

        private void StartReconnect()
        {
            lock (this._lock)
            {
                // This test-and-set under the lock means that when OnConnectionLost and ReConnect
                // race, only one reconnect thread starts.
                if (this._reconnecting)
                {
                    return;
                }
                this._reconnecting = true;
            }
            // These sessions are reopened by LoginDone once the reconnect succeeds.
            this._client.GetMessenger().ResetSessions();
            this.RaiseStage(RegistrationManagerEvent.Reconnecting, CoreTexts.NoConnection);
            Thread thread = new Thread(new ThreadStart(this.ReconnectThread));
            thread.IsBackground = true;
            thread.Name = "IMCore reconnect";
            thread.Start();
        }

        /// <summary>
        /// 每 5 秒重试一次连接与登录，直到成功、被拒绝或用户登出。
        /// </summary>
        private void ReconnectThread()
        {
            // The first attempt comes after 1000 ms (5000 / 5), and later ones every 5000 ms.
            Thread.Sleep(ReconnectInterval / 5);
            while (this._reconnecting && !this._userLogout)
            {
                string error;
                if (this._client.Connect(out error))
                {
                    // The loop ends once connected. Any further retry comes from LoginFailed,
                    // which starts a new thread when LOGIN or CONTACTS gets no answer.
                    this.SendLogin(true);
                    return;
                }
                Thread.Sleep(ReconnectInterval);
            }
        }

        /// <summary>
        /// KICKED：同一帐号在别处登录，本连接被关闭，不再重连；以 Error 告诉界面服务器给的原因（界面提示后退出）。
        /// </summary>
        internal void HandlePush(ServerLine line)
        {
            if (line.Name != "KICKED")
            {
                return;
            }
            string text = line.Next();
            // Marking this as a user logout stops the reconnect loop and makes OnConnectionLost
            // ignore the drop that Disconnect causes.
            this._userLogout = true;
            this._loggedIn = false;
            this._reconnecting = false;
            this._client.StopPulse();
            this._client.Disconnect();
            this.RaiseStage(RegistrationManagerEvent.Error, text.Length > 0 ? text : CoreTexts.OtherLogin);
        }

        #endregion

        #region 开通与注销

        /// <summary>
        /// 用最近一次登录的手机号和密码开通飞信；参数不合格时返回 false，什么也不发送。
        /// 结果：EVENT_SUBSCRIBE_IIC_SUCCESS、EVENT_SUBSCRIBE_IIC_FAILED 或 EVENT_FORBIDDEN_MESSAGE_INFO。
        /// </summary>
        public bool SubscribeIIC(string nickName, GenderType gender)
        {
            // Empty values here mean Login was never called, so the method returns false without
            // starting a thread.
            string account = this._account;
            string password = this._password;
            if (nickName == null || nickName.Trim().Length == 0 || account.Length == 0 || password.Length == 0)
            {
                return false;
            }
            string nick = nickName.Trim();
            string genderCode = RecordMapper.FromGender(gender);
            Thread thread = new Thread(delegate()
            {
                string error;
                // An open connection is reused; otherwise a new connection is made first.
                if (!this._client.IsConnected && !this._client.Connect(out error))
                {
                    this.RaiseStage(RegistrationManagerEvent.EVENT_SUBSCRIBE_IIC_FAILED, CoreTexts.ConnectFailed);
                    return;
                }
                this._client.Send(delegate(ServerLine reply)
                {
                    // 403 maps to EVENT_FORBIDDEN_MESSAGE_INFO, 409 to failure with RegisterExists
                    // text, and any other error to failure with RegisterFailed text. In every
                    // case, text sent by the server is used first.
                    if (reply.IsSuccess)
                    {
                        this.RaiseStage(RegistrationManagerEvent.EVENT_SUBSCRIBE_IIC_SUCCESS, "");
                    }
                    else if (reply.Status == 403)
                    {
                        this.RaiseStage(RegistrationManagerEvent.EVENT_FORBIDDEN_MESSAGE_INFO, reply.ErrorText.Length > 0 ? reply.ErrorText : CoreTexts.RegisterFailed);
                    }
                    else if (reply.Status == 409)
                    {
                        this.RaiseStage(RegistrationManagerEvent.EVENT_SUBSCRIBE_IIC_FAILED, reply.ErrorText.Length > 0 ? reply.ErrorText : CoreTexts.RegisterExists);
                    }
                    else
                    {
                        this.RaiseStage(RegistrationManagerEvent.EVENT_SUBSCRIBE_IIC_FAILED, reply.ErrorText.Length > 0 ? reply.ErrorText : CoreTexts.RegisterFailed);
                    }
                }, "REGISTER", account, password, nick, genderCode);
            });
            thread.IsBackground = true;
            thread.Start();
            return true;
        }

        /// <summary>
        /// 注销飞信服务（删除帐号）。成功：Closed；无回答：UnKnowClosed；出错：帐户事件（请求号、状态）。
        /// </summary>
        public object UnSubscribeIIC()
        {
            // Returns what Send returns for the UNREGISTER request; the outcome itself comes only
            // through events.
            return this._client.Send(delegate(ServerLine reply)
            {
                if (reply.IsSuccess)
                {
                    // Success closes the session like a logout, so no reconnect follows.
                    this._userLogout = true;
                    this._loggedIn = false;
                    this._client.StopPulse();
                    this._client.Disconnect();
                    this.RaiseStage(RegistrationManagerEvent.Closed, "");
                }
                else if (reply.Status == NetClient.NoAnswerStatus)
                {
                    this.RaiseStage(RegistrationManagerEvent.UnKnowClosed, reply.ErrorText);
                }
                else
                {
                    // Other errors are reported as an accounts event carrying this request's id
                    // and status.
                    this._client.GetAccountsManager().Raise(reply.CallId, reply.Status, Event.NONE, reply.ErrorText);
                }
            }, "UNREGISTER");
        }

        #endregion

        private void RaiseStage(RegistrationManagerEvent stage, string text)
        {
            // The handler is copied to a local, so a listener that unsubscribes between the null
            // check and the call cannot cause a null call.
            RegistrationStageEventHandler handler = this.OnRegstrationStageChanged;
            if (handler != null)
            {
                handler(this, new RegistrationStageEventArgs(stage, text));
            }
        }
    }
}
