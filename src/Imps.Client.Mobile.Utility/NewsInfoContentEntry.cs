using System.Collections;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 资讯正文。
    /// </summary>
    public class NewsInfoContentEntry : NewsInfoEntryBase
    {
        /// <summary>正文：string 段落和 NewsInfoImageEntry 图片</summary>
        public ArrayList BodyArr = new ArrayList();

        public NewsInfoContentEntry()
        {
        }
    }
}
