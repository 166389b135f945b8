namespace Imps.Client.Net.Mcp
{
    /// <summary>
    /// 联系人与帐户事件的种类。
    /// </summary>
    public enum Event
    {
        /// <summary>其它应答（界面按请求标志处理）。</summary>
        NONE,

        /// <summary>好友列表已（重新）载入。</summary>
        BUDDYLIST,

        /// <summary>联系人/搜索操作。</summary>
        CONTACT,

        /// <summary>有人删除了我，重建列表。</summary>
        DELSELF,

        /// <summary>好友资料变化。</summary>
        BUDDYLIST_CONTACTINFOCHANGED,

        /// <summary>好友被加入黑名单。</summary>
        BLOCK,

        /// <summary>自己的资料已载入。</summary>
        myinfo,

        /// <summary>自己的资料已修改。</summary>
        modifypersonalinfo,

        /// <summary>自己的在线状态已改变。</summary>
        myonlinestatus
    }
}
