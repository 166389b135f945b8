/*
 * Panel whose only change from the base class is a white background.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// 放控件的白底面板
    /// </summary>
    public class SimplePanel : Panel
    {
        public SimplePanel()
        {
            this.BackColor = Color.White;
        }
    }
}
