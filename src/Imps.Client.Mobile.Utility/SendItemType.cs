/*
 * Numbers file and voice-clip transfers by direction. Each received kind shares its value with the
 * matching saved kind, and 2 and 3 have no name.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 文件传输的方向和种类（ShareContentEventArgs.type）。
    /// </summary>
    public enum SendItemType
    {
        /// <summary>保存的已发文件</summary>
        memoryShareFileItem = 0,
        /// <summary>
        /// The transfer-direction aliases reuse the saved-sent values 0 and 1, so they compare
        /// equal to them.
        /// </summary>
        UploadTransferingFile = memoryShareFileItem,
        /// <summary>保存的已发语音留言</summary>
        memoryShareVoiceClip = 1,
        DownLoadTransferringFile = memoryShareVoiceClip,
        /// <summary>收到的文件</summary>
        receiveShareFileItem = 4,
        /// <summary>保存的收到文件：会话记住的就是收到时的参数，打开会话窗口时按它显示（FileTransferFromMemoryMessage）</summary>
        memoryReceiveFileItem = receiveShareFileItem,
        /// <summary>收到的语音留言</summary>
        receiveShareVoiceClip = 5,
        /// <summary>保存的收到语音留言</summary>
        memoryReceiveVoiceClip = receiveShareVoiceClip,
        /// <summary>发出的文件</summary>
        shareFileItem = 6,
        /// <summary>发出的语音留言</summary>
        shareVoiceClip = 7
    }
}
