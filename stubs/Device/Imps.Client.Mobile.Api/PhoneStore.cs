// Stand-in for the phone (Windows Mobile smartphone): its storage and its window-message plumbing.
// Not a type of the first commit. Every phone stand-in under stubs/Device keeps its data here, in one folder of
// plain text files (UTF-8, one record a line, fields separated by TAB, '#' starts a comment line; a TAB, line break
// or backslash inside a field is written \t, \n, \r, \\):
//   contacts.txt   id, FullName, Mobile, Home, Home2, Business, Business2, Company   (phone memory, PoomApi)
//   sim.txt        id, name, number                                                 (SIM card, PoomLogic)
//   calllog.txt    id, number, name, kind (I/O/U), start, end, connected (0/1)       (call log, PhoneManager)
//   sms_inbox.txt  number, name, text     (SMS that arrive on the phone; SmsModel captures the new lines)
//   sms_sent.txt   time, number, gsm|ucs2, text                                      (SmsApi)
//   device.log     time, area, action, details   (all the phone would only show: Today screen, bubble, sound ...)
//   camera/        pictures the camera takes (JPEG)
//   pick.txt       optional: first line = the file the next open-file dialog returns without showing itself
//   card.txt       optional: first line = the contact card the next editor returns without showing itself
//                  (FullName, Mobile, Home, Home2, Business, Business2, Company; or the word cancel)
// Times are yyyy-MM-dd HH:mm:ss. The folder is "phone" beside the executable unless Folder is set (the key
// PhoneFolder of Fetion.config, or a test).
// The phone's other programs talk to Fetion through window messages: PhoneStore keeps the table of in-process
// windows (every MessageWindow, the Today plug-in) and delivers SendMessage to them.
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;

using Imps.Client.Mobile.Api.shnotify;
using Imps.Client.Mobile.Api.Today;

namespace Imps.Client.Mobile.Api
{
    /// <summary>
    /// The stand-in phone's store (a folder of text files) and its window-message router.
    /// </summary>
    public static class PhoneStore
    {
        #region Fields

        public const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>Width of the phone's screen in pixels.</summary>
        public const int ScreenWidth = 240;

        /// <summary>Height of the phone's screen in pixels.</summary>
        public const int ScreenHeight = 320;

        private static readonly object _sync = new object();
        private static readonly Encoding _encoding = new UTF8Encoding(false);
        private static string _folder;

        private static Hashtable _windows = new Hashtable();
        private static Hashtable _copyData = new Hashtable();
        private static int _lastHandle = 0x7F000000;

        #endregion

        #region Folder and files

        /// <summary>
        /// The phone's folder: "phone" beside the executable unless set (key PhoneFolder of Fetion.config, tests).
        /// A relative path is taken from the executable's folder.
        /// </summary>
        public static string Folder
        {
            get
            {
                lock (_sync)
                {
                    if (_folder == null)
                        _folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "phone");
                    return _folder;
                }
            }
            set
            {
                lock (_sync)
                {
                    if (value == null || value.Trim().Length == 0)
                        _folder = null;
                    else
                        _folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, value.Trim());
                }
            }
        }

        /// <summary>
        /// Full path of a file (or sub-folder) of the phone's folder; the folder is created on first use.
        /// </summary>
        public static string GetPath(string name)
        {
            string folder = Folder;
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }

        /// <summary>
        /// All records of a file (empty when the file does not exist), each a string[] of its fields.
        /// </summary>
        public static ArrayList ReadRecords(string name)
        {
            ArrayList records = new ArrayList();
            lock (_sync)
            {
                string path = GetPath(name);
                if (!File.Exists(path))
                    return records;
                foreach (string line in File.ReadAllLines(path, _encoding))
                {
                    string[] fields = ParseLine(line);
                    if (fields != null)
                        records.Add(fields);
                }
            }
            return records;
        }

        /// <summary>
        /// Rewrites a file with the given records, under a comment line naming the columns.
        /// </summary>
        public static void WriteRecords(string name, string header, ArrayList records)
        {
            StringBuilder sb = new StringBuilder();
            if (header != null)
                sb.Append("# ").Append(header).Append('\n');
            foreach (string[] fields in records)
                sb.Append(FormatLine(fields)).Append('\n');
            lock (_sync)
            {
                File.WriteAllText(GetPath(name), sb.ToString(), _encoding);
            }
        }

        /// <summary>
        /// Appends one record to a file.
        /// </summary>
        public static void AppendRecord(string name, string[] fields)
        {
            lock (_sync)
            {
                File.AppendAllText(GetPath(name), FormatLine(fields) + "\n", _encoding);
            }
        }

        /// <summary>
        /// Appends a record whose first field is a new id (one more than the largest id of the file); returns the id.
        /// </summary>
        public static int AddRecord(string name, string[] fieldsAfterId)
        {
            lock (_sync)
            {
                int id = NextId(ReadRecords(name));
                string[] fields = new string[fieldsAfterId.Length + 1];
                fields[0] = id.ToString();
                fieldsAfterId.CopyTo(fields, 1);
                AppendRecord(name, fields);
                return id;
            }
        }

        /// <summary>
        /// One more than the largest integer id (first field) of the records; 1 for none.
        /// </summary>
        public static int NextId(ArrayList records)
        {
            int max = 0;
            foreach (string[] fields in records)
            {
                int id = ParseInt(fields, 0);
                if (id > max)
                    max = id;
            }
            return max + 1;
        }

        /// <summary>
        /// The field at index as an integer; 0 when missing or not a number.
        /// </summary>
        public static int ParseInt(string[] fields, int index)
        {
            int value;
            if (fields.Length > index && int.TryParse(fields[index], NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                return value;
            return 0;
        }

        /// <summary>
        /// The field at index; empty when the record is shorter.
        /// </summary>
        public static string Field(string[] fields, int index)
        {
            return fields.Length > index ? fields[index] : string.Empty;
        }

        public static string FormatTime(DateTime time)
        {
            return time.ToString(TimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A time written as yyyy-MM-dd HH:mm:ss; DateTime.MinValue when it is not.
        /// </summary>
        public static DateTime ParseTime(string text)
        {
            DateTime time;
            if (DateTime.TryParseExact(text, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                return time;
            return DateTime.MinValue;
        }

        /// <summary>
        /// Phone numbers compared without blanks, dashes and the +86 prefix.
        /// </summary>
        public static string NormalizeNumber(string number)
        {
            if (number == null)
                return string.Empty;
            string n = number.Replace(" ", "").Replace("-", "").Trim();
            if (n.StartsWith("+86"))
                n = n.Substring(3);
            return n;
        }

        /// <summary>
        /// Splits a line into unescaped fields; null for blank and comment lines.
        /// </summary>
        public static string[] ParseLine(string line)
        {
            if (line == null)
                return null;
            line = line.TrimEnd('\r', '\n');
            if (line.Trim().Length == 0 || line.StartsWith("#"))
                return null;
            string[] fields = line.Split('\t');
            for (int i = 0; i < fields.Length; i++)
                fields[i] = Unescape(fields[i]);
            return fields;
        }

        private static string FormatLine(string[] fields)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < fields.Length; i++)
            {
                if (i > 0)
                    sb.Append('\t');
                sb.Append(Escape(fields[i]));
            }
            return sb.ToString();
        }

        private static string Escape(string text)
        {
            if (text == null)
                return string.Empty;
            return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        private static string Unescape(string text)
        {
            if (text.IndexOf('\\') < 0)
                return text;
            StringBuilder sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    char n = text[++i];
                    if (n == 't') sb.Append('\t');
                    else if (n == 'n') sb.Append('\n');
                    else if (n == 'r') sb.Append('\r');
                    else sb.Append(n);
                }
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        #endregion

        #region What the phone shows

        /// <summary>
        /// Records in device.log something the phone would only show (Today screen, bubble, vibration, sound ...).
        /// </summary>
        public static void Record(string area, string action, string details)
        {
            AppendRecord("device.log", new string[] { FormatTime(DateTime.Now), area, action, details });
        }

        /// <summary>
        /// The camera takes a picture: a width x height JPEG with the date on it, kept in camera/ and written to file.
        /// Returns file.
        /// </summary>
        public static string TakePicture(string file, int width, int height)
        {
            if (width <= 0) width = 640;
            if (height <= 0) height = 480;
            string album = Path.Combine(GetPath("camera"), Path.GetFileName(file));
            if (!Directory.Exists(Path.GetDirectoryName(album)))
                Directory.CreateDirectory(Path.GetDirectoryName(album));
            using (Bitmap bmp = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.SteelBlue);
                    using (Font font = new Font(FontFamily.GenericSansSerif, Math.Max(6, height / 12)))
                    {
                        g.DrawString(FormatTime(DateTime.Now), font, Brushes.White, 2, 2);
                    }
                }
                bmp.Save(album, ImageFormat.Jpeg);
            }
            string dir = Path.GetDirectoryName(file);
            if (dir != null && dir.Length > 0 && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            if (Path.GetFullPath(album) != Path.GetFullPath(file))
                File.Copy(album, file, true);
            Record("camera", "shot", file);
            return file;
        }

        #endregion

        #region Window messages

        /// <summary>
        /// A handle for a window of the phone that is not a control (e.g. the Today plug-in).
        /// </summary>
        public static IntPtr NewHandle()
        {
            lock (_windows)
            {
                _lastHandle++;
                return new IntPtr(_lastHandle);
            }
        }

        /// <summary>
        /// Makes a window reachable by SendMessage.
        /// </summary>
        public static void Register(IntPtr hWnd, PhoneWindowProc proc)
        {
            lock (_windows)
            {
                _windows[hWnd] = proc;
            }
        }

        public static void Unregister(IntPtr hWnd)
        {
            lock (_windows)
            {
                _windows.Remove(hWnd);
            }
        }

        /// <summary>
        /// Delivers a message to a registered window and returns its result; 0 for an unknown window.
        /// </summary>
        public static int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            PhoneWindowProc proc;
            lock (_windows)
            {
                proc = _windows[hWnd] as PhoneWindowProc;
            }
            if (proc == null)
                return 0;
            return proc(msg, wParam, lParam);
        }

        /// <summary>
        /// Sends WM_COPYDATA with (dwData, data) to a window: the payload travels behind lParam for the time of the call.
        /// </summary>
        public static int SendCopyData(IntPtr hWnd, int dwData, string data)
        {
            IntPtr key = NewHandle();
            lock (_copyData)
            {
                _copyData[key] = new Win32Struct.COPYDATASTRUCT(dwData, data);
            }
            try
            {
                return SendMessage(hWnd, Win32Api.WM_COPYDATA, IntPtr.Zero, key);
            }
            finally
            {
                lock (_copyData)
                {
                    _copyData.Remove(key);
                }
            }
        }

        /// <summary>
        /// The WM_COPYDATA payload behind lParam; null when lParam carries none.
        /// </summary>
        internal static object GetCopyData(IntPtr lParam)
        {
            lock (_copyData)
            {
                return _copyData[lParam];
            }
        }

        #endregion

        #region Test hooks (the phone's user)

        /// <summary>
        /// An SMS arrives on the phone (appended to sms_inbox.txt).
        /// </summary>
        public static void DeliverSms(string number, string name, string text)
        {
            AppendRecord("sms_inbox.txt", new string[] { number, name, text });
        }

        /// <summary>
        /// The user taps the item of key on the Today screen; false when Fetion is not on it.
        /// </summary>
        public static bool ClickTodayItem(string key)
        {
            IntPtr fetion = TodayApi.FetionWindow;
            if (fetion == IntPtr.Zero)
                return false;
            Record("today", "click", key);
            SendCopyData(fetion, (int)TodayApi.enumCopyDataToken_to_Fetion.CommonCallBack, key);
            return true;
        }

        /// <summary>
        /// The user taps the notification bubble; false when no window is registered for it.
        /// </summary>
        public static bool ClickNotification()
        {
            IntPtr window = ShNotifyApi.NotifyWindow;
            if (window == IntPtr.Zero)
                return false;
            Record("notify", "click", "");
            SendMessage(window, ShNotifyApi.WM_NOTIFY_CLICK, IntPtr.Zero, IntPtr.Zero);
            return true;
        }

        #endregion
    }
}
