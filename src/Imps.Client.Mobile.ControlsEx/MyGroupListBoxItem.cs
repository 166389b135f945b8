/*
 * Wraps a group for MyListBoxBase, where ToString supplies the row text and CompareTo supplies the
 * name order that Sort uses.
 */
using System;
using Imps.Client.IMCore;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 飞信群列表中的一个群：群名（在线人数/人数）或验证信息，按群名排序
    /// </summary>
    public class MyGroupListBoxItem : IComparable
    {
        /// <summary>群</summary>
        public PGGroup PgGroupInfo;

        public MyGroupListBoxItem(PGGroup pgGroup)
        {
            this.PgGroupInfo = pgGroup;
        }

        public int CompareTo(object obj)
        {
            MyGroupListBoxItem other = obj as MyGroupListBoxItem;
            // An argument that is not an item, including null, places this item after it. Names
            // are compared under the current culture by string.Compare.
            return other == null ? 1 : string.Compare(this.PgGroupInfo.Name, other.PgGroupInfo.Name);
        }

        public override string ToString()
        {
            // A nonempty validation text replaces the member counts. Otherwise a name T with 3
            // online out of 10 members reads T(3/10).
            if (this.PgGroupInfo.ValidateInfo != null && this.PgGroupInfo.ValidateInfo.Length > 0)
                return this.PgGroupInfo.Name + " " + this.PgGroupInfo.ValidateInfo;
            return this.PgGroupInfo.Name + "(" + this.PgGroupInfo.MemberOnlineCount.ToString() + "/" + this.PgGroupInfo.CurrentMemberCount.ToString() + ")";
        }
    }
}
