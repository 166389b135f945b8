/*
 * Extracts the number part of an address string; null gives "".
 */
using System;

namespace Imps.Client.Mobile.Util
{
    /// <summary>
    /// SIPC 地址的解析。
    /// </summary>
    public static class SipcCodeDefine
    {
        /// <summary>
        /// 从 URI 中取出号码：sip:&lt;飞信号&gt;[@域][;p=…] 取飞信号，tel:&lt;手机号&gt; 取手机号；
        /// 没有前缀时按原样（去掉 @ 和 ; 之后的部分）返回。
        /// </summary>
        public static string getSidFromUri(string uri)
        {
            if (uri == null)
            {
                return "";
            }
            string s = uri.Trim();
            int colon = s.IndexOf(':');
            if (colon >= 0)
            {
                s = s.Substring(colon + 1);
            }
            // Only the first '@' or ';' counts, so " sip:123@domain;p=1 " becomes "123@domain;p=1"
            // after the colon cut and "123" here.
            int end = s.IndexOfAny(new char[] { '@', ';' });
            if (end >= 0)
            {
                s = s.Substring(0, end);
            }
            return s;
        }
    }
}
