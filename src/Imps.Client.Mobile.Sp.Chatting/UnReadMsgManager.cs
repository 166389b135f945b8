using System;
using System.Collections;
using System.IO;
using System.Text;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Sp.Chatting
{
    /// <summary>
    /// 关闭会话时，把会话中还没有读过的消息记到飞信文档目录下的未读消息文件中
    /// </summary>
    public class UnReadMsgManager
    {
        private const string _unReadFileName = "UnReadMessage.txt";

        private static UnReadMsgManager _unReadMsgManager;
        private static object _lock = new object();

        private UnReadMsgManager()
        {
        }

        public static UnReadMsgManager GetUnReadMsgManagerInstance()
        {
            if (_unReadMsgManager == null)
            {
                lock (_lock)
                {
                    if (_unReadMsgManager == null)
                    {
                        _unReadMsgManager = new UnReadMsgManager();
                    }
                }
            }
            return _unReadMsgManager;
        }

        /// <summary>
        /// 文件全名
        /// </summary>
        private string GetUnReadFileName()
        {
            return fg.GdiHelper.GetMyDocumentFetionPath() + _unReadFileName;
        }

        /// <summary>
        /// 写出会话中的未读消息（会话名、时间、发送者、内容各一行），然后把它们标为已读
        /// </summary>
        public void WriteUnReadMessageInfos(ChattingSession session)
        {
            if (session == null || session._MessageInstance == null || session._MessageInstance._MessageList == null)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            ArrayList list = session._MessageInstance._MessageList;
            lock (list.SyncRoot)
            {
                foreach (object o in list)
                {
                    MessageItemBase item = o as MessageItemBase;
                    if (item == null || item._IsReadedMessage)
                    {
                        continue;
                    }
                    sb.Append(session._NickName).Append("\r\n");
                    sb.Append(item._Time.ToString("yyyy-MM-dd HH:mm:ss")).Append("\r\n");
                    sb.Append(item._FromNickName).Append("\r\n");
                    sb.Append(item._MessageContent).Append("\r\n");
                    item._IsReadedMessage = true;
                }
            }
            if (sb.Length == 0)
            {
                return;
            }
            lock (_lock)
            {
                try
                {
                    string file = this.GetUnReadFileName();
                    string folder = Path.GetDirectoryName(file);
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    File.AppendAllText(file, sb.ToString(), Encoding.UTF8);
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
}
