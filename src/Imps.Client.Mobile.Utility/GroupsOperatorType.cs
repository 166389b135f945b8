namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 对好友分组的操作。
    /// </summary>
    public enum GroupsOperatorType
    {
        /// <summary>移动到分组</summary>
        MoveTo = 0
    }
}
