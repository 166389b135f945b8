/*
 * Stores and reads message history as appended text files, one per (kind, sid) pair, plus one
 * fixed system-message file. Writing turns each MessageItemBase into a nine-line record and
 * appends the batch. Reading loads the whole file, splits it on the separator line, parses each
 * block back and returns a window counted from the newest end. Every location except the
 * system-message file derives from GetHistoryRoot, which reads the current account on each call,
 * so after an account switch the same calls reach another folder. Reads, writes and deletes all
 * take the one instance's _fileLock.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Text;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.UI.Utility.History
{
    /// <summary>
    /// 消息历史的读写。
    /// 每个会话对象一个 UTF-8 文本文件：&lt;文档&gt;/Fetion/&lt;本人手机号&gt;/History/&lt;Fetion|AddressList|Other&gt;/&lt;飞信号或手机号&gt;.txt。
    /// 每条记录 9 行，每行以 "\r\n" 结尾：
    /// 分隔行 HistoryText.Message_Head_Split、日期 yyyy-MM-dd、时间 HH:mm:ss、(int)MessageType、发送者、接收者、内容、
    /// 对方 URI、已读标志（1/0）。
    /// frmViewHistoryInfo 往前翻页时从文件末尾倒着读，只取分隔行后的前 6 行；往后翻页时正着按行计数，
    /// 每条记录要数满 9 个非空行才会回到下一个分隔行，所以每一行都不能为空（空值写成一个空格）。
    /// 系统消息写在 &lt;文档&gt;/Fetion/SystemMsg/systemmessage.txt（手机上的 \My Documents\Fetion\SystemMsg\systemmessage.txt，InstantMessagingHandler 负责写）。
    /// </summary>
    public class HistoryManager
    {
        #region Constants

        /// <summary>
        /// 系统消息文件（第一版代码中的固定路径 \My Documents\Fetion\SystemMsg\systemmessage.txt，在飞信文档目录下）
        /// </summary>
        public static readonly string SystemMessageFile = Path.Combine(Path.Combine(fg.GdiHelper.GetMyDocumentFetionPath(), "SystemMsg"), "systemmessage.txt");

        private const string HistoryFolderName = "History";
        private const string FileExtension = ".txt";
        /// <summary>
        /// Records are written with CRLF and read back by splitting on this same string, so lines
        /// ending in a bare LF would not split into records.
        /// </summary>
        private const string LineEnd = "\r\n";
        private const string EmptyValue = " ";

        #endregion

        #region Fields

        /// <summary>
        /// Created lazily by GetHistoryManagerInstance; _classLock guards only that creation.
        /// </summary>
        private static HistoryManager _instance = null;
        private static readonly object _classLock = new object();

        /// <summary>
        /// 文件读写锁
        /// </summary>
        private readonly object _fileLock = new object();

        /// <summary>
        /// UTF-8 without a byte order mark, used both for appending and for reading back.
        /// </summary>
        private readonly Encoding _encoding = new UTF8Encoding(false);

        #endregion

        #region Singleton

        private HistoryManager()
        {
        }

        /// <summary>
        /// 取得唯一实例
        /// </summary>
        public static HistoryManager GetHistoryManagerInstance()
        {
            // The unlocked check skips locking once the instance exists. The second check inside
            // the lock stops two threads that both saw null from each creating an instance.
            if (_instance == null)
            {
                lock (_classLock)
                {
                    if (_instance == null)
                    {
                        _instance = new HistoryManager();
                    }
                }
            }
            return _instance;
        }

        #endregion

        #region Paths

        /// <summary>
        /// 本帐号的消息历史根目录；未登录时为 Fetion 文档目录下的 History。
        /// </summary>
        private string GetHistoryRoot()
        {
            string fetionPath = fg.GdiHelper.GetMyDocumentFetionPath();
            string account = GetAccountFolderName();
            // With no signed-in account the name is empty and History sits directly in the
            // documents folder. With account "abc" the root is <documents>/abc/History.
            if (account.Length > 0)
            {
                fetionPath = Path.Combine(fetionPath, account);
            }
            return Path.Combine(fetionPath, HistoryFolderName);
        }

        /// <summary>
        /// 本人手机号（没有时用飞信号）；未登录时为 ""。
        /// </summary>
        private static string GetAccountFolderName()
        {
            UserInfoConfig config = AccountsManager._MyUserInfoConfig;
            if (config == null || config.userInfo == null || config.userInfo.contact == null)
            {
                return "";
            }
            // The mobile number wins; _Sid is used only when MobileNo is null or empty. Both pass
            // through CleanFileName, so a null _Sid also yields "".
            string name = config.userInfo.contact.MobileNo;
            if (name == null || name.Length == 0)
            {
                name = config.userInfo.contact._Sid;
            }
            return CleanFileName(name);
        }

        /// <summary>
        /// 种类对应的文件夹名
        /// </summary>
        private static string GetTypeFolderName(SaveMessageType type)
        {
            switch (type)
            {
                case SaveMessageType.AddressListSms:
                    return "AddressList";
                case SaveMessageType.OtherSms:
                    return "Other";
                // FetionMessage and its aliases land here. SYSTEM would too, but GetFileName and
                // DeleteHistoryDirectoryByType deal with it before asking for a folder.
                default:
                    return "Fetion";
            }
        }

        private string GetTypeDirectory(SaveMessageType type)
        {
            return Path.Combine(GetHistoryRoot(), GetTypeFolderName(type));
        }

        /// <summary>
        /// 去掉文件名中不能用的字符
        /// </summary>
        private static string CleanFileName(string name)
        {
            if (name == null)
            {
                return "";
            }
            // Trims first, then replaces every invalid file-name character and both slash kinds
            // with '_', keeping the length. For example, "a/b" becomes "a_b", so a sid cannot name
            // a subfolder.
            StringBuilder sb = new StringBuilder(name.Trim());
            char[] invalid = Path.GetInvalidFileNameChars();
            for (int i = 0; i < sb.Length; i++)
            {
                if (Array.IndexOf(invalid, sb[i]) >= 0 || sb[i] == '\\' || sb[i] == '/')
                {
                    sb[i] = '_';
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 消息历史文件的完整路径；create 为 true 时建好文件夹和（空）文件。
        /// 系统消息返回固定的系统消息文件。
        /// </summary>
        public string GetFileName(string sid, SaveMessageType type, bool create)
        {
            // SYSTEM ignores both sid and create: the fixed file is returned and no folder is made
            // for it.
            if (type == SaveMessageType.SYSTEM)
            {
                return SystemMessageFile;
            }
            string dir = GetTypeDirectory(type);
            string file = Path.Combine(dir, CleanFileName(sid) + FileExtension);
            if (create)
            {
                lock (_fileLock)
                {
                    // CreateDirectory also makes any missing account and History folders above it,
                    // and does nothing when they already exist.
                    Directory.CreateDirectory(dir);
                    // FileMode.Create would truncate an existing file, so this check keeps
                    // existing history. The empty using block only creates the file and closes it
                    // at once.
                    if (!File.Exists(file))
                    {
                        using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write))
                        {
                        }
                    }
                }
            }
            return file;
        }

        #endregion

        #region Write

        /// <summary>
        /// 把会话中从 startIndex 起的消息（MessageItemBase）追加到 (type, sid) 的历史文件。
        /// 用户关闭了"保存消息记录"时不写。
        /// </summary>
        public void WriteHistoryMessageInfos(ArrayList messages, string sid, int startIndex, SaveMessageType type)
        {
            // Returns before building anything, so no file is created for a null list or a blank
            // sid.
            if (messages == null || sid == null || sid.Trim().Length == 0)
            {
                return;
            }
            // Saving is skipped only when settings are loaded and turn it off; with no settings
            // loaded, messages are still written.
            if (ToolsUtility._Configure != null && !ToolsUtility._Configure.IsSaveMsg)
            {
                return;
            }
            // A negative start is clamped to 0. A start at or past Count leaves the builder empty,
            // and the method returns before touching the file.
            if (startIndex < 0)
            {
                startIndex = 0;
            }

            StringBuilder sb = new StringBuilder();
            // Holding the list's SyncRoot keeps other code that locks it from changing the list
            // during the loop. Items that are not MessageItemBase are skipped.
            lock (messages.SyncRoot)
            {
                for (int i = startIndex; i < messages.Count; i++)
                {
                    MessageItemBase item = messages[i] as MessageItemBase;
                    if (item != null)
                    {
                        AppendRecord(sb, item, sid);
                    }
                }
            }
            if (sb.Length == 0)
            {
                return;
            }

            // Encoding happens before taking _fileLock, so the lock covers only the file work.
            byte[] bytes = _encoding.GetBytes(sb.ToString());
            // Only I/O and access errors are logged and swallowed; any other exception reaches the
            // caller.
            try
            {
                // GetFileName takes the same _fileLock again. Monitor locks are re-entrant on one
                // thread, so this does not block, and creating the file and appending happen as
                // one step for other callers.
                lock (_fileLock)
                {
                    string file = GetFileName(sid, type, true);
                    // Append adds to the end, so calling again with the same startIndex writes
                    // those messages a second time.
                    using (FileStream fs = new FileStream(file, FileMode.Append, FileAccess.Write))
                    {
                        fs.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch (IOException ex)
            {
                ToolsUtility.LogWriter(ex.Message, "HistoryManager.WriteHistoryMessageInfos");
            }
            catch (UnauthorizedAccessException ex)
            {
                ToolsUtility.LogWriter(ex.Message, "HistoryManager.WriteHistoryMessageInfos");
            }
        }

        /// <summary>
        /// 一条记录，每行以 "\r\n" 结尾
        /// </summary>
        private static void AppendRecord(StringBuilder sb, MessageItemBase item, string sid)
        {
            // The order of these nine lines is the file format. ParseRecord reads them back by
            // position after the separator, so adding, removing or reordering a line breaks
            // reading of existing files.
            sb.Append(Imps.Client.Mobile.Utility.StringTable.HistoryText.Message_Head_Split).Append(LineEnd);
            // Invariant culture keeps digits and separators fixed whatever the device's regional
            // settings, matching the exact parse in ParseRecord.
            sb.Append(item._Time.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)).Append(LineEnd);
            sb.Append(item._Time.ToString("HH:mm:ss", CultureInfo.InvariantCulture)).Append(LineEnd);
            // The enum is stored as its number, so a value of 2 is written as "2";
            // GetMessageTypeByInt turns it back.
            sb.Append(((int)item._MessageType).ToString(CultureInfo.InvariantCulture)).Append(LineEnd);
            sb.Append(OneLine(item._FromNickName)).Append(LineEnd);
            sb.Append(OneLine(item._ToNickName)).Append(LineEnd);
            sb.Append(OneLine(item._MessageContent)).Append(LineEnd);
            // A message with no URI of its own gets the file's sid instead, so this line is never
            // blank.
            sb.Append(OneLine((item._Uri == null || item._Uri.Length == 0) ? sid : item._Uri)).Append(LineEnd);
            sb.Append(item._IsReadedMessage ? "1" : "0").Append(LineEnd);
        }

        /// <summary>
        /// 文字中的回车换行换成空格，保证一项只占一行；空值写成一个空格，保证行不为空
        /// </summary>
        private static string OneLine(string text)
        {
            if (text == null || text.Length == 0)
            {
                return EmptyValue;
            }
            // CRLF is replaced first so it becomes one space, not two: "a\r\nb" gives "a b". Any
            // remaining lone CR or LF then becomes a space each.
            return text.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
        }

        /// <summary>
        /// 读回时把占位的空格还原为空串
        /// </summary>
        private static string FromLine(string line)
        {
            return (line == EmptyValue) ? "" : line;
        }

        #endregion

        #region Read

        /// <summary>
        /// 读取 (type, sid) 的历史：从最新的第 start 条往前取 count 条，按时间先后排列返回（MessageItemBase）。
        /// isMoreInfo 表示还有更早的记录。
        /// </summary>
        public ArrayList GetHistoryMessageListByTargetFile(string sid, SaveMessageType type, int start, int count, ref bool isMoreInfo)
        {
            ArrayList result = new ArrayList();
            isMoreInfo = false;
            // A null or empty sid, or a count of zero or less, gives an empty list with isMoreInfo
            // false.
            if (sid == null || sid.Length == 0 || count <= 0)
            {
                return result;
            }
            if (start < 0)
            {
                start = 0;
            }

            // The whole file is read and parsed on every call, even for one page.
            ArrayList all = ReadAllRecords(GetFileName(sid, type, false));
            // start counts back from the newest record. With 25 records, start 0 and count 10 give
            // end 25 and begin 15: records 15 to 24, with isMoreInfo true. Start 20 gives end 5
            // and begin 0: records 0 to 4, with isMoreInfo false. A start of 25 or more makes end
            // zero or negative, and the result is empty.
            int end = all.Count - start;           // 不含
            int begin = Math.Max(0, end - count);  // 含
            for (int i = begin; i < end; i++)
            {
                result.Add(all[i]);
            }
            isMoreInfo = begin > 0;
            return result;
        }

        /// <summary>
        /// 读出一个历史文件的全部记录（按时间先后）
        /// </summary>
        private ArrayList ReadAllRecords(string file)
        {
            ArrayList records = new ArrayList();
            string text;
            try
            {
                lock (_fileLock)
                {
                    // The existence check and the read happen under one lock, so a concurrent
                    // delete or append cannot fall between them; a missing file gives an empty
                    // list.
                    if (!File.Exists(file))
                    {
                        return records;
                    }
                    text = File.ReadAllText(file, _encoding);
                }
            }
            catch (IOException ex)
            {
                // Read errors give an empty list, so the caller sees no history instead of an
                // exception.
                ToolsUtility.LogWriter(ex.Message, "HistoryManager.ReadAllRecords");
                return records;
            }

            string head = Imps.Client.Mobile.Utility.StringTable.HistoryText.Message_Head_Split + LineEnd;
            // The split key is the separator together with its CRLF. Empty entries are dropped, so
            // the empty text before the first separator of a well-formed file yields no record.
            string[] blocks = text.Split(new string[] { head }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string block in blocks)
            {
                // A block that fails to parse is skipped and reading goes on with the next one.
                MessageItemBase item = ParseRecord(block);
                if (item != null)
                {
                    records.Add(item);
                }
            }
            return records;
        }

        /// <summary>
        /// 解析分隔行之后的各行（日期到已读标志）；格式不对时返回 null
        /// </summary>
        private static MessageItemBase ParseRecord(string block)
        {
            // A well-formed block splits into nine entries, the last empty because of the final
            // line end. The date through the content need at least six.
            string[] lines = block.Split(new string[] { LineEnd }, StringSplitOptions.None);
            if (lines.Length < 6)
            {
                return null;
            }
            DateTime time;
            // Date and time are joined with a space and must match the pattern exactly, two-digit
            // fields included, or the whole record is dropped.
            if (!DateTime.TryParseExact(lines[0] + " " + lines[1], "yyyy-MM-dd HH:mm:ss",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
            {
                return null;
            }
            MessageItemBase item = new MessageItemBase();
            item._Time = time;
            item._MessageType = GetMessageTypeByInt(lines[2]);
            item._FromNickName = FromLine(lines[3]);
            item._ToNickName = FromLine(lines[4]);
            item._MessageContent = FromLine(lines[5]);
            // URI and read flag are taken only when both lines exist, that is, more than seven
            // entries; otherwise both keep what a new MessageItemBase holds. Only an exact "1"
            // marks the message as read.
            if (lines.Length > 7)
            {
                item._Uri = FromLine(lines[6]);
                item._IsReadedMessage = (lines[7] == "1");
            }
            return item;
        }

        /// <summary>
        /// 历史文件中记录的消息种类（整数）转回 MessageType；认不出时当作自己发的消息。
        /// </summary>
        public static MessageType GetMessageTypeByInt(string number)
        {
            int value;
            // Surrounding spaces are trimmed. Text that is not an integer, or an integer with no
            // matching MessageType member, falls back to Common.
            if (number != null
                && int.TryParse(number.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)
                && Enum.IsDefined(typeof(MessageType), value))
            {
                return (MessageType)value;
            }
            return MessageType.Common;
        }

        /// <summary>
        /// 列出所有历史文件：键 "0" 飞信好友（飞信号）、"1" 通讯录短信（手机号）、"2" 其他短信（手机号），
        /// 值为不含扩展名的文件名数组，最近写过的在前。
        /// </summary>
        public HybridDictionary GetHistoryFiles()
        {
            // Keys are the strings of the three kinds' numeric values; the system-message file is
            // not listed.
            HybridDictionary dict = new HybridDictionary();
            dict.Add("0", ListFiles(SaveMessageType.FetionMessage));
            dict.Add("1", ListFiles(SaveMessageType.AddressListSms));
            dict.Add("2", ListFiles(SaveMessageType.OtherSms));
            return dict;
        }

        private string[] ListFiles(SaveMessageType type)
        {
            string dir = GetTypeDirectory(type);
            ArrayList infos = new ArrayList();
            lock (_fileLock)
            {
                if (Directory.Exists(dir))
                {
                    DirectoryInfo di = new DirectoryInfo(dir);
                    foreach (FileInfo fi in di.GetFiles("*" + FileExtension))
                    {
                        // Zero-length files are left out, such as those GetFileName creates before
                        // anything has been appended.
                        if (fi.Length > 0)
                        {
                            infos.Add(fi);
                        }
                    }
                }
            }
            // Sorting runs after the lock is released. Each returned name is the cleaned sid, so a
            // sid altered by CleanFileName comes back in its altered form.
            infos.Sort(new NewestFirstComparer());
            string[] names = new string[infos.Count];
            for (int i = 0; i < infos.Count; i++)
            {
                names[i] = Path.GetFileNameWithoutExtension(((FileInfo)infos[i]).Name);
            }
            return names;
        }

        /// <summary>
        /// 按最后写入时间排序，新的在前
        /// </summary>
        private class NewestFirstComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                // Comparing y to x instead of x to y reverses the order, putting the newest first.
                return ((FileInfo)y).LastWriteTime.CompareTo(((FileInfo)x).LastWriteTime);
            }
        }

        /// <summary>
        /// sid 是否有（非空的）消息历史文件
        /// </summary>
        public bool ValidateIsHaveMessagesHistoryFile(string sid)
        {
            if (sid == null || sid.Length == 0)
            {
                return false;
            }
            // Checks the three per-contact kinds in order and stops at the first non-empty file;
            // the system-message file is not checked.
            SaveMessageType[] types = new SaveMessageType[] { SaveMessageType.FetionMessage, SaveMessageType.AddressListSms, SaveMessageType.OtherSms };
            lock (_fileLock)
            {
                foreach (SaveMessageType type in types)
                {
                    FileInfo fi = new FileInfo(GetFileName(sid, type, false));
                    if (fi.Exists && fi.Length > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        #region Delete

        /// <summary>
        /// 删除 sid 在各个种类下的消息历史
        /// </summary>
        public void DeleteHistoryTargetSid(string sid)
        {
            // Each delete logs its own I/O or access failure, so a failure in one kind does not
            // stop the other two.
            DeleteHistoryTargetSid(sid, SaveMessageType.FetionMessage);
            DeleteHistoryTargetSid(sid, SaveMessageType.AddressListSms);
            DeleteHistoryTargetSid(sid, SaveMessageType.OtherSms);
        }

        /// <summary>
        /// 删除 (type, sid) 的消息历史文件；系统消息删除系统消息文件
        /// </summary>
        public void DeleteHistoryTargetSid(string sid, SaveMessageType type)
        {
            // SYSTEM passes even with no sid, because GetFileName returns the fixed file for it
            // without using sid.
            if (type != SaveMessageType.SYSTEM && (sid == null || sid.Length == 0))
            {
                return;
            }
            DeleteFile(GetFileName(sid, type, false));
        }

        /// <summary>
        /// 清空一个种类的消息历史
        /// </summary>
        public void DeleteHistoryDirectoryByType(SaveMessageType type)
        {
            if (type == SaveMessageType.SYSTEM)
            {
                DeleteFile(SystemMessageFile);
                return;
            }
            // Removes the kind's folder together with every file in it.
            DeleteDirectory(GetTypeDirectory(type));
        }

        /// <summary>
        /// 清空本帐号的全部消息历史
        /// </summary>
        public void DeleteAllHistoryDirectory()
        {
            // Removes only the current account's History folder. With no account, it removes the
            // History folder directly in the documents folder.
            DeleteDirectory(GetHistoryRoot());
        }

        /// <summary>
        /// A missing file is ignored; I/O and access errors are logged, not thrown.
        /// </summary>
        private void DeleteFile(string file)
        {
            try
            {
                lock (_fileLock)
                {
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (IOException ex)
            {
                ToolsUtility.LogWriter(ex.Message, "HistoryManager.DeleteFile");
            }
            catch (UnauthorizedAccessException ex)
            {
                ToolsUtility.LogWriter(ex.Message, "HistoryManager.DeleteFile");
            }
        }

        /// <summary>
        /// Same pattern as DeleteFile: a missing folder is ignored, and I/O and access errors are
        /// logged and swallowed.
        /// </summary>
        private void DeleteDirectory(string dir)
        {
            try
            {
                lock (_fileLock)
                {
                    if (Directory.Exists(dir))
                    {
                        Directory.Delete(dir, true);
                    }
                }
            }
            catch (IOException ex)
            {
                ToolsUtility.LogWriter(ex.Message, "HistoryManager.DeleteDirectory");
            }
            catch (UnauthorizedAccessException ex)
            {
                ToolsUtility.LogWriter(ex.Message, "HistoryManager.DeleteDirectory");
            }
        }

        #endregion
    }
}
