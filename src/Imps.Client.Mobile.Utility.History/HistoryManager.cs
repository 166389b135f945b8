/*
 * Reads one page of a contact's Fetion-message history through the shared UI history manager and
 * copies each item's sender nickname and content into a HistoryData. It also deletes a contact's
 * history by the same sid. Both methods do nothing for a null sid, and reading returns an empty
 * list on bad arguments or no data.
 */
using System.Collections;
using Imps.Client.UI.Utility.History;

namespace Imps.Client.Mobile.Utility.History
{
    /// <summary>
    /// 按页读取和删除一个好友的飞信消息记录（与 Imps.Client.UI.Utility.History.HistoryManager 读写同一批文件）。
    /// </summary>
    public static class HistoryManager
    {
        /// <summary>
        /// 读第 page 页（从 0 起，每页 count 条，从最新的往前）的记录（HistoryData）。
        /// </summary>
        public static ArrayList ReadHistoryInfo(int page, int count, string sid)
        {
            ArrayList result = new ArrayList();
            if (sid == null || count <= 0 || page < 0)
            {
                return result;
            }
            bool isMoreInfo = false;
            // A page maps to a skip count of page * count: page 2 with count 10 skips 20 items and
            // asks for up to 10.
            ArrayList items = Imps.Client.UI.Utility.History.HistoryManager.GetHistoryManagerInstance()
                .GetHistoryMessageListByTargetFile(sid, SaveMessageType.FetionMessage, page * count, count, ref isMoreInfo);
            if (items == null)
            {
                return result;
            }
            foreach (MessageItemBase item in items)
            {
                HistoryData data = new HistoryData();
                data.FromName = item._FromNickName;
                data.Message = item._MessageContent;
                result.Add(data);
            }
            return result;
        }

        /// <summary>
        /// 删除一个好友的消息记录。
        /// </summary>
        public static void DeleteHistoryInfo(string sid)
        {
            if (sid == null)
            {
                return;
            }
            Imps.Client.UI.Utility.History.HistoryManager.GetHistoryManagerInstance().DeleteHistoryTargetSid(sid);
        }
    }
}
