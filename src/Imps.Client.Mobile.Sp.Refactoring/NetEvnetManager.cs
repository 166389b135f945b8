/*
 * Relays events that the network-side managers raise to the UI thread. InitializeNetClient
 * subscribes a private method to each manager event. Each of these methods only wraps the
 * arguments where needed and queues a call through the shared _invoker, tagged with an EventTypes
 * value. On the UI thread the work then goes either to one of the handler objects built in the
 * constructor, or to a static method elsewhere, or to one of the private *UI methods at the end of
 * this class. The manager instances are remembered, so a later InitializeNetClient detaches from
 * exactly the objects it attached to before hooking again.
 */
using System;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.Mobile.Sp.Refactoring.NetCallBackRefactor;
using Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor;
using Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Sp.Refactoring
{
    /// <summary>
    /// 网络事件管理：把 IMCore 在网络线程上发出的事件，经 _invoker 转到界面线程，交给各个处理类。
    /// 在主窗体的构造函数中（界面线程）创建。
    /// </summary>
    public class NetEvnetManager
    {
        #region 成员

        /// <summary>
        /// 界面线程上的隐藏窗口，用于 BeginInvoke，也接收 Today 与通知的窗口消息
        /// </summary>
        public static UiSafeInvoker _invoker;

        /// <summary>
        /// One handler object per event family, created in the constructor. The queued delegates
        /// bind to these instances, so each NetEvnetManager routes to its own handlers.
        /// </summary>
        private InstantMessagingHandler _instantMessagingHandler;
        private AccountInfoHandler _accountInfoHandler;
        private PermissionChangedHandler _permissionChangedHandler;
        private ContactChangedHandler _contactChangedHandler;
        private ContactNotifiedHandler _contactNotifiedHandler;
        private GroupChangedHandler _groupChangedHandler;
        private HttpGeneralInfoHandler _httpGeneralInfoHandler;

        /// <summary>
        /// 已挂接事件的各个管理器（再次初始化时先摘除）
        /// </summary>
        private RegistrationManager _hookedRegistrationManager;
        private Messenger _hookedMessenger;
        private AccountsManager _hookedAccountsManager;
        private PermissionManager _hookedPermissionManager;
        private ContactManager _hookedContactManager;
        private PGGroupManager _hookedPGGroupManager;
        private HttpManager _hookedHttpManager;
        private NewsInfoManager _hookedNewsInfoManager;

        #endregion

        #region 构造

        /// <summary>
        /// 创建界面线程上的 _invoker 和各个处理类
        /// </summary>
        public NetEvnetManager()
        {
            // The invoker is static, so only the first NetEvnetManager creates it and every later
            // instance reuses the same one.
            if (_invoker == null)
            {
                _invoker = new UiSafeInvoker();
            }
            this._instantMessagingHandler = new InstantMessagingHandler();
            this._accountInfoHandler = new AccountInfoHandler();
            this._permissionChangedHandler = new PermissionChangedHandler();
            this._contactChangedHandler = new ContactChangedHandler();
            this._contactNotifiedHandler = new ContactNotifiedHandler();
            this._groupChangedHandler = new GroupChangedHandler();
            this._httpGeneralInfoHandler = new HttpGeneralInfoHandler();
        }

        #endregion

        #region 初始化

        /// <summary>
        /// 取得网络客户端，把各个处理方法挂到 IMCore 的事件上（先摘除上次挂接的，不会重复挂接）
        /// </summary>
        public void InitializeNetClient()
        {
            // Detaching first means a second call does not leave two subscriptions, which would
            // deliver every event twice.
            this.UnHookEvents();

            // Its return value is not kept. It is called before any manager is fetched.
            Common.GetServerSipApiInstance();

            // The instance is stored so UnHookEvents removes the handler from this same object,
            // even if Common later returns a different one.
            this._hookedRegistrationManager = Common.GetRegistrationManagerInstance();
            this._hookedRegistrationManager.OnRegstrationStageChanged += new RegistrationStageEventHandler(this.RegistrationManager_OnRegstrationStageChanged);

            this._hookedMessenger = Common.GetMessagerInstance();
            this._hookedMessenger.OnMessengerNotify += this.Messenger_OnMessengerNotify;
            this._hookedMessenger.OnShareContent += this.Messenger_OnShareContent;

            this._hookedAccountsManager = Common.GetAccountsManagerInstance();
            this._hookedAccountsManager.OnAccountsNotify += this.AccountsManager_OnAccountsNotify;

            this._hookedPermissionManager = Common.GetPermissionManager();
            this._hookedPermissionManager.OnPermissionChanged += this.PermissionManager_OnPermissionChanged;

            this._hookedContactManager = Common.GetContactsManagerInstance();
            this._hookedContactManager.OnContactChanged += this.ContactManager_OnContactChanged;
            this._hookedContactManager.OnContactNotify += this.ContactManager_OnContactNotify;
            this._hookedContactManager.OnPresenceChanged += this.ContactManager_OnPresenceChanged;

            this._hookedPGGroupManager = Common.GetPGGroupManager();
            this._hookedPGGroupManager.OnPGGroupChanged += this.PGGroupManager_OnPGGroupChanged;

            this._hookedHttpManager = Common.GetHttpManagerInstance();
            this._hookedHttpManager.OnGeneralInfo += this.HttpManager_OnGeneralInfo;
            this._hookedHttpManager.OnGroupPortrait += this.HttpManager_OnGroupPortrait;
            this._hookedHttpManager.OnGroupCategory += this.HttpManager_OnGroupCategory;
            this._hookedHttpManager.OnPortraitChanged += this.HttpManager_OnPortraitChanged;

            this._hookedNewsInfoManager = Common.GetNewsInfoManager();
            this._hookedNewsInfoManager.OnNewsInfo += this.NewsInfoManager_OnNewsInfo;
        }

        /// <summary>
        /// 摘除上次挂接的事件
        /// </summary>
        private void UnHookEvents()
        {
            if (this._hookedRegistrationManager != null)
            {
                // Removing with a new delegate works because delegates compare equal when their
                // target and method match.
                this._hookedRegistrationManager.OnRegstrationStageChanged -= new RegistrationStageEventHandler(this.RegistrationManager_OnRegstrationStageChanged);
                // Clearing the field keeps a second UnHookEvents from detaching again.
                this._hookedRegistrationManager = null;
            }
            if (this._hookedMessenger != null)
            {
                this._hookedMessenger.OnMessengerNotify -= this.Messenger_OnMessengerNotify;
                this._hookedMessenger.OnShareContent -= this.Messenger_OnShareContent;
                this._hookedMessenger = null;
            }
            if (this._hookedAccountsManager != null)
            {
                this._hookedAccountsManager.OnAccountsNotify -= this.AccountsManager_OnAccountsNotify;
                this._hookedAccountsManager = null;
            }
            if (this._hookedPermissionManager != null)
            {
                this._hookedPermissionManager.OnPermissionChanged -= this.PermissionManager_OnPermissionChanged;
                this._hookedPermissionManager = null;
            }
            if (this._hookedContactManager != null)
            {
                this._hookedContactManager.OnContactChanged -= this.ContactManager_OnContactChanged;
                this._hookedContactManager.OnContactNotify -= this.ContactManager_OnContactNotify;
                this._hookedContactManager.OnPresenceChanged -= this.ContactManager_OnPresenceChanged;
                this._hookedContactManager = null;
            }
            if (this._hookedPGGroupManager != null)
            {
                this._hookedPGGroupManager.OnPGGroupChanged -= this.PGGroupManager_OnPGGroupChanged;
                this._hookedPGGroupManager = null;
            }
            if (this._hookedHttpManager != null)
            {
                this._hookedHttpManager.OnGeneralInfo -= this.HttpManager_OnGeneralInfo;
                this._hookedHttpManager.OnGroupPortrait -= this.HttpManager_OnGroupPortrait;
                this._hookedHttpManager.OnGroupCategory -= this.HttpManager_OnGroupCategory;
                this._hookedHttpManager.OnPortraitChanged -= this.HttpManager_OnPortraitChanged;
                this._hookedHttpManager = null;
            }
            if (this._hookedNewsInfoManager != null)
            {
                this._hookedNewsInfoManager.OnNewsInfo -= this.NewsInfoManager_OnNewsInfo;
                this._hookedNewsInfoManager = null;
            }
        }

        #endregion

        #region 网络线程：转交到界面线程

        /// <summary>
        /// The UI-side target here is a static method on NetConnectAndRegisterHandler, not one of
        /// this class's handler objects.
        /// </summary>
        private void RegistrationManager_OnRegstrationStageChanged(object sender, RegistrationStageEventArgs e)
        {
            // BeginInvoke queues the call and returns at once, so the network thread does not wait
            // for UI work.
            _invoker.BeginInvoke(new EventHandler(NetConnectAndRegisterHandler.RegstrationStageChanged), sender, e, EventTypes.Registration);
        }

        private void Messenger_OnMessengerNotify(object sender, IMMessengerEventArgs e)
        {
            // The raw arguments are wrapped in MessageEventArgsEx before they are queued, because
            // the delegate passes them on as EventArgs.
            _invoker.BeginInvoke(new EventHandler(this._instantMessagingHandler.UpdateMessagingUI), sender, new MessageEventArgsEx(e), EventTypes.Message);
        }

        private void Messenger_OnShareContent(object sender, ShareContentEventArgs e)
        {
            // The arguments go through unwrapped, and ShareContentUI casts them back with "as".
            _invoker.BeginInvoke(new EventHandler(this.ShareContentUI), sender, e, EventTypes.ShareContent);
        }

        private void AccountsManager_OnAccountsNotify(object sender, IMAccountsEventArgs e)
        {
            _invoker.BeginInvoke(new EventHandler(this._accountInfoHandler.UpdateMyOwnerInfoUI), sender, new AccountChangeEventArgsEx(e), EventTypes.Account);
        }

        private void PermissionManager_OnPermissionChanged(object sender, IMPermissionEventArgs e)
        {
            _invoker.BeginInvoke(new EventHandler(this._permissionChangedHandler.UpdatePermissionChangedUI), sender, new PermissionChangeEventArgs(e), EventTypes.Permission);
        }

        private void ContactManager_OnContactChanged(object sender, IMContactEventArgs e)
        {
            _invoker.BeginInvoke(new EventHandler(this._contactChangedHandler.UpdateContactChangedUI), sender, new IMContactChangeEventArgsEx(e), EventTypes.ContactChanged);
        }

        private void ContactManager_OnContactNotify(object sender, IMContactNotifyArgs e)
        {
            _invoker.BeginInvoke(new EventHandler(this._contactNotifiedHandler.UpdateContactNotifiedUI), sender, new IMContactNotifyArgsEx(e), EventTypes.ContactNotify);
        }

        private void ContactManager_OnPresenceChanged(object sender, IMPresenceEventArgs e)
        {
            _invoker.BeginInvoke(new EventHandler(this.PresenceChangedUI), sender, new PresenceEventArgsEx(e), EventTypes.Presence);
        }

        private void PGGroupManager_OnPGGroupChanged(object sender, PGGroupEventArgs e)
        {
            // The group arguments and the news arguments below are queued as they arrive, without
            // a wrapper.
            _invoker.BeginInvoke(new EventHandler(this._groupChangedHandler.UpdateGroupManagerUI), sender, e, EventTypes.PGGroup);
        }

        private void HttpManager_OnGeneralInfo(object sender, GeneralInfoArgs e)
        {
            _invoker.BeginInvoke(new EventHandler(this._httpGeneralInfoHandler.UpdateGeneralInfoUI), sender, new GeneralEventArgsEx(e), EventTypes.GeneralInfo);
        }

        private void NewsInfoManager_OnNewsInfo(object sender, NewsInfoEventArgs e)
        {
            _invoker.BeginInvoke(new EventHandler(NewsInfoItemManager.OnUpdateNewsInfo), sender, e, EventTypes.NewsInfo);
        }

        private void HttpManager_OnGroupPortrait(object sender, string groupUri)
        {
            // The group URI is carried in the sender slot with EventArgs.Empty, and
            // GroupPortraitUI reads it back from sender.
            _invoker.BeginInvoke(new EventHandler(this.GroupPortraitUI), groupUri, EventArgs.Empty, EventTypes.Portrait);
        }

        private void HttpManager_OnGroupCategory(object sender, GroupCategory category)
        {
            // The category object travels in the sender slot as well, and GroupCategoryUI casts it
            // back from sender.
            _invoker.BeginInvoke(new EventHandler(this.GroupCategoryUI), category, EventArgs.Empty, EventTypes.GroupCategory);
        }

        private void HttpManager_OnPortraitChanged(object sender, ShareContentEventArgs e)
        {
            // This event uses the same EventTypes.Portrait tag as the group portrait event.
            _invoker.BeginInvoke(new EventHandler(this.PortraitChangedUI), sender, new PortraitChangedEventArgsEx(e), EventTypes.Portrait);
        }

        #endregion

        #region 界面线程：没有专门处理类的事件

        /// <summary>
        /// 好友状态改变：刷新联系人树，刷新打开着的会话窗口，好友上线时提示音
        /// </summary>
        private void PresenceChangedUI(object sender, EventArgs e)
        {
            PresenceEventArgsEx presenceEventArgsEx = e as PresenceEventArgsEx;
            // Anything that is not a PresenceEventArgsEx carrying arguments is ignored.
            if (presenceEventArgsEx == null || presenceEventArgsEx.MyPresenceEventArgs == null)
            {
                return;
            }
            IMPresenceEventArgs args = presenceEventArgsEx.MyPresenceEventArgs;
            // A null or empty user list means nothing to refresh.
            if (args.TargetUserInfoList == null || args.TargetUserInfoList.Length == 0)
            {
                return;
            }

            // uris is parallel to TargetUserInfoList: index i refers to the same user in both, and
            // the second loop relies on that.
            string[] uris = new string[args.TargetUserInfoList.Length];
            bool isBuddyComeOnline = false;
            for (int i = 0; i < args.TargetUserInfoList.Length; i++)
            {
                Contact contact = args.TargetUserInfoList[i].contact;
                uris[i] = contact._Uri;
                // A buddy counts as coming online when the previous status was Offline or SMS and
                // the contact is now online. For example, SMS before and online now sets the flag.
                if ((contact.PriviousStatusType == StatusType.Offline || contact.PriviousStatusType == StatusType.SMS) && contact.IsOnline)
                {
                    isBuddyComeOnline = true;
                }
            }

            // The contact tree is refreshed for all changed URIs, whether or not a chat window is
            // open.
            TreeViewPresenceChangeManager.GetTreeViewStatusChangeManagerInstance().PresenceChange(uris);

            // Status lines in the chat are updated only while the chat form is registered as
            // shown.
            if (ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) != null)
            {
                ChatFrmManager chatFrmManager = ChatFrmManager.GetChatFrmManagerInstance();
                if (chatFrmManager._chattingContact != null && chatFrmManager._outputPanel != null)
                {
                    for (int i = 0; i < args.TargetUserInfoList.Length; i++)
                    {
                        // Only users who belong to the session on screen get a status update and a
                        // prompt. The index i lets the prompt pick the matching entry from args.
                        if (chatFrmManager.CheckUpCurrentSessionByUri(uris[i]))
                        {
                            chatFrmManager.UpdateStatus(args.TargetUserInfoList[i].contact);
                            OutputPanelManager.PromptStatusChanged(args, chatFrmManager._outputPanel, i);
                        }
                    }
                }
            }

            if (isBuddyComeOnline)
            {
                // One sound is played no matter how many buddies came online in this batch.
                ChatTabPageManager.SoundNotifyByOnline();
            }
        }

        /// <summary>
        /// 文件、语音片段的传输：会话窗口正显示该会话时显示在输出面板，否则记入会话的消息
        /// </summary>
        private void ShareContentUI(object sender, EventArgs e)
        {
            ShareContentEventArgs args = e as ShareContentEventArgs;
            if (args == null)
            {
                return;
            }

            ChattingSession session = null;
            // A null or empty URI skips the lookup, so session stays null unless the open chat
            // supplies one.
            if (args.uri != null && args.uri.Length > 0)
            {
                session = ChattingListControlItems.CheckupExistChattingItemByUri(args.uri);
            }
            // Whether the chat form is shown decides both the fallback session and where the
            // transfer is displayed.
            bool isChatFrmShowed = ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) != null;
            ChatFrmManager chatFrmManager = null;
            if (isChatFrmShowed)
            {
                chatFrmManager = ChatFrmManager.GetChatFrmManagerInstance();
                if (session == null && chatFrmManager._chattingContact != null)
                {
                    // 取消、超时的通知不一定带有对方的 URI：交给当前会话，由它按文件编号查找
                    session = chatFrmManager._chattingContact;
                }
            }
            // With no matching session and no open chat, the event is dropped.
            if (session == null)
            {
                return;
            }

            // The transfer is drawn in the output panel only when the chat form is shown, has a
            // panel, and is showing this very session. Otherwise it is recorded on the session.
            if (isChatFrmShowed && chatFrmManager._outputPanel != null
                && chatFrmManager._chattingContact == session)
            {
                // The nickname comes from the contact looked up by args.uri.
                string nickName = ContactsManagerEx.GetNickName(ContactsManager.GetContactByUri(args.uri));
                FileTransferControler.GetFileTransferContrler().FileTransferFromNetWork(args, chatFrmManager._outputPanel, nickName, session);
            }
            else
            {
                FileTransferControler.GetFileTransferContrler().FileTransferChatFormDispearFromNetWork(args, session);
            }
        }

        /// <summary>
        /// 飞信群头像下载完成：刷新群树上的节点
        /// </summary>
        private void GroupPortraitUI(object sender, EventArgs e)
        {
            string groupUri = sender as string;
            // A null or empty URI, or a sender that is not a string, is ignored.
            if (groupUri != null && groupUri.Length > 0)
            {
                TreeNodesManager.UpdatePGGroupTreeNodePortrait(groupUri);
            }
        }

        /// <summary>
        /// 飞信群分类取得：保存起来供群搜索使用
        /// </summary>
        private void GroupCategoryUI(object sender, EventArgs e)
        {
            GroupCategory category = sender as GroupCategory;
            if (category != null)
            {
                // The category is stored in a static holder. A null sender leaves the previous
                // value in place.
                GroupCategoryUtility.GroupCategoryInfo = category;
            }
        }

        /// <summary>
        /// 上传自己的头像的结果：失败时提示
        /// </summary>
        private void PortraitChangedUI(object sender, EventArgs e)
        {
            PortraitChangedEventArgsEx portraitEventArgs = e as PortraitChangedEventArgsEx;
            if (portraitEventArgs == null || portraitEventArgs.MyShareContentEventArgs == null)
            {
                return;
            }
            // Only the uploadfailed status shows a message. Every other status is ignored here.
            if (portraitEventArgs.MyShareContentEventArgs.StatusType == ShareContentEventType.uploadfailed)
            {
                NetCallBackCommon.ShowErrorMessage("头像上传失败，请稍后再试。");
            }
        }

        #endregion
    }
}
