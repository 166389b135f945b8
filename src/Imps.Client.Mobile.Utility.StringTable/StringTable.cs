/*
 * The central table of constant interface text for the mobile client, grouped into regions and
 * nested static classes by screen or feature. Most members are const strings; some are
 * String.Format patterns with {0}-style placeholders, and a few are built from other constants.
 * CommonClass also holds two static readonly values created when that class is initialized. Three
 * menu classes pair an ID enum with a method that returns each ID's label. The last region
 * re-exposes three top-level text classes as nested subclasses. Const values are copied into each
 * compiled caller, so callers must be rebuilt after an edit.
 */
using System;
using System.Drawing;
using System.IO;

namespace Imps.Client.Mobile.Utility.StringTable
{
    /// <summary>
    /// 界面文字表：窗体标题、菜单、按钮、标签与提示信息。
    /// 各组文字放在嵌套类中（StringTable.CommonClass.X、StringTable.MainForm.X ...），
    /// 与 System.Windows.Forms 及项目中的同名类型（MessageBox、Control、Contact、MainForm ...）互不冲突。
    /// </summary>
    public static class StringTable
    {
        #region 窗体标题

        /// <summary>
        /// 窗体标题前缀，后接各窗体名称
        /// </summary>
        public const string Windows_Form_Title = "飞信 - ";
        /// <summary>
        /// The main window's title is the bare product name, without the Windows_Form_Title prefix.
        /// </summary>
        public const string Windows_MainfForm_Title = "飞信";
        /// <summary>
        /// The concatenation is folded at compile time into "飞信 - 正在重新连接..."; editing the prefix
        /// changes this title as well, for callers rebuilt afterwards.
        /// </summary>
        public const string ReConnecting_Form_Title = Windows_Form_Title + "正在重新连接...";
        public const string LastMessageSelect_Form_Title = "过去的话";

        #endregion

        #region 服务开通与退订

        /// <summary>
        /// Menu texts and failure messages for opening and unsubscribing the address-book sync
        /// service, followed by one generic success message.
        /// </summary>
        public const string Open_AddressBookServiceMenuText = "开通同步通讯录";
        public const string Unsubscribe_AddressBookServiceMenuText = "退订同步通讯录";
        public const string System_Open_AddressBook_Service_Fail_Msg = "开通同步通讯录服务失败，请稍后再试！";
        public const string System_Close_AddressBook_Service_Fail_Msg = "退订同步通讯录服务失败，请稍后再试！";
        public const string System_Send_Service_Success_Msg = "您的请求已成功提交！";

        #endregion

        #region 群组菜单

        /// <summary>
        /// Group context-menu labels: open, receive group messages, shield them, and cancel the
        /// shielding.
        /// </summary>
        public const string S_OpenGroupMenuText = "打开";
        public const string S_ReceiveMessageMenuText = "接收群消息";
        public const string S_ShieldingGroupMessageMenuText = "屏蔽群消息";
        public const string S_UnShieldingGroupMessageMenuText = "取消屏蔽";

        #endregion

        #region 会话

        public const string Send_Message_By_Sms = "消息将以短信形式发送";
        public const string Send_Sms_To_Buddy_Text = "发送短信给对方";
        public const string Voice_Clip_Button_Text = "语音";
        /// <summary>
        /// Has the same wording as HistoryText.Call_Phone_Fee_Tip but is a separate constant;
        /// changing one leaves the other as it is.
        /// </summary>
        public const string PHoneMakeCall_Information = "拨打电话将按运营商标准收取通话费，是否继续？";

        #endregion

        #region 嵌套的文字组

        /// <summary>
        /// 通用文字
        /// </summary>
        public static class CommonClass
        {
            /// <summary>
            /// 界面统一使用的字体（程序退出时释放）。对话框给一行字留 15 像素（手机上 9 磅宋体一行 12 像素），
            /// 这里代替宋体的字体 9 磅一行要 16 像素、放不下就不画，8 磅一行 15 像素
            /// </summary>
            public static readonly Font systemFont = new Font("宋体", 8F, FontStyle.Regular);

            /// <summary>
            /// 会话尚未得到 CallId 时的标志（服务器分配的 CallId 从 1 开始）
            /// </summary>
            public const int Send_Msg_Default_Flag = -1;

            /// <summary>
            /// 群组头像的默认目录（末尾不带分隔符）
            /// </summary>
            public static readonly string Default_Directory_Portraint_Path =
                Path.Combine(fg.GdiHelper.GetMyDocumentFetionPath(), "GroupPortraits");

            /// <summary>
            /// Same text as MessageBox.InfoCaption, held separately; both must be edited to keep
            /// them equal.
            /// </summary>
            public const string Warn_Caption = "提示";
            public const string Add_Message_Type_System = "系统消息";
            public const string Boy = "男";
            public const string Girl = "女";
            public const string Buddy_Default_NickName_String = "飞信好友";
            public const string Send_Msg_Owner_Default_String = "我";
            public const string Send_Msg_Boy_Default_String = "他";

            /// <summary>
            /// MenuItem_Send_Cancel_Text has the same wording as
            /// FileTransferText.Transfer_Cancel_Text.
            /// </summary>
            public const string MenuItem_Send_Text = "发送";
            public const string MenuItem_Send_Cancel_Text = "取消发送";
            /// <summary>
            /// A format pattern with the message text as {0}: String.Format(Chat_Send_Error_Msg,
            /// "hello") gives "消息“hello”发送失败！".
            /// </summary>
            public const string Chat_Send_Error_Msg = "消息“{0}”发送失败！";

            /// <summary>
            /// Mobile voice-chat texts; ChatPage_Buddy_IVR_Send_String and IVRDirectCallServiceName
            /// carry the same wording in two constants.
            /// </summary>
            public const string Chat_Cancel_IVR_Text = "您已取消本次手机语聊！";
            public const string Chat_File_Transport_Text = "有文件正在传输，发起手机语聊将取消传输，是否继续？";
            public const string ChatPage_Buddy_IVR_Send_String = "手机语聊";
            public const string IVRDirectCallServiceName = "手机语聊";
            /// <summary>
            /// Three placeholders, in order inviter, service name and Fetion number:
            /// Format(pattern, "A", IVRDirectCallServiceName, "123") gives
            /// "A邀请您进行手机语聊（飞信号：123），已自动接受。".
            /// </summary>
            public const string IVR_AutoAccept_Tip_String = "{0}邀请您进行{1}（飞信号：{2}），已自动接受。";
            public const string IVR_Invite_OutPutPanel_Text = "已邀请{0}进行手机语聊，请等待接听...";
            /// <summary>
            /// IVR_Participants_Max_Text takes the limit as {0}, while Warn_Max_IVR_Count has 8
            /// written into its text, so a new limit must be set in both places.
            /// </summary>
            public const string IVR_Participants_Max_Text = "手机语聊最多只能选择{0}人！";
            public const string Warn_Max_IVR_Count = "手机语聊最多只能邀请8人参加！";
            public const string Warning_Start_IVR = "发起手机语聊将按通话标准收费，是否继续？";

            /// <summary>
            /// Each transfer-result pattern takes the file name as {0}; for example, "a.jpg" gives
            /// "文件“a.jpg”传输超时！".
            /// </summary>
            public const string Chat_Page_File_Share_Error_String = "文件“{0}”传输出错！";
            public const string Chat_Page_File_Share_TimeOut_String = "文件“{0}”传输超时！";
            public const string File_Upload_Success_Text = "文件“{0}”发送成功。";
            public const string File_Upload_Failed_Text = "文件“{0}”发送失败！";
            public const string File_Upload_Failed_Text_FileUsed = "文件“{0}”正在被使用，发送失败！";

            /// <summary>
            /// Mass-send labels; the two maximum-count texts take the allowed number of recipients
            /// as {0}.
            /// </summary>
            public const string Multi_Operator = "群发";
            public const string Multi_Operator_Instant_Message = "群发消息";
            public const string Multi_Operator_Sms = "群发短信";
            public const string Group_Message_Max_Count_String = "群发消息最多只能选择{0}人！";
            public const string Send_Sms_Max_Participants_Text = "群发短信最多只能选择{0}人！";
            /// <summary>
            /// Same wording as TreeView_Group_Node_Sms_Text below, kept as its own constant.
            /// </summary>
            public const string Sms_Online = "短信在线";

            /// <summary>
            /// Friend-search service texts; Close_Friend_Matching is also the value of
            /// MainForm.miOwnerUnRegisterSearch, so changing it changes that menu item too.
            /// </summary>
            public const string Open_Friend_Matching = "开通好友搜索";
            public const string Close_Friend_Matching = "关闭好友搜索";
            public const string Close_Imps_Service_Failed = "关闭飞信服务失败，请稍后再试！";
            public const string Close_Search_Service_Failed = "关闭好友搜索服务失败，请稍后再试！";
            public const string System_Open_Search_Service_Failed_Msg = "开通好友搜索服务失败，请稍后再试！";

            /// <summary>
            /// Assorted texts: the double-line display option, two logout confirmations whose
            /// wording pairs with MainForm.miLogout and miLogoutSms, and the update-download
            /// notice.
            /// </summary>
            public const string Double_Display = "双行显示";
            public const string Logout_Sms_Confirm_Text = "确定要退出飞信吗？";
            public const string Logout_To_Sms_Confirm_Text = "确定要退出到短信模式吗？";
            public const string Live_Update_Download_End = "新版本下载完成";

            // 个人资料（与 NewOwnerDetailInfo 下拉框中的文字相同）
            public const string ExtendInfo_Work_Email = "工作邮件";
            public const string ExtendInfo_Personal_Email = "个人邮件";
            public const string ExtendInfo_Other_Email = "其他邮件";
            public const string Login_Account_Mobile_No_Text = "登录手机号";
            /// <summary>
            /// Validation messages for the profile form, followed by one failure message for each
            /// kind of fetch or save request.
            /// </summary>
            public const string GenderType_Is_Null_String = "请选择性别！";
            public const string NickName_Is_Not_Null_String = "昵称不能为空！";
            public const string Primary_Mail_Is_Null_String = "请选择首选邮件！";
            public const string Get_User_Config_Failed_String = "获取个人设置失败！";
            public const string Set_Base_Info_Failed_String = "保存个人资料失败！";
            public const string Set_Extend_Info_Failed_String = "保存扩展资料失败！";
            public const string Set_Reality_Info_Failed_String = "保存真实资料失败！";
            public const string Set_Password_Server_Error_String = "服务器错误，修改密码失败！";
            public const string Set_Phrase_Failed_String = "保存常用语失败！";
            public const string Set_Presence_Failed_String = "设置状态失败！";

            // 常用语
            public const string Phorase_Add_Is_Null_String = "常用语不能为空！";
            /// <summary>
            /// Phrase rules covering duplicates, length and count; Phrase_Max_Length_String takes
            /// the character limit as {0}, so 20 gives "常用语不能超过20个字！".
            /// </summary>
            public const string Phrase_Is_Already_String = "该常用语已存在！";
            public const string Phrase_Max_Length_String = "常用语不能超过{0}个字！";
            public const string Phrase_Over_Max_Count_String = "常用语数量已达上限！";

            // 注册
            public const string Login_Already_Register_Text = "您已经注册过飞信";
            public const string Register_Again_Text = "重新注册";
            public const string Register_Cancel_String = "确定要取消注册吗？";
            /// <summary>
            /// Contact here resolves to the nested StringTable.Contact, so the value is that
            /// class's "女", copied at compile time.
            /// </summary>
            public const string Register_Girl_String = Contact.Girl;
            public const string Register_Ing_String = "正在注册，请稍候...";

            // 分组
            public const string Group_Name_Exists_String = "该分组名称已存在！";
            /// <summary>
            /// Takes the group limit as {0}: Format(pattern, 20) gives "分组数已达上限（20个），不能再添加！".
            /// </summary>
            public const string Group_Over_Max_Group_Number = "分组数已达上限（{0}个），不能再添加！";
            public const string Group_Selected_String = "请选择一个分组！";
            public const string Modified_Same_System_Group_Name = "不能使用系统分组的名称！";
            /// <summary>
            /// This message and TreeView_Last_Contacts_No_Delete_Msg quote
            /// Contact.TreeView_Last_Contacts_Name as literal text, so renaming that group means
            /// editing all three.
            /// </summary>
            public const string No_Modify_Last_GroupName_Msg = "不能修改“最近联系人”分组的名称！";
            public const string TreeView_Delete_Empty_Group_Msg = "只能删除空的分组！";
            public const string TreeView_Last_Contacts_No_Delete_Msg = "“最近联系人”分组不能删除！";

            // 好友列表的分组节点（按设备、按在线状态显示时）
            public const string TreeView_Group_Node_Online_Text = "在线";
            public const string TreeView_Group_Node_Pc_Text = "电脑在线";
            public const string TreeView_Group_Node_SmartPhone_Text = "手机客户端在线";
            public const string TreeView_Group_Node_Wap_Text = "WAP在线";
            public const string TreeView_Group_Node_Sms_Text = "短信在线";
            public const string TreeView_Group_Node_Mobile_Buddy_Text = "手机好友";
            public const string TreeView_Group_Node_Offline_Text = "离线";
            /// <summary>
            /// Placeholder text for an empty buddy list, one version for online and one for
            /// offline.
            /// </summary>
            public const string Online_No_Buddy_Info_Msg = "您还没有好友，请选择“添加好友”";
            public const string Offline_No_Buddy_Info_Msg = "您当前处于离线状态，无法显示好友";

            /// <summary>
            /// Same wording as MainForm.miOwnerStatusBusy and miOwnerStatusAway, but separate
            /// constants.
            /// </summary>
            public const string User_Status_Busy = "忙碌";
            public const string User_Status_Away = "离开";
        }

        /// <summary>
        /// 消息框
        /// </summary>
        public static class MessageBox
        {
            /// <summary>
            /// 消息框标题，也用作系统提示的发送者名称
            /// </summary>
            public const string InfoCaption = "提示";
        }

        /// <summary>
        /// 对话框按钮（左右软键）
        /// </summary>
        public static class DialogButton
        {
            /// <summary>
            /// OK and Confirm are different words; FolderBrowser labels its menu with OK and Cancel
            /// from this class.
            /// </summary>
            public const string OK = "确定";
            public const string Confirm = "确认";
            public const string Cancel = "取消";
            public const string Return = "返回";
            public const string Close = "关闭";
            public const string Yes = "是";
            public const string No = "否";
            public const string Add = "添加";
            public const string ContinueAdd = "继续添加";
            public const string Modify = "修改";
            public const string Delete = "删除";
            public const string Save = "保存";
            public const string Select = "选择";
            public const string Option = "选项";
            public const string Operator = "操作";
            public const string NextStep = "下一步";
            public const string Register = "注册";
            public const string AddBuddy = "加为好友";
            public const string BrowseData = "查看资料";
            public const string BrowseFolder = "浏览";
            public const string Camera = "拍照";
            public const string PortraitDelete = "删除头像";
            public const string SendSMS = "发送短信";
        }

        /// <summary>
        /// 主窗体及会话窗体的菜单
        /// </summary>
        public static class MainForm
        {
            public const string Reconnecting = "正在重新连接...";

            // 好友列表
            public const string miBuddyOperator = "操作";
            /// <summary>
            /// Several menu texts share "选项" (miBuddyOption, miContactsOptions, miF2,
            /// miChatOptions), and others share "操作", so a menu item's text alone cannot tell these
            /// items apart.
            /// </summary>
            public const string miBuddyOption = "选项";
            public const string miBuddyPresence = "显示心情短语";
            public const string miBuddySet = "修改显示名称";
            public const string miBuddyTypeContacts = "按分组显示";
            public const string miBuddyTypeOnline = "按在线状态显示";
            public const string miBuddyTypeDevice = "按登录设备显示";
            public const string miContactsOptions = "选项";
            public const string miF2 = "选项";

            // 我的飞信
            public const string miOwnerStatus = "我的状态";
            /// <summary>
            /// miOwnerStatusOffline shows "隐身", the hidden status, rather than a word meaning
            /// offline.
            /// </summary>
            public const string miOwnerStatusOnline = "在线";
            public const string miOwnerStatusBusy = "忙碌";
            public const string miOwnerStatusAway = "离开";
            public const string miOwnerStatusOffline = "隐身";
            public const string miOwnerSet = "个人资料";
            public const string miOwnerGlobalAuthorization = "权限设置";
            public const string miOwnerSystemSet = "系统设置";
            public const string miOwnerHelp = "帮助";
            public const string miOwnerHelpInfo = "资费说明";
            public const string miOwnerHelpOperator = "操作提示";
            public const string miOwnerHelpAbout = "关于飞信";
            public const string miOwnerUnRegisterIic = "关闭飞信服务";
            /// <summary>
            /// 与 CommonClass.Close_Friend_Matching 相同（菜单文字被读回比较）
            /// </summary>
            public const string miOwnerUnRegisterSearch = CommonClass.Close_Friend_Matching;
            /// <summary>
            /// Logout entries, whose wording pairs with CommonClass.Logout_Sms_Confirm_Text and
            /// Logout_To_Sms_Confirm_Text.
            /// </summary>
            public const string miLogout = "退出";
            public const string miLogoutSms = "退出到短信模式";

            // 离线
            public const string miOfflineLogin = "登录";
            public const string miOfflineOperator = "操作";
            public const string miOfflineSendSms = "发送短信";
            public const string miOfflineClose = "退出";

            // 会话
            public const string miChatOptions = "选项";
            public const string miChatInput = "输入";
            public const string miChatInputPhrase = "常用语";
            public const string miChatInputSetPhrase = "设置常用语";
            public const string miChatInsertFace = "表情";
            public const string miChatInvite = "邀请加入会话";
            public const string miChatOptionSms = "发送短信";
            public const string miChatAddBuddy = "加为飞信好友";
            public const string miChatHistory = "消息记录";
            public const string miChatClose = "结束会话";
            public const string miChatPageClose = "关闭页面";
            public const string miChatVoice = "语音";
            /// <summary>
            /// miChatVoiceInvite has the same wording as
            /// CommonClass.ChatPage_Buddy_IVR_Send_String.
            /// </summary>
            public const string miChatVoiceInvite = "手机语聊";
            public const string miChatVoiceDirectCall = "直拨电话";
            public const string miShare = "分享";
            public const string miChatShare = "发送文件";
            public const string miShareCamera = "拍照并发送";
        }

        /// <summary>
        /// 好友操作菜单
        /// </summary>
        public static class LeftMenu
        {
            /// <summary>
            /// Buddy operation menu; several entries repeat Contact texts (MoveToGroup,
            /// CopyToGroup, and BlackListManage equal to ManageBlackList) as separate constants.
            /// </summary>
            public const string SendInstanceMsg = "发送消息";
            public const string PersonalInfo = "查看资料";
            public const string AddBuddy = "加为好友";
            public const string AddFriends = "添加好友";
            public const string DelBuddy = "删除好友";
            public const string FriendManage = "好友管理";
            public const string PersonalAuth = "权限设置";
            public const string MoveToGroup = "移动到分组";
            public const string CopyToGroup = "复制到分组";
            /// <summary>
            /// DelFromGroup has the same wording as Contact.MoveDeleteBuddy.
            /// </summary>
            public const string DelFromGroup = "移出分组";
            public const string AddBlackList = "加入黑名单";
            public const string MoveBlackList = "移出黑名单";
            public const string BlackListManage = "黑名单管理";
            public const string InviteToDredge = "邀请开通飞信";
            public const string Search = "好友搜索";
            public const string SID = "飞信号";
            public const string FolderBrowse = "发送文件";
            public const string Camera = "拍照";
            public const string DirectCall = "直拨电话";
            public const string Invite = "邀请";
        }

        /// <summary>
        /// 好友与分组
        /// </summary>
        public static class Contact
        {
            /// <summary>
            /// Boy and Girl repeat CommonClass.Boy and Girl; CommonClass.Register_Girl_String is
            /// built from this Girl.
            /// </summary>
            public const string Boy = "男";
            public const string Girl = "女";
            public const string Unknown = "未知";

            // 好友资料
            public const string BuddyInfo = "好友资料";
            public const string BuddyReading = "查看好友资料";
            public const string MobileBuddyInfo = "手机好友资料";
            /// <summary>
            /// Field labels end with a colon; NickName and ScreenName hold the same text, and
            /// MobileNumber differs from MobileNumber3 only by the colon.
            /// </summary>
            public const string ClientID = "飞信号:";
            public const string Gender = "性别:";
            public const string NickName = "昵称:";
            public const string ScreenName = "昵称:";
            public const string SetScreenName = "设置昵称";
            public const string Name = "姓名:";
            public const string Phrase = "心情短语:";
            public const string MobileStatus = "手机状态:";
            public const string OwnProvince = "所在地:";
            public const string BirthAge = "生日/年龄:";
            public const string BirthAnimalBloodType = "生肖/血型:";
            public const string MobileNumber = "手机号码";
            public const string MobileNumber3 = "手机号码:";
            public const string Mail = "电子邮件:";
            public const string ColorRing = "彩铃:";
            public const string Age = "年龄";

            // 添加好友
            public const string AddBuddy = "添加好友";
            public const string AddBuddyTo = "添加到分组:";
            public const string SelfIntro = "自我介绍:";
            public const string SelfIntro2 = "我是:";
            public const string ShowYourMobileNumber = "向对方显示我的手机号码";
            public const string MaxBuddyTipInfo = "好友数量已达上限，不能再添加！";
            /// <summary>
            /// Add-buddy validation messages 1 to 5: missing input, wrong number, missing
            /// introduction, already a buddy, adding oneself.
            /// </summary>
            public const string TipMessage1 = "请输入对方的手机号码或飞信号！";
            public const string TipMessage2 = "您输入的手机号码不正确，请重新输入！";
            public const string TipMessage3 = "请输入自我介绍！";
            public const string TipMessage4 = "该用户已经是您的好友！";
            public const string TipMessage5 = "不能添加自己为好友！";

            // 删除好友
            public const string DeleteBuddy = "删除好友";
            public const string MoveDeleteBuddy = "移出分组";
            /// <summary>
            /// {0} is text placed in front and {1} is the group name: Format(pattern, "", "同学")
            /// gives "确定要将该好友移出“同学”分组吗？"; ConfirmDeleteBuddy3 equals ConfirmDeleteBuddy2 with an
            /// empty {0}.
            /// </summary>
            public const string ConfirmDeleteBuddy = "{0}确定要将该好友移出“{1}”分组吗？";
            public const string ConfirmDeleteBuddy2 = "{0}确定要删除该好友吗？";
            public const string ConfirmDeleteBuddy3 = "确定要删除该好友吗？";
            public const string PreventBuddy = "同时加入黑名单";
            public const string NotDeleteBuddy = "该好友只在这一个分组中，不能移出！";

            // 分组
            public const string Group = "分组";
            public const string ContactGroupName = "分组名称:";
            public const string AddGroup = "添加分组";
            public const string DelGroup = "删除分组";
            public const string ModifyGroupName = "修改分组名称";
            public const string CopyToGroup = "复制到分组";
            public const string MoveToGroup = "移动到分组";
            public const string TreeView_Last_Contacts_Name = "最近联系人";
            public const string TreeView_Not_In_Group_Name = "未分组";

            // 黑名单
            public const string BlackList = "黑名单";
            public const string ManageBlackList = "黑名单管理";
            public const string MoveFromBlackList = "移出黑名单";

            // 群组验证状态
            public const string Rejected = "已拒绝";
            public const string WaitValidate = "等待验证";
        }

        /// <summary>
        /// 个人权限设置
        /// </summary>
        public static class Authorization
        {
            /// <summary>
            /// Privacy switches, then the voice-chat options (phone, PC, both, ask first, voice
            /// mail only), then the add-buddy policies.
            /// </summary>
            public const string OpenPhone = "公开我的手机号码";
            public const string OpenBusiness = "公开我的工作信息";
            public const string OpenMail = "公开我的电子邮件";
            public const string OpenBirth = "公开我的生日";
            public const string RejectStranger = "拒绝陌生人的消息";
            public const string MobileVoice = "手机语聊:";
            public const string DirectCall = "直接呼叫到我的手机";
            public const string DirectCall2 = "直接呼叫到我的电脑";
            public const string DirectCall3 = "同时呼叫手机和电脑";
            public const string NeedApply1 = "需要经过我的同意";
            public const string NeedApply3 = "只接收语音留言";
            public const string IsAllowAddBuddy = "别人加我为好友时:";
            public const string AllApprove = "允许任何人";
            public const string NeedApply2 = "需要经过我的验证";
            public const string AllReject = "全部拒绝";
        }

        /// <summary>
        /// 条件搜索
        /// </summary>
        public static class ConditionSearch
        {
            /// <summary>
            /// Condition search texts; Search1 starts a search and Search2 continues it.
            /// </summary>
            public const string _ConditionSearch = "条件搜索";
            public const string Province = "省份";
            public const string City = "城市:";
            public const string MinAge = "最小年龄:";
            public const string MaxAge = "最大年龄:";
            public const string UnLimited = "不限";
            public const string Online = "只搜索在线用户";
            public const string Search1 = "搜索";
            public const string Search2 = "继续搜索";
            public const string Searching = "正在搜索...";
            public const string ModifyConditionSearch = "修改搜索条件";
            public const string ConditionSearchResult = "搜索结果";
            /// <summary>
            /// Shown when the entered minimum age is larger than the maximum, for example 30 and
            /// 20.
            /// </summary>
            public const string ConditionSearchAgeRange = "最小年龄不能大于最大年龄！";
        }

        /// <summary>
        /// 系统设置
        /// </summary>
        public static class Configuration
        {
            /// <summary>
            /// Option texts for the system settings page.
            /// </summary>
            public const string SystemConfig = "系统设置";
            public const string MessageByVoice = "消息到来时声音提示";
            public const string MessageByShake = "消息到来时震动提示";
            public const string OnlineByVoice = "好友上线声音提示";
            public const string ShowNickName = "单人聊天时显示昵称";
            public const string ShowMessageTime = "聊天时显示发送时间";
        }

        /// <summary>
        /// 控件
        /// </summary>
        public static class Control
        {
            /// <summary>
            /// 任务提示控件
            /// </summary>
            public static class TaskTipMessage
            {
                /// <summary>
                /// Same wording as Windows_MainfForm_Title, held separately.
                /// </summary>
                public const string LoginTip = "飞信";
            }
        }

        /// <summary>
        /// 消息发送错误
        /// </summary>
        public static class ErrorCode
        {
            /// <summary>
            /// Both patterns take text placed in front as {0}; with an empty string, the sentence
            /// starts directly.
            /// </summary>
            public const string Error4334 = "{0}对方已将您加入黑名单，消息发送失败！";
            public const string Error4335 = "{0}对方暂时无法接收您的消息！";
        }

        /// <summary>
        /// 文件传输
        /// </summary>
        public static class FileShare
        {
            /// <summary>
            /// The size limits exist here only as words; nothing in this class checks a file size.
            /// </summary>
            public const string FileSizeWarning = "文件最大不超过200K";
            public const string DownloadSizeWarning = "超过200K，无法在手机上接收";
            public const string PictureSizeWarning = "头像图片最大不超过50K";
            /// <summary>
            /// {0} is the location whose storage is short, which appears quoted inside “”.
            /// </summary>
            public const string FreeSpaceWarning = "“{0}”所在的存储空间不足！";
            public const string FreeSpaceWarningCaption = "空间不足";
        }

        /// <summary>
        /// 帮助
        /// </summary>
        public static class Help
        {
            public const string MainFeeInfo = "资费说明";
            public const string MainServerAgreementInfo = "服务协议";
        }

        /// <summary>
        /// 手机语聊
        /// </summary>
        public static class IVR
        {
            public const string IVRMobileInvite = "手机语聊邀请";
        }

        /// <summary>
        /// 个人设置
        /// </summary>
        public static class Owner
        {
            /// <summary>
            /// Owner settings: phrase labels and the birthday label with its month and day
            /// suffixes, so "3" + Month + "8" + Day reads "3月8日".
            /// </summary>
            public const string CommonPhrase = "常用语:";
            public const string AddCommonPhrase = "添加常用语";
            public const string ModifyCommonPhrase = "修改常用语";
            public const string SetCommonPhrase = "设置常用语";
            public const string ShortBirthday = "生日:";
            public const string Month = "月";
            public const string Day = "日";
        }

        /// <summary>
        /// 飞信群搜索
        /// </summary>
        public static class PGGroup
        {
            /// <summary>
            /// Join-policy texts come in pairs, a sentence for the join result and a short display
            /// label, for allowed, forbidden and approval-needed; Unknow has only the sentence.
            /// </summary>
            public const string PGGroupSearchResult_SearchNoSource = "没有找到符合条件的群！";
            public const string PGGroupSearchResult_JoinPGGroupResult_Allowed = "该群允许任何人加入。";
            public const string PGGroupSearchResult_JoinPGGroupResult_Forbidden = "该群不允许任何人加入。";
            public const string PGGroupSearchResult_JoinPGGroupResult_ApproveNeeded = "加入该群需要管理员验证。";
            public const string PGGroupSearchResult_JoinPGGroupResult_Unknow = "该群的加入方式未知。";
            public const string PGGroupSearchResult_JoinPGGroupResult_JoinContinue = "是否继续加入？";
            public const string PGGroupSearchResult_ShowPGGroupValidateType_Allowed = "允许任何人加入";
            public const string PGGroupSearchResult_ShowPGGroupValidateType_Forbidden = "不允许加入";
            public const string PGGroupSearchResult_ShowPGGroupValidateType_ApproveNeeded = "需要验证";
        }

        /// <summary>
        /// 头像
        /// </summary>
        public static class Portrait
        {
            public const string ModifyPortrait = "修改头像";
        }

        /// <summary>
        /// 注册与关闭服务
        /// </summary>
        public static class Register
        {
            public const string MainRegister = "注册飞信";
            public const string ConfirmCloseServices = "关闭服务";
            /// <summary>
            /// The first confirmation warns that closing Fetion also closes friend search and
            /// address-book sync; the second covers friend search alone.
            /// </summary>
            public const string ConfirmCloseServicesInfo = "关闭飞信服务将同时关闭您已开通的好友搜索和同步通讯录服务，您是否确认关闭？";
            public const string ConfirmCloseServicesInfo2 = "关闭好友搜索后，别人将无法搜索到您，您是否确认关闭？";
            public const string UnsubscribleSuccess = "您已成功关闭飞信服务！";
            public const string UnsubscribleUnknowSuccess = "关闭飞信服务的请求已提交，请稍后查看结果。";
        }

        /// <summary>
        /// 通话记录菜单
        /// </summary>
        public static class PhoneHistoryMenu
        {
            /// <summary>
            /// 菜单项编号（转为 int 即弹出菜单的命令号，互不相同且不为 0）
            /// </summary>
            public enum MenuItemID
            {
                /// <summary>
                /// The IDs run from 6001 to 6013 without gaps; a new item needs a number not
                /// already used here.
                /// </summary>
                SendSms = 6001,
                SendMessage = 6002,
                ShowDetail = 6003,
                AddFetionBuddy = 6004,
                AddToAddressBook = 6005,
                DeleteLog = 6006,
                ClearAll = 6007,
                Return = 6008,
                MakeCall = 6009,
                IDM_PHONEHISTORYTREE_VIEW = 6010,
                IDM_PHONEHISTORYTREE_GROUP_SEARCH = 6011,
                IDM_PHONEHISTORYTREE_ALLDELETE = 6012,
                IDM_PHONEHISTORYTREE_RETURN = 6013
            }

            /// <summary>
            /// 取菜单项的文字
            /// </summary>
            public static string getStrByID(MenuItemID id)
            {
                // Every defined ID has a case, so the default branch is reached only by a value
                // outside the enum.
                switch (id)
                {
                    case MenuItemID.SendSms:
                        return "发送短信";
                    case MenuItemID.SendMessage:
                        return "发送飞信消息";
                    case MenuItemID.ShowDetail:
                        return "查看详情";
                    case MenuItemID.AddFetionBuddy:
                        return "加为飞信好友";
                    case MenuItemID.AddToAddressBook:
                        return "保存到通讯录";
                    case MenuItemID.DeleteLog:
                        return "删除记录";
                    case MenuItemID.ClearAll:
                        return "清空记录";
                    case MenuItemID.MakeCall:
                        return "拨打电话";
                    case MenuItemID.IDM_PHONEHISTORYTREE_VIEW:
                        return "查看";
                    case MenuItemID.IDM_PHONEHISTORYTREE_GROUP_SEARCH:
                        return "查找";
                    case MenuItemID.IDM_PHONEHISTORYTREE_ALLDELETE:
                        return "全部删除";
                    // Both return IDs share one label.
                    case MenuItemID.Return:
                    case MenuItemID.IDM_PHONEHISTORYTREE_RETURN:
                        return "返回";
                    default:
                        // Enum.ToString on an undefined value gives its number, so
                        // (MenuItemID)6014 returns "6014".
                        return id.ToString();
                }
            }
        }

        /// <summary>
        /// 短信菜单
        /// </summary>
        public static class SMSMenu
        {
            /// <summary>
            /// 菜单项编号
            /// </summary>
            public enum MenuItemID
            {
                /// <summary>
                /// Later members count up from 1: CLEAR_SMS is 2, CLEH_CONTACT_SMS 3,
                /// CLEAR_GROUP_SMS 4 and RETURN 5.
                /// </summary>
                MENUITEM_ID_CALL = 1,
                MENUITEM_ID_CLEAR_SMS,
                MENUITEM_ID_CLEH_CONTACT_SMS,
                MENUITEM_ID_CLEAR_GROUP_SMS,
                MENUITEM_ID_RETURN
            }

            /// <summary>
            /// 取菜单项的文字
            /// </summary>
            public static string getStrByID(MenuItemID id)
            {
                switch (id)
                {
                    case MenuItemID.MENUITEM_ID_CALL:
                        return "拨打电话";
                    case MenuItemID.MENUITEM_ID_CLEAR_SMS:
                        return "清除短信";
                    case MenuItemID.MENUITEM_ID_CLEH_CONTACT_SMS:
                        return "清除该联系人的短信";
                    case MenuItemID.MENUITEM_ID_CLEAR_GROUP_SMS:
                        return "清除全部短信";
                    case MenuItemID.MENUITEM_ID_RETURN:
                        return "返回";
                    default:
                        // All five IDs have a case; only a value outside 1 to 5 reaches this
                        // branch, and it comes back as its number.
                        return id.ToString();
                }
            }
        }

        /// <summary>
        /// 群组菜单
        /// </summary>
        public static class GroupMenu
        {
            /// <summary>
            /// 菜单项编号
            /// </summary>
            public enum MenuItemID
            {
                /// <summary>
                /// returnMenuItem follows as 2.
                /// </summary>
                searchMenuItem = 1,
                returnMenuItem
            }

            /// <summary>
            /// 取菜单项的文字
            /// </summary>
            public static string getStrById(MenuItemID id)
            {
                // Spelled getStrById, unlike getStrByID in the other two menu classes; callers
                // must match the case.
                switch (id)
                {
                    case MenuItemID.searchMenuItem:
                        return "搜索";
                    case MenuItemID.returnMenuItem:
                        return "返回";
                    default:
                        return id.ToString();
                }
            }
        }

        #endregion

        #region 顶层文字类的嵌套副本（StringTable.HistoryText.X 等写法）

        /// <summary>
        /// 消息记录与通话记录（同顶层 HistoryText）
        /// </summary>
        public class HistoryText : global::Imps.Client.Mobile.Utility.StringTable.HistoryText
        {
            /// <summary>
            /// The base is written with global:: because the bare name HistoryText inside
            /// StringTable would mean this nested class itself. The private constructor prevents
            /// instances, and the constants come through the base, so
            /// StringTable.HistoryText.Message_Head_Split compiles.
            /// </summary>
            private HistoryText()
            {
            }
        }

        /// <summary>
        /// 文件传输（同顶层 FileTransferText）
        /// </summary>
        public class FileTransferText : global::Imps.Client.Mobile.Utility.StringTable.FileTransferText
        {
            /// <summary>
            /// Same pattern as the nested HistoryText: a private constructor, with the constants
            /// reached through the global::-qualified base.
            /// </summary>
            private FileTransferText()
            {
            }
        }

        /// <summary>
        /// 手机通讯录菜单（同顶层 MobileContactMenuText）
        /// </summary>
        public class MobileContactMenuText : global::Imps.Client.Mobile.Utility.StringTable.MobileContactMenuText
        {
            /// <summary>
            /// Same pattern again, for the address-book menu texts.
            /// </summary>
            private MobileContactMenuText()
            {
            }
        }

        #endregion
    }
}
