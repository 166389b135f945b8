/*
 * Carries one news reply: the entry it returned, which can be a catalog, content or image subtype,
 * and the reply kind.
 */
using System;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 资讯应答的事件参数。
    /// </summary>
    public class NewsInfoEventArgs : EventArgs
    {
        /// <summary>应答的条目</summary>
        public NewsInfoEntryBase Details;
        /// <summary>应答的种类</summary>
        public HttpEventType httpEventType;

        public NewsInfoEventArgs()
        {
        }
    }
}
