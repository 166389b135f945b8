using System;

namespace Imps.Client.UI.Utility.History
{
    /// <summary>
    /// 消息历史树节点的 Tag。
    /// </summary>
    public class HistoryTreeViewData
    {
        /// <summary>
        /// 历史文件名（不含扩展名：飞信号或手机号）
        /// </summary>
        public string _historyFileName;

        /// <summary>
        /// 对方的 URI（短信为号码）
        /// </summary>
        public string _Uri;

        /// <summary>
        /// 显示的名字
        /// </summary>
        public string _NickName;

        /// <summary>
        /// 节点种类
        /// </summary>
        public NodeType _NodeType;

        /// <summary>
        /// 历史种类
        /// </summary>
        public SaveMessageType _saveMessageType;

        /// <summary>
        /// 构造函数
        /// </summary>
        public HistoryTreeViewData()
        {
        }
    }
}
