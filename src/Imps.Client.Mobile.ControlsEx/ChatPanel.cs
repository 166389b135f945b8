/*
 * Lays out a chat view as a title strip at the top, the message list below it, an optional row of
 * 16-pixel tool icons, and the text box at the bottom. The constructor creates the three child
 * controls, and LayoutChildren places them from the client size. Resizing and AddButton run that
 * layout again. AddButton also invalidates, so OnPaint redraws the icon row in the gap between the
 * list's bottom and the text box.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Imps.Client.Mobile.Controls.OutputPanel;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 聊天面板：标题（TitleTab）、消息列表（MsgListBox）、工具按钮行（ButtonItems）和输入框（MsgTextBox）
    /// </summary>
    public class ChatPanel : Panel
    {
        private ChatTitleTab _titleTab;
        private ChatListBox _msgListBox;
        private TextBox _msgTextBox;
        /// <summary>
        /// ButtonItem objects, drawn left to right in this order; adding through AddButton rather
        /// than through the exposed list is what triggers relayout and repaint.
        /// </summary>
        private ArrayList _buttonItems = new ArrayList();

        public ChatPanel()
        {
            this.BackColor = Color.White;
            // Setting Size here raises a resize before the children below exist, which is why
            // OnResize checks for null.
            this.Size = new Size(176, 180);
            this._titleTab = new ChatTitleTab();
            this._msgListBox = new ChatListBox();
            this._msgTextBox = new TextBox();
            this.Controls.Add(this._titleTab);
            this.Controls.Add(this._msgListBox);
            this.Controls.Add(this._msgTextBox);
            this.LayoutChildren();
        }

        #region Properties
        public ChatTitleTab TitleTab
        {
            get { return this._titleTab; }
        }

        public ChatListBox MsgListBox
        {
            get { return this._msgListBox; }
        }

        public TextBox MsgTextBox
        {
            get { return this._msgTextBox; }
        }

        /// <summary>消息前显示时间</summary>
        public bool ShowTime
        {
            get { return this._msgListBox.ShowTime; }
            set { this._msgListBox.ShowTime = value; }
        }

        /// <summary>工具按钮（ButtonItem）</summary>
        public ArrayList ButtonItems
        {
            get { return this._buttonItems; }
        }
        #endregion

        public void AddButton(ButtonItem item)
        {
            this._buttonItems.Add(item);
            this.LayoutChildren();
            this.Invalidate();
        }

        #region Layout and painting
        private int ButtonRowHeight
        {
            // The 20-pixel row is reserved only once a button exists, so a panel without buttons
            // gives that space to the list.
            get { return this._buttonItems.Count == 0 ? 0 : 20; }
        }

        private void LayoutChildren()
        {
            int width = this.ClientSize.Width;
            int titleHeight = this.Font.Height + 6;
            int textHeight = this._msgTextBox.PreferredHeight;
            this._titleTab.Bounds = new Rectangle(0, 0, width, titleHeight);
            // The text box sits at the bottom but never above the title. With a 180-high client, a
            // title of 19 and a text height of 20, it goes to y 160. If the client were shorter
            // than title plus text, it is pinned just under the title.
            this._msgTextBox.Bounds = new Rectangle(0, Math.Max(titleHeight, this.ClientSize.Height - textHeight), width, textHeight);
            // The list fills what is left between the title and the button row, at least 1 pixel
            // tall; continuing the example with one button, its height is 160 - 20 - 19 = 121.
            this._msgListBox.Bounds = new Rectangle(0, titleHeight, width, Math.Max(1, this._msgTextBox.Top - this.ButtonRowHeight - titleHeight));
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            // Skips layout for the resize raised in the constructor before the child controls are
            // created.
            if (this._msgTextBox != null)
                this.LayoutChildren();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int x = 2;
            // Icons start 2 pixels below the list, inside the band reserved by ButtonRowHeight;
            // each takes a 16x16 cell with a 20-pixel step.
            int y = this._msgListBox.Bottom + 2;
            foreach (ButtonItem item in this._buttonItems)
            {
                Rectangle bounds = new Rectangle(x, y, 16, 16);
                if (item.Image != null)
                    e.Graphics.DrawImage(item.Image, bounds);
                // A disabled button gets a light gray outline drawn over its cell.
                if (!item.Enabled)
                    e.Graphics.DrawRectangle(Pens.LightGray, bounds);
                x += 20;
            }
        }
        #endregion
    }
}
