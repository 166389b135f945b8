/*
 * Read-only record of one text message's content and time. A null subject is stored as an empty
 * string, which lets SmsTreeNode call Replace on it.
 */
using System;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 一条手机短信
    /// </summary>
    public class SmsInfo
    {
        private string _subject;
        private DateTime _time;

        public SmsInfo(string subject, DateTime time)
        {
            this._subject = subject == null ? string.Empty : subject;
            this._time = time;
        }

        /// <summary>短信内容</summary>
        public string Subject
        {
            get { return this._subject; }
        }

        public DateTime Time
        {
            get { return this._time; }
        }
    }
}
