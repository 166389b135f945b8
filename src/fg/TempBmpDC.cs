/*
 * Keeps one shared off-screen bitmap and its Graphics for controls to draw into. Initialize
 * rebuilds it at the screen size, while GetGraphics only ever grows it. Growing disposes the old
 * bitmap and Graphics, so the Graphics must be fetched again for each drawing pass instead of
 * being kept, and the bitmap is not cleared between uses.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace fg
{
    /// <summary>
    /// 绘图控件共用的草稿位图（先画在这里再一次贴到屏幕，避免闪烁）。
    /// </summary>
    public static class TempBmpDC
    {
        private static Bitmap _bitmap;
        private static Graphics _graphics;
        private static readonly object _lock = new object();

        /// <summary>
        /// 按屏幕大小创建草稿位图
        /// </summary>
        public static void Initialize()
        {
            Size size = new Size(240, 320);
            try
            {
                Rectangle screen = Screen.PrimaryScreen.Bounds;
                if (screen.Width > 0 && screen.Height > 0)
                {
                    size = screen.Size;
                }
            }
            catch (Exception)
            {
                // 没有显示设备时按设计尺寸
            }
            EnsureSize(size.Width, size.Height, true);
        }

        /// <summary>
        /// 得到至少 width×height 大的草稿画布
        /// </summary>
        public static Graphics GetGraphics(int width, int height)
        {
            EnsureSize(width, height, false);
            return _graphics;
        }

        /// <summary>
        /// 草稿位图
        /// </summary>
        public static Bitmap Bitmap
        {
            get
            {
                if (_bitmap == null)
                {
                    Initialize();
                }
                return _bitmap;
            }
        }

        private static void EnsureSize(int width, int height, bool force)
        {
            lock (_lock)
            {
                // Without force, a bitmap that is already big enough is reused as it is.
                if (!force && _bitmap != null && _bitmap.Width >= width && _bitmap.Height >= height)
                {
                    return;
                }
                // A zero or negative request still gives at least a 1×1 bitmap.
                int w = Math.Max(1, width);
                int h = Math.Max(1, height);
                if (_bitmap != null && !force)
                {
                    // Growing keeps the larger of the old and requested size in each direction: a
                    // 240×320 bitmap asked for 300×100 becomes 300×320.
                    w = Math.Max(w, _bitmap.Width);
                    h = Math.Max(h, _bitmap.Height);
                }
                if (_graphics != null)
                {
                    _graphics.Dispose();
                }
                if (_bitmap != null)
                {
                    _bitmap.Dispose();
                }
                _bitmap = new Bitmap(w, h);
                _graphics = Graphics.FromImage(_bitmap);
            }
        }
    }
}
