/*
 * Sorts Group objects by the same rules as DerivedGroupNodeCompare, but reads each group's own
 * type and name: blacklist first, common link group last, all others alphabetical by name.
 */
using System;
using System.Collections;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Sp.Refactoring.ContactListRefactor
{
    public class GroupCompare : IComparer
    {
        #region IComparer Members

        /// <summary>
        /// Groups sharing a special type are ordered by String.Compare on their names.
        /// </summary>
        public int Compare(object o1, object o2)
        {
            Group ob1 = o1 as Group;
            Group ob2 = o2 as Group;

            if ((ob1.type == FriendsType.FT_BLACK_LIST) && (ob2.type != FriendsType.FT_BLACK_LIST))
                return -1;
            if ((ob1.type != FriendsType.FT_BLACK_LIST) && (ob2.type == FriendsType.FT_BLACK_LIST))
                return 1;

            if ((ob1.type == FriendsType.FT_COMMON_LINK_GROUP) && (ob2.type != FriendsType.FT_COMMON_LINK_GROUP))
                return 1;
            if ((ob1.type != FriendsType.FT_COMMON_LINK_GROUP) && (ob2.type == FriendsType.FT_COMMON_LINK_GROUP))
                return -1; 
                 
            return String.Compare(ob1.name, ob2.name);
        }

        #endregion
    }
   
}
