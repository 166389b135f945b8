/*
 * Reads and writes key=value settings in Configure.txt and the last login phone number in
 * LoginInfo.txt, both kept in a documents folder that is created on first access. It also loads
 * default portraits and clears cached temp files. Reads, writes and deletes of the two text files
 * all take one static lock, so separate IOManager instances still run those steps one at a time;
 * parsing and formatting happen outside the lock. LoadConfigure starts from DefaultConfigure and
 * overlays only the keys it finds, so it must agree with SaveConfigure on key names and on the 1/0
 * form of booleans.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 本地文件：文档\Fetion\Configure.txt 中的用户设置（key=value 文本，程序启动时、登录之前就要读），
    /// 以及上次登录的信息。
    /// </summary>
    public class IOManager
    {
        private const string ConfigureFileName = "Configure.txt";
        private const string LoginInfoFileName = "LoginInfo.txt";
        /// <summary>
        /// The lock is static, so it is shared by every instance. Only the file operations on the
        /// configuration and login-info files take it; portrait loading and temp deletion do not.
        /// </summary>
        private static readonly object _fileLock = new object();

        public IOManager()
        {
        }

        #region 路径

        /// <summary>
        /// 文档\Fetion 文件夹。
        /// </summary>
        private static string FetionFolder
        {
            get
            {
                // TrimEnd drops a trailing separator so that Path.Combine joins with a single
                // separator. Every read of this property checks the disk and may create the
                // folder.
                string path = fg.GdiHelper.GetMyDocumentFetionPath().TrimEnd(Path.DirectorySeparatorChar);
                if (!Directory.Exists(path))
                {
                    // CreateDirectory also creates any missing parent folders.
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }

        private static string ConfigureFile
        {
            get { return Path.Combine(FetionFolder, ConfigureFileName); }
        }

        #endregion

        #region 设置

        /// <summary>
        /// 是否已有保存的设置。
        /// </summary>
        public bool HasConfigure()
        {
            // Reading ConfigureFile also creates the Fetion folder if it is missing. This check
            // takes no lock.
            return File.Exists(ConfigureFile);
        }

        /// <summary>
        /// 默认设置。
        /// </summary>
        public Configure DefaultConfigure()
        {
            return new Configure();
        }

        /// <summary>
        /// 读取保存的设置；没有文件时返回 null。缺少的项用默认值。
        /// </summary>
        public Configure LoadConfigure()
        {
            string path = ConfigureFile;
            string[] lines;
            // The existence check and the read happen under one lock, so a SaveConfigure on
            // another thread cannot write between them.
            lock (_fileLock)
            {
                if (!File.Exists(path))
                {
                    // Returning null, not defaults, tells the caller that no file exists; a caller
                    // that wants defaults calls DefaultConfigure.
                    return null;
                }
                lines = File.ReadAllLines(path, Encoding.UTF8);
            }
            Hashtable values = new Hashtable();
            foreach (string raw in lines)
            {
                int eq = raw.IndexOf('=');
                // eq > 0 skips lines with no '=' and lines that start with '=' (an empty key).
                // Everything after the first '=' is the value, so "A=b=c" gives key A and value
                // "b=c". A repeated key keeps its last value.
                if (eq > 0)
                {
                    values[raw.Substring(0, eq).Trim()] = raw.Substring(eq + 1).Trim();
                }
            }
            // Starting from defaults means any missing or unparsable entry keeps its Configure
            // default.
            Configure c = DefaultConfigure();
            c.SingleNick = ReadBool(values, "SingleNick", c.SingleNick);
            c.MsgSound = ReadBool(values, "MsgSound", c.MsgSound);
            c.SendTime = ReadBool(values, "SendTime", c.SendTime);
            c.MsgShake = ReadBool(values, "MsgShake", c.MsgShake);
            c.OnlinePrompt = ReadBool(values, "OnlinePrompt", c.OnlinePrompt);
            c.IsRejectSmsAfterOffline = ReadBool(values, "IsRejectSmsAfterOffline", c.IsRejectSmsAfterOffline);
            c.IsSaveMsg = ReadBool(values, "IsSaveMsg", c.IsSaveMsg);
            c.IsOfflineRecvMsg = ReadBool(values, "IsOfflineRecvMsg", c.IsOfflineRecvMsg);
            c.IsHookNotFtMsg = ReadBool(values, "IsHookNotFtMsg", c.IsHookNotFtMsg);
            c.IsShowImpresa = ReadBool(values, "IsShowImpresa", c.IsShowImpresa);
            c.IsDisplayDoubleMode = ReadBool(values, "IsDisplayDoubleMode", c.IsDisplayDoubleMode);
            c._StatuType = (StatusType)ReadInt(values, "StatuType", (int)c._StatuType);
            // The number is cast without a range check, so a stored 7 becomes a GroupType value
            // with no name.
            c._groupType = (GroupType)ReadInt(values, "GroupType", (int)c._groupType);
            return c;
        }

        /// <summary>
        /// 保存设置。
        /// </summary>
        public void SaveConfigure(Configure c)
        {
            // A null argument writes nothing and leaves any existing file as it is.
            if (c == null)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            AppendLine(sb, "SingleNick", c.SingleNick);
            AppendLine(sb, "MsgSound", c.MsgSound);
            AppendLine(sb, "SendTime", c.SendTime);
            AppendLine(sb, "MsgShake", c.MsgShake);
            AppendLine(sb, "OnlinePrompt", c.OnlinePrompt);
            AppendLine(sb, "IsRejectSmsAfterOffline", c.IsRejectSmsAfterOffline);
            AppendLine(sb, "IsSaveMsg", c.IsSaveMsg);
            AppendLine(sb, "IsOfflineRecvMsg", c.IsOfflineRecvMsg);
            AppendLine(sb, "IsHookNotFtMsg", c.IsHookNotFtMsg);
            AppendLine(sb, "IsShowImpresa", c.IsShowImpresa);
            AppendLine(sb, "IsDisplayDoubleMode", c.IsDisplayDoubleMode);
            // Enums are written as integers so that ReadInt can parse them back; for example,
            // TypeDevice is written as GroupType=2.
            sb.Append("StatuType=").Append(((int)c._StatuType).ToString()).Append("\r\n");
            sb.Append("GroupType=").Append(((int)c._groupType).ToString()).Append("\r\n");
            string path = ConfigureFile;
            lock (_fileLock)
            {
                // WriteAllText replaces the whole file, so any key not written above is dropped
                // from it.
                File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
            }
        }

        private static void AppendLine(StringBuilder sb, string key, bool value)
        {
            // Booleans are written as 1 or 0, which ReadBool reads back as true and false.
            sb.Append(key).Append('=').Append(value ? "1" : "0").Append("\r\n");
        }

        private static bool ReadBool(Hashtable values, string key, bool defaultValue)
        {
            string v = values[key] as string;
            if (v == null)
            {
                return defaultValue;
            }
            // Only "1" or any casing of "true" means true. Any other value that is present, such
            // as "yes", reads as false rather than as the default.
            return v == "1" || v.ToLower() == "true";
        }

        private static int ReadInt(Hashtable values, string key, int defaultValue)
        {
            string v = values[key] as string;
            int result;
            // A value that is present but not numeric, such as "abc", falls back to the default;
            // ReadBool instead turns it into false.
            if (v == null || !int.TryParse(v, out result))
            {
                return defaultValue;
            }
            return result;
        }

        #endregion

        #region 头像

        /// <summary>
        /// 某性别的默认头像：头像文件夹里有 male.bmp / female.bmp / unknown.bmp 就用它（storeOrSystem = "store"），
        /// 否则用系统的占位图（"system"）。
        /// </summary>
        public Image LoadDefaultPortrait(GenderType g, out string storeOrSystem)
        {
            // Any gender other than Male or Female, including unknown and Unlimited, uses the
            // "unknown" file name. Aliases such as Boy equal Male, so they pick "male".
            string name = g == GenderType.Male ? "male" : (g == GenderType.Female ? "female" : "unknown");
            string path = Path.Combine(ToolsUtility.DefaultPortraitPath, name + ".bmp");
            if (File.Exists(path))
            {
                // The bitmap loaded from the file is copied and then disposed, so the returned
                // image does not keep the file open. If the file cannot be read as an image,
                // Bitmap raises ArgumentException and the code falls through to the placeholder.
                try
                {
                    using (Bitmap stored = new Bitmap(path))
                    {
                        storeOrSystem = "store";
                        return new Bitmap(stored);
                    }
                }
                catch (ArgumentException)
                {
                }
            }
            storeOrSystem = "system";
            // The placeholder is 48 by 48 and keyed by "portrait:" plus the file name, for example
            // "portrait:female".
            return ToolsUtility.GetPlaceholder("portrait:" + name, 48, 48);
        }

        #endregion

        #region 登录信息和缓存

        /// <summary>
        /// 读取上次登录的手机号到 LoginInfoConfig。
        /// </summary>
        public void LoadLoginInfo()
        {
            string path = Path.Combine(FetionFolder, LoginInfoFileName);
            string phone = string.Empty;
            lock (_fileLock)
            {
                if (File.Exists(path))
                {
                    string[] lines = File.ReadAllLines(path, Encoding.UTF8);
                    // Only the first line is used, trimmed. A missing file or an empty file leaves
                    // the phone number empty.
                    if (lines.Length > 0)
                    {
                        phone = lines[0].Trim();
                    }
                }
            }
            // The singleton is assigned outside the lock. It is set even when no file exists,
            // which clears any earlier value.
            LoginInfoConfig.GetLoginInfoConfigInstance().phoneNumber = phone;
        }

        /// <summary>
        /// 删除上次登录的信息。
        /// </summary>
        public void DeleteLoginInfo()
        {
            string path = Path.Combine(FetionFolder, LoginInfoFileName);
            lock (_fileLock)
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            // Clears the in-memory copy as well, so it matches the deleted file.
            LoginInfoConfig.GetLoginInfoConfigInstance().phoneNumber = string.Empty;
        }

        /// <summary>
        /// 删除缓存文件（文档\Fetion\Temp 下的文件）。
        /// </summary>
        public void DeleteCacheFile()
        {
            string temp = Path.Combine(FetionFolder, "Temp");
            // A missing Temp folder is not created. Only files directly inside Temp are deleted;
            // subfolders are left alone.
            if (!Directory.Exists(temp))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(temp))
            {
                // A file that raises IOException, such as one in use, is skipped so the rest are
                // still deleted. Other exceptions, such as UnauthorizedAccessException, still
                // propagate.
                try
                {
                    File.Delete(file);
                }
                catch (IOException)
                {
                }
            }
        }

        #endregion
    }
}
