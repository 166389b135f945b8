/*
 * Holds the client's shared static state — settings, server parameters, locks, the soft keyboard
 * and UI singletons — along with helpers used across the program. Folder properties compute their
 * paths from the documents folder on every read and create the folder if needed. Images are blank
 * bitmaps cached by a string key under a lock until ReleaseAllResource disposes them. Province and
 * city tables are built from an in-code array, loaded lazily the first time cities are requested.
 * A small ResourceManager subclass maps text keys to fixed Chinese strings. Log writes are
 * serialized with a lock and append to a file in the program folder.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 客户端的全局状态（设置、服务器参数、路径、共享资源）和一些小工具。
    /// 路径由用户的“文档”文件夹和程序所在的文件夹用 Path.Combine 算出；文件夹以分隔符结尾。
    /// </summary>
    public static class ToolsUtility
    {
        #region 全局状态

        /// <summary>服务器下发的参数（登录后由 IMCore 填充）</summary>
        public static SystemConfig _systemConfig;
        /// <summary>用户的设置</summary>
        public static Configure _Configure;
        /// <summary>本地文件的读写</summary>
        public static IOManager ioManager = new IOManager();
        /// <summary>其它界面版本的设置</summary>
        public static FetionConfigure MyFetionConfigure = new FetionConfigure();
        /// <summary>Fetion.config 中的开关</summary>
        public static AppConfig _AppConfig = new AppConfig();
        /// <summary>最近一次从服务器取到的全局权限</summary>
        public static Imps.Client.Mobile.Util.Authorization _globalAuthorization;
        /// <summary>AMS 的登录状态</summary>
        public static Imps.Client.Mobile.Util.LoginModel _loginStatu;
        /// <summary>AMS 正在测试连接</summary>
        public static bool isTestConnect;
        /// <summary>AMS 正在重连</summary>
        public static bool isReconnect;
        /// <summary>“未分组”伪分组的编号（服务器的分组编号从 1 开始）</summary>
        public static string _NotInGroupIdentity = "0";
        /// <summary>联系人列表的锁</summary>
        public static object _lockobj4ContactList = new object();
        /// <summary>是否 QVGA 屏幕</summary>
        public static bool _IsQvgaModel;
        /// <summary>窗体设计时的宽度</summary>
        public static int _intBasicUIWidth = 176;
        /// <summary>写日志的锁（下面两个路径在初始化时就可能写日志，故放在它们之前）</summary>
        private static readonly object _logLock = new object();
        /// <summary>升级包下载到的文件</summary>
        public static string m_sCabFilePath = Path.Combine(FetionDocumentsPath, "Fetion.cab");
        /// <summary>工程模式的标记文件（FormBase 输入 22884466 时创建或删除，File.Create/File.Delete 用它）</summary>
        public static string engineer_mode_FolderPath = Path.Combine(FetionDocumentsPath, "EngineerMode.txt");
        /// <summary>旧模块的文字资源</summary>
        public static ResourceManager rm;
        /// <summary>省份：编号（即名称）→ 名称</summary>
        public static Hashtable Provinces = new Hashtable();
        /// <summary>全部城市：编号（即名称）→ 名称</summary>
        public static Hashtable City = new Hashtable();

        /// <summary>
        /// Set by callers through ipanel and disposed by ReleaseAllResource.
        /// </summary>
        private static InputPanel _ipanel;
        private static Imps.Client.Mobile.Utility.FolderBrowser.FolderBrowser _folderBrowser;
        private static Imps.Client.Mobile.Controls.TreeViewEx.TreeViewEx _treeView;
        /// <summary>
        /// Backs IsCancelRecord; nothing in this class reads it.
        /// </summary>
        private static bool _isCancelRecord;
        /// <summary>
        /// Only changed through Interlocked in GetFileID.
        /// </summary>
        private static int _fileId;
        /// <summary>
        /// Cache of placeholder images keyed by strings such as "res:name"; locked on its SyncRoot.
        /// </summary>
        private static Hashtable _images = new Hashtable();
        /// <summary>
        /// Province name to a table of its cities; filled by LoadStringResource.
        /// </summary>
        private static Hashtable _citiesByProvince = new Hashtable();

        #endregion

        #region 路径

        /// <summary>
        /// 用户文档文件夹下的 Fetion 文件夹（不以分隔符结尾；不存在则创建）。
        /// </summary>
        private static string FetionDocumentsPath
        {
            get
            {
                // The trailing separator is trimmed so Path.Combine and EnsureFolder control the
                // separators; each read also tries to create the folder.
                string path = fg.GdiHelper.GetMyDocumentFetionPath().TrimEnd(Path.DirectorySeparatorChar);
                CreateFolder(path);
                return path;
            }
        }

        /// <summary>
        /// 创建文件夹（若不存在）；建不了时（只读的文档文件夹等）留给之后读写文件的地方报错。
        /// </summary>
        private static void CreateFolder(string path)
        {
            // Failures are logged and not rethrown, so a property that calls this still returns a
            // path.
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (IOException ex)
            {
                LogWriter(ex.Message, "ToolsUtility.CreateFolder");
            }
            catch (UnauthorizedAccessException ex)
            {
                LogWriter(ex.Message, "ToolsUtility.CreateFolder");
            }
        }

        /// <summary>
        /// 创建文件夹（若不存在），返回以分隔符结尾的路径。
        /// </summary>
        private static string EnsureFolder(string path)
        {
            CreateFolder(path);
            // For example "...\Fetion\Files" becomes "...\Fetion\Files\", so callers can append a
            // file name directly.
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                path = path + Path.DirectorySeparatorChar;
            }
            return path;
        }

        /// <summary>
        /// Fetion.exe 所在的文件夹。
        /// </summary>
        public static string ApplicationPath
        {
            // BaseDirectory normally ends with a separator; trimming gives a form that
            // Path.Combine and ApplicationPath2 can both build on.
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
        }

        /// <summary>
        /// Fetion.exe 所在的文件夹，以分隔符结尾（帮助文件、声音、群头像）。
        /// </summary>
        public static string ApplicationPath2
        {
            get { return ApplicationPath + Path.DirectorySeparatorChar; }
        }

        /// <summary>
        /// 程序文件夹下的子路径（sub 用 \ 分隔）。
        /// </summary>
        public static string GetApplicationPath(string sub)
        {
            if (sub == null)
            {
                return ApplicationPath2;
            }
            // The leading separator is trimmed because Path.Combine returns the second argument
            // unchanged when it is rooted: "\Sounds\a.wav" becomes "Sounds\a.wav" under the
            // program folder.
            string relative = sub.Replace('\\', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar);
            return Path.Combine(ApplicationPath, relative);
        }

        /// <summary>
        /// 接收的文件存放的文件夹（文档\Fetion\Files\）。
        /// </summary>
        public static string DefaultFolderPath
        {
            // Each read also creates the folder if needed, and the result always ends with a
            // separator; the next three properties work the same way.
            get { return EnsureFolder(Path.Combine(FetionDocumentsPath, "Files")); }
        }

        /// <summary>
        /// 系统头像的文件夹。
        /// </summary>
        public static string DefaultPortraitPath
        {
            get { return EnsureFolder(Path.Combine(FetionDocumentsPath, "Portraits")); }
        }

        /// <summary>
        /// 自定义头像的文件夹。
        /// </summary>
        public static string CustPortrait
        {
            get { return EnsureFolder(Path.Combine(FetionDocumentsPath, "CustPortraits")); }
        }

        /// <summary>
        /// 录制的语音留言的文件夹。
        /// </summary>
        public static string DefaultVoiceClipPath
        {
            get { return EnsureFolder(Path.Combine(FetionDocumentsPath, "VoiceClips")); }
        }

        /// <summary>
        /// 拍照得到的新文件名（yyyyMMddHHmmss.jpg）。
        /// </summary>
        public static string GetCameraPicturePath()
        {
            // Names have one-second resolution, so two calls within the same second give the same
            // name; InvariantCulture keeps the digits independent of the device locale.
            return DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".jpg";
        }

        /// <summary>
        /// 拍照得到的新文件在 folder 中的完整路径。
        /// </summary>
        public static string GetCameraPicturePath(string folder)
        {
            return Path.Combine(folder, GetCameraPicturePath());
        }

        #endregion

        #region 小工具

        /// <summary>
        /// 下一个文件传输编号。
        /// </summary>
        public static int GetFileID()
        {
            // Thread-safe; the first call returns 1, and after int.MaxValue the value wraps to
            // int.MinValue.
            return Interlocked.Increment(ref _fileId);
        }

        /// <summary>
        /// 是否合法的手机号：去掉 +86/86 前缀后为 13/14/15/18 开头的 11 位数字。
        /// </summary>
        public static bool IsValidMobileNumber(string number)
        {
            if (number == null)
            {
                return false;
            }
            string n = number.Trim();
            // "+86" is removed at any length; "86" only when the whole string is 13 characters, so
            // an 11-digit number starting with 86 is not cut.
            if (n.StartsWith("+86"))
            {
                n = n.Substring(3);
            }
            else if (n.StartsWith("86") && n.Length == 13)
            {
                n = n.Substring(2);
            }
            if (n.Length != 11)
            {
                return false;
            }
            foreach (char ch in n)
            {
                if (ch < '0' || ch > '9')
                {
                    return false;
                }
            }
            // Example: "+8613812345678" becomes "13812345678", which is 11 digits starting with
            // 13, so the result is true; "16612345678" gives false.
            return n.StartsWith("13") || n.StartsWith("14") || n.StartsWith("15") || n.StartsWith("18");
        }

        /// <summary>
        /// 整理用户输入的名字：去掉首尾空白、控制字符和 &lt;&gt;&amp;"。
        /// </summary>
        public static string InnerParse(string text)
        {
            if (text == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char ch in text)
            {
                // Example: "  <Tom>\t " drops '<', '>' and the tab, giving "  Tom ", which the
                // final Trim turns into "Tom".
                if (char.IsControl(ch) || ch == '<' || ch == '>' || ch == '&' || ch == '"')
                {
                    continue;
                }
                sb.Append(ch);
            }
            return sb.ToString().Trim();
        }

        /// <summary>
        /// 提示标记或错误标记的中文说明；其它的（服务器回复里的错误文字）原样返回，空的给通用的失败提示。
        /// </summary>
        public static string GetErrorDescription(string key)
        {
            // Whitespace-only keys count as empty; only one key is translated, and every other
            // string is returned as given.
            if (key == null || key.Trim().Length == 0)
            {
                return "操作失败，请稍后再试。";
            }
            if (key == "PGGroupNoContactTipString")
            {
                return "您还没有加入任何飞信群。";
            }
            return key;
        }

        /// <summary>
        /// 写一行日志到程序文件夹的 Imps_Log.txt（时间、位置、内容）。
        /// </summary>
        public static void LogWriter(string text, string where)
        {
            try
            {
                // The lock serializes writers inside this process only; IO and access errors are
                // swallowed so logging never throws to the caller.
                lock (_logLock)
                {
                    string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                        + " " + where + " " + text + "\r\n";
                    // The date is formatted with InvariantCulture so every line has the same
                    // format.
                    File.AppendAllText(Path.Combine(ApplicationPath, "Imps_Log.txt"), line, Encoding.UTF8);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// 写日志的开头一行（平台、版本）。
        /// </summary>
        public static void CreateLogGprsWrite(string platform, string version)
        {
            // Goes through LogWriter, so it lands in the same file and ignores the same errors.
            LogWriter("Fetion " + platform + " " + version + " started, " + Environment.OSVersion.ToString(), "Start");
        }

        #endregion

        #region 资源

        /// <summary>
        /// 创建旧模块用的文字资源 rm。
        /// </summary>
        public static void SetRM()
        {
            // Replaces any earlier instance; GetString on it returns the key itself for unknown
            // names.
            rm = new TextResourceManager();
        }

        /// <summary>
        /// 按名字取图片（代码生成的空白占位图，按名字缓存）。
        /// </summary>
        public static Image GetResourceImage(string name)
        {
            // Every name gets a 16×16 blank except "Chat_Group", which gets 48×48; the prefix
            // keeps these keys apart from the other image kinds.
            int size = 16;
            if (name == "Chat_Group")
            {
                size = 48;
            }
            return GetPlaceholder("res:" + name, size, size);
        }

        /// <summary>
        /// 手机通讯录联系人的头像。
        /// </summary>
        public static Image GetDefaultPhoneContactProtrait()
        {
            return GetPlaceholder("portrait:phonecontact", 32, 32);
        }

        /// <summary>
        /// 好友所用终端的图标。
        /// </summary>
        public static Image getDeviceImage(DeviceType type)
        {
            return GetPlaceholder("device:" + type.ToString(), 16, 16);
        }

        /// <summary>
        /// 好友所用终端的图标（联系人为 null 时为未知终端）。
        /// </summary>
        public static Image getDeviceImage(Contact c)
        {
            // A null contact maps to DeviceType.none, so the caller still gets a cached image.
            return getDeviceImage(c == null ? DeviceType.none : c._deviceType);
        }

        /// <summary>
        /// 在线状态的图标（按状态和联系人种类）。
        /// </summary>
        public static Image getStatusImage(StatusType status, FriendsType kind)
        {
            // The key uses the numeric enum values, so each status and kind pair has its own
            // cached image.
            return GetPlaceholder("status:" + ((int)status).ToString() + ":" + ((int)kind).ToString(), 16, 16);
        }

        /// <summary>
        /// 取（或创建并缓存）一张空白占位图。
        /// </summary>
        internal static Image GetPlaceholder(string key, int width, int height)
        {
            // The first caller for a key fixes the size; later calls with the same key get that
            // same Bitmap object.
            lock (_images.SyncRoot)
            {
                Image image = _images[key] as Image;
                if (image == null)
                {
                    image = new Bitmap(width, height);
                    _images[key] = image;
                }
                return image;
            }
        }

        /// <summary>
        /// 退出时释放缓存的图片和软键盘对象。
        /// </summary>
        public static void ReleaseAllResource()
        {
            lock (_images.SyncRoot)
            {
                // Images already handed out are these same objects, so they are disposed too and
                // must not be drawn after this call.
                foreach (Image image in _images.Values)
                {
                    image.Dispose();
                }
                _images.Clear();
            }
            // The soft keyboard is disposed and cleared so a later ipanel read returns null.
            if (_ipanel != null)
            {
                _ipanel.Dispose();
                _ipanel = null;
            }
        }

        #endregion

        #region 省份和城市

        /// <summary>
        /// 省级地区和它的几个城市。编号就用名称：用户资料里的省份、城市存的是名称，条件搜索把编号原样发给服务器。
        /// </summary>
        private static readonly string[][] _regions = new string[][]
        {
            new string[] { "北京", "北京" },
            new string[] { "天津", "天津" },
            new string[] { "河北", "石家庄", "唐山", "保定", "邯郸" },
            new string[] { "山西", "太原", "大同", "运城" },
            new string[] { "内蒙古", "呼和浩特", "包头", "赤峰" },
            new string[] { "辽宁", "沈阳", "大连", "鞍山" },
            new string[] { "吉林", "长春", "吉林市", "延边" },
            new string[] { "黑龙江", "哈尔滨", "齐齐哈尔", "大庆" },
            new string[] { "上海", "上海" },
            new string[] { "江苏", "南京", "苏州", "无锡", "常州" },
            new string[] { "浙江", "杭州", "宁波", "温州" },
            new string[] { "安徽", "合肥", "芜湖", "蚌埠" },
            new string[] { "福建", "福州", "厦门", "泉州" },
            new string[] { "江西", "南昌", "九江", "赣州" },
            new string[] { "山东", "济南", "青岛", "烟台" },
            new string[] { "河南", "郑州", "洛阳", "开封" },
            new string[] { "湖北", "武汉", "宜昌", "襄阳" },
            new string[] { "湖南", "长沙", "株洲", "衡阳" },
            new string[] { "广东", "广州", "深圳", "珠海", "东莞" },
            new string[] { "广西", "南宁", "桂林", "柳州" },
            new string[] { "海南", "海口", "三亚" },
            new string[] { "重庆", "重庆" },
            new string[] { "四川", "成都", "绵阳", "宜宾" },
            new string[] { "贵州", "贵阳", "遵义" },
            new string[] { "云南", "昆明", "大理", "丽江" },
            new string[] { "西藏", "拉萨", "日喀则" },
            new string[] { "陕西", "西安", "宝鸡", "咸阳" },
            new string[] { "甘肃", "兰州", "天水" },
            new string[] { "青海", "西宁", "海东" },
            new string[] { "宁夏", "银川", "石嘴山" },
            new string[] { "新疆", "乌鲁木齐", "克拉玛依", "喀什" },
            new string[] { "台湾", "台北", "高雄" },
            new string[] { "香港", "香港" },
            new string[] { "澳门", "澳门" }
        };

        /// <summary>
        /// 填充 Provinces 和 City。
        /// </summary>
        public static void LoadStringResource()
        {
            // Rebuilds all three tables from scratch, so calling it again gives the same contents
            // and no duplicates.
            lock (_citiesByProvince.SyncRoot)
            {
                Provinces.Clear();
                City.Clear();
                _citiesByProvince.Clear();
                foreach (string[] region in _regions)
                {
                    // Province keys and values are the same name; a city that shares its
                    // province's name, such as "北京", also appears in City under that name.
                    Provinces[region[0]] = region[0];
                    Hashtable cities = new Hashtable();
                    for (int i = 1; i < region.Length; i++)
                    {
                        cities[region[i]] = region[i];
                        // City is one flat table, so two provinces listing the same city name
                        // would share one entry.
                        City[region[i]] = region[i];
                    }
                    _citiesByProvince[region[0]] = cities;
                }
            }
        }

        /// <summary>
        /// 一个省份的城市：编号 → 名称（未知省份为空表）。
        /// </summary>
        public static Hashtable getCityFromProvince(string provinceId)
        {
            // Loads the tables lazily the first time any province is requested.
            if (_citiesByProvince.Count == 0)
            {
                LoadStringResource();
            }
            Hashtable cities = provinceId == null ? null : _citiesByProvince[provinceId] as Hashtable;
            // Returns a clone so callers can change the table without touching the cache; a null
            // or unknown province gives a new empty table.
            return cities == null ? new Hashtable() : (Hashtable)cities.Clone();
        }

        #endregion

        #region 开关

        /// <summary>
        /// 好友搜索业务可用（服务器参数 enable_search_service 为 "1"）。
        /// </summary>
        public static bool IsEnableSearchService
        {
            // False whenever the server config has not arrived yet, and for any value other than
            // "1".
            get { return _systemConfig != null && _systemConfig.clientConfig != null && _systemConfig.clientConfig.enable_search_service == "1"; }
        }

        /// <summary>
        /// 通讯录业务可用（服务器参数 enable_addressbook 为 "1"）。
        /// </summary>
        public static bool IsEnableAddressBook
        {
            get { return _systemConfig != null && _systemConfig.clientConfig != null && _systemConfig.clientConfig.enable_addressbook == "1"; }
        }

        /// <summary>
        /// 提供通讯录同步（同 IsEnableAddressBook）。
        /// </summary>
        public static bool IsAddress_Enabled
        {
            get { return IsEnableAddressBook; }
        }

        /// <summary>
        /// 设备是联想 ET880。
        /// </summary>
        public static bool IsLenovoEt880
        {
            get
            {
                string type = PInvokeLib.GetDeviceType();
                // The device type text is matched case-insensitively as a substring; a null result
                // counts as false.
                return type != null && type.ToUpper(CultureInfo.InvariantCulture).IndexOf("ET880") >= 0;
            }
        }

        /// <summary>
        /// 用户取消了正在录制的语音留言。
        /// </summary>
        public static bool IsCancelRecord
        {
            get { return _isCancelRecord; }
            set { _isCancelRecord = value; }
        }

        /// <summary>
        /// 已有保存的设置（有则读取，否则用默认值）。
        /// </summary>
        public static bool _IsCurrentInfo
        {
            // Asks ioManager every time rather than caching the answer.
            get { return ioManager.HasConfigure(); }
        }

        #endregion

        #region 界面

        /// <summary>
        /// 唯一的软键盘对象。
        /// </summary>
        public static InputPanel ipanel
        {
            get { return _ipanel; }
            set { _ipanel = value; }
        }

        /// <summary>
        /// 文件选择窗口。
        /// </summary>
        public static Imps.Client.Mobile.Utility.FolderBrowser.FolderBrowser FolderBrowser
        {
            get { return _folderBrowser; }
            set { _folderBrowser = value; }
        }

        /// <summary>
        /// 联系人树。
        /// </summary>
        public static Imps.Client.Mobile.Controls.TreeViewEx.TreeViewEx TreeView
        {
            get { return _treeView; }
            set { _treeView = value; }
        }

        /// <summary>
        /// 主窗体标签栏的高度。
        /// </summary>
        public static int TabControlHeight_MainForm
        {
            // Both tab heights take 26 through the int extension Scale.
            get { return 26.Scale(); }
        }

        /// <summary>
        /// 历史记录窗体标签栏的高度。
        /// </summary>
        public static int TabControlHeight_History
        {
            get { return 26.Scale(); }
        }

        /// <summary>
        /// 按 scale（设计宽度 / 实际宽度）换算控件和子控件的位置和大小（字体以磅为单位，不用换算）。
        /// </summary>
        public static void InitControlsLocation(Control c, float scale)
        {
            // Example: with a design width of 176 and a real width of 352 the scale is 0.5, so a
            // control at Left 8 moves to 16; a scale of 1 or a non-positive one leaves the
            // controls unchanged.
            if (c == null || scale <= 0f || scale == 1f)
            {
                return;
            }
            // Coordinates are truncated to int, so a fractional result rounds toward zero.
            c.Bounds = new Rectangle((int)(c.Left / scale), (int)(c.Top / scale), (int)(c.Width / scale), (int)(c.Height / scale));
            foreach (Control child in c.Controls)
            {
                // Recurses through every child, so one call on a form rescales the whole control
                // tree.
                InitControlsLocation(child, scale);
            }
        }

        #endregion

        #region 文字资源

        /// <summary>
        /// 旧模块的文字（通讯录备份等），按名字从表里取中文。
        /// </summary>
        private class TextResourceManager : ResourceManager
        {
            /// <summary>
            /// Lookup table for the few keys the phone-contact backup and restore screens ask for.
            /// </summary>
            private Hashtable _texts = new Hashtable();

            public TextResourceManager()
            {
                _texts["ClientName"] = "飞信";
                _texts["PhoneContactBackupConfirm"] = "确定要将手机通讯录备份到服务器吗？";
                _texts["PhoneContactRestoreConfirm"] = "确定要用服务器上的备份恢复手机通讯录吗？";
                _texts["Waiting"] = "请稍候...";
                _texts["PhoneContactBackupStartFailed"] = "无法开始备份。";
                _texts["PhoneContactBackupSucceed"] = "通讯录备份成功。";
                _texts["PhoneContactBackupFailed"] = "通讯录备份失败。";
                _texts["PhoneContactRestoreStartFailed"] = "无法开始恢复。";
                _texts["PhoneContactRestoreSucceed"] = "通讯录恢复成功。";
                _texts["PhoneContactRestoreFailed"] = "通讯录恢复失败。";
                _texts["PhoneContactRestoreNotFound"] = "服务器上没有您的通讯录备份。";
                _texts["Cancel"] = "取消";
                _texts["PhoneContactBackupRestoreConfirm"] = "确定要取消当前操作吗？";
                _texts["PhoneContactOpCanceled"] = "操作已取消。";
            }

            public override string GetString(string name)
            {
                // Passes a null culture; the culture argument is ignored in any case.
                return GetString(name, null);
            }

            public override string GetString(string name, CultureInfo culture)
            {
                // An unknown name comes back unchanged, so a missing entry shows its key instead
                // of null; a null name returns null.
                string text = name == null ? null : _texts[name] as string;
                return text == null ? name : text;
            }
        }

        #endregion
    }
}
