/*
 * Holds one lazily created LoginInfoInstance whose TAMSUserLogonStatus is built in the private
 * constructor, so every caller of GetLoginInfoInstance shares the same status object.
 */
using Imps.Client.Mobile.Sp.CoreInterface.AmsInterfaceEnum;
using Imps.Client.Mobile.CustomControls;

namespace Imps.Client.Mobile.Sp.LoginInfo
{
    public class LoginInfoInstance
    {
        private static LoginInfoInstance _LoginInfo = null;
        public TAMSUserLogonStatus _UserLogonStatus ;

        public static LoginInfoInstance GetLoginInfoInstance()
        {
            if (_LoginInfo == null)
            {
                _LoginInfo = new LoginInfoInstance();
            }
            return LoginInfoInstance._LoginInfo;
        }

        /// <summary>
        /// Because the constructor is private, construction only happens through
        /// GetLoginInfoInstance.
        /// </summary>
        private LoginInfoInstance()
        {
            this._UserLogonStatus = new TAMSUserLogonStatus();
        }    
    }
}
