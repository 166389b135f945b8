using System;

namespace Imps.Client.Mobile.Util
{
    /// <summary>
    /// 在线升级的状态（Common._isForceLiveUpdate）。
    /// </summary>
    public enum ELiveUpdate
    {
        /// <summary>
        /// 没有新版本
        /// </summary>
        None = 0,
        /// <summary>
        /// 有新版本，可以升级
        /// </summary>
        NewVersion,
        /// <summary>
        /// 有新版本，必须升级
        /// </summary>
        MustUpdate
    }
}
