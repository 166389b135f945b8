/*
 * Wraps a single Group; the field stays null until it is assigned.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 联系人变化事件中带来的一个好友分组。
    /// </summary>
    public class GroupEx
    {
        /// <summary>分组</summary>
        public Group _Group;

        public GroupEx()
        {
        }
    }
}
