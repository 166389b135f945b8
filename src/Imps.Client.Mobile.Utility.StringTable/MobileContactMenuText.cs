/*
 * Constant menu texts for the phone address book, also reachable as
 * StringTable.MobileContactMenuText.X through the nested subclass.
 */
using System;

namespace Imps.Client.Mobile.Utility.StringTable
{
    /// <summary>
    /// 手机通讯录菜单的界面文字
    /// </summary>
    public class MobileContactMenuText
    {
        protected MobileContactMenuText()
        {
        }

        /// <summary>
        /// 手机通讯录分组的名称（用户不能再用它做分组名）
        /// </summary>
        public const string Mobile_Address_List_String = "手机通讯录";

        /// <summary>
        /// Menu labels for managing, creating, editing, calling, refreshing, backing up and
        /// restoring phone contacts.
        /// </summary>
        public const string AddressListManager_Text = "通讯录管理";
        public const string AddContact_Text = "新建联系人";
        public const string ModifyContactText = "编辑联系人";
        public const string MakeCallText = "拨打电话";
        public const string ManualRefreshContactList_Text = "刷新通讯录";
        public const string BackupAddressList_Text = "备份通讯录";
        public const string ResumeAddressList_Text = "恢复通讯录";
    }
}
