/*
 * Holds the shared drawing colors as static fields exposed through read-only properties. The field
 * initializers give usable colors even if Initialize is never called, and Initialize replaces them
 * with fixed RGB values. Objects built from these colors, such as PenManager's pens and
 * GdiGraphics' blank background, take the values current at the moment they are built, so
 * Initialize should run before those objects are created.
 */
using System;
using System.Drawing;

namespace fg
{
    /// <summary>
    /// 绘图控件共用的颜色。
    /// </summary>
    public static class ColorManager
    {
        private static Color _backColor = Color.White;
        private static Color _textColor = Color.Black;
        private static Color _grayTextColor = Color.Gray;
        private static Color _titleBackColor = Color.SteelBlue;
        private static Color _titleTextColor = Color.White;
        private static Color _selectedBackColor = Color.LightSteelBlue;
        private static Color _borderColor = Color.DarkGray;

        /// <summary>
        /// 设定共用颜色（飞信的蓝白配色）
        /// </summary>
        public static void Initialize()
        {
            _backColor = Color.White;
            _textColor = Color.Black;
            // FromArgb with three arguments gives a fully opaque color.
            _grayTextColor = Color.FromArgb(128, 128, 128);
            _titleBackColor = Color.FromArgb(49, 106, 197);
            _titleTextColor = Color.White;
            _selectedBackColor = Color.FromArgb(193, 221, 255);
            _borderColor = Color.FromArgb(127, 157, 185);
        }

        public static Color BackColor
        {
            get { return _backColor; }
        }

        public static Color TextColor
        {
            get { return _textColor; }
        }

        public static Color GrayTextColor
        {
            get { return _grayTextColor; }
        }

        public static Color TitleBackColor
        {
            get { return _titleBackColor; }
        }

        public static Color TitleTextColor
        {
            get { return _titleTextColor; }
        }

        public static Color SelectedBackColor
        {
            get { return _selectedBackColor; }
        }

        public static Color BorderColor
        {
            get { return _borderColor; }
        }
    }
}
