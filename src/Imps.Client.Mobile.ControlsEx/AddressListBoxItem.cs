/*
 * Wraps one address-book contact for a list. Its text is the full name and phone number, and items
 * sort by full name.
 */
using System;
using Imps.Client.Mobile.Poom;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 手机通讯录列表中的一个联系人：姓名和号码，按姓名排序
    /// </summary>
    public class AddressListBoxItem : IComparable
    {
        /// <summary>联系人</summary>
        public AddressBookInfo AddressInfo;

        public AddressListBoxItem()
        {
        }

        public AddressListBoxItem(AddressBookInfo addressInfo)
        {
            this.AddressInfo = addressInfo;
        }

        public int CompareTo(object obj)
        {
            AddressListBoxItem other = obj as AddressListBoxItem;
            // An argument that is not an item, including null, gets result 1, so this item sorts
            // after it. Names are ordered with string.Compare's culture-sensitive comparison.
            return other == null ? 1 : string.Compare(this.AddressInfo.FullName, other.AddressInfo.FullName);
        }

        public override string ToString()
        {
            return this.AddressInfo.FullName + " " + this.AddressInfo.PhoneNumber;
        }
    }
}
