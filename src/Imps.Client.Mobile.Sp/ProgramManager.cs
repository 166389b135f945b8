/*
 * Static routines that run login, logout and exit, working on the login state kept in Common.
 * Login shows the login dialog modally. On success it records TCP login mode; on failure it copies
 * the dialog's status into Common. CheckLoginStatus reads that status, chooses SMS fallback,
 * update or exit, and ends in DisposeResource. DisposeResource clears memory and calls Logout. For
 * an update, Logout installs the new components and starts the updater; for any other logout type,
 * it releases shared resources and ends the process. Because Logout branches on
 * Common._MyLogtouType, that field must be set before DisposeResource runs.
 */
using System;
using System.Threading;
using System.Windows.Forms;

using Imps.Client.Mobile.AutoUpdater.Common;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.CodeDefine;
using Imps.Client.Mobile.Utility.MessageStruct.RecvMessageStruct;
using Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 应用程序管理类
    /// </summary>
    public class ProgramManager
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ProgramManager()
        {
        }
        private MainForm _mainForm = null;
        public MainForm MyMainForm
        {
            set
            {
                _mainForm = value;
            }
        }

        /// <summary>
        /// 检查是登录状态
        /// </summary>
        public static void CheckLoginStatus()
        {
            // A Logout status is handled as an update: LogoutType.Update sends Logout to
            // _mthUpdateThread.
            if (Common._MyLoginStatus == LoginStatu.Logout)
            {
                Common._MyLogtouType = LogoutType.Update;
                ProgramManager.DisposeResource(false);
            }
            else if ((Common._MyLoginStatus == LoginStatu.MobileErr)
                || (Common._MyLoginStatus == LoginStatu.LoginFail)
                || (Common._MyLoginStatus == LoginStatu.LoginTimeOut)
                || (Common._MyLoginStatus == LoginStatu.ConnectFail))
            {
                // In SMS mode a failed login falls back to the SMS model. In any other mode, the
                // mode is reset to SMS and the program exits with LogoutType.Exit.
                if (Common._loginStatu == LoginModel.SmsLogin)
                {
                    MainFormManager.GotToSmsModle();
                }
                else
                {
                    Common._MyLogtouType = LogoutType.Exit;
                    Common._loginStatu = LoginModel.SmsLogin;
                    ProgramManager.DisposeResource(false);
                }
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public static void Logout()
        {
            try
            {
                // Every logout type except Update takes the release-and-exit path.
                if (Common._MyLogtouType != LogoutType.Update)
                {
                    StringTable.CommonClass.systemFont.Dispose();
                    ToolsUtility.ReleaseAllResource();
                    FetionApiCallBackManager.GetTodayManagerInstance().Dispose();
                    // Pauses one second between releasing resources and exiting the process.
                    Thread.Sleep(1000);
                    PInvokeLib.ExitApplication();
                }
                else if (Common._MyLogtouType == LogoutType.Update)
                {
                    #region 查询是否有升级文件
                    _mthUpdateThread();
                    #endregion
                }
            }
            catch
            {
                // Any exception during release still ends the process.
                PInvokeLib.ExitApplication();
            }
        }
        /// <summary>
        /// 释放资源
        /// </summary>
        public static void DisposeResource(bool isCloseService)
		{
			// Resources are released when HasNetClientUnConnect returns false, or whenever
			// isCloseService is true; otherwise the call does nothing.
			if (MainFormManager.HasNetClientUnConnect() == false
                || isCloseService)
            {
			    ClearResourceAndLogout(isCloseService);
			}
		}
        /// <summary>
        /// 释放资源
        /// </summary>
		public static void ClearResourceAndLogout(bool isCloseService)
		{
			Common.ClearMemoryReosurce();
            try
            {
                Logout();
            }
            catch (System.ArgumentException)
            {
                Thread.Sleep(1000);
                PInvokeLib.ExitApplication();
            }
            catch (System.Exception)
            {

            }
		}
        /// <summary>
        /// 执行下载的升级程序
        /// </summary>
		private static void _mthUpdateThread()
		{
			#region 更新配置文件
            // strTag holds component keys separated by semicolons. Each key is trimmed and
            // upper-cased before lookup, so "core; ui" gives "CORE" and "UI". Only components with
            // status NEW are updated, and the version description is rewritten afterwards.
            if (DescriptionHandler.objNewVersionDescription.strTag != null &&
                DescriptionHandler.objNewVersionDescription.strTag.Length > 0)
			{
                string[] arrUpdateItems = DescriptionHandler.objNewVersionDescription.strTag.Split(';');
                UpdateHandler objUpdateHandler = new UpdateHandler(null);
				Component objComponent=null;
				for (int i = 0; arrUpdateItems != null && i < arrUpdateItems.Length; i++)
				{
                    objComponent = DescriptionHandler.objNewVersionDescription.objComponents[arrUpdateItems[i].Trim().ToUpper()];
					if (objComponent!=null && objComponent.enmUpdateStatus== UpdateStatus.NEW)
						objUpdateHandler.blnUpdateComponent(objComponent);
				}
                DescriptionHandler.UpdateNewVersionDescription();
			}
			#endregion

            // Starts the updater from the application path, then ends the message loop.
            CommonTools.ProcessStart(CommonTools.strApplicationPath + "Imps.Client.Mobile.AutoUpdater.exe");
            Application.Exit();
		}
        /// <summary>
        /// 登陆程序
        /// </summary>
        /// <returns></returns>
        public static bool Login()
        {
            NewLoginfrm _objLoginfrm = new NewLoginfrm();
            // The dialog stays registered with ShowFormManager only while it is shown; both result
            // paths remove and dispose it.
            ShowFormManager.AddShowedForm(_objLoginfrm);
            DialogResult _objDialogResult = _objLoginfrm.ShowDialog();
            if (_objDialogResult == DialogResult.OK)
            {
                ShowFormManager.CloseShowedForm(_objLoginfrm);
                // Only an OK result counts as success and sets TCP login mode. Any other result
                // stores the dialog's status, so CheckLoginStatus can act on it.
                Common._loginStatu = LoginModel.TcpLogin;

                CommonLogicLayerMethod.DisposeFormNotSetFocus(_objLoginfrm);
                return true;
            }
            else
            {
                ShowFormManager.CloseShowedForm(_objLoginfrm);
                Common._MyLoginStatus = _objLoginfrm.MyLoginStatu;
                CommonLogicLayerMethod.DisposeFormNotSetFocus(_objLoginfrm);
                return false;
            }
        }
        /// <summary>
        /// 登录成功以后重新加载主页面
        /// </summary>
        public static void LoginSuccessAndReLoadMainForm()
        {
            // 登录成功，重新添加群组面板
            MainFormControlManager.GetContactsTreeView.bDrawCompleted = false;
            if (Refactoring.MainFormControlManager.TabPageContainer.SelectedTabPage == Refactoring.MainFormControlManager.GetContactPage)
                Refactoring.MainFormControlManager.MyMainForm.MenuExchangeSet();            
            // The group and news tabs are appended after the existing pages, and the contact page
            // is then selected again.
            Refactoring.MainFormControlManager.TabPageContainer.TabPages.Add(Refactoring.MainFormControlManager.GetGroupTabPage);

            Refactoring.MainFormControlManager.TabPageContainer.TabPages.Add(Refactoring.MainFormControlManager.GetNewsInfoTabPage);
            Refactoring.MainFormControlManager.TabPageContainer.SetSelectTabPage(Refactoring.MainFormControlManager.GetContactPage);
        }
    }
}
