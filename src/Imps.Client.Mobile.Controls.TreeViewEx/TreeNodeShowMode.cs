/*
 * Selects how a tree node is drawn, with three distinct values; Single and ShowName alias 0,
 * Double and ShowMobile alias 1, so a switch may list only one name per value.
 */
namespace Imps.Client.Mobile.Controls.TreeViewEx
{
    /// <summary>
    /// 树节点的显示方式
    /// </summary>
    public enum TreeNodeShowMode
    {
        /// <summary>单行：只显示名字</summary>
        TypeSingleLine = 0,
        Single = TypeSingleLine,
        ShowName = TypeSingleLine,

        /// <summary>双行：第二行显示手机号或心情短语</summary>
        TypeDoubleLine = 1,
        Double = TypeDoubleLine,
        ShowMobile = TypeDoubleLine,

        /// <summary>群列表：只有已加入的群显示为可用</summary>
        OnlineOnly = 2
    }
}
