using System;

namespace Imps.Client.Mobile.AutoUpdater.Common
{
    /// <summary>
    /// 升级组件的状态。
    /// </summary>
    public enum UpdateStatus
    {
        /// <summary>
        /// 与已安装的相同，不用更新
        /// </summary>
        SAME = 0,
        /// <summary>
        /// 已下载新版本，等待更新
        /// </summary>
        NEW,
        /// <summary>
        /// 已更新
        /// </summary>
        UPDATED
    }
}
