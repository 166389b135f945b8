using System;

namespace Imps.Client.UI.Utility.History
{
    /// <summary>
    /// 消息历史列表（V3.1.1 界面）中一项的数据。
    /// </summary>
    public class MessageHistoryListData
    {
        /// <summary>
        /// 对方的 URI
        /// </summary>
        public string _Uri;

        /// <summary>
        /// 历史文件名（不含扩展名）
        /// </summary>
        public string _historyFileName;

        /// <summary>
        /// 显示的名字
        /// </summary>
        public string _NickName;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MessageHistoryListData()
        {
        }
    }
}
