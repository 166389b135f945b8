/*
 * Owner-drawn one-line list of open chats: an icon, the name, and an unread count in brackets at
 * the right end. The count is measured and drawn first, and the name's rectangle then ends where
 * the count begins, so the two never overlap.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Controls.ListControl
{
    /// <summary>
    /// 会话页的列表：每个打开的会话一行
    /// </summary>
    public class ChatList : OwnerDrawListBox
    {
        public ChatList()
        {
        }

        protected override int MeasureItem(Graphics g, int index, int width)
        {
            // One text line with 5 pixels of padding above and below.
            return this.Font.Height + 10;
        }

        protected override void DrawItem(Graphics g, int index, Rectangle bounds, bool selected)
        {
            ChatListItem item = this.ListControlItems[index] as ChatListItem;
            if (item == null)
                return;
            this.DrawItemBackground(g, bounds, selected);
            int icon = this.Font.Height;
            // The icon is a font-height square, centred vertically and 2 pixels in from the left.
            DrawIcon(g, item.PrefixImage, new Rectangle(bounds.X + 2, bounds.Y + (bounds.Height - icon) / 2, icon, icon));
            int right = bounds.Right - 2;
            using (Brush brush = new SolidBrush(selected ? Color.White : this.ForeColor))
            {
                if (item.UnreadCount > 0)
                {
                    // Only counts above 0 are shown: 3 becomes "(3)", and the right edge moves
                    // left by its measured width.
                    string count = "(" + item.UnreadCount.ToString() + ")";
                    SizeF size = g.MeasureString(count, this.Font);
                    right -= (int)size.Width;
                    using (Brush countBrush = new SolidBrush(selected ? Color.White : Color.OrangeRed))
                    {
                        g.DrawString(count, this.Font, countBrush, right, bounds.Y + (bounds.Height - size.Height) / 2);
                    }
                }
                int x = bounds.X + icon + 6;
                // Math.Max keeps the width at least 1 when a wide count leaves no room for the
                // name.
                RectangleF textRect = new RectangleF(x, bounds.Y + (bounds.Height - this.Font.Height) / 2, Math.Max(1, right - x), this.Font.Height);
                g.DrawString(item.Text, this.Font, brush, textRect);
            }
        }
    }
}
