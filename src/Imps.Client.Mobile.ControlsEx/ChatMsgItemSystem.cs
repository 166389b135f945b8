/*
 * System notice chat entry with no sender. Its text is a fixed tag, the optional time and the
 * message.
 */
using System;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 聊天面板中的系统提示
    /// </summary>
    public class ChatMsgItemSystem : ChatMsgItemBase
    {
        public ChatMsgItemSystem(DateTime time, string msg, ChatListBox owner)
            : base(time, msg, owner)
        {
        }

        public override string ToString()
        {
            return "[系统]" + this.TimeText + " " + this._msg;
        }
    }
}
