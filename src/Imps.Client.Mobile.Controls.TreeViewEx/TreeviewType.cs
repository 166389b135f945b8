namespace Imps.Client.Mobile.Controls.TreeViewEx
{
    /// <summary>
    /// 树的种类
    /// </summary>
    public enum TreeviewType
    {
        /// <summary>联系人树：分组 → 好友，另有通讯录节点</summary>
        FetionClientStyle = 0,

        /// <summary>群列表</summary>
        PGClientStyle = 1,

        /// <summary>消息记录：类别 → 联系人</summary>
        MessageListStyle = 2
    }
}
