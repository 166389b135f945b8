/*
 * Numbers the ways a chat sends a message, with many alias names per value so that code using
 * different names still compares equal. Enum.ToString on a shared value may yield any of its
 * names, so compare by value rather than by name text.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 会话发送消息的方式。
    /// </summary>
    public enum SendType
    {
        /// <summary>一对一飞信会话</summary>
        Chat = 0,
        /// <summary>
        /// Chat and the eight names below it are all 0.
        /// </summary>
        SingleChat = Chat,
        P2P = Chat,
        ChatWindow = Chat,
        INSTANT_MSG = Chat,
        SIPC_IMSingleUser = Chat,
        ChatSend = Chat,
        Message = Chat,
        Online = Chat,
        /// <summary>短信</summary>
        Sms = 1,
        /// <summary>外部联系人</summary>
        External = 2,
        /// <summary>外部联系人（多选）</summary>
        ExternalContact = 3,
        /// <summary>对方已离开，改发短信</summary>
        Bye = 4,
        /// <summary>飞信群会话</summary>
        PGGroupSend = 5,
        PGGroupChatting = PGGroupSend,
        PGGroup = PGGroupSend,
        GroupChat = PGGroupSend,
        PgGroupGroupInvite = PGGroupSend,
        EnterpriseGroupDepartment = PGGroupSend,
        /// <summary>ChattingManager 以此名认出聊天列表中的群会话（心跳、关闭时放回后台、重连后重新邀请）</summary>
        P2PConference = PGGroupSend,
        /// <summary>多人会话</summary>
        MultiNeedSave = 6,
        MultiNotSave = MultiNeedSave,
        Multi = MultiNeedSave,
        MultiChat = MultiNeedSave,
        /// <summary>通讯录联系人短信</summary>
        AddressList = 7,
        UnofficialContactSendSMS = AddressList,
        /// <summary>陌生人</summary>
        NoContactFlag = 8,
        NotBuddySendMsg = NoContactFlag,
        SIPC_StrangerMessage = NoContactFlag,
        /// <summary>给好友发短信</summary>
        CommonSms = 9,
        FettionSms = CommonSms,
        /// <summary>语音聊天</summary>
        IVR = 10,
        /// <summary>短信模式</summary>
        SmsModel = 11,
        /// <summary>群发短信</summary>
        GroupSms = 12,
        GroupSMS = GroupSms,
        BatchSms = GroupSms,
        MsgOrSms_BatchChat = GroupSms,
        P2PConferenceSMS = GroupSms,
        /// <summary>
        /// Notification and each name after it has a value of its own, 13 through 24.
        /// </summary>
        Notification = 13,
        /// <summary>从搜索结果发起的多人会话</summary>
        OnlineMulti = 14,
        TemporarySms = 15,
        TemporarySmsState = 16,
        TemporaryState = 17,
        Temporary = 18,
        PCClient = 19,
        MMS = 20,
        /// <summary>
        /// SMS (21) is not Sms (1): C# names are case-sensitive, so the two are separate values.
        /// GroupSMS above, by contrast, is only an alias of GroupSms (12).
        /// </summary>
        SMS = 21,
        SMLProxy = 22,
        GroupMMS = 23,
        kPcToMobileSendMessage = 24
    }
}
