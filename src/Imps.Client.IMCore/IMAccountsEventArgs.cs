/*
 * Carries the reply to an account request (own profile, status, services) as a read-only event
 * payload. The constructor stores the call id, status code, event type and error text once, and
 * the getters return them unchanged.
 */
using System;
using Imps.Client.Net.Mcp;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 帐户（自己的资料、状态、服务）请求的应答。
    /// </summary>
    public class IMAccountsEventArgs : EventArgs
    {
        private object _callId;
        private int _status;
        private Event _eventType;
        private string _tag;

        /// <summary>
        /// Nothing is checked or replaced here. A null callId or tag is stored as given, so
        /// handlers must allow for null.
        /// </summary>
        public IMAccountsEventArgs(object callId, int status, Event eventType, string tag)
        {
            this._callId = callId;
            this._status = status;
            this._eventType = eventType;
            this._tag = tag;
        }

        /// <summary>
        /// 请求号（ToString() 为十进制）；服务器主动通知时为 0。
        /// </summary>
        public object CallID
        {
            get { return this._callId; }
        }

        public int status
        {
            get { return this._status; }
        }

        public Event eventType
        {
            get { return this._eventType; }
        }

        /// <summary>
        /// 出错说明。
        /// </summary>
        public string tag
        {
            get { return this._tag; }
        }
    }
}
