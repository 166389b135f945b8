/*
 * Pairs the base page type with a ChattingSession. The session is stored exactly as passed, with
 * no null check, and is exposed read-only through GetChattingContact.
 */
using System;
using TabControlEx;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Util
{
    /// <summary>
    /// 创建聊天页面：带上会话。
    /// 注意不从 CreateChatTabPageFlag 派生（ChatTabPage 先判断那一种并返回 null）。
    /// </summary>
    public class NewCreateChatTabPageFlag : CreateTabPageFlag
    {
        private ChattingSession _session;

        /// <summary>
        /// 构造函数
        /// </summary>
        public NewCreateChatTabPageFlag(TabPageType type, ChattingSession session)
            : base(type)
        {
            _session = session;
        }

        /// <summary>
        /// 页面对应的会话
        /// </summary>
        public ChattingSession GetChattingContact
        {
            get
            {
                return _session;
            }
        }
    }
}
