/*
 * Draws call-log rows for a list box base class. Each row shows a name, or the number when no name
 * is set, above the call start time, with a light grey line under it. The row height fits those
 * two text lines plus margins, and an empty list shows grey placeholder text instead.
 */
using System;
using System.Drawing;
using Imps.Client.Mobile.Api.PhoneLog;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// 通话记录列表：每行姓名或号码和通话时间
    /// </summary>
    public class CallListBox : Imps.Client.Mobile.ControlsEx.MyListBoxBase
    {
        public CallListBox()
        {
        }

        #region Painting
        protected override int RowHeight
        {
            // Two text lines plus 6 pixels of margin; with a font height of 12 this gives 30.
            get { return this.Font.Height * 2 + 6; }
        }

        protected override void DrawEmpty(System.Drawing.Graphics g)
        {
            g.DrawString("没有通话记录", this.Font, Brushes.Gray, 4, 4);
        }

        protected override void DrawRow(Graphics g, int row, Rectangle bounds, bool selected)
        {
            // Items must be CallListBoxItem; any other type makes this cast throw
            // InvalidCastException.
            CallListBoxItem item = (CallListBoxItem)this.GetItem(row);
            CallLogEntry entry = item.CallLogEntry;
            // A row with no entry stays blank, without the separator line.
            if (entry == null)
                return;
            int line = this.Font.Height;
            // A null or empty Name falls back to Number.
            string name = entry.Name != null && entry.Name.Length > 0 ? entry.Name : entry.Number;
            this.DrawRowText(g, name, new Rectangle(bounds.X + 4, bounds.Y + 2, bounds.Width - 8, line + 2), selected, this.ForeColor);
            // The second line starts at line+4: a 2 px top margin plus the first line's line+2
            // height. With font height 12 it spans Y+16 to Y+30, the row's bottom.
            this.DrawRowText(g, entry.StartTime.ToString(), new Rectangle(bounds.X + 4, bounds.Y + line + 4, bounds.Width - 8, line + 2), selected, Color.Gray);
            // Drawn at Bottom-1 so the separator stays inside the row bounds.
            g.DrawLine(Pens.LightGray, bounds.Left, bounds.Bottom - 1, bounds.Right, bounds.Bottom - 1);
        }
        #endregion
    }
}
