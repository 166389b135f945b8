/*
 * Label with a transparent background whose Level property picks a text style. Setting Level
 * recolours the label and rebuilds its font as regular or bold.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// 标签；Level 决定文字样式（1 普通说明，2 标题，其他为灰色提示）
    /// </summary>
    public class MyLabel : Label
    {
        private int _level;

        public MyLabel()
        {
            this.BackColor = Color.Transparent;
        }

        public int Level
        {
            get { return this._level; }
            set
            {
                this._level = value;
                // Only levels 1 and 2 are special, and any other value gives grey regular text.
                // The style is applied only when Level is set, so a label that never sets it keeps
                // its inherited colour and font.
                switch (value)
                {
                    case 1:
                        this.ForeColor = Color.Black;
                        // Each new Font is built from the current one, so the family and size
                        // carry over and only the style changes.
                        this.Font = new Font(this.Font, FontStyle.Regular);
                        break;
                    case 2:
                        this.ForeColor = Color.FromArgb(0, 102, 204);
                        this.Font = new Font(this.Font, FontStyle.Bold);
                        break;
                    default:
                        this.ForeColor = Color.Gray;
                        this.Font = new Font(this.Font, FontStyle.Regular);
                        break;
                }
            }
        }
    }
}
