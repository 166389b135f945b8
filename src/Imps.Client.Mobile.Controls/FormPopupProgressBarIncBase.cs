/*
 * A popup dialog that lays out a label, a progress bar and a second label inside the popup panel's
 * body. It also offers a close method that works from any thread and a hook that runs once after
 * the form first appears. LayoutBody places the three controls using the panel's BodyRect, running
 * after the panel is sized both in the constructor and on every form resize. OnActivated and
 * OnShown both lead into LoadEnd, whose flag lets OnLoadEnd run only once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// 带进度条的弹出框：第一行文字、进度条、第二行文字
    /// </summary>
    public class FormPopupProgressBarIncBase : FormPopupBase
    {
        #region Fields
        private ProgressBar _progressBar;
        private Label _label1;
        private Label _label2;
        /// <summary>
        /// Set on the first Activated or Shown, so OnLoadEnd is not repeated when the form is
        /// activated again.
        /// </summary>
        private bool _loadEnded;
        #endregion

        public FormPopupProgressBarIncBase()
        {
            this._label1 = new Label();
            this._progressBar = new ProgressBar();
            this._label2 = new Label();
            this.m_panel.Controls.Add(this._label1);
            this.m_panel.Controls.Add(this._progressBar);
            this.m_panel.Controls.Add(this._label2);
            // Room for four text lines plus padding. The setter resizes only the panel, not the
            // labels, hence the explicit LayoutBody call next.
            this.PanelBodyHeight = this.Font.Height * 4 + 24;
            this.LayoutBody();
        }

        #region Properties
        /// <summary>进度条</summary>
        public ProgressBar ProgressBarInc
        {
            get { return this._progressBar; }
        }

        /// <summary>第一行文字</summary>
        public string LabelString1
        {
            get { return this._label1.Text; }
            set { this._label1.Text = value; }
        }

        /// <summary>第二行</summary>
        public Label Label2
        {
            get { return this._label2; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// 以 result 关闭窗口（可在其他线程调用）
        /// </summary>
        protected void CloseForm(DialogResult result)
        {
            // A form already disposed is left alone.
            if (this.IsDisposed)
                return;
            if (this.InvokeRequired)
            {
                // From another thread, the call is posted to the UI thread and this one returns at
                // once; the posted call runs this method again on the UI thread.
                this.BeginInvoke(new CloseFormHandler(this.CloseForm), new object[] { result });
                return;
            }
            this.DialogResult = result;
            this.Close();
        }

        private delegate void CloseFormHandler(DialogResult result);

        /// <summary>
        /// 窗口显示出来之后调用一次
        /// </summary>
        protected virtual void OnLoadEnd()
        {
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Activation can happen many times; LoadEnd's flag reduces it to a single OnLoadEnd
            // call.
            this.LoadEnd();
        }

        /// <summary>
        /// 第一次显示出来（没有窗口管理器时不一定有 Activated）
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.LoadEnd();
        }

        private void LoadEnd()
        {
            if (!this._loadEnded)
            {
                this._loadEnded = true;
                this.OnLoadEnd();
            }
        }

        private void LayoutBody()
        {
            // FormPopupBase's constructor can trigger this class's OnResize before these labels
            // exist.
            if (this._label1 == null)
                return;
            // Reads BodyRect from a panel that base.OnResize has already resized, so the layout
            // uses the current panel size.
            Rectangle body = this.m_panel.BodyRect.ToRectangle();
            int line = this.Font.Height + 4;
            this._label1.Bounds = new Rectangle(body.X + 6, body.Y + 4, Math.Max(1, body.Width - 12), line);
            // Each row is font height plus 4. With font height 12, label1 spans body Y+4 to Y+20
            // and the bar Y+24 to Y+40, a 4 px gap.
            this._progressBar.Bounds = new Rectangle(body.X + 6, body.Y + 8 + line, Math.Max(1, body.Width - 12), line);
            // The second label is two rows tall and starts 4 px below the bar, at Y+44 in that
            // example.
            this._label2.Bounds = new Rectangle(body.X + 6, body.Y + 12 + line * 2, Math.Max(1, body.Width - 12), line * 2);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.LayoutBody();
        }
        #endregion
    }
}
