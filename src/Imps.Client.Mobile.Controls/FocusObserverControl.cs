/*
 * A zero-size control that can take focus and passes it straight on to the watched control; placed
 * at either end of a button column, it sends up/down navigation back around that column.
 */
using System;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// 放在按钮列首尾的 0×0 控件：得到焦点时把焦点交给 watched，使上下键在按钮列中循环
    /// </summary>
    public class FocusObserverControl : Control
    {
        private Control _watched;

        public FocusObserverControl(Control watched)
        {
            this._watched = watched;
            this.SetStyle(ControlStyles.Selectable, true);
            this.TabStop = true;
            this.Size = new System.Drawing.Size(0, 0);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // With no watched control, or one that cannot take focus, focus stays on this
            // invisible control.
            if (this._watched != null && this._watched.CanFocus)
                this._watched.Focus();
        }
    }
}
