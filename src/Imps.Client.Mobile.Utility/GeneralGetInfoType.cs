namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// HttpManager.GeneralGetInfo 取的信息种类。
    /// </summary>
    public enum GeneralGetInfoType
    {
        /// <summary>服务条款</summary>
        GetSvcClause = 0,
        /// <summary>资费说明</summary>
        GetFeeInfo = 1,
        /// <summary>资费提示</summary>
        GeneralFeeText = 2
    }
}
