/*
 * The members have no explicit values, so they number from 0 in declaration order. Inserting or
 * reordering members shifts the values of those after it.
 */
namespace Imps.Client.Mobile.Sp.Refactoring
{
    /// <summary>
    /// 由 NetEvnetManager 转交到界面线程的事件种类（只作标记，写入日志）。
    /// 第一个值 SmsCapture 即 default(EventTypes)，用于截获的短信。
    /// </summary>
    public enum EventTypes
    {
        SmsCapture,
        Registration,
        Message,
        Account,
        Permission,
        ContactChanged,
        ContactNotify,
        Presence,
        PGGroup,
        GeneralInfo,
        NewsInfo,
        ShareContent,
        Portrait,
        GroupCategory
    }
}
