using System;
using System.Collections;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Sp.Chatting
{
    /// <summary>
    /// 送到 Today 屏幕（和通知）的未读消息：按会话键（呼叫号或短信号码）保存每条未读消息的显示行
    /// </summary>
    public static class TodayUnReadMessageManager
    {
        /// <summary>
        /// Today 行前的图标种类
        /// </summary>
        public enum ChatIcoType
        {
            FetionChat = 0,
            MultiChat = 1,
            PGGroup = 2,
            Sms = 3
        }

        /// <summary>
        /// 会话键 → 该会话的未读行（ArrayList of string）
        /// </summary>
        public static IDictionary _UnReadColl = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// 生成一条 Today 行（图标|会话键|昵称|消息），记到该会话下并返回它
        /// </summary>
        public static string GetUnReadMessage(string keyId, ChatIcoType ico, string nickName, string message)
        {
            if (keyId == null)
            {
                keyId = string.Empty;
            }
            string line = string.Format("{0}|{1}|{2}|{3}", (int)ico, keyId, nickName, message);
            lock (_UnReadColl.SyncRoot)
            {
                ArrayList lines = _UnReadColl[keyId] as ArrayList;
                if (lines == null)
                {
                    lines = new ArrayList();
                    _UnReadColl[keyId] = lines;
                }
                lines.Add(line);
            }
            return line;
        }

        /// <summary>
        /// 会话的图标种类
        /// </summary>
        public static ChatIcoType GetChatIcoType(ChattingSession session)
        {
            if (session == null)
            {
                return ChatIcoType.FetionChat;
            }
            if (session._ChatType == ChatType.PGGroup || session._SendType == SendType.PGGroup)
            {
                return ChatIcoType.PGGroup;
            }
            if (session._ChatType == ChatType.MultiChat)
            {
                return ChatIcoType.MultiChat;
            }
            if (session._IsSendSms || session._ChatType == ChatType.BuddyChat
                || session._SendType == SendType.Sms || session._SendType == SendType.AddressList)
            {
                return ChatIcoType.Sms;
            }
            return ChatIcoType.FetionChat;
        }

        /// <summary>
        /// 去掉一个会话的未读行
        /// </summary>
        public static void DeleteUnReadMessageByKeyId(string keyId)
        {
            if (keyId == null)
            {
                return;
            }
            lock (_UnReadColl.SyncRoot)
            {
                _UnReadColl.Remove(keyId);
            }
        }

        /// <summary>
        /// 是否还有未读行
        /// </summary>
        public static bool CheckupUnReadMessageCount()
        {
            lock (_UnReadColl.SyncRoot)
            {
                foreach (DictionaryEntry de in _UnReadColl)
                {
                    ArrayList lines = de.Value as ArrayList;
                    if (lines != null && lines.Count > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
