namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 按屏幕换算像素（和 fg.helper.Scale 相同的系数）。
    /// </summary>
    public static class IntScaleExtension
    {
        /// <summary>
        /// 设计时（96 dpi）的像素数换算为屏幕上的像素数。
        /// </summary>
        public static int Scale(this int value)
        {
            return fg.helper.Scale(value);
        }
    }
}
