/*
 * Read-only, multiline text box that wraps words and scrolls vertically, showing a block of help
 * text on a white background.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// 帮助内容：只读、自动换行、可上下滚动的文字
    /// </summary>
    public class HelpContextListBox : TextBox
    {
        public HelpContextListBox()
        {
            this.Multiline = true;
            this.WordWrap = true;
            this.ReadOnly = true;
            this.ScrollBars = ScrollBars.Vertical;
            this.BackColor = Color.White;
        }
    }
}
