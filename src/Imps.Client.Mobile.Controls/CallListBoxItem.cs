/*
 * Wraps one CallLogEntry as a CallListBox item; the entry can be replaced or left null, and a null
 * entry is drawn as a blank row.
 */
using System;
using Imps.Client.Mobile.Api.PhoneLog;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// 通话记录列表（CallListBox）的一行
    /// </summary>
    public class CallListBoxItem
    {
        private CallLogEntry _callLogEntry;

        public CallListBoxItem(CallLogEntry entry)
        {
            this._callLogEntry = entry;
        }

        /// <summary>该行的通话记录</summary>
        public CallLogEntry CallLogEntry
        {
            get { return this._callLogEntry; }
            set { this._callLogEntry = value; }
        }
    }
}
