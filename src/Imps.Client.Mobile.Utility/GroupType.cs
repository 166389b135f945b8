/*
 * Grouping mode, stored by IOManager as a number in Configure.txt. Each of the three modes has
 * several alias names, and NotInGroup adds a fourth value, 3.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 联系人树的分组方式（Configure._groupType）。
    /// </summary>
    public enum GroupType
    {
        /// <summary>按用户分组</summary>
        TypeGroup = 0,
        Customize = TypeGroup,
        MultiGroup = TypeGroup,
        Default = TypeGroup,
        ByContacts = TypeGroup,
        GroupingBuddy = TypeGroup,
        /// <summary>按在线状态</summary>
        TypeStatus = 1,
        OnlineStatus = TypeStatus,
        /// <summary>
        /// NoGroup has the value 1, equal to TypeStatus, so it reads back as the status mode.
        /// </summary>
        NoGroup = TypeStatus,
        ByStatus = TypeStatus,
        /// <summary>按登录终端</summary>
        TypeDevice = 2,
        ClientDevice = TypeDevice,
        MobileGroup = TypeDevice,
        ByDeviceType = TypeDevice,
        /// <summary>“未分组”节点</summary>
        NotInGroup = 3
    }
}
