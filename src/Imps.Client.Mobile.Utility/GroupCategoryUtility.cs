/*
 * Caches one GroupCategory in a static field shared by all callers, and looks up a category name
 * by id across both levels.
 */
using System.Collections;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 飞信群分类的缓存（由 HttpManager.GetGroupCategory 的应答填充）。
    /// </summary>
    public static class GroupCategoryUtility
    {
        private static GroupCategory _groupCategoryInfo;

        /// <summary>
        /// 分类；取到之前为 null。
        /// </summary>
        public static GroupCategory GroupCategoryInfo
        {
            get { return _groupCategoryInfo; }
            set { _groupCategoryInfo = value; }
        }

        /// <summary>
        /// 按编号找分类名称（大类或小类）；找不到返回 ""。
        /// </summary>
        public static string GetGroupCategoryByID(string id)
        {
            if (_groupCategoryInfo == null || id == null)
            {
                return string.Empty;
            }
            // Checks each major key first and then its minor list before moving to the next major
            // key, so if an id repeats, the first match in this order wins.
            foreach (DictionaryEntry entry in _groupCategoryInfo.Categorys)
            {
                GroupCategory.Category major = (GroupCategory.Category)entry.Key;
                // Ids are compared by ordinal string equality, and id is non-null here, so a major
                // category with a null Id never matches.
                if (major.Id == id)
                {
                    return major.Name;
                }
                // A value that is not an ArrayList, including null, is skipped instead of failing
                // a cast.
                ArrayList minors = entry.Value as ArrayList;
                if (minors == null)
                {
                    continue;
                }
                // Every element must be a Category; any other element throws InvalidCastException
                // during this loop.
                foreach (GroupCategory.Category minor in minors)
                {
                    if (minor.Id == id)
                    {
                        return minor.Name;
                    }
                }
            }
            return string.Empty;
        }
    }
}
