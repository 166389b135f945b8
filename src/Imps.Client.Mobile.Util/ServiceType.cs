using System;

namespace Imps.Client.Mobile.Util
{
    /// <summary>
    /// 关闭服务窗口（CloseImpsServiceFrm）要关闭的服务。
    /// </summary>
    public enum ServiceType
    {
        /// <summary>
        /// 飞信服务
        /// </summary>
        Fetion = 0,
        COMMON = Fetion,

        /// <summary>
        /// 好友搜索
        /// </summary>
        FriendSearch = 1,
        PHONE_LOCATION = FriendSearch,

        /// <summary>
        /// 通讯录同步
        /// </summary>
        AddressBook = 2,
        ADDRESS_BOOK = AddressBook
    }
}
