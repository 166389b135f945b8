/*
 * Holds the reply to a permission request as a read-only payload: the call id, status code and
 * authorization array set by the constructor.
 */
using System;
using Imps.Client.Mobile.Util;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 权限请求的应答。
    /// </summary>
    public class IMPermissionEventArgs : EventArgs
    {
        private object _callId;
        private int _status;
        private Authorization[] _authInfo;

        public IMPermissionEventArgs(object callId, int status, Authorization[] authInfo)
        {
            this._callId = callId;
            this._status = status;
            // A null array is replaced by an empty one, so handlers can iterate authInfo without a
            // null check.
            this._authInfo = authInfo == null ? new Authorization[0] : authInfo;
        }

        public object CallID
        {
            get { return this._callId; }
        }

        public int status
        {
            get { return this._status; }
        }

        public Authorization[] authInfo
        {
            get { return this._authInfo; }
        }
    }
}
