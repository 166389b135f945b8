/*
 * Form that keeps a strip at the top for a painted title and gives the rest of the client area to
 * one child control. SetControl swaps that child in, and LayoutControl places it just below the
 * strip. LayoutControl runs again whenever the strip's height can change (NeedPaint is set) or the
 * form is resized, so the child always starts at TitleHeight. OnPaint draws the strip only while
 * NeedPaint is true. OnLoad calls the OnLoadBegin hook for subclasses after the base load
 * handling.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// 带标题条的窗口：上面画标题，下面一个铺满的控件（SetControl）
    /// </summary>
    public class FormWithTitle : Form
    {
        #region Fields
        /// <summary>
        /// These two fields are assigned here only by CreateDefaultMenu, so they stay null until it
        /// has been called.
        /// </summary>
        protected MenuItem menuItemLeft;
        protected MenuItem menuItemRight;

        private string _title;
        private bool _needPaint = true;
        private Control _control;
        #endregion

        public FormWithTitle(string title)
        {
            // A null title is stored as empty, so the form text and OnPaint's DrawString always
            // get a string.
            this._title = title == null ? string.Empty : title;
            this.Text = this._title;
            this.BackColor = Color.White;
            // ResizeRedraw repaints the whole form on every resize, so the title strip's width
            // follows the new client width.
            this.SetStyle(ControlStyles.ResizeRedraw, true);
        }

        #region Properties
        /// <summary>是否画标题条</summary>
        public bool NeedPaint
        {
            get { return this._needPaint; }
            set
            {
                this._needPaint = value;
                // Layout runs before the repaint. Turning the strip off moves the child up to top
                // 0 and gives it the freed height.
                this.LayoutControl();
                this.Invalidate();
            }
        }

        private int TitleHeight
        {
            // The strip is the font height plus 8 pixels of padding, e.g. a 16-pixel font gives
            // 24. It is 0 when no strip is drawn, so the child then fills the whole client area.
            get { return this._needPaint ? this.Font.Height + 8 : 0; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// 放入标题下面的控件，随窗口大小调整
        /// </summary>
        public void SetControl(Control control)
        {
            // The previous child is removed before the new one is added, so only one child is
            // managed at a time. Passing null just removes the current one.
            if (this._control != null)
                this.Controls.Remove(this._control);
            this._control = control;
            if (control != null)
            {
                this.Controls.Add(control);
                this.LayoutControl();
                control.Focus();
            }
        }

        /// <summary>
        /// 左右两个软键菜单
        /// </summary>
        public void CreateDefaultMenu(string left, string right)
        {
            MainMenu menu = new MainMenu();
            this.menuItemLeft = new MenuItem();
            this.menuItemLeft.Text = left;
            this.menuItemRight = new MenuItem();
            this.menuItemRight.Text = right;
            menu.MenuItems.Add(this.menuItemLeft);
            menu.MenuItems.Add(this.menuItemRight);
            this.Menu = menu;
        }

        /// <summary>
        /// 窗口载入时调用
        /// </summary>
        protected virtual void OnLoadBegin()
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.OnLoadBegin();
        }

        private void LayoutControl()
        {
            if (this._control == null)
                return;
            int top = this.TitleHeight;
            // The height is clamped to at least 1, e.g. a 20-pixel-high client under a 24-pixel
            // strip gives 1 instead of -4.
            this._control.Bounds = new Rectangle(0, top, this.ClientSize.Width, Math.Max(1, this.ClientSize.Height - top));
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.LayoutControl();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!this._needPaint)
                return;
            using (Brush back = new SolidBrush(Color.FromArgb(0, 102, 204)))
            {
                e.Graphics.FillRectangle(back, 0, 0, this.ClientSize.Width, this.TitleHeight);
            }
            // The title is drawn at 4,4 inside the strip, in white over the filled background.
            e.Graphics.DrawString(this._title, this.Font, Brushes.White, 4, 4);
        }
        #endregion
    }
}
