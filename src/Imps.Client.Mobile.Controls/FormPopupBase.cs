/*
 * A form that shows a centered white PopupPanel with a blue caption bar over a grey background.
 * The panel's height is the caption height plus PanelBodyHeight. ResizePanel recomputes the
 * panel's bounds whenever the form resizes or that height changes. Subclasses put controls inside
 * m_panel, using BodyRect for the area below the caption, and can call CreateDefaultMenu for two
 * soft-key menu items.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using fg;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// 弹出框式窗口：在屏幕中间画一个带标题的框（m_panel），内容放在框的 BodyRect 里
    /// </summary>
    public class FormPopupBase : Form
    {
        #region Fields
        protected MenuItem menuItemLeft;
        protected MenuItem menuItemRight;

        /// <summary>弹出框</summary>
        protected PopupPanel m_panel;

        /// <summary>
        /// Body height in pixels below the caption; 80 by default.
        /// </summary>
        private int _panelBodyHeight = 80;
        #endregion

        public FormPopupBase()
        {
            this.BackColor = Color.FromArgb(200, 200, 200);
            this.m_panel = new PopupPanel();
            this.Controls.Add(this.m_panel);
            // Positions the panel for the current client size at once, without waiting for a
            // resize event.
            this.ResizePanel();
        }

        /// <summary>框体（标题下面部分）的高度</summary>
        public int PanelBodyHeight
        {
            get { return this._panelBodyHeight; }
            set
            {
                this._panelBodyHeight = value;
                this.ResizePanel();
            }
        }

        /// <summary>左右两个软键菜单</summary>
        protected void CreateDefaultMenu(string left, string right)
        {
            MainMenu menu = new MainMenu();
            this.menuItemLeft = new MenuItem();
            this.menuItemLeft.Text = left;
            this.menuItemRight = new MenuItem();
            this.menuItemRight.Text = right;
            menu.MenuItems.Add(this.menuItemLeft);
            menu.MenuItems.Add(this.menuItemRight);
            // Replaces any menu already set; menuItemLeft and menuItemRight stay null until this
            // runs.
            this.Menu = menu;
        }

        /// <summary>把弹出框放到窗口中间</summary>
        protected void ResizePanel()
        {
            // OnResize can reach this before the constructor has assigned m_panel.
            if (this.m_panel == null)
                return;
            int width = Math.Max(1, this.ClientSize.Width - 16);
            int height = this.m_panel.CaptionHeight + this._panelBodyHeight;
            // 8-pixel side margins, vertically centered, with Y clamped to 0 when the panel is
            // taller than the form. Example: with a 240x268 client and font height 12, the caption
            // is 20 and the height 100, giving bounds (8, 84, 224, 100).
            this.m_panel.Bounds = new Rectangle(8, Math.Max(0, (this.ClientSize.Height - height) / 2), width, height);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.ResizePanel();
        }

        /// <summary>
        /// 带标题条的弹出框
        /// </summary>
        public class PopupPanel : Panel
        {
            private string _caption = string.Empty;

            public PopupPanel()
            {
                // ResizeRedraw repaints the whole panel on size changes, so the caption bar and
                // border follow the new size.
                this.SetStyle(ControlStyles.ResizeRedraw, true);
                this.BackColor = Color.White;
            }

            /// <summary>标题</summary>
            public string Caption
            {
                get { return this._caption; }
                set
                {
                    // Null becomes empty so OnPaint always has a string to draw; Invalidate shows
                    // the new caption.
                    this._caption = value == null ? string.Empty : value;
                    this.Invalidate();
                }
            }

            internal int CaptionHeight
            {
                // Font height plus 8 leaves 4 px above and below the caption text drawn at y = 4.
                get { return this.Font.Height + 8; }
            }

            /// <summary>标题下面的区域（框内坐标）</summary>
            public GdiRect BodyRect
            {
                // Height clamps to 0 when the panel is shorter than its caption.
                get { return GdiRect.FromXYWH(0, this.CaptionHeight, this.ClientSize.Width, Math.Max(0, this.ClientSize.Height - this.CaptionHeight)); }
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                using (Brush back = new SolidBrush(Color.FromArgb(0, 102, 204)))
                {
                    e.Graphics.FillRectangle(back, 0, 0, this.ClientSize.Width, this.CaptionHeight);
                }
                e.Graphics.DrawString(this._caption, this.Font, Brushes.White, 4, 4);
                // Width-1 and Height-1 keep the right and bottom border inside the client area.
                e.Graphics.DrawRectangle(Pens.DimGray, 0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1);
            }
        }
    }
}
