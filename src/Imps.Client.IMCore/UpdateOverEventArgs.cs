/*
 * Tells event handlers whether the update package download succeeded, along with the URL it used
 * so a failed download can be tried again.
 */
using System;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 升级包下载结束。
    /// </summary>
    public class UpdateOverEventArgs : EventArgs
    {
        public bool m_bSuccess;

        /// <summary>
        /// 下载的地址（失败时可重试）。
        /// </summary>
        public string m_sUrl;

        public UpdateOverEventArgs(bool success, string url)
        {
            this.m_bSuccess = success;
            this.m_sUrl = url;
        }
    }
}
