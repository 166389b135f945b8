/*
 * Base for chat sessions, holding the title, the peer kind, the send mode and the message
 * container.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 会话的基类：对方的名字、发送方式、对方种类和消息。
    /// </summary>
    public class ChattingSessionBase
    {
        /// <summary>会话标题（对方的名字）</summary>
        public string _NickName;
        /// <summary>对方的种类</summary>
        public FriendsType _FriendType;
        /// <summary>发送方式</summary>
        public SendType _SendType;
        /// <summary>会话的消息和 IM 会话对象</summary>
        public MessageBase _MessageInstance;

        public ChattingSessionBase()
        {
            // Created here, so every session, a derived ChattingSession included, starts with a
            // non-null message object.
            _MessageInstance = new MessageBase();
        }

        /// <summary>
        /// 会话标题（同 _NickName）。
        /// </summary>
        public string m_sNickName
        {
            get { return _NickName; }
            set { _NickName = value; }
        }
    }
}
