// Stand-in for Microsoft.WindowsCE.Forms.Message of the .NET Compact Framework (Windows Mobile).
using System;

namespace Microsoft.WindowsCE.Forms
{
    /// <summary>
    /// A window message as the Compact Framework hands it to MessageWindow.WndProc.
    /// </summary>
    public struct Message
    {
        #region Fields

        private IntPtr _hWnd;
        private int _msg;
        private IntPtr _wParam;
        private IntPtr _lParam;
        private IntPtr _result;

        #endregion

        #region Properties

        public IntPtr HWnd
        {
            get { return _hWnd; }
            set { _hWnd = value; }
        }

        public int Msg
        {
            get { return _msg; }
            set { _msg = value; }
        }

        public IntPtr WParam
        {
            get { return _wParam; }
            set { _wParam = value; }
        }

        public IntPtr LParam
        {
            get { return _lParam; }
            set { _lParam = value; }
        }

        /// <summary>
        /// What the receiver answers to the sender.
        /// </summary>
        public IntPtr Result
        {
            get { return _result; }
            set { _result = value; }
        }

        #endregion

        /// <summary>
        /// A new message with a zero result.
        /// </summary>
        public static Message Create(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            Message m = new Message();
            m._hWnd = hWnd;
            m._msg = msg;
            m._wParam = wParam;
            m._lParam = lParam;
            m._result = IntPtr.Zero;
            return m;
        }
    }
}
