/*
 * Ordinary chat message that adds a sender name and a flag for the user's own messages. ToString
 * gives the name, the optional time, a colon and the message, e.g. "name 14:05:09: text".
 */
using System;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 聊天面板中的一条消息：发送者、时间和内容
    /// </summary>
    public class ChatMsgItemNormal : ChatMsgItemBase
    {
        protected string _name;

        /// <summary>自己发的</summary>
        public bool m_bSelf;

        public ChatMsgItemNormal(string name, DateTime time, string msg, bool bSelf, ChatListBox owner)
            : base(time, msg, owner)
        {
            this._name = name;
            this.m_bSelf = bSelf;
        }

        public override string ToString()
        {
            return this._name + this.TimeText + ": " + this._msg;
        }
    }
}
