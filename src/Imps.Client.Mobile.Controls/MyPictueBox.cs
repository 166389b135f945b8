/*
 * PictureBox that stretches its image to fill the control's bounds, without keeping the aspect
 * ratio.
 */
using System;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// 拉伸显示图片的图片框
    /// </summary>
    public class MyPictueBox : PictureBox
    {
        public MyPictueBox()
        {
            this.SizeMode = PictureBoxSizeMode.StretchImage;
        }
    }
}
