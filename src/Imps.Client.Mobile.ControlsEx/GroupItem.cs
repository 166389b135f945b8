/*
 * Group row of the two-level list: it holds an ordered list of ContactsItem rows and an expanded
 * flag. It tells its owning ContactsList to rebuild rows when it adds a row, expands or collapses.
 * The list sets the owner when the group is added, so changes made before that are only stored.
 */
using System;
using System.Collections;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 两级列表（ContactsList）中的分组行，可以展开和收起
    /// </summary>
    public class GroupItem
    {
        #region Fields
        private ArrayList _contacts = new ArrayList();
        private ContactsList _owner;
        /// <summary>
        /// Groups start expanded, so their rows show as soon as the group is added.
        /// </summary>
        private bool _isExpand = true;
        private string _text;
        #endregion

        public GroupItem(string text)
        {
            this._text = text == null ? string.Empty : text;
        }

        #region Properties
        /// <summary>所在的列表</summary>
        public ContactsList owner
        {
            get { return this._owner; }
            set { this._owner = value; }
        }

        /// <summary>是否展开</summary>
        public bool IsExpand
        {
            get { return this._isExpand; }
        }

        /// <summary>画出的文字</summary>
        public virtual string Text
        {
            get { return this._text; }
            set { this._text = value == null ? string.Empty : value; }
        }
        #endregion

        #region Methods
        public int ContactsCount()
        {
            return this._contacts.Count;
        }

        public ContactsItem GetContacts(int index)
        {
            if (index < 0 || index >= this._contacts.Count)
                return null;
            return (ContactsItem)this._contacts[index];
        }

        public void AddContacts(ContactsItem item)
        {
            if (item == null)
                return;
            // Only Group is overwritten; nothing here removes the item from a group that held it
            // before.
            item.Group = this;
            this._contacts.Add(item);
            this.OnChanged();
        }

        internal bool RemoveContacts(ContactsItem item)
        {
            // Returns false for an item not held here, which lets ContactsList try the next group;
            // removal does not notify the owner, so callers rebuild rows themselves.
            if (!this._contacts.Contains(item))
                return false;
            this._contacts.Remove(item);
            item.Group = null;
            return true;
        }

        internal int IndexOf(ContactsItem item)
        {
            // -1 when the item is not in this group.
            return this._contacts.IndexOf(item);
        }

        public void Expand()
        {
            this._isExpand = true;
            // Rebuilds the owner's rows even if the group was already expanded.
            this.OnChanged();
        }

        public void Collapse()
        {
            this._isExpand = false;
            this.OnChanged();
        }

        private void OnChanged()
        {
            // Without an owner the change is only stored.
            if (this._owner != null)
                this._owner.OnItemsChanged();
        }
        #endregion
    }
}
