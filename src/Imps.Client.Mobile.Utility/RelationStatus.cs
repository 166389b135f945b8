/*
 * Maps relationship, SMS-acceptance and group-membership states to numbers, with many alias names
 * sharing one value. The named values are 0, 1, 2, 3, 5 and 9 through 16, and 4 has no name.
 * Because aliases share a value, Enum.ToString may return any of the names for that value, and a
 * switch cannot list two aliases as separate cases.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 联系人和我的关系、是否接收短信、群成员关系。
    /// </summary>
    public enum RelationStatus
    {
        /// <summary>已是好友</summary>
        NormalStatus = 0,
        Normal = NormalStatus,
        IsMyFriend = NormalStatus,
        BothAccept = NormalStatus,
        Approved = NormalStatus,
        OK = NormalStatus,
        Accept = NormalStatus,
        DEALED = NormalStatus,
        Confirmed = NormalStatus,
        Active = NormalStatus,
        RS_FRIEND = NormalStatus,
        /// <summary>等待对方同意</summary>
        Pending = 1,
        Friend_Pending = Pending,
        /// <summary>被拒绝；开关类字段（接收短信、语音聊天、开通业务）为“关”</summary>
        Refused = 2,
        Rrejected = Refused,
        Deny = Refused,
        ClosePhone = Refused,
        Closed = Refused,
        RS_NOT_ACCEPT = Refused,
        Friend_None = Refused,
        /// <summary>被屏蔽</summary>
        Blocked = 3,
        PassiveBlocked = Blocked,
        /// <summary>未申请</summary>
        NoApply = 5,
        /// <summary>已通过群的验证（已加入的飞信群；GroupTreeViewManager 以此名判断群节点，节点设的是 Approved）</summary>
        BeAuthorized = NormalStatus,
        /// <summary>已是好友（ContactsMenuLeftMenuItemOperator.SetBuddyAuthEnable 只对这种好友开放个人授权）</summary>
        Friend_Alert = NormalStatus,
        /// <summary>
        /// From here on, each name has a value of its own and no alias.
        /// </summary>
        RELATION_UNDO = 9,
        Left = 10,
        unknow = 11,
        MobileUser = 12,
        NonexistentUser = 13,
        SendingMobileMessage = 14,
        RequestingMessage = 15,
        RS_NONE = 16
    }
}
