/*
 * Keeps two capped lists of recent messages for quick input. Sent messages are loaded from a
 * per-account text file under the user's Personal folder on construction and written back by
 * AddLastMsgList. Received messages are held only in memory. Each line of the file is one escaped
 * message, and each list holds at most ten entries.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 最近发送（和收到）的消息，供快速输入；发送的保存在用户数据目录的文件中，登录时读回。
    /// </summary>
    public class FastInputMessage
    {
        private const int MaxCount = 10;

        private ArrayList _lastMsgList = new ArrayList();
        private ArrayList _lastRecvList = new ArrayList();
        private string _fileName;

        /// <summary>
        /// 为某个帐号（手机号或飞信号）建立并读入保存的记录。
        /// </summary>
        public FastInputMessage(string account)
        {
            // The account name becomes a directory name, so each account's sent list is stored
            // separately.
            string folder = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Fetion"), account);
            this._fileName = Path.Combine(folder, "LastMessages.txt");
            try
            {
                if (File.Exists(this._fileName))
                {
                    string[] lines = File.ReadAllLines(this._fileName, Encoding.UTF8);
                    foreach (string line in lines)
                    {
                        // Blank lines are skipped, and no entries are added after ten. Any read
                        // error empties the list rather than keeping a partial one.
                        if (line.Length > 0 && this._lastMsgList.Count < MaxCount)
                        {
                            this._lastMsgList.Add(LineCodec.Unescape(line));
                        }
                    }
                }
            }
            catch (Exception)
            {
                this._lastMsgList.Clear();
            }
        }

        /// <summary>
        /// 最近发送的消息（≤ 10 条，访问时锁 SyncRoot）。
        /// </summary>
        public ArrayList LastMsgList
        {
            // Returns the same list object as GetLastSendMsg.
            get { return this._lastMsgList; }
        }

        /// <summary>
        /// 最近发送的消息。
        /// </summary>
        public ArrayList GetLastSendMsg
        {
            get { return this._lastMsgList; }
        }

        /// <summary>
        /// 最近收到的消息。
        /// </summary>
        public ArrayList GetLastRecvMsg
        {
            get { return this._lastRecvList; }
        }

        /// <summary>
        /// 记下一条收到的消息。
        /// </summary>
        internal void AddReceived(string text)
        {
            if (text == null || text.Length == 0)
            {
                return;
            }
            lock (this._lastRecvList.SyncRoot)
            {
                // An equal text already in the list is removed first, so it moves to the end
                // instead of appearing twice. Only then, if ten entries remain, is the oldest at
                // index 0 dropped. With ten entries and a new text the first is evicted; with a
                // repeated text nothing else is.
                this._lastRecvList.Remove(text);
                if (this._lastRecvList.Count >= MaxCount)
                {
                    this._lastRecvList.RemoveAt(0);
                }
                this._lastRecvList.Add(text);
            }
        }

        /// <summary>
        /// 把最近发送的消息存入文件（登出时）。
        /// </summary>
        public void AddLastMsgList()
        {
            StringBuilder sb = new StringBuilder();
            // The text is built under the list's lock and written after the lock is released, so
            // file I/O never holds it. Escaping each line lets the constructor's Unescape restore
            // it.
            lock (this._lastMsgList.SyncRoot)
            {
                foreach (object text in this._lastMsgList)
                {
                    sb.Append(LineCodec.Escape(Convert.ToString(text))).Append('\n');
                }
            }
            // I/O and permission failures are ignored.
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(this._fileName));
                File.WriteAllText(this._fileName, sb.ToString(), Encoding.UTF8);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
