/*
 * Gives supplier code one shared entry point to the AMS window. Each public method checks the
 * IsShowAms flag in the app config and, when it is set, forwards to the matching static IM_ call
 * on AmsWrap. Load, unload, show and hide also keep AmsWrap.IsAmsShow in step with the window.
 * Show and hide also change main-form state and may start a reconnect while a connection is still
 * in progress. The single instance is built on first request, together with the core interface and
 * the AmsWrap over it.
 */
using Imps.Client.Mobile.CoreInterface;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Sp.Refactoring.NetCallBackRefactor;
using Imps.Client.Mobile.Sp.CoreInterface;
using Imps.Client.Mobile.Sp.CoreInterface.AmsInterfaceEnum;
using Imps.Client.Mobile.Api;

namespace Imps.Client.Mobile.Sp.CoreInterface
{
    /// <summary>
    /// 供应商使用的AMSInterface 
    /// </summary>
    public class AmsSupplyInterface
    {
        #region Singleton

        /// <summary>
        /// GetInstanceAmsSupplyInterface
        /// </summary>
        public static AmsSupplyInterface GetAmsSupplyInterfaceInstance()
        {
            // The instance is created on the first call and the same object is returned on every
            // later call, so the core interface and AmsWrap are each built once.
            if (_AmsSupplyInterface == null)
            {
                _AmsSupplyInterface = new AmsSupplyInterface();
            }
            return _AmsSupplyInterface;
        }

        /// <summary>
        /// Holds the sole instance handed out by GetAmsSupplyInterfaceInstance.
        /// </summary>
        private static AmsSupplyInterface _AmsSupplyInterface;

        #endregion

        #region Construct
        ///<summary>
        /// AMSInterface
        ///</summary>
        private AmsSupplyInterface()
        {
            // The core interface is built first because AmsWrap takes it in its constructor.
            _coreInterface = new FetionCoreInterface(new ImpsSupply());
            _amsWrap = new AmsWrap(_coreInterface);
        }
        #endregion
        #region private member Varibles
        /// <summary>
        /// Core interface created over a new ImpsSupply in the constructor.
        /// </summary>
        FetionCoreInterface _coreInterface;
        /// <summary>
        /// Wrapper built over _coreInterface; the methods below reach AMS through static AmsWrap
        /// members.
        /// </summary>
        AmsWrap _amsWrap;
        #endregion

        #region AMSInterface Methods

        /// <summary>
        /// Loads the AMS window and marks it shown. With IsShowAms off nothing is called and
        /// IsAmsShow keeps its old value, as in every method here.
        /// </summary>
        public void AMSLoad()
        {
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                AmsWrap.IM_AMSLoad();
                //窗体加载成功,更改状态
                AmsWrap.IsAmsShow = true;
            }
        }

        /// <summary>
        /// Unloads the window and clears IsAmsShow, the reverse of AMSLoad.
        /// </summary>
        public void AMSUnload()
        {
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                AmsWrap.IM_AMSUnload();
                //窗体卸载成功,更改状态
                AmsWrap.IsAmsShow = false;
            }
        }

        /// <summary>
        /// Shows the window, stops the message icon flashing, then pushes chat info before local
        /// contact info so the window is filled as it opens.
        /// </summary>
        public void AMSShow()
        {
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                AmsWrap.IM_AMSShow();
                //窗体显示成功,更改状态
                AmsWrap.IsAmsShow = true;
                //暂停消息闪烁图标
                MainFormControlManager.TabPageContainer.IsMessagePattern = false;

                AmsWrap.IM_AMSNotifyGetChatInfo();

                AmsWrap.IM_AMSNotifyGetLocalContactInfo();

                //连接中点击弹出窗口按钮 — 转后台连接 1.重连WAP网关 2.登陆状态为不为"已短信登陆"，重新短信登陆
                if (MainFormControlManager.IsConnecting
                   && LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus != TAMSUserLogonStatus.EAMSLogonStatus_smsonline)
                {
                    // Showing hands the connection to AMSReConnectStart only while the main form
                    // is still connecting and the logon status is not SMS online; in any other
                    // state no reconnect is started.
                    NetConnectAndRegisterHandler.GetInstanceNetConnectAndRegisterHandler().AMSReConnectStart();
                }
            }
        }

        public void AmsHide()
        {
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                // The main form is brought to the foreground before the AMS window is hidden, so
                // focus goes back to it.
                Win32Api.SetForegroundWindow(MainFormControlManager.MyMainForm.HWnd);
                AmsWrap.IM_AMSHide();
                //窗体隐藏成功,更改状态
                AmsWrap.IsAmsShow = false;

                //连接中点击最小化按钮 — 转后台连接 1.重连WAP网关 2.登陆状态为不为"已短信登陆"，重新短信登陆
                if (MainFormControlManager.IsConnecting
                   && LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus != TAMSUserLogonStatus.EAMSLogonStatus_smsonline)
                {
                    // Same condition as in AMSShow, but hiding restarts through CoreReConnectStart
                    // instead of AMSReConnectStart.
                    NetConnectAndRegisterHandler.GetInstanceNetConnectAndRegisterHandler().CoreReConnectStart();
                }
            }
        }

        /// <summary>
        /// Tells AMS that the application is exiting, only when AMS display is enabled.
        /// </summary>
        public void AMSNotifyCallExit()
        {
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                AmsWrap.IM_AMSNotifyCallExit();
            }
        }

        /// <summary>
        /// AmsInterface.handle EC_LOGON_STATUS
        /// </summary>
        public void AMSNotifyLogonStatus(int eLogonStep, int nErrCode, string bufErrString)
        {
            // Passes the logon step, error code and error text through unchanged.
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                AmsWrap.IM_AMSNotifyLogonStatus(eLogonStep, nErrCode, bufErrString);
            }
        }

        public void AMSNotifyGetStatusInfo()
        {
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                AmsWrap.IM_AMSNotifyGetStatusInfo();
            }
        }

        public void AMSNotifyGetUserIcon()
        {
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                AmsWrap.IM_AMSNotifyGetUserIcon();
            }
        }

        public void AMSNotifyGetUserNick()
        {
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                AmsWrap.IM_AMSNotifyGetUserNick();
            }
        }

        public void AMSNotifyGetUserPresence()
        {
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                AmsWrap.IM_AMSNotifyGetUserPresence();
            }
        }

        public void AMSNotifyGetUserBrief()
        {
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                AmsWrap.IM_AMSNotifyGetUserBrief();
            }
        }

        /// <summary>
        /// The status is forwarded as a raw int; no range check is made here.
        /// </summary>
        public void AMSNotifyGetUserLogonStatus(int aStatus)
        {
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                AmsWrap.IM_AMSNotifyGetUserLogonStatus(aStatus);
            }
        }

        public void AMSNotifySetUserStatusInfo(int aStatus, string info)
        {
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                AmsWrap.IM_AMSNotifySetUserStatusInfo(aStatus, info);
            }
        }

        public void AMSNotifyGetChatInfo()
        {
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                AmsWrap.IM_AMSNotifyGetChatInfo();
            }
        }

        public void AMSNotifyGetLocalContactInfo()
        {
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                AmsWrap.IM_AMSNotifyGetLocalContactInfo();
            }
        }
        /// <summary>
        /// AmsInterface.handle EC_SP_SHOW_MESSAGEINFO
        /// </summary>
        public void AMSNotifyNewMessage(string info)
        {
            // The message text is passed through as given, with no check for null or empty.
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                AmsWrap.IM_AMSNotifyNewMessage(info);
            }
        }

        public void AMSOpenBrowserToSelectUserIcon()
        {
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                AmsWrap.IM_AMSOpenBrowserToSelectUserIcon();
            }
            
        }

        public void AMSOpenBrowserToSelectBackGround()
        {
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                AmsWrap.IM_AMSOpenBrowserToSelectBackGround();
            }
        }

        /// <summary>
        /// The update URL is forwarded unchanged; null or empty values are not filtered here.
        /// </summary>
        public void AMSNotifyConfigUpdateUrl(string configUpdateUrl)
        {
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                AmsWrap.IM_AMSNotifyConfigUpdateUrl(configUpdateUrl);
            }
        }

        /// <summary>
        /// Like the other notify methods, this is a gated pass-through that changes no state in
        /// this class.
        /// </summary>
        public void AMSNotifySetInfo()
        {
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                AmsWrap.IM_AMSNotifySetInfo();
            }
        }
        #endregion
    }
}
