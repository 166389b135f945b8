/*
 * Style of a group row: OffLine rows are drawn gray when they are not selected.
 */
namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 分组行的样式：在线（正常颜色）或离线（灰色）
    /// </summary>
    public enum GroupShowType
    {
        Online = 0,
        OffLine = 1
    }
}
