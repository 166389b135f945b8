/*
 * Message kinds stored as numbers in history, with aliases that share values. ReceivedFile is 4
 * like File, and ReceivedVoiceClip is 9 like VoiceAttachment, so the sent and received forms
 * cannot be told apart by value.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 一条消息的种类（MessageItemBase._MessageType，历史记录里存为数字）。
    /// </summary>
    public enum MessageType
    {
        /// <summary>自己发的消息</summary>
        Common = 0,
        /// <summary>收到的消息</summary>
        MessageFromOthers = 1,
        ReceiveMessage = MessageFromOthers,
        Message = MessageFromOthers,
        /// <summary>提示</summary>
        SystemTip = 2,
        SystemSuggest = SystemTip,
        Tips = SystemTip,
        Notice = SystemTip,
        Other = SystemTip,
        /// <summary>系统消息</summary>
        SystemMessage = 3,
        systemMessage = SystemMessage,
        SYSTEM = SystemMessage,
        /// <summary>发出的文件</summary>
        File = 4,
        SharedFile = File,
        /// <summary>发出的语音留言</summary>
        VoiceClip = 5,
        SharedVoiceClip = VoiceClip,
        /// <summary>收到的文件（和发出的文件一样由 OutputPanelManager 按 File 给出菜单）</summary>
        ReceivedFile = File,
        /// <summary>
        /// The values 6 and 7 have no name.
        /// </summary>
        Voice = 8,
        VoiceAttachment = 9,
        /// <summary>收到的语音留言（由 OutputPanelManager 按 VoiceAttachment 给出保存/播放/取消菜单）</summary>
        ReceivedVoiceClip = VoiceAttachment,
        BaseMessage = 10,
        Local = 11
    }
}
