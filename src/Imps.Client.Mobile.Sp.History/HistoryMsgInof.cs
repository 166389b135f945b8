namespace Imps.Client.Mobile.Sp.History
{
    /// <summary>
    /// 历史聊天纪录
    /// </summary>
    public class HistoryMsgInof
    {
        /// <summary>
        /// Public fields with no initializers: the strings start null and m_sSelf starts false
        /// until assigned.
        /// </summary>
        public string m_sNickName;		// 消息昵称
        public string m_sDate;			// 消息日期
        public bool	m_sSelf;			// 是否自己发出的消息
        public string m_sMsg;	        // 消息内容
        public HistoryMsgInof()
        {

        }
    }
}
