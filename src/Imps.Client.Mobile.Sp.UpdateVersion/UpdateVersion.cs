/*
 * Downloads an application update package through the IMCore HTTP manager and reports the result
 * to the user. UpdateStart checks the free disk space at the cab file path. It then attaches
 * OnAppUpdateOverNotify to the download-finished event and requests the install URI from the
 * system configuration. When the event fires, the handler shows a completion tip or offers to
 * retry with the URL carried in the event arguments.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.AppLogic;
using Imps.Client.Mobile.LoginService.IMPSApplication;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.AppLogic.Setting;
using Imps.Client.Mobile.AppLogic.PersonalInfo;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.IMCore;

namespace Imps.Client.Mobile.Sp.UpdateVersion
{
    public class UpdateVersion
    {
        public UpdateVersion()
        {

        }
        /// <summary>
        /// 下载
        /// </summary>
        public void UpdateStart()
        {
           
            // Dividing bytes by 1024 gives kilobytes, and the download runs only when more than
            // 1536 KB (1.5 MB) is free. For example, 1,600,000 free bytes is about 1562 KB and
            // passes.
            if ((PInvokeLib.GetDiskFreeSpace(ToolsUtility.m_sCabFilePath).FreeBytesAvailable) / 1024 > 1536)
            {
                
                //下载请求，由IMCore.net dll实现。
                ManagerInstance.IMCoreNetClient.GetHttpManager().OnAppUpdateOverEvent += new EventHandler(OnAppUpdateOverNotify);
                // The handler is attached before the request is sent, so the completion event is
                // not missed.
                ManagerInstance.IMCoreNetClient.GetHttpManager().GetAppUpdate(ToolsUtility._systemConfig.ClientInfo.install_uri);
       
            }
            else
            {
                MyMessageBox.Show("空间不足，下载失败。请删除一些空间后重试？", StringTable.MessageBox.InfoCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            }
        }

        /// <summary>
        /// 远程自动更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAppUpdateOverNotify(object sender, EventArgs e)
        {
            // Arguments of any other type are ignored, because the success flag and the URL exist
            // only on UpdateOverEventArgs.
            UpdateOverEventArgs args = e as UpdateOverEventArgs;
            if (args == null)
            {
                return;
            }

            if (args.m_bSuccess )
            {
                TaskTipMessage task = new TaskTipMessage();
                task.UpdateTip(StringTable.CommonClass.Live_Update_Download_End, false);
            }
            else //下载失败
            {
                    DialogResult result = MyMessageBox.Show("下载更新安装包失败，是否重新？", StringTable.MessageBox.InfoCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                  if (result == DialogResult.Yes)
                    {
                        // A retry reuses the URL from the event arguments rather than reading the
                        // configured install URI again.
                        ManagerInstance.IMCoreNetClient.GetHttpManager().GetAppUpdate(args.m_sUrl);
                    }
            }
        }

    }
}
