/*
 * One phone address-book entry, adding no members to Contact.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 手机通讯录中的一个联系人节点。
    /// </summary>
    public class AddressListUserContact : Contact
    {
        public AddressListUserContact()
        {
        }
    }
}
