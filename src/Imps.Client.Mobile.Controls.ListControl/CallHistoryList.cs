/*
 * Owner-drawn call history list. Each row is two font lines tall and shows an icon, the name or
 * number on the first line, and the time and duration on the second. The base list calls
 * MeasureItem for row height, IsSelectable to decide which rows can take the selection, and
 * DrawItem to paint each row. Rows flagged IsEmptyHistory are a centred grey placeholder with no
 * background, and they cannot be selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Controls.ListControl
{
    /// <summary>
    /// 通话记录列表：每行图标、姓名或号码，第二行时间和时长
    /// </summary>
    public class CallHistoryList : OwnerDrawListBox
    {
        public CallHistoryList()
        {
        }

        protected override int MeasureItem(Graphics g, int index, int width)
        {
            // Two text lines plus 3 pixels of padding above and below: with a 14-pixel font a row
            // is 14 * 2 + 6 = 34 pixels.
            return this.Font.Height * 2 + 6;
        }

        protected override bool IsSelectable(int index)
        {
            CallHistoryListItem item = this.ListControlItems[index] as CallHistoryListItem;
            // Items that are not CallHistoryListItem cannot be selected, and neither can the
            // placeholder row.
            return item != null && !item.IsEmptyHistory;
        }

        protected override void DrawItem(Graphics g, int index, Rectangle bounds, bool selected)
        {
            CallHistoryListItem item = this.ListControlItems[index] as CallHistoryListItem;
            if (item == null)
                return;
            if (item.IsEmptyHistory)
            {
                // Null text is measured and drawn as an empty string, so the placeholder never
                // passes null to MeasureString.
                string tip = item.Text == null ? string.Empty : item.Text;
                SizeF size = g.MeasureString(tip, this.Font);
                using (Brush tipBrush = new SolidBrush(Color.Gray))
                {
                    g.DrawString(tip, this.Font, tipBrush, bounds.X + (bounds.Width - size.Width) / 2, bounds.Y + (bounds.Height - size.Height) / 2);
                }
                return;
            }
            this.DrawItemBackground(g, bounds, selected);
            int icon = this.Font.Height;
            DrawIcon(g, item.PrefixImage, new Rectangle(bounds.X + 2, bounds.Y + 3, icon, icon));
            using (Brush brush = new SolidBrush(selected ? Color.White : this.ForeColor))
            using (Brush second = new SolidBrush(selected ? Color.White : Color.Gray))
            {
                int x = bounds.X + icon + 6;
                RectangleF line1 = new RectangleF(x, bounds.Y + 3, bounds.Right - x, this.Font.Height);
                g.DrawString(item.Text, this.Font, brush, line1);
                // Time and duration are joined by two spaces on the second line, grey normally and
                // white when selected.
                string time = item.DateTime + "  " + item.DueTime;
                RectangleF line2 = new RectangleF(x, bounds.Y + 3 + this.Font.Height, bounds.Right - x, this.Font.Height);
                g.DrawString(time, this.Font, second, line2);
            }
        }
    }
}
