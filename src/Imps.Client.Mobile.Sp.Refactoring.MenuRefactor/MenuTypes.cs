namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    /// <summary>
    /// 菜单种类，MenuFactory / MenuItemFactory 据此创建菜单。
    /// 调用处使用的别名与工厂处理的名称取同一个值。
    /// </summary>
    public enum MenuTypes
    {
        /// <summary>联系人主菜单</summary>
        BuddyMenu,
        ContactMenu = BuddyMenu,
        /// <summary>会话窗口菜单</summary>
        ContactsChat,
        ChatMenu = ContactsChat,
        /// <summary>飞信群会话菜单</summary>
        GroupChat,
        PGGroupChatMenu = GroupChat,
        /// <summary>飞信群页菜单</summary>
        GroupMenu,
        GroupsMenu = GroupMenu,
        /// <summary>离线菜单</summary>
        OfflineMenu,
        /// <summary>通讯录联系人菜单</summary>
        AddressListContact,
        AddressListMenu = AddressListContact,
        /// <summary>会话列表菜单</summary>
        ChattingForm,
        ChattingMenu = ChattingForm,
        /// <summary>通话记录菜单</summary>
        PhoneHistoryForm,
        PhoneHistoryMenu = PhoneHistoryForm,
        cmPhoneRecord = PhoneHistoryForm,
        /// <summary>消息记录菜单</summary>
        MessageHistoryForm,
        MessageHistoryMenu = MessageHistoryForm,
        MessagesHistory = MessageHistoryForm,
        /// <summary>会话页语音片段菜单项</summary>
        ContactPageVoiceClip,
        ChatVoiceCLipMenu = ContactPageVoiceClip
    }
}
