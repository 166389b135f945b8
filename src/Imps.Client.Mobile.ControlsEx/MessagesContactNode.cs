/*
 * Gives a message-history contact row its label from the history data it wraps: the nickname when
 * one is set, else the history file name, and an empty string when there is no data.
 */
using System;
using Imps.Client.UI.Utility.History;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 消息历史列表中的一个联系人
    /// </summary>
    public class MessagesContactNode : ContactsItem
    {
        /// <summary>历史记录数据</summary>
        public MessageHistoryListData m_data;

        public MessagesContactNode(MessageHistoryListData data)
        {
            this.m_data = data;
        }

        public override string Text
        {
            get
            {
                // A node built with null data still draws, as an empty label, instead of throwing.
                if (this.m_data == null)
                    return string.Empty;
                if (this.m_data._NickName != null && this.m_data._NickName.Length > 0)
                    return this.m_data._NickName;
                return this.m_data._historyFileName;
            }
        }
    }
}
