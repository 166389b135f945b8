/*
 * Applies contact notifications to the contact tree, the main form and the chat list.
 * UpdateContactNotifiedUI checks each category in the notification's user info in a fixed order
 * and calls a small handler for every non-empty one, so a single notification can trigger several
 * updates. Most handlers act only on the first entry of their array. Buddy applications are the
 * exception: all of them are appended under a lock to the shared be-added list, and a confirmation
 * dialog is then queued on the main form. Blacklist changes reuse
 * ContactChangedHandler.BlackManage.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Utility;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Sp.Chatting;
using System.Threading;
using System.Collections;
using Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor;

namespace Imps.Client.Mobile.Sp.Refactoring.NetCallBackRefactor
{
    public class ContactNotifiedHandler
    {
        /// <summary>
        /// 需控制到Form1的Handle
        /// </summary>
        private Control appcontrol = null;

        public ContactNotifiedHandler()
        {
        }
        public void UpdateContactNotifiedUI(object sender, EventArgs e)
        {
            // A null argument, another EventArgs type, or missing user info ends the call with no
            // update.
            if (e == null)
                return;
            IMContactNotifyArgsEx myIMContactNotifyArgsEx = e as IMContactNotifyArgsEx;
            if (myIMContactNotifyArgsEx == null || myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos == null)
                return;
            // Each category is checked on its own, with no else between them. A notification
            // carrying both applications and deletions runs every matching handler in the order
            // written.
            if (myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.AddBuddyApplication != null && myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.AddBuddyApplication.Length > 0)
            {
                AddBuddyApplication(myIMContactNotifyArgsEx.MyIMContactNotifyArgs);
            }

            if (myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.AddChatFriend != null && myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.AddChatFriend.Length > 0)
            {
                AddChatFriend(myIMContactNotifyArgsEx.MyIMContactNotifyArgs);
            }

            if (myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.AddedContact != null && myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.AddedContact.Length > 0)
            {
                AddedContactDefaultAccept(myIMContactNotifyArgsEx.MyIMContactNotifyArgs);
            }

            if (myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.AddMobileBuddy != null && myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.AddMobileBuddy.Length != 0)
            {
                AddMobileBuddy(myIMContactNotifyArgsEx.MyIMContactNotifyArgs);
            }

            if (myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.ModifiedContact != null && myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.ModifiedContact.Length != 0)
            {
                ModifiedContact(myIMContactNotifyArgsEx.MyIMContactNotifyArgs);
            }

            if (myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.UpdateMobileBuddy != null && myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.UpdateMobileBuddy.Length > 0)
            {
                UpdateMobileBuddy(myIMContactNotifyArgsEx.MyIMContactNotifyArgs);
            }

            if (myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.DeleteChatFriend != null && myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.DeleteChatFriend.Length > 0)
            {
                DeleteChatFriend(myIMContactNotifyArgsEx.MyIMContactNotifyArgs);
            }

            if (myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.DeletedContact != null && myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.DeletedContact.Length > 0)
            {
                DeletedContact(myIMContactNotifyArgsEx.MyIMContactNotifyArgs);
            }
            if (myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.DeleteMobileBuddy != null && myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.DeleteMobileBuddy.Length > 0)
            {
                DeleteMobileBuddy(myIMContactNotifyArgsEx.MyIMContactNotifyArgs);
            }

            // Blacklist removal is applied before addition, and only the first user of each list
            // is passed to BlackManage.
            if (myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.RemoveFromBlackList != null && myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.RemoveFromBlackList.Length > 0)
            {
                ContactChangedHandler.BlackManage(myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.RemoveFromBlackList[0], false);
            }

            if (myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.AddToBlackList != null && myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.AddToBlackList.Length > 0)
            {
                ContactChangedHandler.BlackManage(myIMContactNotifyArgsEx.MyIMContactNotifyArgs.UserInfos.AddToBlackList[0], true);
            }
        }

        /// <summary>
        /// 删除手机好友
        /// </summary>
        /// <param name="p_imContactNotifyArgs"></param>
        private void DeleteMobileBuddy(IMContactNotifyArgs p_imContactNotifyArgs)
        {

            // Only the first entry's node is removed; any further entries in the array are not
            // processed.
            TreeNodesManager.DeleteBuddy(p_imContactNotifyArgs.UserInfos.DeleteMobileBuddy[0].contact._Uri);
        }

        /// <summary>
        /// 删除联系人
        /// </summary>
        /// <param name="p_imContactNotifyArgs"></param>
        private void DeletedContact(IMContactNotifyArgs p_imContactNotifyArgs)
        {

            // Removes the tree node for the first deleted contact only.
            TreeNodesManager.DeleteBuddy(p_imContactNotifyArgs.UserInfos.DeletedContact[0].contact._Uri);
        }

        /// <summary>
        /// 删除对方某人
        /// </summary>
        /// <param name="p_imContactNotifyArgs"></param>
        private void DeleteChatFriend(IMContactNotifyArgs p_imContactNotifyArgs)
        {
            // Removes the tree node for the first entry only.
            TreeNodesManager.DeleteBuddy(p_imContactNotifyArgs.UserInfos.DeleteChatFriend[0].contact._Uri);
        }


        /// <summary>
        /// 更新手机好友
        /// </summary>
        /// <param name="p_imContactNotifyArgs"></param>
        private void UpdateMobileBuddy(IMContactNotifyArgs p_imContactNotifyArgs)
        {
            // Refreshes just the node for the first updated URI.
            RefreshTreeView(new string[] { p_imContactNotifyArgs.UserInfos.UpdateMobileBuddy[0].contact._Uri });
        }

        /// <summary>
        /// 更改联系人
        /// </summary>
        /// <param name="p_imContactNotifyArgs"></param>
        private void ModifiedContact(IMContactNotifyArgs p_imContactNotifyArgs)
        {
            // Refreshes just the node for the first modified URI.
            RefreshTreeView(new string[] { p_imContactNotifyArgs.UserInfos.ModifiedContact[0].contact._Uri });
        }

        /// <summary>
        /// 联系人通知树型菜单刷新请求
        /// </summary>
        /// <param name="detailUris">更新的Uri数组</param>
        private void RefreshTreeView(string[] detailUris)
        {
            // Every node refresh from this handler goes through this one call on the presence
            // change manager.
            TreeViewPresenceChangeManager.GetTreeViewStatusChangeManagerInstance().PresenceChange(detailUris);
        }

        /// <summary>
        /// 添加手机好友成功
        /// </summary>
        /// <param name="p_imContactNotifyArgs"></param>
        private void AddMobileBuddy(IMContactNotifyArgs p_imContactNotifyArgs)
        {
            // The node is added first, then the main form is told about the URI change. Here
            // ChangedUri is passed first, while AddedContactDefaultAccept passes the contact URI
            // first.
            ContactTreeViewManager.AddContactSuccess(p_imContactNotifyArgs.UserInfos.AddMobileBuddy[0]);
            MainFormManager.UpdateBuddyToMobileBuddy(p_imContactNotifyArgs.UserInfos.AddMobileBuddy[0].ChangedUri, p_imContactNotifyArgs.UserInfos.AddMobileBuddy[0].contact._Uri);
        }

        /// <summary>
        /// 添加好友成功
        /// </summary>
        /// <param name="p_imContactNotifyArgs"></param>
        private void AddedContactDefaultAccept(IMContactNotifyArgs p_imContactNotifyArgs)
        {
            // The first added contact is inserted, then the main form converts the mobile entry,
            // with the contact URI passed before ChangedUri.
            ContactTreeViewManager.AddContactSuccess(p_imContactNotifyArgs.UserInfos.AddedContact[0]);
            MainFormManager.ModifyMobileToBuddy(p_imContactNotifyArgs.UserInfos.AddedContact[0].contact._Uri, p_imContactNotifyArgs.UserInfos.AddedContact[0].ChangedUri);
        }

        private void AddChatFriend(IMContactNotifyArgs p_imContactNotifyArgs)
        {
            ContactTreeViewManager.AddContactSuccess(p_imContactNotifyArgs.UserInfos.AddChatFriend[0]);
        }

        /// <summary>
        /// 联系人请求添加通知
        /// </summary>
        /// <param name="p_imContactNotifyArgs"></param>
        private void AddBuddyApplication(IMContactNotifyArgs p_imContactNotifyArgs)
        {
            // Every applicant is appended, not just the first, while the list's SyncRoot lock is
            // held.
            ArrayList beAddedList = Common.GetBeAddedResponseList();
            lock (beAddedList.SyncRoot)
            {
                for (int i = 0; i < p_imContactNotifyArgs.UserInfos.AddBuddyApplication.Length; i++)
                {
                    beAddedList.Add(p_imContactNotifyArgs.UserInfos.AddBuddyApplication[i]);
                }
            }

            MainFormControlManager.MyMainForm.Capture = true;
            MainFormControlManager.MyMainForm.Capture = false;
            // 已在界面线程上：无句柄的 new Control() 不能 Invoke，改由主窗体排队显示确认窗口
            MainFormControlManager.MyMainForm.BeginInvoke(new EventHandler(OwnerIsAddedConfirmForm), new object[] { null, EventArgs.Empty });
        }

        private void ThreadStart()
        {
            appcontrol.Invoke(new EventHandler(OwnerIsAddedConfirmForm));
        }

        /// <summary>
        /// 被添加确认
        /// </summary>
        private void OwnerIsAddedConfirmForm(object sender, EventArgs e)
        {
            // A dialog is created only when no confirmation form is open; otherwise nothing is
            // shown and the applicants stay queued in the shared list.
            ConfirmAddBuddyFrm beAddedConfirmFrm = ShowFormManager.CheckUpShowedForm(ConfirmAddBuddyFrm.GetKeyToString()) as ConfirmAddBuddyFrm;
            if (beAddedConfirmFrm == null)
            {
                // The dialog receives the shared be-added list and the current groups, or null
                // groups when there is no contact list.
                beAddedConfirmFrm = new ConfirmAddBuddyFrm(Common.GetBeAddedResponseList(), ContactManager._Contacts != null ? ContactManager._Contacts.GetGroupArray() : null); //实例含增加新分组指示
                ShowFormManager.AddShowedForm(beAddedConfirmFrm);
                // The form stays registered with ShowFormManager while ShowDialog blocks, then is
                // removed and disposed through DisposeFormNotSetFocus.
                beAddedConfirmFrm.ShowDialog();
                ShowFormManager.CloseShowedForm(beAddedConfirmFrm);
                CommonLogicLayerMethod.DisposeFormNotSetFocus(beAddedConfirmFrm);
            }
        }
    }
}
