using System.Drawing;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 资讯条目的基类。
    /// </summary>
    public class NewsInfoEntryBase
    {
        /// <summary>所属栏目的编号</summary>
        public string sPid;
        /// <summary>编号</summary>
        public string sID;
        /// <summary>标题</summary>
        public string sTitle;
        /// <summary>图标地址（"" 表示没有）</summary>
        public string sIconUrl = string.Empty;
        /// <summary>时间</summary>
        public string sTimeStamp;
        /// <summary>0 = 栏目，1 = 资讯</summary>
        public int nType;
        /// <summary>图标</summary>
        public Image LogoImg;

        public NewsInfoEntryBase()
        {
        }
    }
}
