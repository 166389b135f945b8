/*
 * Buddy group node that adds to Contact a flag marking system groups.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 好友分组节点。
    /// </summary>
    public class BuddyGroupContact : Contact
    {
        /// <summary>系统分组（未分组、状态组、终端组）</summary>
        public bool IsSystemGroup;

        public BuddyGroupContact()
        {
        }
    }
}
