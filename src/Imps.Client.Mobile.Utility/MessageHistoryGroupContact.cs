/*
 * A Contact subtype that adds no members; only its type sets it apart.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 消息记录树上的分组节点。
    /// </summary>
    public class MessageHistoryGroupContact : Contact
    {
        public MessageHistoryGroupContact()
        {
        }
    }
}
