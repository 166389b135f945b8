// Stand-in for the phone: the project's wrapper that dials a number (the phone's own call screen).
// The stand-in records the call in device.log and adds an outgoing row to calllog.txt, so it shows in the
// call history.
using System;

namespace Imps.Client.Mobile.Api.Call
{
    /// <summary>
    /// Dialling.
    /// </summary>
    public static class CallManager
    {
        /// <summary>
        /// Calls the number.
        /// </summary>
        public static void MakeCall(string number)
        {
            if (number == null || number.Trim().Length == 0)
                return;
            number = number.Trim();
            PhoneStore.Record("call", "dial", number);
            string now = PhoneStore.FormatTime(DateTime.Now);
            // calllog.txt: id, number, name, kind, start, end, connected
            PhoneStore.AddRecord("calllog.txt", new string[] { number, "", "O", now, now, "1" });
        }
    }
}
