/*
 * Single-level owner-drawn list over a private ArrayList, where every call that changes the list
 * redraws through RefreshRows. RowCount and DrawRow expose the items to the inherited drawing, and
 * each row shows its item's ToString(). Selection lives in the inherited SelectedRow, with
 * SelectedIndex and SelectedItem as views onto it, and selection changes are passed on as
 * SelectedChangedEvent.
 */
using System;
using System.Collections;
using System.Drawing;
using Imps.Client.Mobile.Controls;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 一层的自绘列表：每行画出项的 ToString()，选中行变化时触发 SelectedChangedEvent
    /// </summary>
    public class MyListBoxBase : ControlBase
    {
        public delegate void SelectedChangedHandler();

        /// <summary>选中行变化</summary>
        public event SelectedChangedHandler SelectedChangedEvent;

        private ArrayList _items = new ArrayList();

        public MyListBoxBase()
        {
        }

        #region Items
        public void Push_Back(object item)
        {
            this._items.Add(item);
            this.RefreshRows();
        }

        public void Remove(object item)
        {
            // Only the first item equal by Equals is removed, and an absent item still causes a
            // refresh. SelectedRow is left as it is, so SelectedItem returns null if that row is
            // now past the end.
            this._items.Remove(item);
            this.RefreshRows();
        }

        public void Remove(int index)
        {
            // An out-of-range index is ignored, with no refresh.
            if (index < 0 || index >= this._items.Count)
                return;
            this._items.RemoveAt(index);
            this.RefreshRows();
        }

        public bool Contains(object item)
        {
            return this._items.Contains(item);
        }

        public void Clear()
        {
            this._items.Clear();
            // Also resets the selection to -1 (none), so SelectedItem returns null.
            this.SelectedRow = -1;
            this.RefreshRows();
        }

        /// <summary>按项的 CompareTo 排序</summary>
        public void Sort()
        {
            // ArrayList.Sort relies on each item's IComparable, so a list holding items without it
            // throws here.
            this._items.Sort();
            this.RefreshRows();
        }

        public int Count
        {
            get { return this._items.Count; }
        }

        public object GetItem(int index)
        {
            // Out-of-range rows, including -1 for no selection, return null instead of throwing,
            // and SelectedItem depends on that.
            if (index < 0 || index >= this._items.Count)
                return null;
            return this._items[index];
        }

        public object SelectedItem
        {
            get { return this.GetItem(this.SelectedRow); }
        }

        public int SelectedIndex
        {
            get { return this.SelectedRow; }
            set { this.SelectedRow = value; }
        }
        #endregion

        #region Painting
        protected override void OnSelectedRowChanged()
        {
            // Handlers get no arguments and read SelectedIndex or SelectedItem themselves.
            if (this.SelectedChangedEvent != null)
                this.SelectedChangedEvent();
        }

        protected override int RowCount
        {
            get { return this._items.Count; }
        }

        protected override void DrawRow(Graphics g, int row, Rectangle bounds, bool selected)
        {
            // Text is inset 4 pixels on each side, so a 240-wide row gets a 232-wide text box
            // starting 4 pixels in.
            this.DrawRowText(g, this._items[row].ToString(), new Rectangle(bounds.X + 4, bounds.Y, bounds.Width - 8, bounds.Height), selected, this.ForeColor);
        }
        #endregion
    }
}
