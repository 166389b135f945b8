/*
 * Saves a bitmap as a BMP by cloning it into a 16-bit or 24-bit pixel format and writing the
 * clone.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 把位图存成 BMP 文件。
    /// </summary>
    public static class BitmapFile
    {
        /// <summary>
        /// 存成 BMP；bitsPerPixel 为 16 时存 16 位（RGB555），否则存 24 位。
        /// </summary>
        public static void SaveToFile(Bitmap bmp, string path, int bitsPerPixel)
        {
            // Any value other than 16, such as 8 or 32, selects 24-bit.
            PixelFormat format = bitsPerPixel == 16 ? PixelFormat.Format16bppRgb555 : PixelFormat.Format24bppRgb;
            Bitmap converted = null;
            try
            {
                converted = bmp.Clone(new Rectangle(0, 0, bmp.Width, bmp.Height), format);
            }
            catch (System.Exception)
            {
                // If the requested format fails, 24-bit is tried; an exception here reaches the
                // caller.
                converted = bmp.Clone(new Rectangle(0, 0, bmp.Width, bmp.Height), PixelFormat.Format24bppRgb);
            }
            // Disposes only the clone; the caller keeps ownership of bmp.
            using (converted)
            {
                converted.Save(path, ImageFormat.Bmp);
            }
        }
    }
}
