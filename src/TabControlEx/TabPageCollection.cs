/*
 * Keeps the tab control's pages in order in a private list and tells the owner after every
 * insertion or removal. Add goes through Insert at the end. A null page or one already in the list
 * is ignored, so duplicates never reach the list.
 */
using System;
using System.Collections;

namespace TabControlEx
{
    /// <summary>
    /// TabControl 的页面集合：按顺序保存页面，并把它们加为控件的子控件。
    /// </summary>
    public class TabPageCollection : IEnumerable
    {
        #region Fields
        private TabControl _owner;
        private ArrayList _pages = new ArrayList();
        #endregion

        #region Constructor
        internal TabPageCollection(TabControl owner)
        {
            this._owner = owner;
        }
        #endregion

        #region Properties
        public int Count
        {
            get { return this._pages.Count; }
        }

        public TabPage this[int index]
        {
            get { return (TabPage)this._pages[index]; }
        }
        #endregion

        #region Methods
        public void Add(TabPage page)
        {
            this.Insert(page, this._pages.Count);
        }

        /// <summary>
        /// 在 index 处插入页面（注意参数顺序：页面在前）
        /// </summary>
        public void Insert(TabPage page, int index)
        {
            if (page == null || this._pages.Contains(page))
                return;
            // Out-of-range indexes are clamped: with three pages, Insert(p, 7) places p at index 3
            // and Insert(p, -2) places it first.
            if (index < 0)
                index = 0;
            if (index > this._pages.Count)
                index = this._pages.Count;
            this._pages.Insert(index, page);
            this._owner.OnPageAdded(page);
        }

        public void Remove(TabPage page)
        {
            int index = this._pages.IndexOf(page);
            if (index < 0)
                return;
            this._pages.RemoveAt(index);
            // The owner is told only after the page has left the list, with the index it had, so
            // it already sees the new Count. A page not in the list is ignored and the owner is
            // not notified.
            this._owner.OnPageRemoved(page, index);
        }

        public bool Contains(TabPage page)
        {
            return this._pages.Contains(page);
        }

        public int IndexOf(TabPage page)
        {
            return this._pages.IndexOf(page);
        }

        public IEnumerator GetEnumerator()
        {
            return this._pages.GetEnumerator();
        }
        #endregion
    }
}
