/*
 * Data for one InfoList row. InfoList draws Text, DateTime and PrefixImage; the id fields and
 * ImgUrl are only stored, for use by callers.
 */
using System;
using System.Drawing;

namespace Imps.Client.Mobile.Controls.ListControl
{
    /// <summary>
    /// 资讯目录或标题列表的一行
    /// </summary>
    public class InfoListItem
    {
        #region Fields
        /// <summary>
        /// Text and DateTime start empty; the ids and ImgUrl start null.
        /// </summary>
        private string _text = string.Empty;
        private string _pid;
        private string _pagePid;
        private string _sid;
        private string _imgUrl;
        /// <summary>
        /// InfoList skips drawing the time when this is null or empty, and the title then runs to
        /// the row end.
        /// </summary>
        private string _dateTime = string.Empty;
        private Image _prefixImage;
        #endregion

        public InfoListItem()
        {
        }

        #region Properties
        public string Text
        {
            get { return this._text; }
            set { this._text = value; }
        }

        /// <summary>所在目录的 id</summary>
        public string Pid
        {
            get { return this._pid; }
            set { this._pid = value; }
        }

        /// <summary>上一级目录的 id</summary>
        public string PagePid
        {
            get { return this._pagePid; }
            set { this._pagePid = value; }
        }

        /// <summary>条目 id</summary>
        public string Sid
        {
            get { return this._sid; }
            set { this._sid = value; }
        }

        /// <summary>图标地址</summary>
        public string ImgUrl
        {
            get { return this._imgUrl; }
            set { this._imgUrl = value; }
        }

        /// <summary>时间（右对齐画出）</summary>
        public string DateTime
        {
            get { return this._dateTime; }
            set { this._dateTime = value; }
        }

        public Image PrefixImage
        {
            get { return this._prefixImage; }
            set { this._prefixImage = value; }
        }
        #endregion
    }
}
