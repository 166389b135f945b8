/*
 * Sorts group nodes by the friends type of their contact: blacklist groups come first, the common
 * link group comes last, and the rest are ordered by nickname.
 */
using System;
using System.Collections;
using Imps.Client.Mobile.ControlsEx;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Sp.Refactoring.ContactListRefactor
{
    public class DerivedGroupNodeCompare : IComparer
    {
        #region IComparer Members

        /// <summary>
        /// Both arguments are expected to be DerivedGroupNode instances. Two groups of the same
        /// special type, such as two blacklist groups, fall through to the nickname comparison.
        /// </summary>
        public int Compare(object o1, object o2)
        {
            Contact ob1 = (o1 as DerivedGroupNode).contact;
            Contact ob2 = (o2 as DerivedGroupNode).contact;

            if ((ob1._friendsType == FriendsType.FT_BLACK_LIST) && (ob2._friendsType != FriendsType.FT_BLACK_LIST))
                return -1;
            if ((ob1._friendsType != FriendsType.FT_BLACK_LIST) && (ob2._friendsType == FriendsType.FT_BLACK_LIST))
                return 1;

            if ((ob1._friendsType == FriendsType.FT_COMMON_LINK_GROUP) && (ob2._friendsType != FriendsType.FT_COMMON_LINK_GROUP))
                return 1;
            if ((ob1._friendsType != FriendsType.FT_COMMON_LINK_GROUP) && (ob2._friendsType == FriendsType.FT_COMMON_LINK_GROUP))
                return -1;

            return String.Compare(ob1.GetNickName, ob2.GetNickName);
        }

        #endregion
    }
}
