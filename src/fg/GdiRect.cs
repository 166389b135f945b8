/*
 * An immutable value type for laying out areas. Each method returns a new rectangle cut from this
 * one, and the constructor clamps a negative width or height to zero, so every result has a
 * non-negative size while X and Y are taken as given.
 */
using System;
using System.Drawing;

namespace fg
{
    /// <summary>
    /// 矩形（左、上、宽、高），用于按区域摆放控件。
    /// </summary>
    public struct GdiRect
    {
        #region Fields

        private int _x;
        private int _y;
        private int _width;
        private int _height;

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public GdiRect(int x, int y, int width, int height)
        {
            _x = x;
            _y = y;
            // A negative size produced by the subtractions in the cutting methods ends up as 0
            // here.
            _width = (width < 0) ? 0 : width;
            _height = (height < 0) ? 0 : height;
        }

        /// <summary>
        /// 由左、上、宽、高创建
        /// </summary>
        public static GdiRect FromXYWH(int x, int y, int w, int h)
        {
            return new GdiRect(x, y, w, h);
        }

        #region Properties

        public int X
        {
            get { return _x; }
        }

        public int Y
        {
            get { return _y; }
        }

        public int Width
        {
            get { return _width; }
        }

        public int Height
        {
            get { return _height; }
        }

        #endregion

        #region Sub rectangles

        /// <summary>
        /// 转成 Rectangle
        /// </summary>
        public Rectangle ToRectangle()
        {
            return new Rectangle(_x, _y, _width, _height);
        }

        /// <summary>
        /// 顶部高为 h 的一条
        /// </summary>
        public GdiRect TopRect(int h)
        {
            return new GdiRect(_x, _y, _width, Math.Min(h, _height));
        }

        /// <summary>
        /// 底部高为 h 的一条
        /// </summary>
        public GdiRect BottomRect(int h)
        {
            int hh = Math.Min(h, _height);
            // Example: for (0, 0, 100, 50), BottomRect(20) gives y = 50 − 20 = 30 and height 20.
            // Asking for more than 50 returns the whole rectangle.
            return new GdiRect(_x, _y + _height - hh, _width, hh);
        }

        /// <summary>
        /// 从顶部往下 top 处开始、高为 h 的一条
        /// </summary>
        public GdiRect MiddleRectV(int top, int h)
        {
            // The offset is clamped to 0..height so the strip starts inside the rectangle.
            // Example: height 50, top 40 and h 20 give y + 40 and height min(20, 10) = 10.
            int t = Math.Max(0, Math.Min(top, _height));
            return new GdiRect(_x, _y + t, _width, Math.Min(h, _height - t));
        }

        /// <summary>
        /// 左边宽为 w 的一块
        /// </summary>
        public GdiRect LeftRect(int w)
        {
            return new GdiRect(_x, _y, Math.Min(w, _width), _height);
        }

        /// <summary>
        /// 右边宽为 w 的一块
        /// </summary>
        public GdiRect RightRect(int w)
        {
            int ww = Math.Min(w, _width);
            return new GdiRect(_x + _width - ww, _y, ww, _height);
        }

        /// <summary>
        /// 居中的宽 w、高 h 的一块
        /// </summary>
        public GdiRect CenterRect(int w, int h)
        {
            // Sizes are not clamped here, so a w wider than the rectangle puts the result to the
            // left of it: width 100 and w 120 give x − 10. Integer division drops the odd pixel.
            return new GdiRect(_x + (_width - w) / 2, _y + (_height - h) / 2, w, h);
        }

        /// <summary>
        /// 向下移动 dy
        /// </summary>
        public GdiRect MoveDown(int dy)
        {
            return new GdiRect(_x, _y + dy, _width, _height);
        }

        /// <summary>
        /// 纵向切成两块：上面高为 h，下面是其余部分
        /// </summary>
        public void SplitV(int h, out GdiRect top, out GdiRect rest)
        {
            top = TopRect(h);
            // The rest begins where the clamped top strip ends, so the two pieces exactly cover
            // the rectangle. A negative h gives an empty top and the whole rectangle as the rest.
            rest = new GdiRect(_x, _y + top.Height, _width, _height - top.Height);
        }

        #endregion
    }
}
