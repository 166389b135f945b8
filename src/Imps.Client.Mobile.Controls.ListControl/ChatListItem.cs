/*
 * One ChatList row: it holds the chat object, the name, the icon and the unread count. Contact and
 * the overridden ChatingInfo read the same field, so whatever is set through Contact is what
 * ChatingInfo returns.
 */
using System;
using System.Drawing;

namespace Imps.Client.Mobile.Controls.ListControl
{
    /// <summary>
    /// 会话列表的一行：会话图标、名字和未读消息数
    /// </summary>
    public class ChatListItem : Imps.Client.Mobile.ControlsEx.MyChatingListBoxItem
    {
        #region Fields
        /// <summary>
        /// Backing field for both Contact and ChatingInfo.
        /// </summary>
        private object _contact;
        private string _text = string.Empty;
        private Image _prefixImage;
        private int _unreadCount;
        #endregion

        public ChatListItem()
        {
        }

        #region Properties
        /// <summary>
        /// 会话（ChattingSession）
        /// </summary>
        public object Contact
        {
            get { return this._contact; }
            set { this._contact = value; }
        }

        /// <summary>
        /// 会话（同 Contact）
        /// </summary>
        public override object ChatingInfo
        {
            // Read-only here; the value comes from setting Contact.
            get { return this._contact; }
        }

        /// <summary>
        /// 昵称或多人会话的名字
        /// </summary>
        public string Text
        {
            get { return this._text; }
            set { this._text = value; }
        }

        /// <summary>
        /// 会话图标
        /// </summary>
        public Image PrefixImage
        {
            get { return this._prefixImage; }
            set { this._prefixImage = value; }
        }

        /// <summary>
        /// 未读消息数，大于 0 时画在行尾
        /// </summary>
        public int UnreadCount
        {
            get { return this._unreadCount; }
            // Negative values are clamped to 0, so ChatList draws no count for them.
            set { this._unreadCount = value < 0 ? 0 : value; }
        }
        #endregion
    }
}
