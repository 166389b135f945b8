// Stand-in for the AMS launcher library (a vendor's home screen for Windows Mobile): the logon states the AMS
// shows; the codes are those of TAMSUserLogonStatus.
namespace Imps.Client.Mobile.CoreInterface
{
    /// <summary>
    /// Logon state of Fetion as the AMS knows it.
    /// </summary>
    public enum LogonStatus
    {
        /// <summary>Not logged on (EAMSLogonStatus_nologin).</summary>
        Offline = 1,

        /// <summary>Logged on by SMS only (EAMSLogonStatus_smsonline).</summary>
        SMS = 3,

        /// <summary>Connecting again (EAMSLogonStatus_reconnect).</summary>
        InComm = 4
    }
}
