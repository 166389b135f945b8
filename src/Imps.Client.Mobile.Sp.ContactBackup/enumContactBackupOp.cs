using System;

namespace Imps.Client.Mobile.Sp.ContactBackup
{
    /// <summary>
    /// 通讯录备份/恢复: which operation the backup dialog runs.
    /// </summary>
    public enum enumContactBackupOp
    {
        /// <summary>备份通讯录: upload the phone's contacts.</summary>
        Backup,

        /// <summary>恢复通讯录: bring the uploaded contacts back to the phone.</summary>
        Restore
    }
}
