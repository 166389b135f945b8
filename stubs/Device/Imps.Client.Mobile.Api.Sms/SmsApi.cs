// Stand-in for the phone: the project's wrapper that sends an SMS through the phone's own messaging (not through
// Fetion). Each message is appended to sms_sent.txt (time, number, gsm|ucs2, text).
using System;

namespace Imps.Client.Mobile.Api.Sms
{
    /// <summary>
    /// Sending SMS with the phone.
    /// </summary>
    public static class SmsApi
    {
        /// <summary>
        /// Sends the text in the GSM default alphabet.
        /// </summary>
        public static void SendSms(string number, string text)
        {
            Send(number, "gsm", text);
        }

        /// <summary>
        /// Sends the text as UCS-2.
        /// </summary>
        public static void SendSmsUnicode(string number, string text)
        {
            Send(number, "ucs2", text);
        }

        private static void Send(string number, string encoding, string text)
        {
            PhoneStore.AppendRecord("sms_sent.txt",
                new string[] { PhoneStore.FormatTime(DateTime.Now), number, encoding, text });
        }
    }
}
