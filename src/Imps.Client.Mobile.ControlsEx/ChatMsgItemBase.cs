/*
 * Abstract base for chat entries that holds the time, the message text (with null stored as empty)
 * and the owning ChatListBox. TimeText reads the owner's ShowTime each time it is used, so
 * changing the flag changes subclasses' ToString output without rebuilding the items.
 */
using System;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 聊天面板中的一条消息：种类、时间和内容；所在列表 ShowTime 时带时间
    /// </summary>
    public abstract class ChatMsgItemBase
    {
        /// <summary>种类</summary>
        public ChatMsgItemType m_ItemStatusType;

        protected DateTime _time;
        protected string _msg;
        protected ChatListBox _owner;

        protected ChatMsgItemBase(DateTime time, string msg, ChatListBox owner)
        {
            this._time = time;
            this._msg = msg == null ? string.Empty : msg;
            this._owner = owner;
        }

        /// <summary>时间（所在列表不显示时间时为空）</summary>
        protected string TimeText
        {
            // Formatted with a leading space and a 24-hour clock, e.g. 14:05:09 gives " 14:05:09".
            // With no owner, or ShowTime off, the result is empty.
            get { return this._owner != null && this._owner.ShowTime ? " " + this._time.ToString("HH:mm:ss") : string.Empty; }
        }
    }
}
