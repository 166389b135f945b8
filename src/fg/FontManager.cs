/*
 * Creates four shared fonts from one generic sans-serif family on first use and hands them out
 * through properties. Each getter builds the fonts if they are missing, and Dispose drops them so
 * the next read builds them again. Initialize disposes the current fonts first, so a Font taken
 * before a later Initialize or Dispose is a disposed object and must be read again from the
 * property.
 */
using System;
using System.Drawing;

namespace fg
{
    /// <summary>
    /// 绘图控件共用的字体。
    /// </summary>
    public static class FontManager
    {
        private static Font _defaultFont;
        private static Font _boldFont;
        private static Font _smallFont;
        private static Font _titleFont;

        /// <summary>
        /// 创建共用字体（可重复调用，旧字体会被释放）
        /// </summary>
        public static void Initialize()
        {
            Dispose();
            FontFamily family = FontFamily.GenericSansSerif;
            _defaultFont = new Font(family, 9f, FontStyle.Regular);
            _boldFont = new Font(family, 9f, FontStyle.Bold);
            _smallFont = new Font(family, 8f, FontStyle.Regular);
            _titleFont = new Font(family, 10f, FontStyle.Bold);
        }

        /// <summary>
        /// 释放共用字体
        /// </summary>
        public static void Dispose()
        {
            if (_defaultFont != null) _defaultFont.Dispose();
            if (_boldFont != null) _boldFont.Dispose();
            if (_smallFont != null) _smallFont.Dispose();
            if (_titleFont != null) _titleFont.Dispose();
            _defaultFont = null;
            _boldFont = null;
            _smallFont = null;
            _titleFont = null;
        }

        private static void EnsureCreated()
        {
            // Only the default font is tested, because Initialize and Dispose always set all four
            // fonts together, so one null means all are null.
            if (_defaultFont == null)
            {
                Initialize();
            }
        }

        /// <summary>
        /// 正文字体
        /// </summary>
        public static Font DefaultFont
        {
            get { EnsureCreated(); return _defaultFont; }
        }

        /// <summary>
        /// 正文粗体
        /// </summary>
        public static Font BoldFont
        {
            get { EnsureCreated(); return _boldFont; }
        }

        /// <summary>
        /// 小号字体（时间、提示）
        /// </summary>
        public static Font SmallFont
        {
            get { EnsureCreated(); return _smallFont; }
        }

        /// <summary>
        /// 标题字体
        /// </summary>
        public static Font TitleFont
        {
            get { EnsureCreated(); return _titleFont; }
        }
    }
}
