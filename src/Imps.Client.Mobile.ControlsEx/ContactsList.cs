/*
 * Owner-drawn two-level list built on ControlBase: groups hold contact rows, and the flat _rows
 * list of group rows plus the rows of expanded groups is what the base class selects and paints by
 * index. Every change to groups, rows or expansion goes through OnItemsChanged, which rebuilds
 * _rows and tries to keep the same item selected. Selection changes become group or contact
 * events. The OK key toggles a group or raises SelectContacts on a contact, and Left/Right
 * collapse or expand the selected group.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Imps.Client.Mobile.Controls;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 两级自绘列表：分组行（可展开）和其下的联系人行。
    /// 选中行变化触发 SelectedContactsChange / SelectedGroupChange，在联系人行上按确定键触发 SelectContacts，
    /// 在分组行上按确定键展开/收起。
    /// </summary>
    public class ContactsList : ControlBase
    {
        #region Delegates and events
        public delegate void OnSelectedContactsChangeHandler(object sender, ContactsItem contacts);

        public delegate void OnSelectedGroupChangeHandler(object sender, GroupItem group);

        public delegate void OnSelectContactsHandler(object sender, ContactsItem contacts);

        public event OnSelectedContactsChangeHandler SelectedContactsChange;

        public event OnSelectedGroupChangeHandler SelectedGroupChange;

        public event OnSelectContactsHandler SelectContacts;
        #endregion

        #region Fields
        /// <summary>
        /// Groups in display order; subclasses insert, remove and sort this list directly and then
        /// call OnItemsChanged.
        /// </summary>
        protected ArrayList _groups = new ArrayList();

        /// <summary>可见行：GroupItem 或 ContactsItem</summary>
        protected ArrayList _rows = new ArrayList();
        #endregion

        public ContactsList()
        {
            // Hooks the base class's OKKeyEvent so the confirm key acts on the selected row.
            this.OKKeyEvent += new OKKeyHandler(this.ContactsList_OKKeyEvent);
        }

        #region Groups
        public void AddGroup(GroupItem group)
        {
            // A null group is ignored without rebuilding rows.
            if (group == null)
                return;
            // Setting owner lets the group's Expand, Collapse and AddContacts rebuild this list's
            // rows.
            group.owner = this;
            this._groups.Add(group);
            this.OnItemsChanged();
        }

        public int GroupCount()
        {
            return this._groups.Count;
        }

        public GroupItem GetGroup(int index)
        {
            // An out-of-range index yields null rather than throwing.
            if (index < 0 || index >= this._groups.Count)
                return null;
            return (GroupItem)this._groups[index];
        }

        public void Clear()
        {
            this._groups.Clear();
            // With no groups the rebuilt rows are empty, so the selection becomes -1.
            this.OnItemsChanged();
        }

        /// <summary>
        /// 从所在的分组删除一行
        /// </summary>
        public virtual void RemoveContacts(object node)
        {
            ContactsItem item = node as ContactsItem;
            if (item == null)
                return;
            // The loop stops at the first group that held the item; rows are rebuilt even when
            // none did.
            foreach (GroupItem group in this._groups)
            {
                if (group.RemoveContacts(item))
                    break;
            }
            this.OnItemsChanged();
        }

        /// <summary>没有任何联系人行</summary>
        public bool SearchListIsEmpty()
        {
            // Also true with no groups at all; groups with no contacts count as empty even though
            // their group rows are shown.
            foreach (GroupItem group in this._groups)
            {
                if (group.ContactsCount() > 0)
                    return false;
            }
            return true;
        }
        #endregion

        #region Selection
        /// <summary>选中的位置</summary>
        public ItemIndex GetSelectedIndex()
        {
            // Maps the selected row back to (group index, index in group). A group row gets -1 as
            // the second value, and no selection gives (-1, -1); e.g. rows [G0, a, b, G1] with b
            // selected give (0, 1).
            object item = this.GetSelectedItem();
            GroupItem group = item as GroupItem;
            if (group != null)
                return new ItemIndex(this._groups.IndexOf(group), -1);
            ContactsItem contact = item as ContactsItem;
            // A contact with no group falls through to (-1, -1).
            if (contact != null && contact.Group != null)
                return new ItemIndex(this._groups.IndexOf(contact.Group), contact.Group.IndexOf(contact));
            return new ItemIndex(-1, -1);
        }

        /// <summary>选中的 GroupItem 或 ContactsItem，没有时为 null</summary>
        public object GetSelectedItem()
        {
            int row = this.SelectedRow;
            // A SelectedRow of -1 means no selection; the upper check guards an index past the
            // rows.
            if (row < 0 || row >= this._rows.Count)
                return null;
            return this._rows[row];
        }

        protected override void OnSelectedRowChanged()
        {
            object item = this.GetSelectedItem();
            // One event fires per change, chosen by the row's type; nothing fires when no row is
            // selected.
            if (item is GroupItem)
            {
                if (this.SelectedGroupChange != null)
                    this.SelectedGroupChange(this, (GroupItem)item);
            }
            else if (item is ContactsItem)
            {
                if (this.SelectedContactsChange != null)
                    this.SelectedContactsChange(this, (ContactsItem)item);
            }
        }

        private void ContactsList_OKKeyEvent()
        {
            object item = this.GetSelectedItem();
            GroupItem group = item as GroupItem;
            if (group != null)
            {
                // Toggling calls into GroupItem, which rebuilds _rows through OnItemsChanged; the
                // group row stays in the rows, so it stays selected.
                if (group.IsExpand)
                    group.Collapse();
                else
                    group.Expand();
            }
            else if (item is ContactsItem && this.SelectContacts != null)
            {
                this.SelectContacts(this, (ContactsItem)item);
            }
        }

        protected override bool OnRowKeyDown(KeyEventArgs e)
        {
            // Left and Right act only on a group row; this returns true only when it changed the
            // group and false for every other case.
            GroupItem group = this.GetSelectedItem() as GroupItem;
            if (group == null)
                return false;
            if (e.KeyCode == Keys.Left && group.IsExpand)
            {
                group.Collapse();
                return true;
            }
            if (e.KeyCode == Keys.Right && !group.IsExpand)
            {
                group.Expand();
                return true;
            }
            return false;
        }
        #endregion

        #region Rows
        /// <summary>
        /// 分组或行变化后重建可见行，尽量保持选中项
        /// </summary>
        internal void OnItemsChanged()
        {
            // The selection is captured before the rows are cleared, since GetSelectedItem reads
            // _rows.
            object selected = this.GetSelectedItem();
            int oldRow = this.SelectedRow;
            this._rows.Clear();
            foreach (GroupItem group in this._groups)
            {
                this._rows.Add(group);
                // Contacts of a collapsed group are left out of the rows, so they cannot be
                // selected.
                if (!group.IsExpand)
                    continue;
                for (int i = 0; i < group.ContactsCount(); i++)
                    this._rows.Add(group.GetContacts(i));
            }
            // If the old item is still visible its new row is reselected; otherwise the old row
            // number is clamped into range. E.g. rows [G0, a, b, G1] with b at row 2: collapsing
            // G0 gives [G0, G1], b is gone, so row min(2, 1) = 1, which is G1.
            int index = selected == null ? -1 : this._rows.IndexOf(selected);
            if (index < 0 && this._rows.Count > 0)
                index = Math.Max(0, Math.Min(oldRow, this._rows.Count - 1));
            // With no rows the index stays -1.
            this.SelectedRow = index;
            this.RefreshRows();
        }

        protected override int RowCount
        {
            get { return this._rows.Count; }
        }

        protected override void DrawEmpty(Graphics g)
        {
            g.DrawString("没有记录", this.Font, Brushes.Gray, 4, 4);
        }

        protected override void DrawRow(Graphics g, int row, Rectangle bounds, bool selected)
        {
            object item = this._rows[row];
            GroupItem group = item as GroupItem;
            if (group != null)
            {
                string mark = group.IsExpand ? "- " : "+ ";
                // Group rows show "- " when expanded and "+ " when collapsed, in a fixed color;
                // contact rows below are indented 14 pixels.
                this.DrawRowText(g, mark + group.Text, new Rectangle(bounds.X + 2, bounds.Y, bounds.Width - 4, bounds.Height), selected, Color.FromArgb(0, 102, 204));
                return;
            }
            ContactsItem contact = (ContactsItem)item;
            this.DrawRowText(g, contact.Text, new Rectangle(bounds.X + 14, bounds.Y, bounds.Width - 16, bounds.Height), selected, this.ForeColor);
        }
        #endregion
    }
}
