/*
 * Carries the already-updated local UserInfo objects of contacts whose presence changed. The array
 * is stored as passed, including null.
 */
using System;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 好友在线状态变化；TargetUserInfoList 是已更新的本地 UserInfo 对象。
    /// </summary>
    public class IMPresenceEventArgs : EventArgs
    {
        private UserInfo[] _targets;

        public IMPresenceEventArgs(UserInfo[] targets)
        {
            this._targets = targets;
        }

        public UserInfo[] TargetUserInfoList
        {
            get { return this._targets; }
        }
    }
}
