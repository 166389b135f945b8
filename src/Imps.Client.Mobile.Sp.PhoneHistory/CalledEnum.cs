namespace Imps.Client.Mobile.Sp.PhoneHistory
{
    /// <summary>
    /// 通话记录类型枚举
    /// </summary>
    public enum CalledType
    {
        called,             //已拨

        unAccepted,         //未接

        accepted,           //已接

        /// <summary>
        /// Not a record type; selects records of every type.
        /// </summary>
        all                 //所有
    }
}
