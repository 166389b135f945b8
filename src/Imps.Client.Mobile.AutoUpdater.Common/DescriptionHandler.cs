/*
 * Holds the single shared new-version description for the updater. It is loaded from the update
 * folder the first time this class is used. After components have been updated in memory,
 * UpdateNewVersionDescription writes the changed statuses back to the same file.
 */
using System;
using System.IO;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.AutoUpdater.Common
{
    /// <summary>
    /// 新版本说明：从升级目录的 NewVersion.txt 读取，更新之后写回各组件的状态。
    /// </summary>
    public static class DescriptionHandler
    {
        private const string DescriptionFileName = "NewVersion.txt";

        /// <summary>
        /// 当前的新版本说明
        /// </summary>
        public static NewVersionDescription objNewVersionDescription = NewVersionDescription.Load(DescriptionFilePath);

        /// <summary>
        /// 说明文件的完整路径
        /// </summary>
        public static string DescriptionFilePath
        {
            get
            {
                return Path.Combine(CommonTools.strUpdatePath, DescriptionFileName);
            }
        }

        /// <summary>
        /// 把说明（含各组件的新状态）写回文件
        /// </summary>
        public static void UpdateNewVersionDescription()
        {
            // IO and access errors during the save are logged and swallowed. Any other exception
            // reaches the caller.
            try
            {
                objNewVersionDescription.Save(DescriptionFilePath);
            }
            catch (IOException ex)
            {
                ToolsUtility.LogWriter(ex.Message, "DescriptionHandler.UpdateNewVersionDescription");
            }
            catch (UnauthorizedAccessException ex)
            {
                ToolsUtility.LogWriter(ex.Message, "DescriptionHandler.UpdateNewVersionDescription");
            }
        }
    }
}
