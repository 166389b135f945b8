/*
 * Base class for a contact row in the two-level list: it records which group holds it and supplies
 * the row text, empty unless a subclass overrides it.
 */
using System;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 两级列表（ContactsList）中分组下的一行
    /// </summary>
    public class ContactsItem
    {
        private GroupItem _group;

        public ContactsItem()
        {
        }

        /// <summary>所在的分组</summary>
        public GroupItem Group
        {
            get { return this._group; }
            // Set by GroupItem when it adds or removes the row.
            internal set { this._group = value; }
        }

        /// <summary>画出的文字</summary>
        public virtual string Text
        {
            get { return string.Empty; }
        }
    }
}
