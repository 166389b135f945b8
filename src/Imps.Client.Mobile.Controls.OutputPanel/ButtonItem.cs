/*
 * One toolbar button of an OutputPanel. The panel sets Owner and calls PerformClick. Changing
 * Image or Enabled invalidates the owner so the button is redrawn. Click receives, as its sender,
 * the panel that was passed to PerformClick.
 */
using System;
using System.Drawing;

namespace Imps.Client.Mobile.Controls.OutputPanel
{
    /// <summary>
    /// 聊天工具条上的一个图标按钮。Click 的 sender 是所在的 OutputPanel。
    /// </summary>
    public class ButtonItem
    {
        #region Fields
        private string _text = string.Empty;
        private int _id;
        private Image _image;
        /// <summary>
        /// Buttons start enabled.
        /// </summary>
        private bool _enabled = true;
        private OutputPanel _owner;
        #endregion

        /// <summary>
        /// 点击按钮（sender 为 OutputPanel）
        /// </summary>
        public event EventHandler Click;

        public ButtonItem()
        {
        }

        #region Properties
        /// <summary>按钮的说明文字（选中时显示在状态行）</summary>
        public string Text
        {
            get { return this._text; }
            // Null is stored as empty, so readers never get null.
            set { this._text = value == null ? string.Empty : value; }
        }

        /// <summary>按钮编号：0 表情，1 文件，2 拍照，3 直拨，4 语音邀请，5 邀请多人，6 语音消息</summary>
        public int Id
        {
            get { return this._id; }
            set { this._id = value; }
        }

        public Image Image
        {
            get { return this._image; }
            set
            {
                this._image = value;
                // Repaints through the owner only; a button not yet added to a panel just stores
                // the image.
                this.Repaint();
            }
        }

        /// <summary>不可用的按钮照样画出，但点击无效</summary>
        public bool Enabled
        {
            get { return this._enabled; }
            set
            {
                this._enabled = value;
                this.Repaint();
            }
        }

        /// <summary>
        /// Null until a panel adopts the button; while it is null, Repaint does nothing.
        /// </summary>
        internal OutputPanel Owner
        {
            get { return this._owner; }
            set { this._owner = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// 按下按钮：可用时触发 Click，sender 为 panel
        /// </summary>
        internal void PerformClick(OutputPanel panel)
        {
            // Disabled buttons, and buttons with no handlers, ignore the press.
            if (this._enabled && this.Click != null)
                this.Click(panel, EventArgs.Empty);
        }

        private void Repaint()
        {
            if (this._owner != null)
                this._owner.Invalidate();
        }
        #endregion
    }
}
