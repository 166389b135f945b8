/*
 * Carries one reply: the status code, the kind of information requested, the returned text and the
 * service it refers to. A new instance starts with status 0 and null text.
 */
using System;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// HttpManager.GeneralGetInfo 的应答。
    /// </summary>
    public class GeneralInfoArgs : EventArgs
    {
        /// <summary>状态码（200 = 成功）</summary>
        public int Status;
        /// <summary>取的信息种类</summary>
        public GeneralGetInfoType Type;
        /// <summary>取到的文字</summary>
        public string values;
        /// <summary>所指的业务</summary>
        public svc_code_value Svc_type;

        public GeneralInfoArgs()
        {
        }
    }
}
