// Stand-in for the phone: the SMS capture of Windows Mobile (a MAPI rule that hands incoming SMS to Fetion).
// It watches sms_inbox.txt of the phone's folder: every line appended after SmsListenerStart (number, name, text)
// is sent as WM_COPYDATA (CaptrueSmsNotify, "number\0name\0text") to the window given to ShNotifyApi.InitNotify.
using System;
using System.IO;
using System.Text;
using System.Threading;

using Imps.Client.Mobile.Api.Today;

namespace Imps.Client.Mobile.Api.shnotify
{
    /// <summary>
    /// Capture of the SMS that arrive on the phone.
    /// </summary>
    public static class SmsModel
    {
        private const string InboxFile = "sms_inbox.txt";
        private const int PollInterval = 500;

        private static readonly object _sync = new object();
        private static readonly object _pollLock = new object();
        private static Timer _timer;
        private static long _offset;

        /// <summary>
        /// Starts capturing the SMS that arrive from now on.
        /// </summary>
        public static void SmsListenerStart()
        {
            lock (_sync)
            {
                if (_timer != null)
                    return;
                string path = PhoneStore.GetPath(InboxFile);
                _offset = File.Exists(path) ? new FileInfo(path).Length : 0;
                _timer = new Timer(new TimerCallback(Poll), null, PollInterval, PollInterval);
            }
            PhoneStore.Record("sms", "listen", "");
        }

        /// <summary>
        /// Stops capturing (MapiRuleApi.DisableFetionMapiRule).
        /// </summary>
        internal static void SmsListenerStop()
        {
            lock (_sync)
            {
                if (_timer == null)
                    return;
                _timer.Dispose();
                _timer = null;
            }
            PhoneStore.Record("sms", "stop", "");
        }

        /// <summary>
        /// Hands the complete lines appended since the last look to the registered window.
        /// </summary>
        private static void Poll(object state)
        {
            if (!Monitor.TryEnter(_pollLock))
                return;
            try
            {
                IntPtr window = ShNotifyApi.NotifyWindow;
                if (window == IntPtr.Zero)
                    return;
                string path = PhoneStore.GetPath(InboxFile);
                if (!File.Exists(path))
                    return;
                string text;
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    if (fs.Length < _offset)
                        _offset = fs.Length;
                    if (fs.Length == _offset)
                        return;
                    byte[] bytes = new byte[fs.Length - _offset];
                    fs.Seek(_offset, SeekOrigin.Begin);
                    int read = 0;
                    while (read < bytes.Length)
                    {
                        int n = fs.Read(bytes, read, bytes.Length - read);
                        if (n <= 0)
                            break;
                        read += n;
                    }
                    int end = Array.LastIndexOf(bytes, (byte)'\n', read - 1);
                    if (end < 0)
                        return;
                    text = Encoding.UTF8.GetString(bytes, 0, end + 1);
                    _offset += end + 1;
                }
                foreach (string line in text.Split('\n'))
                {
                    string[] fields = PhoneStore.ParseLine(line);
                    if (fields == null)
                        continue;
                    string number = PhoneStore.Field(fields, 0);
                    string name = PhoneStore.Field(fields, 1);
                    string body = PhoneStore.Field(fields, 2);
                    PhoneStore.Record("sms", "captured", number);
                    PhoneStore.SendCopyData(window, (int)TodayApi.enumCopyDataToken_to_Fetion.CaptrueSmsNotify,
                        number + "\0" + name + "\0" + body);
                }
            }
            catch (Exception ex)
            {
                PhoneStore.Record("sms", "error", ex.Message);
            }
            finally
            {
                Monitor.Exit(_pollLock);
            }
        }
    }
}
