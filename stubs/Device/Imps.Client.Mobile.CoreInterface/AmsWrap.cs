// Stand-in for the AMS launcher library (a vendor's home screen for Windows Mobile). The AMS screen does not
// exist here: each call is recorded in device.log ("ams <method> <args>"); Load/Show/Hide/Unload keep IsAmsShow.
using System;

using Imps.Client.Mobile.Api;

namespace Imps.Client.Mobile.CoreInterface
{
    /// <summary>
    /// The AMS library.
    /// </summary>
    public class AmsWrap
    {
        #region Fields

        private static FetionCoreInterface _core;
        private static bool _isAmsShow;

        #endregion

        /// <summary>
        /// Connects the library to Fetion's callback object.
        /// </summary>
        public AmsWrap(FetionCoreInterface core)
        {
            _core = core;
            Call("create", "");
        }

        /// <summary>
        /// Whether the AMS screen is shown.
        /// </summary>
        public static bool IsAmsShow
        {
            get { return _isAmsShow; }
            set { _isAmsShow = value; }
        }

        #region Screen

        public static void IM_AMSLoad()
        {
            Call("IM_AMSLoad", "");
            _isAmsShow = true;
        }

        public static void IM_AMSUnload()
        {
            Call("IM_AMSUnload", "");
            _isAmsShow = false;
        }

        public static void IM_AMSShow()
        {
            Call("IM_AMSShow", "");
            _isAmsShow = true;
        }

        public static void IM_AMSHide()
        {
            Call("IM_AMSHide", "");
            _isAmsShow = false;
        }

        public static void IM_AMSOpenSetDCD()
        {
            Call("IM_AMSOpenSetDCD", "");
        }

        public static void IM_AMSOpenSetStyle(string backPicPath)
        {
            Call("IM_AMSOpenSetStyle", backPicPath);
        }

        public static void IM_AMSOpenBrowserToSelectUserIcon()
        {
            Call("IM_AMSOpenBrowserToSelectUserIcon", "");
        }

        public static void IM_AMSOpenBrowserToSelectBackGround()
        {
            Call("IM_AMSOpenBrowserToSelectBackGround", "");
        }

        #endregion

        #region Notifications

        public static void IM_AMSNotifyCallExit()
        {
            Call("IM_AMSNotifyCallExit", "");
        }

        public static void IM_AMSNotifyLogonStatus(int step, int errCode, string errText)
        {
            Call("IM_AMSNotifyLogonStatus", step + " " + errCode + " " + errText);
        }

        public static void IM_AMSNotifyGetStatusInfo()
        {
            Call("IM_AMSNotifyGetStatusInfo", "");
        }

        public static void IM_AMSNotifyGetUserIcon()
        {
            Call("IM_AMSNotifyGetUserIcon", "");
        }

        public static void IM_AMSNotifyGetUserNick()
        {
            Call("IM_AMSNotifyGetUserNick", "");
        }

        public static void IM_AMSNotifyGetUserPresence()
        {
            Call("IM_AMSNotifyGetUserPresence", "");
        }

        public static void IM_AMSNotifyGetUserBrief()
        {
            Call("IM_AMSNotifyGetUserBrief", "");
        }

        public static void IM_AMSNotifyGetUserLogonStatus(int status)
        {
            Call("IM_AMSNotifyGetUserLogonStatus", status.ToString());
        }

        public static void IM_AMSNotifySetUserStatusInfo(int status, string info)
        {
            Call("IM_AMSNotifySetUserStatusInfo", status + " " + info);
        }

        public static void IM_AMSNotifyGetChatInfo()
        {
            Call("IM_AMSNotifyGetChatInfo", "");
        }

        public static void IM_AMSNotifyGetLocalContactInfo()
        {
            Call("IM_AMSNotifyGetLocalContactInfo", "");
        }

        public static void IM_AMSNotifyNewMessage(string info)
        {
            Call("IM_AMSNotifyNewMessage", info);
        }

        public static void IM_AMSNotifyConfigUpdateUrl(string url)
        {
            Call("IM_AMSNotifyConfigUpdateUrl", url);
        }

        public static void IM_AMSNotifySetInfo()
        {
            Call("IM_AMSNotifySetInfo", "");
        }

        #endregion

        /// <summary>
        /// Records a call of the library (with "unbound" when no AmsWrap connected it to Fetion yet).
        /// </summary>
        private static void Call(string method, string args)
        {
            if (_core == null)
                args = ("unbound " + args).Trim();
            PhoneStore.Record("ams", method, args);
        }
    }
}
