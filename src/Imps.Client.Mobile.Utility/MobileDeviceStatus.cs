namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 好友手机的状态。
    /// </summary>
    public enum MobileDeviceStatus
    {
        /// <summary>未知</summary>
        NA = 0,
        /// <summary>手机在线</summary>
        Online = 1,
        /// <summary>手机关机</summary>
        Offline = 2
    }
}
