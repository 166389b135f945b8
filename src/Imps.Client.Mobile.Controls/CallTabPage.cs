/*
 * A tab page with the given title whose only child is a CallListBox docked to fill it; the list is
 * exposed read-only so CallTabControl can focus it and callers can fill it.
 */
using System;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// 通话记录的一页：一个铺满的 CallListBox
    /// </summary>
    public class CallTabPage : TabPage
    {
        private CallListBox _callListBox;

        public CallTabPage(string text)
        {
            this.Text = text;
            this._callListBox = new CallListBox();
            this._callListBox.Dock = DockStyle.Fill;
            this.Controls.Add(this._callListBox);
        }

        public CallListBox CallListBox
        {
            get { return this._callListBox; }
        }
    }
}
