/*
 * One chat message whose kind field drives two derived properties: whether the user sent it, and
 * how the chat panel shows it. _Time defaults to the local time at construction.
 */
using System;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 一条消息。
    /// </summary>
    public class MessageItemBase
    {
        /// <summary>发送者的名字</summary>
        public string _FromNickName;
        /// <summary>接收者的名字</summary>
        public string _ToNickName;
        /// <summary>内容</summary>
        public string _MessageContent;
        /// <summary>对方的 URI</summary>
        public string _Uri;
        /// <summary>时间</summary>
        public DateTime _Time = DateTime.Now;
        /// <summary>种类</summary>
        public MessageType _MessageType;
        /// <summary>已读</summary>
        public bool _IsReadedMessage;

        public MessageItemBase()
        {
        }

        /// <summary>自己发的消息</summary>
        public bool m_bSelf
        {
            // Only Common (0) counts as self-sent. A sent file or voice clip (File or VoiceClip)
            // therefore returns false here.
            get { return this._MessageType == MessageType.Common; }
        }

        /// <summary>在聊天面板（ChatPanel）中的种类</summary>
        public ChatMsgItemType m_MsgItemType
        {
            get
            {
                // ReceivedFile equals File and ReceivedVoiceClip equals VoiceAttachment, so
                // received items map the same way as the cases listed. Voice (8) and every
                // unlisted value fall to NORMAL_TYPE.
                switch (this._MessageType)
                {
                    case MessageType.SystemTip:
                    case MessageType.SystemMessage:
                        return ChatMsgItemType.SYSTEM_TYPE;
                    case MessageType.File:
                        return ChatMsgItemType.NORMAL_FILE_MESSAGE_NEW_TYPE;
                    case MessageType.VoiceClip:
                    case MessageType.VoiceAttachment:
                        return ChatMsgItemType.NORMAL_VOICECLIP_MESSAGE_NEW_TYPE;
                    default:
                        return ChatMsgItemType.NORMAL_TYPE;
                }
            }
        }
    }
}
