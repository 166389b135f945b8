/*
 * Keeps the signed-in user's own profile, phrases, score and service flags in static fields shared
 * by the whole process, and sends account requests through a NetClient. Each request method passes
 * Send a reply callback. That callback changes the static state only when the reply succeeds, then
 * raises OnAccountsNotify with the reply's call id, status and error text. FillFromLogin builds a
 * fresh config from a LOGIN reply and swaps it in, so its records must be read in the reply's
 * order. Before the first login the config is an SMS-only placeholder, and SetOwnSmsStatus puts
 * the user back in SMS status after logout.
 */
using System;
using System.Collections;
using Imps.Client.Mobile.Utility;
using Imps.Client.Net.Mcp;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 登录用户自己的资料、状态和服务。
    /// </summary>
    public class AccountsManager
    {
        #region 静态数据

        /// <summary>
        /// 自己的资料和常用短语；登录时填入。登录前（如开机直接进入短信模式）是空的资料，状态为短信在线。
        /// </summary>
        public static UserInfoConfig _MyUserInfoConfig = CreateOfflineConfig();

        /// <summary>
        /// 最近发送的消息。
        /// </summary>
        public static FastInputMessage _fastInputMessage = new FastInputMessage("");

        /// <summary>
        /// 自己的积分；未知时为 null。
        /// </summary>
        public static ScoreInfo _Score = null;

        /// <summary>
        /// The two service flags are written only by SetService replies and FillFromLogin. The two
        /// menu flags are reset to true on each login and are otherwise changed only through their
        /// setters.
        /// </summary>
        private static bool _friendMatching = false;
        private static bool _addressBook = false;
        private static bool _friendMatchingMenuShow = true;
        private static bool _addressBookMenuShow = true;

        /// <summary>
        /// 交友（好友搜索）服务已开通。
        /// </summary>
        public static bool FriendMatching
        {
            get { return _friendMatching; }
        }

        /// <summary>
        /// 通讯录（"7"）服务已开通。
        /// </summary>
        public static bool AddressBook
        {
            get { return _addressBook; }
        }

        /// <summary>
        /// 交友服务的菜单可用。
        /// </summary>
        public static bool FriendMatchingMenuShow
        {
            get { return _friendMatchingMenuShow; }
            set { _friendMatchingMenuShow = value; }
        }

        /// <summary>
        /// 通讯录服务的菜单可用。
        /// </summary>
        public static bool AddressBookMenuShow
        {
            get { return _addressBookMenuShow; }
            set { _addressBookMenuShow = value; }
        }

        #endregion

        #region 成员

        private NetClient _client;

        /// <summary>
        /// 帐户请求的应答与自己资料的载入。
        /// </summary>
        public event EventHandler<IMAccountsEventArgs> OnAccountsNotify;

        internal AccountsManager(NetClient client)
        {
            this._client = client;
        }

        #endregion

        #region 请求

        /// <summary>
        /// 开通服务（"FriendMatching" 交友，"7" 通讯录）。
        /// </summary>
        public object SubscribeService(string service)
        {
            return this.SetService(service, true);
        }

        /// <summary>
        /// 关闭服务。
        /// </summary>
        public object UnscribeService(string service)
        {
            return this.SetService(service, false);
        }

        /// <summary>
        /// Shared by subscribe and unsubscribe. A 409 status is handled like success, so the local
        /// flag still follows the requested state. Only the name "7" is matched, and every other
        /// service name updates the friend-matching flag. The event is raised with Event.NONE
        /// whatever the outcome.
        /// </summary>
        private object SetService(string service, bool open)
        {
            return this._client.Send(delegate(ServerLine reply)
            {
                if (reply.IsSuccess || reply.Status == 409)
                {
                    if (service == "7")
                    {
                        _addressBook = open;
                    }
                    else
                    {
                        _friendMatching = open;
                    }
                }
                this.Raise(reply, Event.NONE);
            }, "SERVICE", service, LineCodec.FromBool(open));
        }

        /// <summary>
        /// 修改自己的资料（cfg.userInfo）。
        /// </summary>
        public object SetPersonalInfo(UserInfoConfig cfg)
        {
            // Captured before sending, so the callback copies exactly the object that went into
            // the request, even if cfg.userInfo is reassigned before the reply arrives.
            UserInfo edited = cfg.userInfo;
            return this._client.Send(delegate(ServerLine reply)
            {
                if (reply.IsSuccess && _MyUserInfoConfig != null)
                {
                    UserInfo mine = _MyUserInfoConfig.userInfo;
                    // When the caller edited a separate copy, its fields are copied onto the live
                    // own record; when it passed the live record itself, the copy is skipped. The
                    // server's returned record is then merged on top, and the contact is re-marked
                    // Self after the merge.
                    if (edited != mine)
                    {
                        RecordMapper.CopyOwnUserInfo(edited, mine);
                    }
                    RecordMapper.MergeUserInfo(mine, reply.NextRecord());
                    mine.contact._friendsType = FriendsType.Self;
                    this.Raise(reply, Event.modifypersonalinfo);
                }
                else
                {
                    this.Raise(reply, Event.NONE);
                }
            }, "SET_INFO", RecordMapper.FromOwnUserInfo(edited));
        }

        /// <summary>
        /// 保存常用短语（cfg.phrases, cfg.PhrasesVersion）。
        /// </summary>
        public object SetPersonalConfig(UserInfoConfig cfg)
        {
            // Phrases are converted to strings up front, and this same list replaces the cached
            // phrases on success.
            ArrayList phrases = new ArrayList();
            if (cfg.phrases != null)
            {
                foreach (object phrase in cfg.phrases)
                {
                    phrases.Add(Convert.ToString(phrase));
                }
            }
            string version = cfg.PhrasesVersion == null ? "0" : cfg.PhrasesVersion;
            // The request layout is version, count, then each phrase. For phrases "hi" and "ok"
            // with no version set, the fields are {"0", "2", "hi", "ok"}.
            string[] fields = new string[phrases.Count + 2];
            fields[0] = version;
            fields[1] = phrases.Count.ToString();
            phrases.CopyTo(fields, 2);
            return this._client.Send(delegate(ServerLine reply)
            {
                if (reply.IsSuccess && _MyUserInfoConfig != null)
                {
                    _MyUserInfoConfig.phrases = phrases;
                    _MyUserInfoConfig.PhrasesVersion = version;
                }
                this.Raise(reply, Event.NONE);
            }, "SET_CONFIG", fields);
        }

        /// <summary>
        /// 设置自己的在线状态（Offline = 隐身）。
        /// </summary>
        public object SetPresence(StatusType status, object description)
        {
            // The second field is a boolean that is true only when the mapped status code is 0.
            return this._client.Send(delegate(ServerLine reply)
            {
                if (reply.IsSuccess && _MyUserInfoConfig != null)
                {
                    Contact mine = _MyUserInfoConfig.userInfo.contact;
                    // Only after a successful reply is the old status kept in PriviousStatusType
                    // and the new one written.
                    mine.PriviousStatusType = mine._statuType;
                    mine._statuType = status;
                    this.Raise(reply, Event.myonlinestatus);
                }
                else
                {
                    this.Raise(reply, Event.NONE);
                }
            }, "SET_PRESENCE", RecordMapper.FromStatus(status).ToString(), LineCodec.FromBool(RecordMapper.FromStatus(status) == 0));
        }

        /// <summary>
        /// 离线时是否接收短信。
        /// </summary>
        public object SetSMSPresence(bool acceptSms)
        {
            return this._client.Send(delegate(ServerLine reply)
            {
                if (reply.IsSuccess && _MyUserInfoConfig != null)
                {
                    // Accepting maps to Approved; refusing maps to Deny.
                    _MyUserInfoConfig.userInfo.contact.AcceptSMS = acceptSms ? RelationStatus.Approved : RelationStatus.Deny;
                }
                this.Raise(reply, Event.NONE);
            }, "SET_SMS_PRESENCE", LineCodec.FromBool(acceptSms));
        }

        #endregion

        #region 登录

        /// <summary>
        /// 未登录时自己的资料：只能收发短信。
        /// </summary>
        private static UserInfoConfig CreateOfflineConfig()
        {
            // Seeds the static config before any login, so offline SMS use has an own contact
            // marked Self with SMS status.
            UserInfoConfig cfg = new UserInfoConfig();
            cfg.userInfo.contact._friendsType = FriendsType.Self;
            cfg.userInfo.contact._statuType = StatusType.SMS;
            return cfg;
        }

        /// <summary>
        /// 登出后（短信模式、退出）自己不再飞信在线，只能收发短信。
        /// </summary>
        internal static void SetOwnSmsStatus()
        {
            Contact mine = _MyUserInfoConfig.userInfo.contact;
            // Guarded so repeated calls keep the status held before the first switch to SMS,
            // instead of overwriting it with SMS.
            if (mine._statuType != StatusType.SMS)
            {
                mine.PriviousStatusType = mine._statuType;
                mine._statuType = StatusType.SMS;
            }
        }

        /// <summary>
        /// 由 LOGIN 应答填入自己的资料、服务、积分、服务器参数和常用短语；返回 INFO 记录（含新版本信息）。
        /// 字段：USER，INFO（friend_matching, address_book, score_level, score_value, update_url, update_force），
        /// CONFIG（服务器参数），短语版本，短语列表。
        /// </summary>
        internal Hashtable FillFromLogin(ServerLine reply, string account)
        {
            // A new config is filled and assigned to the static field only at the end. If parsing
            // throws before then, the previous config stays in place.
            UserInfoConfig cfg = new UserInfoConfig();
            // Records are consumed in a fixed order: own record, INFO, CONFIG, phrase version,
            // phrase list. Reading them in any other order would put data into the wrong fields.
            Hashtable own = reply.NextRecord();
            RecordMapper.MergeUserInfo(cfg.userInfo, own);
            cfg.userInfo.contact._friendsType = FriendsType.Self;

            Hashtable info = reply.NextRecord();
            _friendMatching = LineCodec.Get(info, "friend_matching", "0") == "1";
            _addressBook = LineCodec.Get(info, "address_book", "0") == "1";
            // Menu visibility is reset on every login, discarding values set through the setters
            // during the previous session.
            _friendMatchingMenuShow = true;
            _addressBookMenuShow = true;

            ScoreInfo score = new ScoreInfo();
            // Each score value comes from INFO first, then from the own record, then 0. For
            // example, with score_level missing from INFO but "3" in the own record, the level
            // becomes 3.
            score.score_level = LineCodec.GetInt(info, "score_level", LineCodec.GetInt(own, "score_level", 0));
            score.score_value = LineCodec.GetInt(info, "score_value", LineCodec.GetInt(own, "score_value", 0));
            _Score = score;

            ToolsUtility._systemConfig = ToSystemConfig(reply.NextRecord());
            cfg.PhrasesVersion = reply.Next();
            cfg.phrases = new ArrayList(reply.NextList());
            _MyUserInfoConfig = cfg;
            string mobile = cfg.userInfo.contact.MobileNo;
            // Recent messages are kept per mobile number when the profile has one, otherwise per
            // login account. Building a new object loads the saved list for that key.
            _fastInputMessage = new FastInputMessage((mobile != null && mobile.Length > 0) ? mobile : account);
            return info;
        }

        /// <summary>
        /// 服务器参数记录 → SystemConfig。
        /// </summary>
        private static SystemConfig ToSystemConfig(Hashtable p)
        {
            // Each parameter is read by key with a default string for when the key is absent. The
            // hint defaults are format templates with numbered placeholders.
            SystemConfig config = new SystemConfig();
            config.Parameters.max_msg_length = LineCodec.Get(p, "max_msg_length", "500");
            config.Parameters.max_sms_length = LineCodec.Get(p, "max_sms_length", "180");
            config.Parameters.max_buddies = LineCodec.Get(p, "max_buddies", "300");
            config.Parameters.max_buddy_list = LineCodec.Get(p, "max_buddy_list", "20");
            config.Parameters.max_blacklist = LineCodec.Get(p, "max_blacklist", "100");
            config.Parameters.batch_sms_max_receivers = LineCodec.Get(p, "batch_sms_max_receivers", "10");
            config.Parameters.max_ivr_participants = LineCodec.Get(p, "max_ivr_participants", "8");
            config.Parameters.forbidden_share_content_type = LineCodec.Get(p, "forbidden_share_content_type", "");
            config.ServiceNo.sms_service_no = LineCodec.Get(p, "sms_service_no", "");
            config.ServiceNo.PGGroup_Service_No = LineCodec.Get(p, "PGGroup_Service_No", "");
            config.clientConfig.enable_search_service = LineCodec.Get(p, "enable_search_service", "1");
            config.clientConfig.enable_addressbook = LineCodec.Get(p, "enable_addressbook", "1");
            config.ClientInfo.install_uri = LineCodec.Get(p, "install_uri", "");
            config.Hints.user_sms_status_hint = LineCodec.Get(p, "user_sms_status_hint", "{0}没有登录飞信，您的消息将以短信方式发送（每条最多{1}字，共{2}条）。");
            config.Hints.user_offline_hint = LineCodec.Get(p, "user_offline_hint", "{0}现在不在线，您的消息将在对方上线后送达。");
            config.Hints.user_busy_hint = LineCodec.Get(p, "user_busy_hint", "{0}现在{2}，{1}可能无法立即回复。");
            return config;
        }

        #endregion

        #region 事件

        /// <summary>
        /// 以应答的请求号、状态和说明触发 OnAccountsNotify。
        /// </summary>
        private void Raise(ServerLine reply, Event evt)
        {
            this.Raise(reply.CallId, reply.Status, evt, reply.ErrorText);
        }

        /// <summary>
        /// 触发 OnAccountsNotify。
        /// </summary>
        internal void Raise(int callId, int status, Event evt, string tag)
        {
            // Copying the delegate to a local means an unsubscribe on another thread, between the
            // null check and the call, cannot cause a null reference.
            EventHandler<IMAccountsEventArgs> handler = this.OnAccountsNotify;
            if (handler != null)
            {
                handler(this, new IMAccountsEventArgs(callId, status, evt, tag));
            }
        }

        #endregion
    }
}
