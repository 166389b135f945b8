namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// HttpManager.GeneralGetInfo 取的文本规格。
    /// </summary>
    public enum Size_value_type
    {
        /// <summary>默认</summary>
        Default = 0,
        /// <summary>手机小屏</summary>
        MobileSize1 = 1
    }
}
