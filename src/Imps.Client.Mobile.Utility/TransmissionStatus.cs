/*
 * Gives the transfer state of one file or voice-message row. Several names share each numeric
 * value: Waiting and Transfering equal None (0), Completed and FinishSuccessed equal Success (1),
 * and so on, so any two aliases of one value compare equal.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 文件或语音留言一行的传输状态。
    /// </summary>
    public enum TransmissionStatus
    {
        /// <summary>传输中</summary>
        None = 0,
        /// <summary>
        /// Because aliases share value 0, turning such a value back into text yields only one of
        /// the shared names, and a switch cannot list two aliases of one value as separate cases.
        /// </summary>
        Waiting = None,
        Transfering = None,
        /// <summary>完成</summary>
        Success = 1,
        Completed = Success,
        Finished = Success,
        FinishSuccessed = Success,
        /// <summary>失败</summary>
        Failed = 2,
        Faile = Failed,
        Failure = Failed,
        FinishFailed = Failed,
        /// <summary>已取消</summary>
        Canceled = 3,
        Cancel = Canceled,
        Cancelled = Canceled,
        /// <summary>对方发来，尚未接收</summary>
        Inform = 4,
        /// <summary>FileTransferControler 把刚收到通知的文件、语音留言行记为 Processing：等用户接收（菜单：接收/拒绝）</summary>
        Processing = Inform,
        /// <summary>已保存</summary>
        Saved = 5,
        /// <summary>中断</summary>
        Interrupted = 6,
        /// <summary>超时</summary>
        Timeout = 7,
        /// <summary>未知</summary>
        Unknow = 8,
        /// <summary>对方可能不支持</summary>
        MayNotSupport = 9,
        Satisfy = 10
    }
}
