/*
 * Holds one history entry, the sender's name and the message text, as filled in by
 * HistoryManager.ReadHistoryInfo.
 */
namespace Imps.Client.Mobile.Utility.History
{
    /// <summary>
    /// 消息记录中的一条（发送者、内容）。
    /// </summary>
    public class HistoryData
    {
        /// <summary>发送者的名字</summary>
        public string FromName;
        /// <summary>内容</summary>
        public string Message;

        public HistoryData()
        {
        }
    }
}
