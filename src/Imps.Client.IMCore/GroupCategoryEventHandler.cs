using Imps.Client.Mobile.Utility;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 飞信群分类已取得。
    /// </summary>
    public delegate void GroupCategoryEventHandler(object sender, GroupCategory category);
}
