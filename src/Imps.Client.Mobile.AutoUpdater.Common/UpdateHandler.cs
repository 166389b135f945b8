/*
 * Installs one downloaded component by copying it from the update folder to the same relative path
 * under the program folder. The component's status changes to UPDATED only after a successful
 * copy. That change exists only in memory until the description is saved, for example through
 * DescriptionHandler.UpdateNewVersionDescription. Failures are logged and reported as false, never
 * thrown.
 */
using System;
using System.IO;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.AutoUpdater.Common
{
    /// <summary>
    /// 用升级目录中下载的文件替换已安装的组件。
    /// </summary>
    public class UpdateHandler
    {
        /// <summary>
        /// 构造函数；owner 为发起升级的对象（调用方传 null，不使用）
        /// </summary>
        public UpdateHandler(object owner)
        {
        }

        /// <summary>
        /// 把组件的新文件复制到程序目录，成功后标为 UPDATED。
        /// 新文件不存在或复制失败（例如文件正被使用）时返回 false，状态不变，由升级程序处理。
        /// </summary>
        public bool blnUpdateComponent(Component c)
        {
            // Without a file name there is nothing to copy, so the call fails before any path is
            // built.
            if (c == null || c.strFileName == null || c.strFileName.Length == 0)
            {
                return false;
            }
            // The same relative file name is used under both directories, so subfolders in the
            // name are kept on both sides.
            string source = Path.Combine(CommonTools.strUpdatePath, c.strFileName);
            string target = Path.Combine(CommonTools.strApplicationPath, c.strFileName);
            if (!File.Exists(source))
            {
                ToolsUtility.LogWriter("没有下载的文件：" + source, "UpdateHandler.blnUpdateComponent");
                return false;
            }
            try
            {
                string dir = Path.GetDirectoryName(target);
                if (dir != null && dir.Length > 0)
                {
                    // Missing subfolders under the program folder are created so the copy does not
                    // fail for a file that is new.
                    Directory.CreateDirectory(dir);
                }
                // The third argument, true, overwrites the installed file. A file that is in use
                // makes this throw, which is caught below.
                File.Copy(source, target, true);
                c.enmUpdateStatus = UpdateStatus.UPDATED;
                return true;
            }
            catch (IOException ex)
            {
                ToolsUtility.LogWriter(ex.Message, "UpdateHandler.blnUpdateComponent");
            }
            catch (UnauthorizedAccessException ex)
            {
                ToolsUtility.LogWriter(ex.Message, "UpdateHandler.blnUpdateComponent");
            }
            return false;
        }
    }
}
