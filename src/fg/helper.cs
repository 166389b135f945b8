/*
 * Converts 96-dpi design pixels to screen pixels by multiplying by the screen dpi divided by 96
 * and rounding. The dpi is read lazily, once, from a Graphics for the screen; 96 is used when that
 * read fails or gives a non-positive value, and later reads use the cached pair.
 */
using System;
using System.Drawing;

namespace fg
{
    /// <summary>
    /// 按屏幕分辨率换算尺寸。界面按 96 dpi 设计，dpi 只在第一次用到时读取一次。
    /// </summary>
    public static class helper
    {
        #region Fields

        private const float DesignDpi = 96f;
        private static float _dpiX = 0f;
        private static float _dpiY = 0f;
        private static readonly object _lock = new object();

        #endregion

        /// <summary>
        /// 横向的屏幕 dpi
        /// </summary>
        public static float DpiX
        {
            get
            {
                ReadDpi();
                return _dpiX;
            }
        }

        /// <summary>
        /// 纵向的屏幕 dpi
        /// </summary>
        public static float DpiY
        {
            get
            {
                ReadDpi();
                return _dpiY;
            }
        }

        /// <summary>
        /// 把 96 dpi 下的像素数换算成当前屏幕的像素数（横向）
        /// </summary>
        public static int Scale(int px)
        {
            // Example: at 144 dpi, Scale(10) = round(10 × 1.5) = 15. Math.Round rounds halves to
            // the even number.
            return (int)Math.Round(px * DpiX / DesignDpi);
        }

        /// <summary>
        /// 把 96 dpi 下的像素数换算成当前屏幕的像素数（纵向）
        /// </summary>
        public static int ScaleY(int px)
        {
            return (int)Math.Round(px * DpiY / DesignDpi);
        }

        private static void ReadDpi()
        {
            // This unlocked check is the fast path; a positive _dpiX also serves as the flag that
            // the read is done.
            if (_dpiX > 0f)
            {
                return;
            }
            lock (_lock)
            {
                if (_dpiX > 0f)
                {
                    return;
                }
                float x = DesignDpi;
                float y = DesignDpi;
                try
                {
                    using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                    {
                        x = g.DpiX;
                        y = g.DpiY;
                    }
                }
                catch (Exception)
                {
                    // 没有显示设备时按设计分辨率处理
                }
                // _dpiY is written first because a positive _dpiX is what marks both values as
                // read.
                _dpiY = (y > 0f) ? y : DesignDpi;
                _dpiX = (x > 0f) ? x : DesignDpi;
            }
        }
    }
}
