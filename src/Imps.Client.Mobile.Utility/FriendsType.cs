/*
 * Defines kind codes, with many alias names that share each code's value, so a comparison against
 * any alias equals the canonical member. Because an alias is the same value, a switch cannot list
 * both an alias and its target. ToString on a shared value may return any of its names.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 联系人、树节点或会话对方的种类（Contact._friendsType、ChattingSession._FriendType、Group.type）。
    /// </summary>
    public enum FriendsType
    {
        /// <summary>无</summary>
        None = 0,
        /// <summary>飞信好友</summary>
        Buddy = 1,
        /// <summary>
        /// Every name from here through Online has the value 1, the same as Buddy.
        /// </summary>
        Friend = Buddy,
        Friends = Buddy,
        BuddyFriend = Buddy,
        PC = Buddy,
        PCbuddy = Buddy,
        NormalBuddy = Buddy,
        ImpsFriend = Buddy,
        SIPC_PCBuddy = Buddy,
        FetionBuddy = Buddy,
        Contact = Buddy,
        ContactList = Buddy,
        Online = Buddy,
        /// <summary>手机好友（只能收短信）</summary>
        Mobile = 2,
        /// <summary>
        /// These aliases all equal Mobile (2).
        /// </summary>
        MobileFriend = Mobile,
        MobileFriends = Mobile,
        Mobilebuddy = Mobile,
        MobileBuddy = Mobile,
        SIPC_MobileBuddy = Mobile,
        Mcontact = Mobile,
        Phone = Mobile,
        /// <summary>黑名单中的联系人</summary>
        BlackList = 3,
        /// <summary>
        /// These aliases all equal BlackList (3).
        /// </summary>
        BlackFriend = BlackList,
        Blocked = BlackList,
        FT_BLACK_LIST = BlackList,
        HiddenBuddies = BlackList,
        /// <summary>陌生人</summary>
        Stranger = 4,
        /// <summary>
        /// These aliases all equal Stranger (4).
        /// </summary>
        StrangerInChat = Stranger,
        SIPC_StrangerMessage = Stranger,
        NoContact = Stranger,
        /// <summary>临时会话的对方</summary>
        ChatFriend = 5,
        TemporaryChat = ChatFriend,
        /// <summary>自己</summary>
        Self = 6,
        /// <summary>“手机通讯录”组节点</summary>
        Addresslist = 7,
        /// <summary>
        /// These aliases all equal Addresslist (7).
        /// </summary>
        PocketDevice = Addresslist,
        AddressListGroup = Addresslist,
        MobileAddressListGroup = Addresslist,
        PC_SubGroup = Addresslist,
        /// <summary>手机通讯录中的一个联系人</summary>
        Sim = 8,
        /// <summary>
        /// These aliases all equal Sim (8).
        /// </summary>
        AddressListUser = Sim,
        AddressListContact = Sim,
        PC_AddressListPublic = Sim,
        MiscellaneousAddressList = Sim,
        /// <summary>好友分组节点（用户分组、未分组、状态组、终端组）</summary>
        BuddyGroup = 9,
        /// <summary>
        /// These aliases all equal BuddyGroup (9).
        /// </summary>
        Group = BuddyGroup,
        NotInGroup = BuddyGroup,
        Fetion = BuddyGroup,
        /// <summary>多人会话</summary>
        Multi = 10,
        /// <summary>飞信群节点</summary>
        Fetion_Group = 11,
        /// <summary>飞信群会话</summary>
        PG = 12,
        PGGroupFriends = PG,
        /// <summary>和通讯录联系人的短信会话</summary>
        AddressBookContact = 13,
        /// <summary>
        /// From here to SmsFriend, each name has its own value, from 14 up to 28.
        /// </summary>
        SIPC_EmailContact = 14,
        SIPC_SmsContact = 15,
        SIPC_UnknownContact = 16,
        ADDRESSLIST_NOT_FRIEND = 17,
        ADDRESSLIST_DISABLED = 18,
        ChatFriendGroup = 19,
        TeamMemberGroup = 20,
        Team = 21,
        Common = 22,
        Information = 23,
        Mobilegroup = 24,
        LocalContacts = 25,
        LastContact = 26,
        UserInAddressList = 27,
        SmsFriend = 28,
        /// <summary>MenuManager 与 MainForm 用这两对名字认手机通讯录的组节点和联系人（分别同 Addresslist、Sim）</summary>
        Customer_Sevice = Addresslist,
        PublicGroup = Sim,
        DynamicGroup = Addresslist,
        StaticGroup = Sim,
        /// <summary>
        /// Numbering resumes at 34. The values 29 to 33, 43 and 48 have no name, so ToString shows
        /// such a value as a plain number.
        /// </summary>
        FT_COMMON_LINK_GROUP = 34,
        Forbidden = 35,
        ReceiveSMS = 36,
        GroupMemberContact = 37,
        PoPContact = 38,
        ImpsNotFriend = 39,
        ImpsMobileNo_RepeatDredge = 40,
        LocalBuddy = 41,
        MobileStranger = 42,
        OutFriendsChat = 44,
        TemporaryState = 45,
        OfflineContact = 46,
        Other = 47,
        UnknowSubscribe = 49,
        PoomUser = 50,
        SMS = 51,
        VMobile = 52,
        StrangeMobile = 53
    }
}
