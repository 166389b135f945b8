/*
 * Contact list built on MyListBoxBase. Its DrawEmpty override draws a grey hint at 4,4 only while
 * ShowTip is set, and changing ShowTip repaints the control.
 */
using System;
using System.Drawing;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 手机通讯录列表（AddressListBoxItem）；ShowTip 时没有联系人画出提示
    /// </summary>
    public class AddressListBox : MyListBoxBase
    {
        private bool _showTip;

        public AddressListBox()
        {
        }

        public bool ShowTip
        {
            get { return this._showTip; }
            set
            {
                this._showTip = value;
                this.Invalidate();
            }
        }

        protected override void DrawEmpty(Graphics g)
        {
            if (this._showTip)
                g.DrawString("手机通讯录中没有联系人", this.Font, Brushes.Gray, 4, 4);
        }
    }
}
