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
    }
}
