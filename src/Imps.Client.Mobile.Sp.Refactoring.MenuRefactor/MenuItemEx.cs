using System.Windows.Forms;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    /// <summary>
    /// 扩展的菜单按钮，增加了ID属性
    /// </summary>
    public class MenuItemEx : MenuItem
    {
        /// <summary>
        /// 按钮ID
        /// </summary>
        public int Id;
    }

    /// <summary>
    /// 文件传输扩展了菜单按钮
    /// </summary>
    public class MenuFileTransferContextItemEx : MenuItem
    {
        /// <summary>
        /// 该菜单按钮携带的数据
        /// </summary>
        public object Tag;
    }
}
