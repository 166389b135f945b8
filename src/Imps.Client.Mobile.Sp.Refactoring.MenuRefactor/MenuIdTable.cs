namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    /// <summary>
    /// 带子菜单的联系人菜单项的 Id（与 MenuItemEx.Id 比较）。
    /// 重连时这些菜单的子项逐个启用或禁用；本版本中为好友管理(120)、分组管理(121)、群发(122)。
    /// </summary>
    public enum MenuIdTable
    {
        /// <summary>好友管理</summary>
        MoveToGroup = 120,
        /// <summary>分组管理</summary>
        DeleteGroup = 121,
        /// <summary>群发</summary>
        SendSms = 122,
        QueryDetail = 200,
        ShareStatus = 201,
        SendSns = 202,
        PhoneContactsCollection = 203
    }
}
