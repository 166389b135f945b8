/*
 * An image inside news content; it adds its width and height to the base entry fields.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 资讯正文中的图片。
    /// </summary>
    public class NewsInfoImageEntry : NewsInfoEntryBase
    {
        /// <summary>宽</summary>
        public int nWidth;
        /// <summary>高</summary>
        public int nHeight;

        public NewsInfoImageEntry()
        {
        }
    }
}
