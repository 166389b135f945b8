/*
 * Chooses how a new-message prompt finds its chat: Contact, NewMessage and Default are all 0, and
 * NONE is 1.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 新消息提示按什么找会话。
    /// </summary>
    public enum SearchChatPageType
    {
        /// <summary>按会话</summary>
        Contact = 0,
        NewMessage = Contact,
        Default = Contact,
        /// <summary>按短信号码</summary>
        NONE = 1
    }
}
