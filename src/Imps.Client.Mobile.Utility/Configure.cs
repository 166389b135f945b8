/*
 * Per-user preferences kept as plain public fields whose initializers define the defaults a new
 * user gets.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 用户的设置（IOManager 按帐号读写）。
    /// </summary>
    public class Configure
    {
        /// <summary>消息中显示昵称（否则显示“我”/“他”）</summary>
        public bool SingleNick = true;
        /// <summary>新消息声音提示</summary>
        public bool MsgSound = true;
        /// <summary>消息中显示时间</summary>
        public bool SendTime = true;
        /// <summary>新消息振动提示</summary>
        public bool MsgShake = true;
        /// <summary>好友上线提示</summary>
        public bool OnlinePrompt = true;
        /// <summary>下线后拒收短信</summary>
        public bool IsRejectSmsAfterOffline;
        /// <summary>保存聊天记录</summary>
        public bool IsSaveMsg = true;
        /// <summary>离线时接收消息</summary>
        public bool IsOfflineRecvMsg = true;
        /// <summary>截获非飞信短信</summary>
        public bool IsHookNotFtMsg;
        /// <summary>联系人列表显示心情短语</summary>
        public bool IsShowImpresa = true;
        /// <summary>联系人列表双行显示</summary>
        public bool IsDisplayDoubleMode;
        /// <summary>上次自己的在线状态</summary>
        public StatusType _StatuType = StatusType.Online;
        /// <summary>联系人树的分组方式</summary>
        public GroupType _groupType = GroupType.TypeGroup;

        /// <summary>
        /// A new instance has every flag on except IsRejectSmsAfterOffline, IsHookNotFtMsg and
        /// IsDisplayDoubleMode, with status Online and grouping TypeGroup.
        /// </summary>
        public Configure()
        {
        }
    }
}
