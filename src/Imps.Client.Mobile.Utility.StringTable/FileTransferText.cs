/*
 * Constant texts for file transfers and voice clips in a session. StringTable.FileTransferText
 * derives from this class, so each constant can also be reached under that nested name. The
 * protected constructor allows that subclass but prevents direct instances.
 */
using System;

namespace Imps.Client.Mobile.Utility.StringTable
{
    /// <summary>
    /// 文件传输与语音消息的界面文字
    /// </summary>
    public class FileTransferText
    {
        protected FileTransferText()
        {
        }

        /// <summary>
        /// 会话中文件名前的前缀
        /// </summary>
        public const string OutputPanel_Send_File_NickName = "文件：";

        /// <summary>
        /// 会话中语音消息名前的前缀
        /// </summary>
        public const string OutputPanel_Send_Voice_Clip_Text = "语音消息：";

        /// <summary>
        /// Soft-key labels for each transfer state: cancel or resend when sending, and accept,
        /// reject, cancel, retry or open when receiving.
        /// </summary>
        public const string Transfer_Cancel_Text = "取消发送";
        public const string Transfer_ReSend_Text = "重新发送";
        public const string Download_Accept_Text = "接收";
        public const string Download_Reject_Text = "拒绝";
        public const string Download_Failed_Cancel_Text = "取消接收";
        public const string Download_Failed_ReDownload_Text = "重新接收";
        public const string Download_Completed_Text = "打开";

        /// <summary>
        /// {0} = 文件名，调用处在后面接上保存位置
        /// </summary>
        public const string DownloadShareContentSuccess = "文件“{0}”接收成功，";

        public const string VoiceClip_Play_Text = "播放";
        public const string VoiceClip_Save_Text = "保存";
        public const string Max_Black_List_Text = "黑名单人数已达上限！";
    }
}
