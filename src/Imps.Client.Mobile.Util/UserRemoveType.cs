using System;

namespace Imps.Client.Mobile.Util
{
    /// <summary>
    /// 删除联系人窗口（DeleteUserFrm）的操作。
    /// </summary>
    public enum UserRemoveType
    {
        /// <summary>
        /// 只移出分组
        /// </summary>
        MoveOnly = 0,
        REMOVETYPE_FORMERLY = MoveOnly,

        /// <summary>
        /// 删除好友
        /// </summary>
        RemoveOnly = 1,
        Delete = RemoveOnly
    }
}
