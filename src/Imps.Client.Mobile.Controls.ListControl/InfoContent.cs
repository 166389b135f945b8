/*
 * Read-only article body drawn as an owner-drawn list. Each InfoContentItem is either a wrapped
 * text paragraph or an image. MeasureItem and DrawItem use the same wrapping width (width - 6) and
 * the same GetImageSize, so measured heights match what is drawn. No row can be selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Controls.ListControl
{
    /// <summary>
    /// 资讯正文：段落自动换行，图片按 ImageSize 画出；上下键滚动。
    /// </summary>
    public class InfoContent : OwnerDrawListBox
    {
        public InfoContent()
        {
        }

        /// <summary>
        /// 置为 true 时下次绘制重新测量所有段落
        /// </summary>
        public bool bNeedReLayout
        {
            get { return this.NeedLayout; }
            set
            {
                // Setting true also invalidates the control so the next paint re-measures; setting
                // false only clears the flag.
                this.NeedLayout = value;
                if (value)
                    this.Invalidate();
            }
        }

        protected override bool IsSelectable(int index)
        {
            return false;
        }

        /// <summary>
        /// ImageSize is used if both its sides are positive; otherwise the image's own size, or a
        /// width/2 by width/3 box when there is no image. Anything wider than width - 4 is scaled
        /// down with its aspect kept: 300x200 in a 204-pixel row becomes 200x133.
        /// </summary>
        private Size GetImageSize(InfoContentItem item, int width)
        {
            Size size = item.ImageSize;
            if (size.Width <= 0 || size.Height <= 0)
            {
                if (item.Image != null)
                    size = item.Image.Size;
                else
                    size = new Size(width / 2, width / 3);
            }
            if (size.Width > width - 4)
            {
                // The Math.Max calls guard against dividing by a zero width and against a height
                // that rounds to 0.
                size = new Size(width - 4, Math.Max(1, size.Height * (width - 4) / Math.Max(1, size.Width)));
            }
            return size;
        }

        protected override int MeasureItem(Graphics g, int index, int width)
        {
            InfoContentItem item = this.ListControlItems[index] as InfoContentItem;
            // Rows that are not InfoContentItem get a height of 1 pixel.
            if (item == null)
                return 1;
            if (item.IsImage)
                return this.GetImageSize(item, width).Height + 6;
            string text = Common.FormatMultiLineString(g, item.Text, width - 6, this.Font);
            SizeF size = g.MeasureString(text, this.Font);
            // Rounded up so the last wrapped line is not clipped, plus 2 pixels above and below.
            return (int)Math.Ceiling(size.Height) + 4;
        }

        protected override void DrawItem(Graphics g, int index, Rectangle bounds, bool selected)
        {
            InfoContentItem item = this.ListControlItems[index] as InfoContentItem;
            if (item == null)
                return;
            if (item.IsImage)
            {
                Size size = this.GetImageSize(item, bounds.Width);
                // Horizontally centred and 3 pixels below the row top, matching the +6 added in
                // MeasureItem.
                Rectangle rect = new Rectangle(bounds.X + (bounds.Width - size.Width) / 2, bounds.Y + 3, size.Width, size.Height);
                DrawIcon(g, item.Image, rect);
                return;
            }
            // Wrapped with the same width as in MeasureItem, so the line breaks match the measured
            // height.
            string text = Common.FormatMultiLineString(g, item.Text, bounds.Width - 6, this.Font);
            using (Brush brush = new SolidBrush(this.ForeColor))
            {
                g.DrawString(text, this.Font, brush, bounds.X + 3, bounds.Y + 2);
            }
        }
    }
}
