/*
 * Describes one updatable file: its name, which the collection uses as a key, its path relative to
 * the program folder, and its update status. The constructor normalizes both strings.
 */
using System;

namespace Imps.Client.Mobile.AutoUpdater.Common
{
    /// <summary>
    /// 新版本说明中的一个组件：名称（大写）、文件名（相对于程序目录）和状态。
    /// </summary>
    public class Component
    {
        /// <summary>
        /// 组件名称（大写）
        /// </summary>
        public string strName;

        /// <summary>
        /// 组件文件名（相对于程序目录；下载的新文件在升级目录下同名）
        /// </summary>
        public string strFileName;

        /// <summary>
        /// 状态
        /// </summary>
        public UpdateStatus enmUpdateStatus;

        /// <summary>
        /// 构造函数
        /// </summary>
        public Component(string name, string fileName, UpdateStatus status)
        {
            // Trimming and upper-casing here means ComponentCollection can match names
            // case-insensitively. Null becomes "" so comparisons never meet null.
            strName = (name == null) ? "" : name.Trim().ToUpper();
            strFileName = (fileName == null) ? "" : fileName.Trim();
            enmUpdateStatus = status;
        }
    }
}
