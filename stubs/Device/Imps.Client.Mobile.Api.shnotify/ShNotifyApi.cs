// Stand-in for the phone: the project's wrapper over the Windows Mobile notification bubble (SHNotification) and
// the registration of the window that receives captured SMS. The bubble is recorded in device.log
// ("notify single ...", "notify multi <count>", "notify clear"); PhoneStore.ClickNotification taps it.
using System;
using System.Text;

namespace Imps.Client.Mobile.Api.shnotify
{
    /// <summary>
    /// The phone's notification bubble.
    /// </summary>
    public static class ShNotifyApi
    {
        /// <summary>Message sent to the registered window when the user taps the bubble.</summary>
        internal const int WM_NOTIFY_CLICK = 1225;

        private static readonly object _sync = new object();
        private static IntPtr _window = IntPtr.Zero;
        private static string _key = string.Empty;

        /// <summary>
        /// Registers the window that receives captured SMS and taps on the bubble.
        /// </summary>
        public static void InitNotify(IntPtr hwnd)
        {
            lock (_sync)
            {
                _window = hwnd;
            }
            PhoneStore.Record("notify", "init", "");
        }

        /// <summary>
        /// Forgets the registered window.
        /// </summary>
        public static void DestroyNotify()
        {
            lock (_sync)
            {
                _window = IntPtr.Zero;
            }
            PhoneStore.Record("notify", "destroy", "");
        }

        /// <summary>
        /// Shows one message in the bubble; key identifies it (the sender's number).
        /// </summary>
        public static void SetSingleNotify(string number, string nickName, string htmlMsg, string key, string extra)
        {
            lock (_sync)
            {
                _key = key == null ? string.Empty : key;
            }
            PhoneStore.Record("notify", "single", number + " " + nickName + " " + htmlMsg);
        }

        /// <summary>
        /// Shows "count new messages" in the bubble.
        /// </summary>
        public static void SetMultiNotify(int count)
        {
            PhoneStore.Record("notify", "multi", count.ToString());
        }

        /// <summary>
        /// Takes the bubble away.
        /// </summary>
        public static void SetDefaultNotify()
        {
            lock (_sync)
            {
                _key = string.Empty;
            }
            PhoneStore.Record("notify", "clear", "");
        }

        /// <summary>
        /// Appends the key of the message in the bubble to buf (at most capacity - 1 characters); false when none.
        /// </summary>
        public static bool GetNotifyKey(StringBuilder buf, int capacity)
        {
            string key;
            lock (_sync)
            {
                key = _key;
            }
            if (key.Length == 0 || capacity <= 1)
                return false;
            if (key.Length > capacity - 1)
                key = key.Substring(0, capacity - 1);
            buf.Append(key);
            return true;
        }

        /// <summary>
        /// The registered window; Zero when none.
        /// </summary>
        internal static IntPtr NotifyWindow
        {
            get { return _window; }
        }
    }
}
