// Stand-in for the phone: the project's wrapper over Fetion's MAPI rule, which lets Fetion capture incoming SMS.
using System;

namespace Imps.Client.Mobile.Api.MapiRule
{
    /// <summary>
    /// Fetion's SMS interception rule of the phone's messaging system.
    /// </summary>
    public static class MapiRuleApi
    {
        /// <summary>
        /// Switches the rule off (at exit): incoming SMS are no longer captured.
        /// </summary>
        public static void DisableFetionMapiRule()
        {
            PhoneStore.Record("mapirule", "disable", "");
            // written in full: a namespace Imps.Client.Mobile.Api.SmsModel (named by a using line) would hide the class
            Imps.Client.Mobile.Api.shnotify.SmsModel.SmsListenerStop();
        }
    }
}
