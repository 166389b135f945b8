/*
 * Portrait file formats numbered 0 to 3; BMP is the zero default.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 头像文件的格式。
    /// </summary>
    public enum ImageType
    {
        BMP = 0,
        PNG = 1,
        GIF = 2,
        JPEG = 3
    }
}
