using System;

namespace Imps.Client.Mobile.Util
{
    /// <summary>
    /// 多人选择窗口（MultiOperatorFrm）的用途。
    /// </summary>
    public enum MultiOperatorType
    {
        /// <summary>
        /// 群发消息 / 多人会话
        /// </summary>
        Group = 0,
        MultiChat = Group,
        MSG = Group,

        /// <summary>
        /// 群发短信
        /// </summary>
        Sms = 1,
        SMS = Sms,

        /// <summary>
        /// 语音聊天（IVR）
        /// </summary>
        IVR = 2,
        TEL = IVR,

        /// <summary>
        /// 邀请好友加入当前会话
        /// </summary>
        Invite = 3,
        ChatFrmInviteAddMutiBuddy = Invite,
        AddUri = Invite,

        /// <summary>
        /// 邀请外部联系人会话
        /// </summary>
        ExternalContactInviteChat = 4,

        /// <summary>
        /// 查找后发起多人会话
        /// </summary>
        MultiChatSearch = 5
    }
}
