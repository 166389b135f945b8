/*
 * Plain data for one CallHistoryList row, read when the list measures and draws. Text, DateTime,
 * DueTime and PrefixImage are drawn, PhoneNumber and tag are only stored here, and IsEmptyHistory
 * turns the row into the placeholder.
 */
using System;
using System.Drawing;

namespace Imps.Client.Mobile.Controls.ListControl
{
    /// <summary>
    /// 通话记录的一行
    /// </summary>
    public class CallHistoryListItem
    {
        #region Fields
        /// <summary>
        /// The string fields start empty rather than null, but the setters store whatever they are
        /// given, null included.
        /// </summary>
        private string _text = string.Empty;
        private string _dateTime = string.Empty;
        private string _dueTime = string.Empty;
        private string _phoneNumber = string.Empty;
        /// <summary>
        /// Null unless set; CallHistoryList hands it to DrawIcon as it stands.
        /// </summary>
        private Image _prefixImage;
        /// <summary>
        /// Only stored and returned; nothing in this class or the list reads it.
        /// </summary>
        private object _tag;
        /// <summary>
        /// False by default, so a new item is a normal, selectable two-line row.
        /// </summary>
        private bool _isEmptyHistory;
        #endregion

        public CallHistoryListItem()
        {
        }

        #region Properties
        /// <summary>姓名或号码</summary>
        public string Text
        {
            get { return this._text; }
            set { this._text = value; }
        }

        /// <summary>通话时间</summary>
        public string DateTime
        {
            get { return this._dateTime; }
            set { this._dateTime = value; }
        }

        /// <summary>通话时长</summary>
        public string DueTime
        {
            get { return this._dueTime; }
            set { this._dueTime = value; }
        }

        public string PhoneNumber
        {
            get { return this._phoneNumber; }
            set { this._phoneNumber = value; }
        }

        /// <summary>呼入/呼出/未接图标</summary>
        public Image PrefixImage
        {
            get { return this._prefixImage; }
            set { this._prefixImage = value; }
        }

        /// <summary>对应的 CallLogEntry</summary>
        public object tag
        {
            get { return this._tag; }
            set { this._tag = value; }
        }

        /// <summary>没有记录时的提示行：文字居中，不能选中</summary>
        public bool IsEmptyHistory
        {
            get { return this._isEmptyHistory; }
            set { this._isEmptyHistory = value; }
        }
        #endregion
    }
}
