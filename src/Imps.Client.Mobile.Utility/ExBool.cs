namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 条件搜索用的三态标志。
    /// </summary>
    public enum ExBool
    {
        /// <summary>否</summary>
        False = 0,
        /// <summary>是</summary>
        True = 1,
        /// <summary>不限</summary>
        Unlimited = 2,
        /// <summary>未知</summary>
        Unknow = 3
    }
}
