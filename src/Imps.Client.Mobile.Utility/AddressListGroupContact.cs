/*
 * Group node in the phone address-book tree; it adds only a member count to Contact.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 手机通讯录分组节点。
    /// </summary>
    public class AddressListGroupContact : Contact
    {
        /// <summary>组内联系人数</summary>
        public int Count;

        public AddressListGroupContact()
        {
        }
    }
}
