/*
 * Creates three shared pens on first use from the colors ColorManager holds at that moment and
 * hands them out through properties. A later ColorManager.Initialize does not change pens already
 * made; PenManager.Initialize must run again. Because that call disposes the old pens first, a Pen
 * taken earlier should not be kept.
 */
using System;
using System.Drawing;

namespace fg
{
    /// <summary>
    /// 绘图控件共用的画笔（颜色取自 ColorManager）。
    /// </summary>
    public static class PenManager
    {
        private static Pen _borderPen;
        private static Pen _selectedPen;
        private static Pen _textPen;

        /// <summary>
        /// 按当前颜色创建共用画笔（可重复调用，旧画笔会被释放）
        /// </summary>
        public static void Initialize()
        {
            Dispose();
            _borderPen = new Pen(ColorManager.BorderColor);
            _selectedPen = new Pen(ColorManager.TitleBackColor);
            _textPen = new Pen(ColorManager.TextColor);
        }

        /// <summary>
        /// 释放共用画笔
        /// </summary>
        public static void Dispose()
        {
            if (_borderPen != null) _borderPen.Dispose();
            if (_selectedPen != null) _selectedPen.Dispose();
            if (_textPen != null) _textPen.Dispose();
            _borderPen = null;
            _selectedPen = null;
            _textPen = null;
        }

        private static void EnsureCreated()
        {
            // Initialize and Dispose always set all three pens together, so testing one is enough.
            if (_borderPen == null)
            {
                Initialize();
            }
        }

        /// <summary>
        /// 边框
        /// </summary>
        public static Pen BorderPen
        {
            get { EnsureCreated(); return _borderPen; }
        }

        /// <summary>
        /// 选中项的边框
        /// </summary>
        public static Pen SelectedPen
        {
            get { EnsureCreated(); return _selectedPen; }
        }

        /// <summary>
        /// 与文字同色的线
        /// </summary>
        public static Pen TextPen
        {
            get { EnsureCreated(); return _textPen; }
        }
    }
}
