/*
 * Immutable pair of a group index and an index within that group, as built by
 * ContactsList.GetSelectedIndex; negative values mean absent.
 */
using System;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 两级列表中的位置：分组序号和组内序号（分组行的组内序号为 -1）
    /// </summary>
    public class ItemIndex
    {
        private int _group;
        private int _item;

        public ItemIndex(int group, int item)
        {
            this._group = group;
            this._item = item;
        }

        public int GroupIndex
        {
            get { return this._group; }
        }

        public int ItemIndexInGroup
        {
            get { return this._item; }
        }

        /// <summary>没有选中</summary>
        public bool IsNull()
        {
            // Checks only the group index, since GetSelectedIndex returns (-1, -1) whenever no
            // group or contact is found.
            return this._group < 0;
        }

        /// <summary>选中的是分组行</summary>
        public bool IsGroup()
        {
            // E.g. (2, -1) is the third group's row and (2, 0) its first contact.
            return this._group >= 0 && this._item < 0;
        }
    }
}
