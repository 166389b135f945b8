/*
 * Numbers the states of a transfer from 0 to 8. The zero value downloadinit, also named Waiting,
 * is what a new ShareContentEventArgs reports until StatusType is set.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 文件传输的状态（ShareContentEventArgs.StatusType）。
    /// </summary>
    public enum ShareContentEventType
    {
        /// <summary>等待接收</summary>
        downloadinit = 0,
        Waiting = downloadinit,
        uploadsuccess = 1,
        uploadfailed = 2,
        downloadsucess = 3,
        downloadfailed = 4,
        uploadoption = 5,
        cancel = 6,
        timeout = 7,
        unknow = 8
    }
}
