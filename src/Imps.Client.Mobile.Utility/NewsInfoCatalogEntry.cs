/*
 * A catalog node that holds child entries, plus the last selected row and scroll offset. Both
 * numbers start at zero.
 */
using System.Collections;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 资讯栏目：下级条目的列表。
    /// </summary>
    public class NewsInfoCatalogEntry : NewsInfoEntryBase
    {
        /// <summary>下级条目（NewsInfoEntryBase）</summary>
        public ArrayList oSubCatalogsArr = new ArrayList();
        /// <summary>上次选中的行</summary>
        public int m_nSelectIndex;
        /// <summary>上次滚动的位置</summary>
        public int m_nStartY;

        public NewsInfoCatalogEntry()
        {
        }
    }
}
