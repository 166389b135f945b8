/*
 * Holds the AMS auto-logon status as an integer code and mirrors each assignment into shared
 * static state on ToolsUtility. It casts the code to LoginModel and derives the isTestConnect and
 * isReconnect flags from it.
 */
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Sp.Refactoring.NetCallBackRefactor;
using Imps.Client.Mobile.Sp.CoreInterface;
using Imps.Client.Mobile.Api;
using Imps.Client.Mobile.CoreInterface;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Sp.Refactoring;

namespace Imps.Client.Mobile.Sp.CoreInterface.AmsInterfaceEnum
{
    /// <summary>
    /// AMS登陆状态，自动登陆过程中的状态
    /// </summary>
    public class TAMSUserLogonStatus
    {
        /// <summary>
        /// The setter casts these codes directly to LoginModel, so each one is read as the
        /// LoginModel member with the same underlying value.
        /// </summary>
        public const int EAMSLogonStatus_nocache = 0;
        public const int EAMSLogonStatus_nologin = 1;
        public const int EAMSLogonStatus_online = 2;
        public const int EAMSLogonStatus_smsonline = 3;
        public const int EAMSLogonStatus_reconnect = 4;
        public const int EAMSLogonStatus_testconnect = 5;
        /// <summary>
        /// Starts at 0 (nocache); this initializer bypasses the setter, so ToolsUtility is
        /// untouched until the first assignment.
        /// </summary>
        private int _currentStatus = 0;
        public int currentStatus
        {
            get
            {
                return _currentStatus;
            }
            set
            {
                _currentStatus = value;
                ToolsUtility._loginStatu = (LoginModel)_currentStatus;
                // Both flags are recomputed on every assignment, so setting any other status
                // clears a flag set earlier.
                if (ToolsUtility._loginStatu == LoginModel.Logining_Tested)
                {
                    ToolsUtility.isTestConnect = true;
                }
                else
                {
                    ToolsUtility.isTestConnect = false;
                }

                if (ToolsUtility._loginStatu == LoginModel.Logining_Reconnecting)
                {
                    ToolsUtility.isReconnect = true;
                }
                else
                {
                    ToolsUtility.isReconnect = false;
                }
            }
        }
    }
}
