/*
 * Owner-drawn one-line list for article catalogues and titles, showing an icon, the title and a
 * grey time at the right. While Loading is true, the whole control is painted as a centred loading
 * message instead of the rows. StartY exposes the base list's pixel scroll offset.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Controls.ListControl
{
    /// <summary>
    /// 资讯目录/标题列表。Loading 为 true 时画“正在加载”提示。
    /// </summary>
    public class InfoList : OwnerDrawListBox
    {
        private bool _loading;

        public InfoList()
        {
        }

        #region Properties
        /// <summary>
        /// 正在加载
        /// </summary>
        public bool Loading
        {
            get { return this._loading; }
            set
            {
                this._loading = value;
                // Every change invalidates, so the loading message appears or disappears at once.
                this.Invalidate();
            }
        }

        /// <summary>
        /// 滚动位置（像素）
        /// </summary>
        public int StartY
        {
            get { return this.ScrollY; }
            // Writes straight through to ScrollY; this class does no range check of its own.
            set { this.ScrollY = value; }
        }
        #endregion

        protected override int MeasureItem(Graphics g, int index, int width)
        {
            return this.Font.Height + 10;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Clears the background and returns before base painting, so no rows are drawn while
            // loading.
            if (this._loading)
            {
                e.Graphics.Clear(this.BackColor);
                string tip = "正在加载...";
                SizeF size = e.Graphics.MeasureString(tip, this.Font);
                e.Graphics.DrawString(tip, this.Font, Brushes.Gray, (this.Width - size.Width) / 2, (this.Height - size.Height) / 2);
                return;
            }
            base.OnPaint(e);
        }

        protected override void DrawItem(Graphics g, int index, Rectangle bounds, bool selected)
        {
            InfoListItem item = this.ListControlItems[index] as InfoListItem;
            if (item == null)
                return;
            this.DrawItemBackground(g, bounds, selected);
            int icon = this.Font.Height;
            DrawIcon(g, item.PrefixImage, new Rectangle(bounds.X + 2, bounds.Y + (bounds.Height - icon) / 2, icon, icon));
            int right = bounds.Right - 2;
            using (Brush brush = new SolidBrush(selected ? Color.White : this.ForeColor))
            using (Brush timeBrush = new SolidBrush(selected ? Color.White : Color.Gray))
            {
                // A null or empty time takes no space; otherwise it is measured and the title's
                // right edge moves left by its width.
                if (item.DateTime != null && item.DateTime.Length > 0)
                {
                    SizeF size = g.MeasureString(item.DateTime, this.Font);
                    right -= (int)size.Width;
                    g.DrawString(item.DateTime, this.Font, timeBrush, right, bounds.Y + (bounds.Height - size.Height) / 2);
                }
                int x = bounds.X + icon + 6;
                // The extra 2 pixels keep a gap between title and time; Math.Max keeps the width
                // at least 1.
                RectangleF textRect = new RectangleF(x, bounds.Y + (bounds.Height - this.Font.Height) / 2, Math.Max(1, right - x - 2), this.Font.Height);
                g.DrawString(item.Text, this.Font, brush, textRect);
            }
        }
    }
}
