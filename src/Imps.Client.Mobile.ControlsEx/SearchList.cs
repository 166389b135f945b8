/*
 * Single-level search-result list over the public m_list. Callers change m_list and then call
 * UpdateList, which selects row 0 when nothing is selected and redraws. Rows show each
 * ContactsItem's Text, GetSelectedItem maps the selected row back to its entry, and an empty list
 * draws a gray not-found message.
 */
using System;
using System.Collections;
using System.Drawing;
using Imps.Client.Mobile.Controls;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 搜索结果列表（一层）
    /// </summary>
    public class SearchList : ControlBase
    {
        /// <summary>结果行（ContactsItem）</summary>
        public IList m_list = new ArrayList();

        public SearchList()
        {
        }

        /// <summary>选中的行，没有时为 null</summary>
        public object GetSelectedItem()
        {
            int row = this.SelectedRow;
            // Covers no selection and a selection left past the end after entries were removed
            // from m_list.
            if (row < 0 || row >= this.m_list.Count)
                return null;
            return this.m_list[row];
        }

        /// <summary>结果变了之后重画</summary>
        public void UpdateList()
        {
            // An existing selection is kept even if it is now beyond the list, and only a negative
            // one moves to row 0.
            if (this.SelectedRow < 0 && this.m_list.Count > 0)
                this.SelectedRow = 0;
            this.RefreshRows();
        }

        protected override int RowCount
        {
            get { return this.m_list.Count; }
        }

        protected override void DrawEmpty(Graphics g)
        {
            g.DrawString("没有找到", this.Font, Brushes.Gray, 4, 4);
        }

        protected override void DrawRow(Graphics g, int row, Rectangle bounds, bool selected)
        {
            ContactsItem item = this.m_list[row] as ContactsItem;
            // Entries that are not ContactsItem draw as blank rows.
            string text = item == null ? string.Empty : item.Text;
            this.DrawRowText(g, text, new Rectangle(bounds.X + 4, bounds.Y, bounds.Width - 8, bounds.Height), selected, this.ForeColor);
        }
    }
}
