/*
 * Holds layout heights designed at 96 dpi. Before Initialize they keep those design values; after
 * it they are scaled by the vertical screen dpi through helper.
 */
using System;

namespace fg
{
    /// <summary>
    /// 界面的尺寸参数（已按屏幕分辨率换算）。
    /// </summary>
    public static class ParamManager
    {
        #region Design sizes (96 dpi)

        private const int TextBoxHeight96 = 22;
        private const int SimpleTitleHeight96 = 20;
        private const int SimpleTitleBorder96 = 2;

        #endregion

        private static int _defaultTextBoxHeight = TextBoxHeight96;
        private static int _simpleTitleAllHeight = SimpleTitleHeight96 + SimpleTitleBorder96;

        /// <summary>
        /// 按屏幕分辨率计算各尺寸
        /// </summary>
        public static void Initialize()
        {
            _defaultTextBoxHeight = helper.ScaleY(TextBoxHeight96);
            // The bar and its border are scaled and rounded separately: at 120 dpi, 20 becomes 25
            // and 2 becomes 2.5, which rounds to even 2, giving 27.
            _simpleTitleAllHeight = helper.ScaleY(SimpleTitleHeight96) + helper.ScaleY(SimpleTitleBorder96);
        }

        /// <summary>
        /// 单行文本框的高度
        /// </summary>
        public static int Default_TextBoxHeight
        {
            get { return _defaultTextBoxHeight; }
        }

        /// <summary>
        /// 简单标题栏（含下边线）的高度
        /// </summary>
        public static int SimpleTitle_AllHeight
        {
            get { return _simpleTitleAllHeight; }
        }
    }
}
