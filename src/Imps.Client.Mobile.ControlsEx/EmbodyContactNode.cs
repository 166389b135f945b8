/*
 * Contact row that wraps a Contact and shows its nickname as the row text.
 */
using System;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 联系人列表（DerivedContactsList）中的一个联系人
    /// </summary>
    public class EmbodyContactNode : ContactsItem
    {
        /// <summary>联系人</summary>
        public Contact contact;

        public EmbodyContactNode(Contact contact)
        {
            this.contact = contact;
        }

        public override string Text
        {
            // A null contact gives an empty row text instead of throwing.
            get { return this.contact == null ? string.Empty : this.contact.GetNickName; }
        }
    }
}
