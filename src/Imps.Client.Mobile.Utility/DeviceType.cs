namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 好友登录所用的终端。
    /// </summary>
    public enum DeviceType
    {
        /// <summary>未知</summary>
        none = 0,
        /// <summary>电脑客户端</summary>
        PC = 1,
        Fetion = PC,
        /// <summary>手机客户端</summary>
        Mobile = 2,
        /// <summary>WAP 飞信</summary>
        WAP = 3,
        Wap = WAP,
        /// <summary>其它应用</summary>
        AP = 4
    }
}
