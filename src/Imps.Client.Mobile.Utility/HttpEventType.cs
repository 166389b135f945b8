namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 资讯应答的种类。
    /// </summary>
    public enum HttpEventType
    {
        /// <summary>资讯条目列表</summary>
        NewsEntryType_Title = 0,
        /// <summary>栏目列表</summary>
        NewsEntryType_SubCatalog = 1,
        /// <summary>资讯正文</summary>
        NewsEntryType_Content = 2,
        /// <summary>图标</summary>
        NewsEntryType_Icon = 3,
        /// <summary>失败</summary>
        Failed_HttpEventHandle = 4
    }
}
