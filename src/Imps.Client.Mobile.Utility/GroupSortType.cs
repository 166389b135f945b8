/*
 * Three ways to arrange the contact tree, each with an upper-case alias of equal value. The values
 * 0 to 2 line up with the first three GroupType modes.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 联系人树的分组排列方式。
    /// </summary>
    public enum GroupSortType
    {
        /// <summary>按用户分组</summary>
        User = 0,
        USER_DEFINED = User,
        /// <summary>按在线状态</summary>
        Status = 1,
        STATUS = Status,
        /// <summary>按登录终端</summary>
        Device = 2,
        DEVICE = Device
    }
}
