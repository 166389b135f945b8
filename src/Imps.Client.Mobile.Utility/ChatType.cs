/*
 * Kinds of chat session, each reachable under several alternative names.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 会话的种类（ChattingSession._ChatType）。
    /// </summary>
    public enum ChatType
    {
        /// <summary>一对一会话</summary>
        SingleChat = 0,
        /// <summary>
        /// Aliases share their kind's value, so ChatType.P2P == ChatType.SingleChat is true and one
        /// switch cannot list two names of the same kind as separate cases.
        /// </summary>
        Single = SingleChat,
        P2P = SingleChat,
        Chat = SingleChat,
        OneToOne = SingleChat,
        SINGLE = SingleChat,
        /// <summary>多人会话</summary>
        MultiChat = 1,
        Multi = MultiChat,
        MutilChat = MultiChat,
        MulitChat = MultiChat,
        P2MP = MultiChat,
        MULTI = MultiChat,
        /// <summary>飞信群会话</summary>
        PGGroup = 2,
        PgGroup = PGGroup,
        Group = PGGroup,
        GroupChat = PGGroup,
        /// <summary>和通讯录联系人的短信会话</summary>
        BuddyChat = 3,
        Sms = BuddyChat,
        /// <summary>服务号会话</summary>
        Service = 4
    }
}
