// Stand-in for Microsoft.WindowsCE.Forms.MessageWindow of the .NET Compact Framework (Windows Mobile).
// A hidden control whose handle exists from the constructor on, so that BeginInvoke on it works from another
// thread; its handle is registered with the stand-in phone (PhoneStore) so that the phone's programs can send it
// messages (Win32Api.SendMessage), which arrive in the Compact-Framework-style WndProc below.
using System;

using Imps.Client.Mobile.Api;

namespace Microsoft.WindowsCE.Forms
{
    /// <summary>
    /// A window that only receives messages.
    /// </summary>
    public class MessageWindow : System.Windows.Forms.Control
    {
        private IntPtr _hwnd;

        /// <summary>
        /// Creates the (hidden) window and registers it with the phone.
        /// </summary>
        public MessageWindow()
        {
            // This stub derives from the desktop Control, so it has Visible, Invoke and
            // BeginInvoke; the Compact Framework's MessageWindow is not a control.
            this.Visible = false;
            this.CreateHandle();
            _hwnd = this.Handle;
            PhoneStore.Register(_hwnd, new PhoneWindowProc(Deliver));
        }

        /// <summary>
        /// The window's handle.
        /// </summary>
        public IntPtr Hwnd
        {
            get { return _hwnd; }
        }

        /// <summary>
        /// Receives the window's messages; subclasses override it. The base handles none: it answers 0 (as
        /// DefWindowProc does for the messages of a message-only window).
        /// </summary>
        protected virtual void WndProc(ref Message m)
        {
            m.Result = IntPtr.Zero;
        }

        /// <summary>
        /// Messages of the desktop window system are passed to the Compact-Framework-style WndProc as well.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            Message message = Message.Create(m.HWnd, m.Msg, m.WParam, m.LParam);
            WndProc(ref message);
            base.WndProc(ref m);
        }

        /// <summary>
        /// A message sent by the phone: handled on the window's thread, returns its result.
        /// </summary>
        private int Deliver(int msg, IntPtr wParam, IntPtr lParam)
        {
            if (this.IsDisposed)
                return 0;
            if (this.InvokeRequired)
                return (int)this.Invoke(new PhoneWindowProc(Deliver), new object[] { msg, wParam, lParam });
            Message m = Message.Create(_hwnd, msg, wParam, lParam);
            WndProc(ref m);
            return m.Result.ToInt32();
        }

        protected override void Dispose(bool disposing)
        {
            PhoneStore.Unregister(_hwnd);
            base.Dispose(disposing);
        }
    }
}
