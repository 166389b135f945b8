// Stand-in for the AMS launcher library (a vendor's home screen for Windows Mobile): a call-log row as the AMS
// screen takes it.
namespace Imps.Client.Mobile.CoreInterface
{
    /// <summary>
    /// One call of the phone's call log, handed to the AMS screen.
    /// </summary>
    public class TAMSContactLog
    {
        /// <summary>Id of the call-log row.</summary>
        public string id;

        /// <summary>Name of the other side (null when unknown).</summary>
        public string name;

        /// <summary>Start of the call.</summary>
        public string time;

        /// <summary>Kind of call: 1 incoming, 2 outgoing, 3 missed.</summary>
        public int type;
    }
}
