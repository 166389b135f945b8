/*
 * Holds categories in a dictionary whose keys are major Category objects and whose values are
 * lists of minor ones. GroupCategoryUtility walks both levels to look up a name.
 */
using System.Collections;
using System.Collections.Specialized;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 飞信群的分类：大类 → 小类列表。
    /// </summary>
    public class GroupCategory
    {
        /// <summary>
        /// 一个分类。
        /// </summary>
        public class Category
        {
            /// <summary>编号</summary>
            public string Id;
            /// <summary>名称</summary>
            public string Name;

            public Category()
            {
            }
        }

        /// <summary>
        /// ListDictionary keeps insertion order and matches keys with Equals. For Category, Equals
        /// is reference equality, so two objects with the same Id are separate keys.
        /// </summary>
        private IDictionary _categorys = new ListDictionary();

        public GroupCategory()
        {
        }

        /// <summary>
        /// 大类（Category）→ 小类的 ArrayList（Category），保持服务器给的顺序。
        /// </summary>
        public IDictionary Categorys
        {
            get { return _categorys; }
        }
    }
}
