namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 手机通讯录联系人的来源。
    /// </summary>
    public enum AddressListType
    {
        /// <summary>手机内存（POOM）中的联系人</summary>
        OutlookContact = 0,
        /// <summary>SIM（UIM）卡上的联系人</summary>
        Sim = 1,
        /// <summary>SIM 卡联系人（同 Sim）</summary>
        UIM = Sim,
        /// <summary>从好友资料保存到通讯录的联系人</summary>
        Imported = 2
    }
}
