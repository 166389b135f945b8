/*
 * Turns registration-state events from the messaging core into UI actions. RegstrationStageChanged
 * ignores events while the login form is shown, and otherwise switches on the registration event.
 * Reconnecting enters a reconnecting mode: it disables the group and news tab menus and marks
 * sessions offline. Connected leaves that mode, re-invites sessions and re-enables those menus.
 * The shared MainFormControlManager.IsConnecting flag keeps repeated Reconnecting events from
 * redoing that work. Errors and forced disconnects log out, and a Closed event clears resources
 * and deletes a local data folder.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Sp;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.Mobile.Sp.ReConnecting;
using Imps.Client.Mobile.Sp.Managers;
using System.IO;

namespace Imps.Client.Mobile.Sp.Refactoring.NetCallBackRefactor
{
    public class NetConnectAndRegisterHandler
    {
        private static NetConnectAndRegisterHandler _netConnectAndRegisterHandler;

        public NetConnectAndRegisterHandler()
        { }

        /// <summary>
        /// Creates the shared instance lazily on first request. The public constructor still allows
        /// separate instances.
        /// </summary>
        public static NetConnectAndRegisterHandler GetInstanceNetConnectAndRegisterHandler()
        {
            if (_netConnectAndRegisterHandler == null)
                _netConnectAndRegisterHandler = new NetConnectAndRegisterHandler();
            return _netConnectAndRegisterHandler;
        }

        /// <summary>
        /// AMS窗口显示时转后台重连
        /// </summary>
        public void AMSReConnectStart()
        {
            Common.GetRegistrationManagerInstance().ReConnect();
        }

        /// <summary>
        /// AMS窗口隐藏时由内核重连
        /// </summary>
        public void CoreReConnectStart()
        {
            // Makes the same ReConnect call as AMSReConnectStart.
            Common.GetRegistrationManagerInstance().ReConnect();
        }

        public static void RegstrationStageChanged(object sender, EventArgs e)
        {
            // No registration event is acted on while the login form is registered as shown.
            NewLoginfrm frm = ShowFormManager.CheckUpShowedForm(NewLoginfrm.GetKeyToString()) as NewLoginfrm;
            if (frm != null) return;

            if (e == null) return;

            RegistrationStageEventArgs rsea = e as RegistrationStageEventArgs;
            if (rsea == null)
            {
                return;
            }
            switch (rsea.RegEvent)
            {
                case RegistrationManagerEvent.Error:
                    {
                        // The event code text itself is the message box body. After the user
                        // closes the box, the client logs out with false.
                        MessageBox.Show(rsea.EventCode, StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1);
                        CommonLogicLayerMethod.Logout(false);
                        break;
                    }
                case RegistrationManagerEvent.Connected:
                    //上次登录的FSM服务器连上
                    {
                        //为了主界面可以响应用户的输入 mainfrm.isconnecting=false;
                        MainFormControlManager.IsConnecting = false;

                        ChattingManager.IM_ReInvite();//重连成功后重新邀请所有的session中的成员
                        ReConnectingControler.GetReConnectingControlerInstance().MainFormReConnect(true);
                        ShowFormManager.ReConnectProcess(true);
                        MenuManager.SetPGGroupTabMenuEnabled(true);
                        MenuManager.SetNewsInfoTabMenuEnabled(true);
                        break;
                    }
                case RegistrationManagerEvent.Disconnected:
                    {
                        //如果被迫离线
                        if (Common._MyLogtouType != LogoutType.ReLogin)
                            CommonLogicLayerMethod.Logout(true);
                        break;
                    }
                case RegistrationManagerEvent.Reconnecting://已经断开， 注册状态由 connected 变为disconnected ;

                    //处理每次的注册状态变化事件
                    if (!MainFormControlManager.IsConnecting)
                    {
                        //将MainFRM 设置为正在重连
                        MainFormControlManager.IsConnecting = true;
                        ReConnectingControler.GetReConnectingControlerInstance().MainFormReConnect(false);
                        ShowFormManager.ReConnectProcess(false);
                        MenuManager.SetPGGroupTabMenuEnabled(false);
                        MenuManager.SetNewsInfoTabMenuEnabled(false);
                        //掉线时，设置所有的session中的状态为离线状态
                        ChattingManager.IM_ResetStatus();
                    }
                    break;
                case RegistrationManagerEvent.Closed:
                    CloseFemooSuccess();
                    break;
                case RegistrationManagerEvent.UnKnowClosed:
                    CloseFemooUnKnowSuccess();
                    break;
                // These four events take no action.
                case RegistrationManagerEvent.OtherLogin:
                    break;
                case RegistrationManagerEvent.OtherStatus:
                    break;
                case RegistrationManagerEvent.NavigateSuccess:
                    break;
                case RegistrationManagerEvent.NavigateFailure:
                    break;
            }
        }

        private static void CloseFemooSuccess()
        {
            MessageBox.Show(StringTable.Register.UnsubscribleSuccess, StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning,
            MessageBoxDefaultButton.Button1);

            // The logout type is set to ForceOffline before resources are cleared.
            // Directory.Delete with true then removes the folder together with all its files and
            // subfolders.
            Common._MyLogtouType = LogoutType.ForceOffline;
            CommonLogicLayerMethod.ClearResource();

            Directory.Delete(fg.GdiHelper.GetMyDocumentFetionPath(), true);
        }

        private static void CloseFemooUnKnowSuccess()
        {
            MessageBox.Show(StringTable.Register.UnsubscribleUnknowSuccess, StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning,
            MessageBoxDefaultButton.Button1);
        }
    }
}
