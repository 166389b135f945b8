/*
 * A Contact subtype that adds no members; only its type sets it apart.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 消息记录树上的好友节点。
    /// </summary>
    public class MessageHistoryBuddyContact : Contact
    {
        public MessageHistoryBuddyContact()
        {
        }
    }
}
