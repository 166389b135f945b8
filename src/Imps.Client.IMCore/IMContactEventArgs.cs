/*
 * Carries the reply to a contact request, or a contact-list change, as a read-only event payload.
 * The constructor stores everything once, and the getters only read it back.
 */
using System;
using Imps.Client.Net.Mcp;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 好友列表变化或联系人请求的应答；Data 只含涉及的记录。
    /// </summary>
    public class IMContactEventArgs : EventArgs
    {
        private object _callId;
        private int _status;
        private Event _event;
        private string _tag;
        private RspContacts _data;

        public IMContactEventArgs(object callId, int status, Event evt, string tag, RspContacts data)
        {
            this._callId = callId;
            this._status = status;
            this._event = evt;
            this._tag = tag;
            // A null data argument becomes an empty RspContacts, so handlers can read Data without
            // a null check. callId and tag get no such substitution.
            this._data = data == null ? new RspContacts() : data;
        }

        public object CallID
        {
            get { return this._callId; }
        }

        public int Status
        {
            get { return this._status; }
        }

        public Event Event
        {
            get { return this._event; }
        }

        public string tag
        {
            get { return this._tag; }
        }

        public RspContacts Data
        {
            get { return this._data; }
        }
    }
}
