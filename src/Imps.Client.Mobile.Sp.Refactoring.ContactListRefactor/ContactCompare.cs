/*
 * Orders contact list entries for sorting. Entries that are not an EmbodyContactNode go first.
 * Then online contacts come before offline ones, then contacts whose AcceptSMS is RS_FRIEND, then
 * contacts with an RS_FRIEND relation status. Last come nicknames, with the Sid breaking ties. One
 * shared instance is exposed through gatOwner.
 */
using System.Collections;
using Imps.Client.Mobile.ControlsEx;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Sp.Refactoring.ContactListRefactor
{
    internal class ContactCompare : IComparer
    {
        /// <summary>
        /// Created on the first read of gatOwner and reused after that; the comparer keeps no state
        /// between calls.
        /// </summary>
        static ContactCompare _owner = null;
        public static ContactCompare gatOwner
        {
            get
            {
                if (_owner == null)
                {
                    _owner = new ContactCompare();
                }
                return _owner;
            }
        }
        /// <summary>
        /// Each rule returns as soon as the two contacts differ on it, so an online contact named
        /// "Zed" still sorts before an offline "Amy". A status counts as online when it is greater
        /// than ST_OFFLINE in the enum order.
        /// </summary>
        public int Compare(object x, object y)
        {
            EmbodyContactNode a = x as EmbodyContactNode;
            EmbodyContactNode b = y as EmbodyContactNode;
            // When x is not an EmbodyContactNode the result is -1 even if y is not one either.
            if (null == a)
            {
                return -1;
            }
            if (null == b)
            {
                return 1;
            } 
            if (a.contact._statuType > StatusType.ST_OFFLINE && b.contact._statuType <= StatusType.ST_OFFLINE)
                return -1;
            if (b.contact._statuType > StatusType.ST_OFFLINE && a.contact._statuType <= StatusType.ST_OFFLINE)
                return 1;
            if (a.contact.AcceptSMS == RelationStatus.RS_FRIEND && b.contact.AcceptSMS != RelationStatus.RS_FRIEND)
                return -1;
            if (b.contact.AcceptSMS == RelationStatus.RS_FRIEND && a.contact.AcceptSMS != RelationStatus.RS_FRIEND)
                return 1;
            if (a.contact._relation_status == RelationStatus.RS_FRIEND && b.contact._relation_status != RelationStatus.RS_FRIEND)
                return -1;
            if (b.contact._relation_status == RelationStatus.RS_FRIEND && a.contact._relation_status != RelationStatus.RS_FRIEND)
                return 1;

            int ret = string.Compare(a.contact.GetNickName, b.contact.GetNickName);
            if (ret == 0)
                return string.Compare(a.contact._Sid, b.contact._Sid);
            return ret;
        }
    }
}
