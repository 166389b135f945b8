using System;

using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Api.Sms
{
    /// <summary>
    /// 手机短信工具: how the phone sends an SMS to a number.
    /// </summary>
    public static class SmsPhoneUtil
    {
        /// <summary>
        /// True when the text must go as UCS-2: for every number that is not a China Mobile mobile number (the
        /// China Mobile gateway converts the GSM alphabet by itself).
        /// </summary>
        public static bool IsSendSmsByUnicode(string number)
        {
            if (number == null || number.Trim().Length == 0)
                return true;
            return !ToolsUtility.IsValidMobileNumber(number.Trim());
        }
    }
}
