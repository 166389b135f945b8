// Stand-in for the phone: dialling, as the chat window calls it (forwards to the phone's dialler wrapper).
using System;

using Imps.Client.Mobile.Api.Call;

namespace Imps.Client.Mobile.Util
{
    /// <summary>
    /// Calls the chat partner's mobile.
    /// </summary>
    public static class CallPhone
    {
        /// <summary>
        /// Calls the number.
        /// </summary>
        public static void MakeCall(string number)
        {
            CallManager.MakeCall(number);
        }
    }
}
