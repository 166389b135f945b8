/*
 * A Contact subtype that adds no members; only its type sets it apart.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 手机好友节点。
    /// </summary>
    public class MobileContact : Contact
    {
        public MobileContact()
        {
        }
    }
}
