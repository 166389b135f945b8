namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// HttpManager.GeneralGetInfo 所指的业务。
    /// </summary>
    public enum svc_code_value
    {
        /// <summary>好友搜索</summary>
        BuddyMatching = 0,
        /// <summary>通讯录备份</summary>
        AddressBook = 1,
        /// <summary>通用资费提示</summary>
        generalfeenote = 2
    }
}
