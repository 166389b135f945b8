/*
 * Builds the MenuItemEx entries for the contact tree's context menu and handles their clicks.
 * CreateContextMenu always builds the add-buddy item, and when given no contact it also builds the
 * buddy-node and group-node items. Each Create method stores a new item in its protected field,
 * gives it StringTable text, an Id and a click handler, then returns it. The handlers read the
 * selected node's contact from MainFormControlManager.GetContactsTreeView, check limits taken from
 * system config, and open modal forms that are registered with ShowFormManager before ShowDialog
 * and unregistered afterwards.
 */
using System;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Utility;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    /// <summary>
    /// Each field holds the item from the most recent Create call. Calling a Create method again
    /// replaces the field with a new item carrying its own handler.
    /// </summary>
    public class ContactContextMenu:ContactMenuBase
    {
        #region 成员变量
        
        //联系人右键菜单：新建组、修改组名、删除组、添加好友、发送消息、好友信息、修改昵称、加入黑名单、删除好友
        protected MenuItemEx miGroupManageAddGroup, miGroupManageRenameGroup, miGroupManageDeleteGroup,
                miAddBuddy, miSendMsg,
                miBuddyInfo, miBuddyModifyLocationName, miBuddyManageAddBlackList,
                miBuddyManageDelete;

        #endregion

        #region base methods
        /// <summary>
        /// Building the main menu is a no-op for this context menu.
        /// </summary>
        public override void CreateMainMenu(Imps.Client.Mobile.Util.TabPageTag tag)
        {
        }

        /// <summary>
        /// Returns whatever ContactMenuBase builds; nothing is added here.
        /// </summary>
        public override System.Windows.Forms.ContextMenu GetContextMenu()
        {
            return base.GetContextMenu();
        }
        #endregion

        /// <summary>
        /// The items returned by the Create calls are discarded here and stay reachable only
        /// through the fields. A non-null contact gets just the add-buddy item.
        /// </summary>
        public override void CreateContextMenu(Utility.Contact tag)
        {
            CreateAddBuddyContextMenu();
            if (tag == null)
            {
                CreateBuddyNodeContextMenu();
                CreateGroupNodeContextMenu();
            }
        }

        #region 好友节点右键菜单
        private void CreateBuddyNodeContextMenu()
        {
            // Buddy items are created in this order: send, info, rename, blacklist, delete.
            CreateSendMsg();
            CreateBuddyInfo();
            CreateModifyLocationName();
            CreateAddBlackList();
            CreateDeleteContact();
        }

        /// <summary>
        /// 删除好友
        /// </summary>
        public System.Windows.Forms.MenuItem CreateDeleteContact()
        {
            // A fresh item is built on each call, with its handler attached once to that instance.
            miBuddyManageDelete = new MenuItemEx();
            miBuddyManageDelete.Text = StringTable.StringTable.LeftMenu.DelBuddy;
            miBuddyManageDelete.Id = 109;
            miBuddyManageDelete.Click += new EventHandler(miBuddyManageDelete_Click);
            return miBuddyManageDelete;
        }
        

        /// <summary>
        /// 添加好友到黑名单
        /// </summary>
        public System.Windows.Forms.MenuItem CreateAddBlackList()
        {
            miBuddyManageAddBlackList = new MenuItemEx();
            miBuddyManageAddBlackList.Text = StringTable.StringTable.LeftMenu.AddBlackList;
            miBuddyManageAddBlackList.Id = 108;
            miBuddyManageAddBlackList.Click += new EventHandler(miBuddyManageAddBlackList_Click);
            return miBuddyManageAddBlackList;
        }

        /// <summary>
        /// 修改位置名
        /// </summary>
        public System.Windows.Forms.MenuItem CreateModifyLocationName()
        {
            miBuddyModifyLocationName = new MenuItemEx();
            miBuddyModifyLocationName.Id = 102;
            miBuddyModifyLocationName.Text = StringTable.StringTable.MainForm.miBuddySet;
            miBuddyModifyLocationName.Click += new EventHandler(miBuddyModifyLocationName_Click);
            return miBuddyModifyLocationName;
        }

        /// <summary>
        /// 好友信息
        /// </summary>
        public System.Windows.Forms.MenuItem CreateBuddyInfo()
        {
            miBuddyInfo = new MenuItemEx();
            miBuddyInfo.Id = 118;
            miBuddyInfo.Text = StringTable.StringTable.LeftMenu.PersonalInfo;
            miBuddyInfo.Click += new EventHandler(miBuddyInfo_Click);
            return miBuddyInfo;
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        public System.Windows.Forms.MenuItem CreateSendMsg()
        {
            miSendMsg = new MenuItemEx();
            miSendMsg.Text = StringTable.StringTable.LeftMenu.SendInstanceMsg;
            miSendMsg.Id = 100;
            miSendMsg.Click += new EventHandler(miSendMsg_Click);
            return miSendMsg;
        }        
        #endregion

        #region 分组菜单
        private void CreateGroupNodeContextMenu()
        {
            // Group items are created in this order: add, rename, delete.
            CreateAddGroup();
            CreateRenameGroup();
            CreateDeleteGroup();
        }

        /// <summary>
        /// 删除组
        /// </summary>
        public System.Windows.Forms.MenuItem CreateDeleteGroup()
        {
            miGroupManageDeleteGroup = new MenuItemEx();
            miGroupManageDeleteGroup.Text = StringTable.StringTable.Contact.DelGroup;
            miGroupManageDeleteGroup.Id = 113;
            miGroupManageDeleteGroup.Click += new EventHandler(miGroupManageDeleteGroup_Click);
            return miGroupManageDeleteGroup;
        }

        /// <summary>
        /// 修改组名
        /// </summary>
        public System.Windows.Forms.MenuItem CreateRenameGroup()
        {
            miGroupManageRenameGroup = new MenuItemEx();
            miGroupManageRenameGroup.Text = StringTable.StringTable.Contact.ModifyGroupName;
            miGroupManageRenameGroup.Id = 112;
            miGroupManageRenameGroup.Click += new EventHandler(miGroupManageRenameGroup_Click);
            return miGroupManageRenameGroup;
        }
        
        /// <summary>
        /// 添加组
        /// </summary>
        public System.Windows.Forms.MenuItem CreateAddGroup()
        {
            miGroupManageAddGroup = new MenuItemEx();
            miGroupManageAddGroup.Text = StringTable.StringTable.Contact.AddGroup;
            miGroupManageAddGroup.Id = 111;
            miGroupManageAddGroup.Click += new EventHandler(miGroupManageAddGroup_Click);
            return miGroupManageAddGroup;
        }
        #endregion

        #region 好友菜单
        public System.Windows.Forms.MenuItem CreateAddBuddyContextMenu()
        {
            // Always created by CreateContextMenu, whether or not a contact is passed.
            miAddBuddy = new MenuItemEx();
            miAddBuddy.Text = StringTable.StringTable.LeftMenu.AddBuddy;
            miAddBuddy.Id = 101;
            miAddBuddy.Click += new EventHandler(miAddBuddy_Click);
            return miAddBuddy;
        }
        #endregion

        #region 菜单事件

        #region 好友节点事件
        void miBuddyManageDelete_Click(object sender, EventArgs e)
        {
            // Deletion goes entirely through CommonLogicLayerMethod.DeleteBuddy with the Delete
            // removal type; the selected node is not read here.
            CommonLogicLayerMethod.DeleteBuddy(Util.UserRemoveType.Delete);
        }

        void miSendMsg_Click(object sender, EventArgs e)
        {
            // Opens a one-to-one IM with the selected node's contact through
            // ChatManager.SendMessage2.
            Contact c = MainFormControlManager.GetContactsTreeView.SelectedNode.Contact;
            ChatManager.SendMessage2(c, SendType.SIPC_IMSingleUser);
        }

        void miBuddyInfo_Click(object sender, EventArgs e)
        {
            Contact c = MainFormControlManager.GetContactsTreeView.SelectedNode.Contact;
            // With no selected contact nothing happens. A contact with an empty uri skips the
            // unsubscribe check and goes straight to the info form.
            if (c == null) return;
            if (c._Uri != null && c._Uri.Length > 0)
            {
                UserInfo info = ContactsManager.GetUserDetailsByUri(c._Uri);
                // A user whose provisioning is ClosePhone gets a message box instead of the info
                // form.
                if (info != null && info.provsioning == RelationStatus.ClosePhone)
                {
                    //如果已经退订
                    System.Windows.Forms.MessageBox.Show(string.Format("{0}此用户已经退订服务", c.GetNickName), StringTable.StringTable.MessageBox.InfoCaption);
                    return;
                }
            }

            //如果是手机好友，显示手机好友信息
            System.Windows.Forms.Form frm = null;
            // Mobile buddies get the mobile-specific info form; every other friend type gets the
            // general one.
            if (c._friendsType == FriendsType.SIPC_MobileBuddy)
            {
                frm = new ViewMobileBuddyInfoFrm(c._Uri);
            }
            else
            {
                frm = new ViewBuddyInfoFrm(c._Uri);
            }
            // The form is registered before the modal show and unregistered after it closes, then
            // disposed and the local reference is cleared.
            ShowFormManager.AddShowedForm(frm);
            frm.ShowDialog();
            ShowFormManager.CloseShowedForm(frm);
            frm.Dispose();
            frm = null;
        }

        void miBuddyModifyLocationName_Click(object sender, EventArgs e)
        {
            // The nickname form is built from the currently selected contact and released through
            // DisposeForm instead of a direct Dispose call.
            BuddyNickSetFrm frm = new BuddyNickSetFrm(MainFormControlManager.GetContactsTreeView.SelectedNode.Contact);
            ShowFormManager.AddShowedForm(frm);
            frm.ShowDialog();
            ShowFormManager.CloseShowedForm(frm);
            CommonLogicLayerMethod.DisposeForm(frm, true); 
        }

        void miBuddyManageAddBlackList_Click(object sender, EventArgs e)
        {
            // One handler serves both directions: an item whose text equals the AddBlackList
            // string adds the contact, and any other text removes it.
            System.Windows.Forms.MenuItem mi = sender as System.Windows.Forms.MenuItem;
            if (mi != null)
            {
                if (mi.Text == StringTable.StringTable.LeftMenu.AddBlackList)
                {
                    // The limit is parsed from config on each click. For example, with
                    // max_blacklist "100" and BlockCount 100, 100 <= 100 holds, so the message is
                    // shown and nothing is added.
                    if (int.Parse(ToolsUtility._systemConfig.Parameters.max_blacklist) <= IMCore.ContactManager._Contacts.BlockCount)
                    {
                        System.Windows.Forms.MessageBox.Show(StringTable.FileTransferText.Max_Black_List_Text);
                        return;
                    }
                    CommonLogicLayerMethod.AddToBlacklist(MainFormControlManager.GetContactsTreeView.SelectedNode.Contact);
                }
                else
                {
                    CommonLogicLayerMethod.RemoveFromBlackList(MainFormControlManager.GetContactsTreeView.SelectedNode.Contact);
                }
            }
        }       
        #endregion
        
        #region 好友菜单事件
        void miAddBuddy_Click(object sender, EventArgs e)
        {
            // For example, with max_buddies "500", a UserInfoCount of 500 is refused and 499 opens
            // the dialog.
            if (IMCore.ContactManager._Contacts.UserInfoCount >= int.Parse(ToolsUtility._systemConfig.Parameters.max_buddies) )
            {                
                System.Windows.Forms.MessageBox.Show("好友达上限，无法添加。");
            }
            else
            {
                AddContactBuddyFrm frm = new AddContactBuddyFrm();
                // The add form is preset with the group that currently has focus.
                frm.SelectedGroupName = ContactsMenuLeftMenuItemOperator.GetFocusGroupName();
                ShowFormManager.AddShowedForm(frm);

                if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {

                }
                ShowFormManager.CloseShowedForm(frm);
                frm.Dispose();
                frm = null;
            }
        }
        #endregion
        
        #region 组菜单事件
        void miGroupManageAddGroup_Click(object sender, EventArgs e)
        {
            // CheckupMaxGroupCount returning true means the group limit is reached, so only a
            // warning is shown.
            if (ContactsMenuLeftMenuItemOperator.CheckupMaxGroupCount())
            {
                System.Windows.Forms.MessageBox.Show("允许添加组数已达上限64", StringTable.StringTable.CommonClass.Warn_Caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
            }
            else
            {
                AddContacts frm = new AddContacts();
                ShowFormManager.AddShowedForm(frm);
                frm.ShowDialog();
                ShowFormManager.CloseShowedForm(frm);
                CommonLogicLayerMethod.DisposeForm(frm, true);
            }
        }

        void miGroupManageRenameGroup_Click(object sender, EventArgs e)
        {
            // For group nodes, the selected contact carries the group id in _Uri and the group
            // name in GetNickName.
            Contact c = MainFormControlManager.GetContactsTreeView.SelectedNode.Contact;
            // Groups whose id is "-1", "-3" or _NotInGroupIdentity cannot be renamed; a warning is
            // shown and no form opens.
            if (c._Uri == "-1" || c._Uri == ToolsUtility._NotInGroupIdentity || c._Uri == "-3")
            {
                System.Windows.Forms.MessageBox.Show(StringTable.StringTable.CommonClass.No_Modify_Last_GroupName_Msg, StringTable.StringTable.CommonClass.Warn_Caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                return;
            }
            
            ModifyContactsName frm = new ModifyContactsName();

            frm.ContactsName = c.GetNickName;
            frm.ContactsId = c._Uri;

            ShowFormManager.AddShowedForm(frm);
            frm.ShowDialog();
            ShowFormManager.CloseShowedForm(frm);
            CommonLogicLayerMethod.DisposeForm(frm, true);
        }

        void miGroupManageDeleteGroup_Click(object sender, EventArgs e)
        {
            Contact c = MainFormControlManager.GetContactsTreeView.SelectedNode.Contact;
            if (c == null) return;
            // The same three group ids are protected from deletion as from renaming.
            if (c._Uri == "-1" || c._Uri == ToolsUtility._NotInGroupIdentity || c._Uri == "-3")
            {
                System.Windows.Forms.MessageBox.Show(StringTable.StringTable.CommonClass.TreeView_Last_Contacts_No_Delete_Msg, StringTable.StringTable.CommonClass.Warn_Caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                return;
            }

            string ContactsID = c._Uri;
            // The shared contact-list lock is held only while checking for members, and is
            // released before any dialog opens.
            lock (ToolsUtility._lockobj4ContactList)
            {
                // A group that still has buddies cannot be deleted; only empty groups reach the
                // confirmation form.
                if (ContactsManager.IsHaveSubBuddy(ContactsID, IMCore.ContactManager._Contacts) == true)
                {
                    System.Windows.Forms.MessageBox.Show(StringTable.StringTable.CommonClass.TreeView_Delete_Empty_Group_Msg);
                    return;
                }
            }

            // The delete form receives the group's name and id and performs the deletion itself;
            // this handler only disposes it afterwards.
            DeleteContactsForm frm = new DeleteContactsForm();

            frm.ContactName = c.GetNickName;
            frm.ContactId = ContactsID;

            ShowFormManager.AddShowedForm(frm);
            frm.ShowDialog();
            ShowFormManager.CloseShowedForm(frm);
            CommonLogicLayerMethod.DisposeForm(frm, true);
        }
        #endregion

        #endregion
    }
}
