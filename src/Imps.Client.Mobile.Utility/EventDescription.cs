/*
 * Maps a server status code to a Chinese message. 401 and 403 share one text, as do 500 and 503.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 服务器状态码的说明文字。
    /// </summary>
    public static class EventDescription
    {
        /// <summary>
        /// 取状态码的中文说明。
        /// </summary>
        public static string GetDescription(int status)
        {
            switch (status)
            {
                case 400:
                    return "请求错误。";
                case 401:
                case 403:
                    return "没有权限。";
                case 404:
                    return "用户不存在。";
                case 408:
                    return "请求超时。";
                case 486:
                    return "对方忙。";
                case 500:
                case 503:
                    return "服务器错误，请稍后再试。";
                default:
                    // Any other code gets a generic text that embeds the number; for example, 302
                    // yields that text with 302 inside the parentheses.
                    return string.Format("操作失败（{0}）。", status);
            }
        }
    }
}
