/*
 * A contact-tree node that adds online and total member counts to Contact; both counts start at
 * zero.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 飞信群节点。
    /// </summary>
    public class FetionGroupContact : Contact
    {
        /// <summary>在线成员数</summary>
        public int OnlineCount;
        /// <summary>成员总数</summary>
        public int MemberCount;

        public FetionGroupContact()
        {
        }
    }
}
