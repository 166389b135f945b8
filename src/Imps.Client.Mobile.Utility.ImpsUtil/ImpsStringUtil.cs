namespace Imps.Client.Mobile.Utility.ImpsUtil
{
    /// <summary>
    /// 字符串小工具。
    /// </summary>
    public static class ImpsStringUtil
    {
        /// <summary>
        /// null 或只有空白。
        /// </summary>
        public static bool IsStringEmpty(string text)
        {
            return text == null || text.Trim().Length == 0;
        }
    }
}
