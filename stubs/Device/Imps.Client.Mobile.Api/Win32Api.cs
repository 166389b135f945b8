// Stand-in for the phone: the project's P/Invoke wrapper over the window functions of coredll.dll (Windows Mobile).
// Messages go to the in-process windows registered with PhoneStore; the window functions work on the open forms.
using System;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Api
{
    /// <summary>
    /// Window functions and message numbers of the phone.
    /// </summary>
    public static class Win32Api
    {
        #region Messages

        public const int WM_MOVE = 0x0003;
        public const int WM_COPYDATA = 0x004A;

        /// <summary>The Today item / notification was tapped (sent by the phone's Today plug-in).</summary>
        public const int WM_NOTICE_CLIENT = 0x0400 + 0x100;

        /// <summary>The notified SMS was read on the phone.</summary>
        public const int WM_NOTICE_DATA_READED = 0x0400 + 0x101;

        /// <summary>The notified SMS was deleted on the phone.</summary>
        public const int WM_NOTICE_DATA_DELETE = 0x0400 + 0x102;

        #endregion

        #region Functions

        /// <summary>
        /// Sends a message to a window of the phone and returns its result (0 for an unknown window).
        /// </summary>
        public static int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            return PhoneStore.SendMessage(hWnd, msg, new IntPtr(wParam), new IntPtr(lParam));
        }

        /// <summary>
        /// Handle of the open form whose caption is windowName (the class name is not looked at); Zero if none.
        /// </summary>
        public static IntPtr FindWindow(string className, string windowName)
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form.Text == windowName && form.IsHandleCreated)
                    return form.Handle;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Brings the form of the window to the front and activates it; false for an unknown window.
        /// </summary>
        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return false;
            Form form = control as Form;
            if (form == null)
                form = control.FindForm();
            if (form == null)
                return false;
            form.BringToFront();
            form.Activate();
            return true;
        }

        /// <summary>
        /// Handle of the open form or control that has captured the mouse; Zero if none.
        /// </summary>
        public static IntPtr GetCapture()
        {
            foreach (Form form in Application.OpenForms)
            {
                Control found = Find(form, true);
                if (found != null)
                    return found.Handle;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Handle of the control that has the keyboard focus; Zero if none.
        /// </summary>
        public static IntPtr GetFocus()
        {
            foreach (Form form in Application.OpenForms)
            {
                Control found = Find(form, false);
                if (found != null)
                    return found.Handle;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// The control (or the parent itself) that has the capture (capture = true) or the focus, depth first.
        /// </summary>
        private static Control Find(Control parent, bool capture)
        {
            if (parent.IsHandleCreated && (capture ? parent.Capture : parent.Focused))
                return parent;
            foreach (Control child in parent.Controls)
            {
                Control found = Find(child, capture);
                if (found != null)
                    return found;
            }
            return null;
        }

        #endregion
    }
}
