/*
 * Gives my standing in a group as five values, 0 to 4, each with alias names that compare equal.
 * ToPGGroup sets only NOT_MEMBER, Pending, Rejected, Subscribed or GroupOwner. A check for Invited
 * therefore matches member groups, and a check for NewMessage matches owned groups.
 */
namespace Imps.Client.IMCore
{
    /// <summary>
    /// 我在一个飞信群中的身份（同一行的名字是同一个值）。
    /// </summary>
    public enum PGGroupSubscriptionStatus
    {
        /// <summary>不是成员。</summary>
        NOT_MEMBER = 0,
        UserNotMemberOfGroup = NOT_MEMBER,
        Unknown = NOT_MEMBER,

        /// <summary>申请等待审批。</summary>
        UNSUBSCRIPTION = 1,
        Fetion_Group_SubscriberIsMe = UNSUBSCRIPTION,
        UserSubcriptionInvitationRequresApproval = UNSUBSCRIPTION,
        Pending = UNSUBSCRIPTION,

        /// <summary>申请被拒绝。</summary>
        REJECT = 2,
        Rejected = REJECT,

        /// <summary>成员。</summary>
        Subscribed = 3,
        SubscribeSuccess = Subscribed,
        Approved = Subscribed,
        Invited = Subscribed,

        /// <summary>群主（也是成员：PGGroupChatSessionManager.InitManager 以 Invited/SubscribeSuccess/NewMessage 选出
        /// 要开群会话的群，群主的群以 NewMessage 之名在内）。</summary>
        GroupOwner = 4,
        Fetion_Group_SubscriberIsSupercreator = GroupOwner,
        NewMessage = GroupOwner
    }
}
