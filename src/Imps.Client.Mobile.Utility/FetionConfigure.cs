/*
 * Holds three display settings with defaults set at construction: no background picture path,
 * message time shown, and grouping by user-defined groups.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 其它界面版本用的设置。
    /// </summary>
    public class FetionConfigure
    {
        /// <summary>背景图片的路径</summary>
        public string BackPicPath = string.Empty;
        /// <summary>消息中显示时间</summary>
        public bool SendTime = true;
        /// <summary>联系人树的分组方式</summary>
        public GroupType _groupType = GroupType.TypeGroup;

        public FetionConfigure()
        {
        }
    }
}
