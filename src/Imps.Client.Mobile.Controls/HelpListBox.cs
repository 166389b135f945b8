/*
 * List of help topics built on ControlBase. Push_Back appends a HelpListBoxItem and has the base
 * refresh its rows. RowCount reports the item count, and DrawRow paints each item's Text.
 */
using System;
using System.Collections;
using System.Drawing;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// 帮助主题列表
    /// </summary>
    public class HelpListBox : ControlBase
    {
        private ArrayList _items = new ArrayList();

        public HelpListBox()
        {
        }

        public void Push_Back(HelpListBoxItem item)
        {
            this._items.Add(item);
            this.RefreshRows();
        }

        public object SelectedItem
        {
            get
            {
                int row = this.SelectedRow;
                // A negative selected row means nothing is selected and yields null.
                return row < 0 ? null : this._items[row];
            }
        }

        protected override int RowCount
        {
            get { return this._items.Count; }
        }

        protected override void DrawRow(Graphics g, int row, Rectangle bounds, bool selected)
        {
            HelpListBoxItem item = (HelpListBoxItem)this._items[row];
            // The text is inset 4 pixels on each side of the row bounds.
            this.DrawRowText(g, item.Text, new Rectangle(bounds.X + 4, bounds.Y, bounds.Width - 8, bounds.Height), selected, this.ForeColor);
        }
    }
}
