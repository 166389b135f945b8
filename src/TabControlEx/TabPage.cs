/*
 * A white panel that holds one page of a tab control. Its properties store what the owning control
 * draws in the page header: the page type, two tip texts, a contact, a second portrait and an
 * SMS-status flag. Every setter stores the value, then invalidates the parent control so the
 * header is redrawn on the next paint. A page with no parent just keeps the value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Imps.Client.Mobile.Utility;

namespace TabControlEx
{
    /// <summary>
    /// 选项卡页面：一个普通的容器，第一个子控件是页面的列表或树。
    /// 提示文字由所属的 TabControl 画在页头。
    /// </summary>
    public class TabPage : Panel
    {
        #region Fields
        private TabPageType _tabPageType = TabPageType.None;
        private string _tipText = string.Empty;
        private string _tipText2 = string.Empty;
        private Contact _contact;
        private Image _secondPortrait;
        private bool _smsStatus;
        #endregion

        #region Constructor
        public TabPage()
        {
            this.BackColor = Color.White;
        }
        #endregion

        #region Properties
        /// <summary>
        /// 页面类型
        /// </summary>
        public TabPageType TabPageType
        {
            get { return this._tabPageType; }
            set
            {
                this._tabPageType = value;
                this.RepaintOwner();
            }
        }

        /// <summary>
        /// 页头提示文字（昵称、资讯、群名）
        /// </summary>
        public string TipText
        {
            get { return this._tipText; }
            set
            {
                // Null becomes an empty string, so the code drawing the header can use the text
                // without a null check.
                this._tipText = value == null ? string.Empty : value;
                this.RepaintOwner();
            }
        }

        /// <summary>
        /// 页头第二段提示文字（如页码 "(1/3)"）
        /// </summary>
        public string TipText2
        {
            get { return this._tipText2; }
            set
            {
                this._tipText2 = value == null ? string.Empty : value;
                this.RepaintOwner();
            }
        }

        /// <summary>
        /// 页头显示的联系人（头像和状态）
        /// </summary>
        public Contact contact
        {
            get { return this._contact; }
            set
            {
                // Contact and SecondPortrait keep the reference as given, and null is stored as
                // is.
                this._contact = value;
                this.RepaintOwner();
            }
        }

        /// <summary>
        /// 页头显示的第二个头像
        /// </summary>
        public Image SecondPortrait
        {
            get { return this._secondPortrait; }
            set
            {
                this._secondPortrait = value;
                this.RepaintOwner();
            }
        }

        /// <summary>
        /// 页头是否注明联系人的短信在线状态（联系人页为 true，离线临时模式下建的页为 false）：
        /// 联系人（自己）状态为短信在线时名字后画“(短信)”
        /// </summary>
        public bool SmsStatus
        {
            get { return this._smsStatus; }
            set
            {
                this._smsStatus = value;
                this.RepaintOwner();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// 通知所属的选项卡控件重画页头
        /// </summary>
        private void RepaintOwner()
        {
            // The whole parent is invalidated, not just this panel, because the header is drawn by
            // the owning control. Before the page is added to a control, Parent is null and
            // nothing is redrawn.
            if (this.Parent != null)
            {
                this.Parent.Invalidate();
            }
        }
        #endregion
    }
}
