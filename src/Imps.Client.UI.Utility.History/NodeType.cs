using System;

namespace Imps.Client.UI.Utility.History
{
    /// <summary>
    /// 消息历史树节点的种类。
    /// </summary>
    public enum NodeType
    {
        /// <summary>
        /// 一个会话对象的消息历史
        /// </summary>
        MessageData = 0,
        /// <summary>
        /// 系统消息
        /// </summary>
        SystemMessageData,
        /// <summary>
        /// 分组节点
        /// </summary>
        GroupData
    }
}
