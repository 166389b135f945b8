/*
 * Names the kinds of tab pages. Pages 1 to 6 each have several alias names sharing one value, so
 * code that uses different names for the same page still compares equal, and the three chat pages
 * take the separate values 7, 8 and 9.
 */
namespace TabControlEx
{
    /// <summary>
    /// 选项卡页面类型。同一页面在不同代码中的几个名字取相同的值。
    /// </summary>
    public enum TabPageType
    {
        /// <summary>没有类型</summary>
        None = 0,

        #region 联系人
        ContactPage = 1,
        /// <summary>
        /// Because aliases are the same value, a switch can use only one of them as a case label,
        /// and ToString on such a value may return any of the names.
        /// </summary>
        ContactsPage = ContactPage,
        ContactTreeView = ContactPage,
        FriendList = ContactPage,
        #endregion

        #region 群
        GroupPage = 2,
        GroupsPage = GroupPage,
        PGGroupInfoPage = GroupPage,
        #endregion

        #region 资讯
        NewsInfoPage = 3,
        NewsInfo = NewsInfoPage,
        InfoPage = NewsInfoPage,
        News = NewsInfoPage,
        #endregion

        #region 会话列表
        ChattingPage = 4,
        Chatting = ChattingPage,
        #endregion

        #region 通话记录
        PhoneHistoryPage = 5,
        InCallList = PhoneHistoryPage,
        PhoneHistory = PhoneHistoryPage,
        Tab_PhoneHistory = PhoneHistoryPage,
        #endregion

        #region 消息记录
        MessageHistoryPage = 6,
        ChatMessageList = MessageHistoryPage,
        Tab_MessageHistory = MessageHistoryPage,
        #endregion

        #region 聊天页
        PhoneChatPage = 7,
        NormalChatPage = 8,
        PGGroupChatPage = 9
        #endregion
    }
}
