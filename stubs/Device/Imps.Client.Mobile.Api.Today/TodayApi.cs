// Stand-in for the phone: the project's wrapper over the Fetion plug-in of the Windows Mobile Today (home) screen.
// The plug-in is faked in process: a window registered with PhoneStore that records in device.log every line the
// home screen would list ("today set", "today begin <reason>", "today line <text>", "today end", "today clear").
using System;

namespace Imps.Client.Mobile.Api.Today
{
    /// <summary>
    /// The Fetion item on the phone's Today screen.
    /// </summary>
    public static class TodayApi
    {
        #region Messages and tokens

        /// <summary>To the plug-in: wParam = Fetion's window.</summary>
        public const int DM_SETFETION = 0x0400 + 0x300;

        /// <summary>To the plug-in: Fetion leaves.</summary>
        public const int DM_CLEARFETION = 0x0400 + 0x301;

        /// <summary>To the plug-in: a new list of lines follows, wParam = enumUpdateReason.</summary>
        public const int DM_BEGINUPDATE = 0x0400 + 0x302;

        /// <summary>To the plug-in: the list is complete.</summary>
        public const int DM_ENDUPDATE = 0x0400 + 0x303;

        /// <summary>From the plug-in: the Today screen started, wParam = its window.</summary>
        public const int DM_STARTTODAY = 0x0400 + 0x310;

        /// <summary>From the plug-in: the Today screen stopped.</summary>
        public const int DM_STOPTODAY = 0x0400 + 0x311;

        /// <summary>
        /// Why the Today item is updated.
        /// </summary>
        public enum enumUpdateReason
        {
            DefaultUpdate,
            ChatMessage,
            IdleTimeChanged,
            NewMessage
        }

        /// <summary>
        /// What a WM_COPYDATA sent to Fetion carries.
        /// </summary>
        public enum enumCopyDataToken_to_Fetion
        {
            /// <summary>A captured SMS: number \0 name \0 text.</summary>
            CaptrueSmsNotify = 1,

            /// <summary>The key of the tapped Today item.</summary>
            CommonCallBack = 2
        }

        #endregion

        #region Fields

        private static readonly object _sync = new object();
        private static IntPtr _today = IntPtr.Zero;
        private static IntPtr _fetion = IntPtr.Zero;
        private static int _lineCount;

        #endregion

        #region Wrapper

        /// <summary>
        /// Starts the plug-in for Fetion's window; returns the plug-in's window.
        /// </summary>
        public static IntPtr InitFetionHorT(IntPtr fetionHwnd)
        {
            lock (_sync)
            {
                if (_today == IntPtr.Zero)
                {
                    _today = PhoneStore.NewHandle();
                    PhoneStore.Register(_today, new PhoneWindowProc(TodayWndProc));
                }
                _fetion = fetionHwnd;
            }
            PhoneStore.Record("today", "init", "");
            return _today;
        }

        /// <summary>
        /// The plug-in stops calling back into Fetion.
        /// </summary>
        public static void ClearFetionHorT(IntPtr today)
        {
            if (today != _today)
                return;
            lock (_sync)
            {
                _fetion = IntPtr.Zero;
            }
            PhoneStore.Record("today", "release", "");
        }

        /// <summary>
        /// Hands one line of the Fetion item to the plug-in (between DM_BEGINUPDATE and DM_ENDUPDATE).
        /// </summary>
        public static void CopyDataToFetionHorT(IntPtr today, IntPtr from, int token, string data, int length)
        {
            if (today != _today || data == null)
                return;
            if (length >= 0 && length < data.Length)
                data = data.Substring(0, length);
            lock (_sync)
            {
                _lineCount++;
            }
            PhoneStore.Record("today", "line", data);
        }

        #endregion

        #region The fake plug-in

        /// <summary>
        /// Fetion's window while it is on the Today screen; Zero otherwise.
        /// </summary>
        internal static IntPtr FetionWindow
        {
            get { return _fetion; }
        }

        private static int TodayWndProc(int msg, IntPtr wParam, IntPtr lParam)
        {
            switch (msg)
            {
                case DM_SETFETION:
                    lock (_sync)
                    {
                        _fetion = wParam;
                    }
                    PhoneStore.Record("today", "set", "");
                    return 1;
                case DM_CLEARFETION:
                    lock (_sync)
                    {
                        _fetion = IntPtr.Zero;
                        _lineCount = 0;
                    }
                    PhoneStore.Record("today", "clear", "");
                    return 1;
                case DM_BEGINUPDATE:
                    lock (_sync)
                    {
                        _lineCount = 0;
                    }
                    PhoneStore.Record("today", "begin", ((enumUpdateReason)wParam.ToInt32()).ToString());
                    return 1;
                case DM_ENDUPDATE:
                    PhoneStore.Record("today", "end", _lineCount.ToString());
                    return 1;
                default:
                    return 0;
            }
        }

        #endregion
    }
}
