/*
 * Represents one row of the voice invitation list: the caller's display text, session id and user,
 * the chosen option, and the invitation data. Once the other side cancels or the invitation times
 * out, the row counts as closed and its choice is frozen. Null strings are stored as empty
 * strings, so readers never get null from Text, Sid or User.
 */
using System;

namespace Imps.Client.Mobile.Controls.ListBoxEx
{
    /// <summary>
    /// 语音邀请列表的一行：邀请人和“接受/拒绝”选择
    /// </summary>
    public class ListItem
    {
        #region Fields
        private string _text;
        private string _sid = string.Empty;
        private string _user = string.Empty;
        /// <summary>
        /// A new row starts as 1, accept.
        /// </summary>
        private int _selectedOptionIndex = 1;
        private object _tag;
        private bool _canceled;
        private bool _isTimeout;
        #endregion

        public ListItem(string text)
        {
            // Text is fixed at construction; null becomes empty.
            this._text = text == null ? string.Empty : text;
        }

        #region Properties
        public string Text
        {
            get { return this._text; }
        }

        public string Sid
        {
            get { return this._sid; }
            set { this._sid = value == null ? string.Empty : value; }
        }

        public string User
        {
            get { return this._user; }
            set { this._user = value == null ? string.Empty : value; }
        }

        /// <summary>1 = 接受，2 = 拒绝；已取消或超时的行不能再改</summary>
        public int SelectedOptionIndex
        {
            get { return this._selectedOptionIndex; }
            set
            {
                // Changes to a closed row are silently ignored, so a late click cannot alter its
                // answer.
                if (this.IsClosed)
                    return;
                // Any value other than 1 or 2 is ignored, which keeps the index within the two
                // options.
                if (value == 1 || value == 2)
                    this._selectedOptionIndex = value;
            }
        }

        /// <summary>邀请数据（IVRInvitedData）</summary>
        public object Tag
        {
            get { return this._tag; }
            set { this._tag = value; }
        }

        /// <summary>对方取消了邀请</summary>
        public bool Canceled
        {
            get { return this._canceled; }
            // The setter also accepts false, and clearing both flags reopens the row for changes.
            set { this._canceled = value; }
        }

        /// <summary>邀请已超时</summary>
        public bool IsTimeout
        {
            get { return this._isTimeout; }
            set { this._isTimeout = value; }
        }

        /// <summary>已取消或超时</summary>
        internal bool IsClosed
        {
            // This is true when either flag is set; SelectedOptionIndex uses it to freeze the
            // choice.
            get { return this._canceled || this._isTimeout; }
        }
        #endregion
    }
}
