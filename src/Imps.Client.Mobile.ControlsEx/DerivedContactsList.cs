/*
 * Extends the two-level list with what the contact list needs: inserting, removing and ordering
 * groups, sorting contacts within each group, a tip drawn when there are no rows, and gray drawing
 * for offline-style group rows. Each change to groups or contacts ends in OnItemsChanged, so rows
 * and selection are rebuilt afterwards. Pressing Up on the first row raises ListLeaveReturn
 * instead of the base key handling.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 联系人列表：分组（EmbodyGroupNode）和其下的联系人（EmbodyContactNode），
    /// 分组和联系人可以排序；在第一行上按上键离开列表时触发 ListLeaveReturn。
    /// </summary>
    public class DerivedContactsList : ContactsList
    {
        public delegate void OnListLeaveReturnHandler();

        /// <summary>在第一行上按上键，离开列表</summary>
        public event OnListLeaveReturnHandler ListLeaveReturn;

        private GroupSortType _groupSortType;
        /// <summary>
        /// Never null: it starts empty and the setter turns null into empty, so DrawEmpty always
        /// has a string to draw.
        /// </summary>
        private string _noContactTipString = string.Empty;

        public DerivedContactsList()
        {
        }

        #region Properties
        /// <summary>分组方式</summary>
        public GroupSortType GroupSortType
        {
            get { return this._groupSortType; }
            set { this._groupSortType = value; }
        }

        /// <summary>没有联系人时的提示</summary>
        public string NoContactTipString
        {
            get { return this._noContactTipString; }
            set
            {
                this._noContactTipString = value == null ? string.Empty : value;
                this.Invalidate();
            }
        }
        #endregion

        #region Groups
        public void BeginUpdate()
        {
            this.BeginLayout();
        }

        public void EndUpdate()
        {
            this.EndLayout();
        }

        public void InsertGroup(int index, GroupItem group)
        {
            group.owner = this;
            // The index is clamped into 0..Count, so -1 inserts first and a too-large index
            // appends.
            this._groups.Insert(Math.Max(0, Math.Min(index, this._groups.Count)), group);
            this.OnItemsChanged();
        }

        public void RemoveGroup(GroupItem group)
        {
            this._groups.Remove(group);
            this.OnItemsChanged();
        }

        /// <summary>按 comparer 的顺序插入分组</summary>
        public void BinaryInsert(GroupItem group, IComparer comparer)
        {
            int index = 0;
            // A linear scan passes every group that compares less than or equal, so a new group
            // lands after existing equal ones; e.g. keys [A, B, B, C] and a new B insert at index
            // 3. The result is in order only if _groups already is.
            while (index < this._groups.Count && comparer.Compare(this._groups[index], group) <= 0)
                index++;
            this.InsertGroup(index, group);
        }

        /// <summary>分组排序</summary>
        public void GroupSort(IComparer comparer)
        {
            // ArrayList.Sort is not stable, so groups that compare equal may change places.
            this._groups.Sort(comparer);
            this.OnItemsChanged();
        }

        /// <summary>每个分组内的联系人排序</summary>
        public void SortContactList(IComparer comparer)
        {
            foreach (GroupItem group in this._groups)
            {
                // Contacts are copied out, sorted, removed, then added back in sorted order.
                // RemoveContacts does not rebuild rows, but each AddContacts does when the group
                // has an owner, so rows are rebuilt once per contact before the final call.
                ArrayList contacts = new ArrayList();
                for (int i = 0; i < group.ContactsCount(); i++)
                    contacts.Add(group.GetContacts(i));
                contacts.Sort(comparer);
                foreach (ContactsItem item in contacts)
                    group.RemoveContacts(item);
                foreach (ContactsItem item in contacts)
                    group.AddContacts(item);
            }
            this.OnItemsChanged();
        }

        /// <summary>行数变化后重排滚动条并重画</summary>
        public void LayOutVScroll()
        {
            this.RefreshRows();
        }
        #endregion

        #region Keys and painting
        protected override bool OnRowKeyDown(KeyEventArgs e)
        {
            // Fires only when a handler is attached; without one, Up on the first row goes to the
            // base handling.
            if (e.KeyCode == Keys.Up && this.SelectedRow == 0 && this.ListLeaveReturn != null)
            {
                this.ListLeaveReturn();
                return true;
            }
            return base.OnRowKeyDown(e);
        }

        protected override void DrawEmpty(Graphics g)
        {
            // The tip wraps inside a rectangle inset by 4 pixels, with a width of at least 1 even
            // on a very narrow control.
            g.DrawString(this._noContactTipString, this.Font, Brushes.Gray, new RectangleF(4, 4, Math.Max(1, this.ClientSize.Width - 8), this.ClientSize.Height));
        }

        protected override void DrawRow(Graphics g, int row, Rectangle bounds, bool selected)
        {
            EmbodyGroupNode group = this._rows[row] as EmbodyGroupNode;
            // Offline-style group rows are drawn gray only when not selected; a selected one uses
            // the base drawing like any other group row.
            if (group != null && group.ShowType == GroupShowType.OffLine && !selected)
            {
                this.DrawRowText(g, (group.IsExpand ? "- " : "+ ") + group.Text, new Rectangle(bounds.X + 2, bounds.Y, bounds.Width - 4, bounds.Height), false, Color.Gray);
                return;
            }
            base.DrawRow(g, row, bounds, selected);
        }
        #endregion
    }
}
