/*
 * Supplies the application and update directories that the updater copies between, and starts
 * helper programs without waiting. Both directory properties are recomputed on every read and
 * always end with the directory separator, so callers can append a file name directly. Failures in
 * ProcessStart are logged and not thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.AutoUpdater.Common
{
    /// <summary>
    /// 升级用的公共方法。
    /// </summary>
    public static class CommonTools
    {
        /// <summary>
        /// 程序（Fetion.exe）所在目录，以目录分隔符结尾
        /// </summary>
        public static string strApplicationPath
        {
            get
            {
                string path = AppDomain.CurrentDomain.BaseDirectory;
                // BaseDirectory may or may not end with a separator. Adding one when it is missing
                // keeps string concatenation with file names correct.
                if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    path = path + Path.DirectorySeparatorChar;
                }
                return path;
            }
        }

        /// <summary>
        /// 升级目录：下载的新组件和新版本说明放在这里
        /// </summary>
        public static string strUpdatePath
        {
            get
            {
                // Path.Combine drops the trailing separator, so it is added back. For example,
                // "X\" becomes "X\Update\".
                return Path.Combine(strApplicationPath, "Update") + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// 启动一个程序，不等待；程序不存在或启动失败时记入日志
        /// </summary>
        public static void ProcessStart(string exePath)
        {
            // A null or missing path is logged and returns quietly instead of letting
            // Process.Start throw.
            if (exePath == null || !File.Exists(exePath))
            {
                ToolsUtility.LogWriter("程序不存在：" + exePath, "CommonTools.ProcessStart");
                return;
            }
            try
            {
                // Returns right after the launch; any exception from the start is logged.
                Process.Start(exePath);
            }
            catch (Exception ex)
            {
                ToolsUtility.LogWriter(ex.Message, "CommonTools.ProcessStart");
            }
        }
    }
}
