/*
 * Builds a tab control with three CallTabPage pages in fixed order: index 0 answered, 1 missed and
 * 2 dialed, each with its own CallListBox. Left and Right keys are intercepted to step the
 * selection with wrap-around. Every selection change focuses the new page's list box and then
 * raises TabChanged.
 */
using System;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// 通话记录的三页：已接、未接、已拨。左右键切换，切换后触发 TabChanged。
    /// </summary>
    public class CallTabControl : TabControl
    {
        private CallTabPage _getedPage;
        private CallTabPage _noGetPage;
        private CallTabPage _dailPage;

        /// <summary>切换了页</summary>
        public event EventHandler TabChanged;

        public CallTabControl()
        {
            this._getedPage = new CallTabPage("已接");
            this._noGetPage = new CallTabPage("未接");
            this._dailPage = new CallTabPage("已拨");
            this.TabPages.Add(this._getedPage);
            this.TabPages.Add(this._noGetPage);
            this.TabPages.Add(this._dailPage);
        }

        public CallTabPage GetedPage
        {
            get { return this._getedPage; }
        }

        public CallTabPage NoGetPage
        {
            get { return this._noGetPage; }
        }

        public CallTabPage DailPage
        {
            get { return this._dailPage; }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (this.SelectedTab != null)
                ((CallTabPage)this.SelectedTab).CallListBox.Focus();
            // Raised after the focus move, so handlers see the new page already focused.
            if (this.TabChanged != null)
                this.TabChanged(this, e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Left || keyData == Keys.Right)
            {
                int count = this.TabPages.Count;
                int index = this.SelectedIndex + (keyData == Keys.Right ? 1 : -1);
                // Adding count before the modulo keeps the index non-negative: with 3 pages, Left
                // from 0 gives (-1 + 3) % 3 = 2, and Right from 2 gives 5 % 3 = 0.
                this.SelectedIndex = (index + count) % count;
                // Returning true consumes the key, so it does not reach the focused control.
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
