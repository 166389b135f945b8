using System;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 会话列表的一行：它的会话（ChatingInfo）。会话列表的 ChatListItem 由此派生。
    /// </summary>
    public abstract class MyChatingListBoxItem
    {
        /// <summary>会话（ChattingSessionBase）</summary>
        public abstract object ChatingInfo { get; }
    }
}
