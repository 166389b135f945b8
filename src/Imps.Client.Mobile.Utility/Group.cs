/*
 * One buddy group with an id, a name and a kind. The kind defaults to BuddyGroup (9), not to the
 * enum's zero value None.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 一个好友分组。
    /// </summary>
    public class Group
    {
        /// <summary>分组编号</summary>
        public string id;
        /// <summary>分组名称</summary>
        public string name;
        /// <summary>分组的种类</summary>
        public FriendsType type = FriendsType.BuddyGroup;

        public Group()
        {
        }
    }
}
