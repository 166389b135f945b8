/*
 * When there are no items, draws the control's Text in gray as a hint, inset 4 pixels.
 */
using System;
using System.Drawing;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 飞信群列表（MyGroupListBoxItem）；没有群时画出 Text 中的提示
    /// </summary>
    public class MyGroupListBox : MyListBoxBase
    {
        public MyGroupListBox()
        {
        }

        protected override void DrawEmpty(Graphics g)
        {
            // The width is clamped to at least 1, so a control narrower than 8 pixels still gets a
            // positive layout rectangle.
            g.DrawString(this.Text, this.Font, Brushes.Gray, new RectangleF(4, 4, Math.Max(1, this.ClientSize.Width - 8), this.ClientSize.Height));
        }
    }
}
