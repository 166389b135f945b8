/*
 * Carries the update type and download URL that the server offered at login to event handlers,
 * stored exactly as given.
 */
using System;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 登录时服务器提供了新版本。
    /// </summary>
    public class UpdateEventArgs : EventArgs
    {
        public UpdateType m_eUpdateType;
        public string m_sDownLoadUrl;

        public UpdateEventArgs(UpdateType type, string url)
        {
            this.m_eUpdateType = type;
            this.m_sDownLoadUrl = url;
        }
    }
}
