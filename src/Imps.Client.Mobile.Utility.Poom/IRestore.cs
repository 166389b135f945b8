using System;

namespace Imps.Client.Mobile.Utility.Poom
{
    /// <summary>
    /// 通讯录恢复目标: where a downloaded phone-book backup is written. The restore runs BeginRestore, then
    /// CreateEmptyContact once per contact (filling it through IPhoneContactNV.SetValue), then EndRestore(true) to
    /// keep the restored contacts in place of the old ones, or EndRestore(false) to undo.
    /// </summary>
    public abstract class IRestore
    {
        /// <summary>A new empty contact to fill.</summary>
        public abstract IPhoneContactNV CreateEmptyContact();

        /// <summary>Notes the contacts there are before the restore.</summary>
        public abstract bool BeginRestore();

        /// <summary>commit: delete the old contacts; else delete the new ones.</summary>
        public abstract bool EndRestore(bool commit);
    }
}
