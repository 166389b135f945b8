/*
 * Label whose height is recomputed to fit its wrapped text whenever the text, font or size
 * changes. FitHeight wraps the text to the current width minus 2 with
 * ListControl.Common.FormatMultiLineString. It measures the result with a Graphics from a scratch
 * 1x1 bitmap and sets Height to that measured height plus 2.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// 自动换行的提示标签：高度随文字和宽度变化，正好放下换行后的文字。
    /// </summary>
    public class MultiLineLabel : Label
    {
        /// <summary>
        /// Re-entry guard: setting Height raises OnResize, which would call FitHeight again.
        /// </summary>
        private bool _fitting;

        public MultiLineLabel()
        {
            // AutoSize is off so that FitHeight alone decides the height.
            this.AutoSize = false;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            this.FitHeight();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            this.FitHeight();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.FitHeight();
        }

        /// <summary>
        /// 按当前宽度把高度调到放下全部文字
        /// </summary>
        private void FitHeight()
        {
            if (this._fitting || this.Width <= 0)
                return;
            this._fitting = true;
            try
            {
                int height;
                using (Bitmap bmp = new Bitmap(1, 1))
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    string text = ListControl.Common.FormatMultiLineString(g, this.Text, this.Width - 2, this.Font);
                    // Empty wrapped text still reserves one font-height line. Measured heights are
                    // rounded up, e.g. 31.2 becomes 32, then 34 after the padding.
                    height = text.Length == 0 ? this.Font.Height : (int)Math.Ceiling(g.MeasureString(text, this.Font).Height);
                }
                height += 2;
                // Height is assigned only when it differs, which avoids a needless resize.
                if (this.Height != height)
                    this.Height = height;
            }
            finally
            {
                this._fitting = false;
            }
        }
    }
}
