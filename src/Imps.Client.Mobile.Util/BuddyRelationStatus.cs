/*
 * The values are implicit: Agreed 0, Rejected 1, Checking 2.
 */
using System;

namespace Imps.Client.Mobile.Util
{
    /// <summary>
    /// 权限项的取值：同意、拒绝、需要验证。
    /// </summary>
    public enum BuddyRelationStatus
    {
        Agreed = 0,
        Rejected,
        Checking
    }
}
