/*
 * Turns the results of contact operations into user-interface updates. UpdateContactChangedUI
 * handles the change event and looks up the operation recorded for the reply's call ID. A 2xx
 * result is then routed by event type when no operation is recorded, or by operation name when one
 * is. Each routed method refreshes the contact tree, the chat list, or whichever related forms are
 * open, found through ShowFormManager by their keys; forms that are not showing are skipped.
 * Failures end in an error message, apart from a few status and event pairs that are dropped or
 * handed to the search form. BlackManage is static and is also called by the notification handler.
 */
using System;
using Imps.Client.Mobile.Utility;
using Imps.Client.IMCore;
using Imps.Client.Net.Mcp;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor;
using System.Windows.Forms;
using Imps.Client.Mobile.Sp;
using Imps.Client.Mobile.Sp.Chatting;

namespace Imps.Client.Mobile.Sp.Refactoring.NetCallBackRefactor
{
    /// <summary>
    /// Has no fields; every call works only from its event arguments and the static managers it
    /// calls.
    /// </summary>
    public class ContactChangedHandler
    {
        #region --联系人网呼

        public ContactChangedHandler()
        {
        }

        /// <summary>
        /// 联系人变化时界面相应的操作(包括添加好友、获取好友列表、组管理)
        /// </summary>
        public void UpdateContactChangedUI(object sender, EventArgs e)
        {
            // Any other EventArgs type is ignored, so the handler acts only on the extended
            // contact-change arguments.
            IMContactChangeEventArgsEx myIMContactChangeEventArgsEx = e as IMContactChangeEventArgsEx;
            if (myIMContactChangeEventArgsEx == null) return;

            // The call ID is converted to a string to look up the operation name stored for that
            // session. An empty string sends the result down the event-type path below instead of
            // the operation-name path.
            string m_OperatorFlag = NetCallBackCommon.GetOperatorFlagBySessionId(myIMContactChangeEventArgsEx.MyContactEventArgs.CallID.ToString());
            // Only an empty flag with a 2xx status is routed by event type, and the method returns
            // afterwards even when the event matches no case. An empty flag with a failing status
            // falls through to the error handling further down. Example: status 200, empty flag
            // and Event.BLOCK reach DeleteChatFriend.
            if (m_OperatorFlag == "" && myIMContactChangeEventArgsEx.MyContactEventArgs.Status >= 200 && myIMContactChangeEventArgsEx.MyContactEventArgs.Status < 300)
            {
                switch (myIMContactChangeEventArgsEx.MyContactEventArgs.Event)
                {
                    // All three events rebuild the whole contact tree instead of patching single
                    // nodes.
                    case Event.BUDDYLIST:
                    case Event.CONTACT:
                    case Event.DELSELF:
                        ShowContactsList(myIMContactChangeEventArgsEx.MyContactEventArgs);
                        break;
                    case Event.BUDDYLIST_CONTACTINFOCHANGED:
                        ChangeContactDetailInfo();
                        break;
                    case Event.BLOCK:
                        DeleteChatFriend(myIMContactChangeEventArgsEx.MyContactEventArgs);
                        break;
                }
                return;
            }

            // Reached with a non-empty flag, or with an empty flag and a failing status. A 2xx
            // status is dispatched by operation name, and a flag not listed below does nothing.
            // Example: status 200 with flag "DeleteGroup" calls DeleteGroup.
            if (myIMContactChangeEventArgsEx.MyContactEventArgs.Status >= 200 && myIMContactChangeEventArgsEx.MyContactEventArgs.Status < 300)
            {
                switch (m_OperatorFlag)
                {
                    case "AddGroup":
                        AddGroup(myIMContactChangeEventArgsEx.MyContactEventArgs);
                        break;
                    case "ModifyGroup":
                        ModifyGroup(myIMContactChangeEventArgsEx.MyContactEventArgs);
                        break;
                    case "DeleteGroup":
                        DeleteGroup(myIMContactChangeEventArgsEx.MyContactEventArgs);
                        break;
                    case "GetBuddyList":
                        ShowContactsList(myIMContactChangeEventArgsEx.MyContactEventArgs);
                        break;
                    case "GetBuddyListDetailInfo":
                        ChangeContactDetailInfo();
                        break;
                    case "GetBuddyInfo":
                        GetBuddyInfo(myIMContactChangeEventArgsEx.MyContactEventArgs);
                        break;
                    case "BuddyMatching":
                        ConditionSearch(myIMContactChangeEventArgsEx.MyContactEventArgs);
                        break;
                    // Both add operations and a handled contact request end in the same tree
                    // insertion of the first returned user.
                    case "AddContactBuddy":
                    case "AddMobileBuddy":
                        AddChatFriend(myIMContactChangeEventArgsEx.MyContactEventArgs);
                        break;
                    case "HandleContactRequest":
                        AddChatFriend(myIMContactChangeEventArgsEx.MyContactEventArgs);
                        break;
                    case "DeleteContact":
                        DeleteContactSuccess(myIMContactChangeEventArgsEx.MyContactEventArgs);
                        break;
                    case "SetBuddyList":
                        SetContactList(myIMContactChangeEventArgsEx.MyContactEventArgs);
                        break;
                    case "SetBuddyNick":
                        SetLocalName(myIMContactChangeEventArgsEx.MyContactEventArgs);
                        break;
                    // Copying and moving to groups both go through SetContactList.
                    case "CopyToGroups":
                    case "MoveToGroups":
                        SetContactList(myIMContactChangeEventArgsEx.MyContactEventArgs);
                        break;
                    case "AddToBlacklist":
                        // Only the first user in the reply is updated in the tree and chat list.
                        BlackManage(myIMContactChangeEventArgsEx.MyContactEventArgs.Data.GetFirstUserInfo(), true);
                        break;
                    case "RemoveFromBlacklist":
                        BlackManage(myIMContactChangeEventArgsEx.MyContactEventArgs.Data.GetFirstUserInfo(), false);
                        break;
                }
            }
            else
            {
                // A 400 reply to a buddy list event is dropped without showing any message.
                if (myIMContactChangeEventArgsEx.MyContactEventArgs.Status == 400 && myIMContactChangeEventArgsEx.MyContactEventArgs.Event == Event.BUDDYLIST)
                {
                    return;
                }

                // Status 4019 on a contact event goes to the search form instead of the generic
                // error message.
                if (myIMContactChangeEventArgsEx.MyContactEventArgs.Event == Event.CONTACT && myIMContactChangeEventArgsEx.MyContactEventArgs.Status == 4019)
                {
                    //好友匹配未开启时的处理
                    FriendsMatchingErrorByClosedServiceStatus(myIMContactChangeEventArgsEx.MyContactEventArgs);
                }
                else
                {
                    // A 403 reply to handling a contact request is silenced. Every other failure
                    // shows the description looked up from the event's tag. Example: status 403
                    // with flag "DeleteContact" still shows the message.
                    if (myIMContactChangeEventArgsEx.MyContactEventArgs.Status == 403 && m_OperatorFlag == "HandleContactRequest")
                    {
                        return;
                    }
                    NetCallBackCommon.ShowErrorMessage(ToolsUtility.GetErrorDescription(myIMContactChangeEventArgsEx.MyContactEventArgs.tag));
                }
            }
        }

        /// <summary>
        /// 好友匹配未开启时时的处理
        /// </summary>
        /// <param name="p_contactEventArgs"></param>
        private void FriendsMatchingErrorByClosedServiceStatus(IMContactEventArgs p_contactEventArgs)
        {
            // Acts only when the condition search form is open; otherwise this status is ignored
            // without any message.
            ConditionSearchFrm conditionSearchFrm = ShowFormManager.CheckUpShowedForm(ConditionSearchFrm.GetKeyToString()) as ConditionSearchFrm;
            if (conditionSearchFrm != null)
            {
                // The search form's pending work is stopped with the event tag before the fee
                // confirmation dialog appears.
                conditionSearchFrm.SyncTerminateAction(p_contactEventArgs.tag);

                ConfirmFeeInfoFrm confirmFeeInfoFrm = new ConfirmFeeInfoFrm();
                // The dialog stays registered with ShowFormManager while ShowDialog blocks, and is
                // removed and disposed once it returns.
                ShowFormManager.AddShowedForm(confirmFeeInfoFrm);
                confirmFeeInfoFrm.ShowDialog();
                ShowFormManager.CloseShowedForm(confirmFeeInfoFrm);
                CommonLogicLayerMethod.DisposeForm(confirmFeeInfoFrm, true);
            }
        }

        /// <summary>
        /// 逻辑层黑名单处理
        /// </summary>
        public static void BlackManage(UserInfo ui, bool isAddedToBlackList)
        {
            // A null user or contact returns with no change. The tree node for the URI is
            // refreshed first, then any open chat list entry for the same URI has its friend type
            // updated.
            if (ui == null || ui.contact == null) return;
            TreeViewPresenceChangeManager treeViewStatusChangeManager = TreeViewPresenceChangeManager.GetTreeViewStatusChangeManagerInstance();
            treeViewStatusChangeManager.PresenceChange(new string[] { ui.contact._Uri });
            ChatListItem ssItem = ChattingListControlItems.CheckupExistChatListControlItemByUri(ui.contact._Uri);
            if (ssItem != null)
            {
                // Only chat entries backed by a ChattingSession are retyped. On removal from the
                // blacklist the type is recomputed from ContactsManager instead of restored from
                // an earlier value.
                ChattingSession cs = ssItem.Contact as ChattingSession;
                if (cs != null)
                    if (isAddedToBlackList)
                        cs._FriendType = FriendsType.BlackList;//改为黑名单类型
                    else
                        cs._FriendType = ContactsManager.GetFriendType(ui.contact._Uri);
            }
        }

        /// <summary>
        /// 修改联系人昵称
        /// </summary>
        /// <param name="p_contactEventArgs"></param>
        private void SetLocalName(IMContactEventArgs p_contactEventArgs)
        {
            // Uses the first user in the reply. The local-name indicator for its URI is copied
            // onto the contact before any view is refreshed.
            Contact curContact = p_contactEventArgs.Data.GetFirstUserInfo().contact;
            if (curContact == null) return;
            curContact._IsLocalName = (bool)Common.GetBuddyLocalNameIndicator()[curContact._Uri];
            if (p_contactEventArgs.Data != null && p_contactEventArgs.Data.UserInfoList.Count != 0)
            {
                TreeViewPresenceChangeManager.GetTreeViewStatusChangeManagerInstance().PresenceChange(new string[] { p_contactEventArgs.Data.GetFirstUserInfo().contact._Uri });

                // Chat item names change only when a chat tab page exists. The open chat form is
                // updated only if it is showing and has a session with this URI.
                if (ChattingManager.IsExistChattingTabPage())//更改聊天列表项名称
                {
                    ChattingListControlItems.UpdateChattingItemsNickNameByUri(curContact);
                    if (ShowFormManager.CheckUpShowedForm(Imps.Client.Mobile.Sp.ChatManage.ChatFrm.GetKeyToString()) == null)
                        return;
                    if (Imps.Client.Mobile.Sp.ChatManage.ChatFrmManager.GetChatFrmManagerInstance().CheckupMultiSessionByUri(curContact._Uri))
                        Imps.Client.Mobile.Sp.ChatManage.ChatFrmManager.GetChatFrmManagerInstance().UpdateNickName();
                }
            }
        }

        /// <summary>
        /// 修改联系人分组
        /// </summary>
        /// <param name="p_contactEventArgs"></param>
        private void SetContactList(IMContactEventArgs p_contactEventArgs)
        {
            // Handles only a reply with exactly one user; an empty or multi-user reply leaves the
            // tree unchanged.
            if (p_contactEventArgs.Data != null && p_contactEventArgs.Data.UserInfoList.Count == 1)
                ContactTreeViewManager.ByddyMoveToGroup(p_contactEventArgs.Data.GetFirstUserInfo(), GroupsOperatorType.MoveTo);
        }

        /// <summary>
        /// 删除联系人时UI变更
        /// </summary>
        /// <param name="p_contactEventArgs"></param>
        private void DeleteContactSuccess(IMContactEventArgs p_contactEventArgs)
        {
            // Exactly one user is required. Its node is removed from the tree, and a chat session
            // open with the same URI is closed as well.
            if (p_contactEventArgs.Data != null && p_contactEventArgs.Data.UserInfoList.Count == 1)
            {
                TreeNodesManager.DeleteBuddy(p_contactEventArgs.Data.GetFirstUserInfo().contact._Uri);
                ChattingSession cs = ChattingListControlItems.CheckupExistChattingItemByUri(p_contactEventArgs.Data.GetFirstUserInfo().contact._Uri);
                if (cs != null)
                    ChattingManager.CloseChattingSession(cs);
            }
        }

        /// <summary>
        /// 条件查找好友
        /// </summary>
        /// <param name="p_contactEventArgs"></param>
        private void ConditionSearch(IMContactEventArgs p_contactEventArgs)
        {
            ConditionSearchFrm conditionSearchFrm = ShowFormManager.CheckUpShowedForm(ConditionSearchFrm.GetKeyToString()) as ConditionSearchFrm;
            if (conditionSearchFrm != null)
            {
                // Passes every returned user, not just the first, to the open search form.
                conditionSearchFrm.AsyncUpdateSearchResult(p_contactEventArgs.Data.GetUserInfoArray());
            }
        }

        /// <summary>
        /// 获取用户详细信息
        /// </summary>
        /// <param name="p_contactEventArgs"></param>
        private void GetBuddyInfo(IMContactEventArgs p_contactEventArgs)
        {
            // Prefers the locally stored details for the URI and falls back to the user data in
            // the reply when none are stored.
            UserInfo userinfo = ContactsManager.GetUserDetailsByUri(p_contactEventArgs.Data.GetFirstUserInfo().contact._Uri);
            if (userinfo == null)
                userinfo = p_contactEventArgs.Data.GetFirstUserInfo();

            FriendsType friendType = userinfo.contact._friendsType;
            // A mobile buddy updates only the mobile buddy detail form. Every other friend type
            // sends the same data to each of five forms that can show user details, wherever one
            // is open.
            if (friendType == FriendsType.MobileBuddy)
            {
                ViewMobileBuddyInfoFrm detailInfoFrm = ShowFormManager.CheckUpShowedForm(ViewMobileBuddyInfoFrm.GetKeyToString()) as ViewMobileBuddyInfoFrm;
                if (detailInfoFrm != null)
                    detailInfoFrm.AsyncUpdate(userinfo);
            }
            else
            {
                ConfirmAddBuddyFrm confirmAddBuddyFrm = ShowFormManager.CheckUpShowedForm(ConfirmAddBuddyFrm.GetKeyToString()) as ConfirmAddBuddyFrm;
                if (confirmAddBuddyFrm != null)
                    confirmAddBuddyFrm.AsyncUpdateUserInfoDetails(userinfo);

                ConditionSearchFrm conditionSearchFrm = ShowFormManager.CheckUpShowedForm(ConditionSearchFrm.GetKeyToString()) as ConditionSearchFrm;
                if (conditionSearchFrm != null)
                    conditionSearchFrm.AsyncUpdateContactDetailsInfo(userinfo);

                ViewBuddyInfoFrm viewBuddyInfoFrm = ShowFormManager.CheckUpShowedForm(ViewBuddyInfoFrm.GetKeyToString()) as ViewBuddyInfoFrm;
                if (viewBuddyInfoFrm != null)
                    viewBuddyInfoFrm.AsyncUpdate(userinfo);

                MultiActorFrm multiActorFrm = ShowFormManager.CheckUpShowedForm(MultiActorFrm.GetKeyToString()) as MultiActorFrm;
                if (multiActorFrm != null)
                    multiActorFrm.AsyncUpdateUserInfoDetails(userinfo);

                IVRInviteFrm ivrInviteFrm = ShowFormManager.CheckUpShowedForm(IVRInviteFrm.GetKeyToString()) as IVRInviteFrm;
                if (ivrInviteFrm != null)
                    ivrInviteFrm.AsyncUpdateUserInfoDetails(userinfo);
            }

            // The tree node for the user is refreshed in both branches.
            TreeViewPresenceChangeManager.GetTreeViewStatusChangeManagerInstance().PresenceChange(new string[] { userinfo.contact._Uri });
        }

        /// <summary>
        /// 删除组
        /// </summary>
        /// <param name="p_contactEventArgs"></param>
        private void DeleteGroup(IMContactEventArgs p_contactEventArgs)
        {
            // Applied only when exactly one group is returned; the group is wrapped in a new
            // GroupEx for the tree manager.
            if (p_contactEventArgs.Data.GroupList.Count == 1)
            {
                GroupEx deleteGroupItem = new GroupEx();
                deleteGroupItem._Group = p_contactEventArgs.Data.GetFirstGroup();
                ContactTreeViewManager.DeleteGroup(deleteGroupItem);
            }
        }

        /// <summary>
        /// 修改组
        /// </summary>
        /// <param name="p_contactEventArgs"></param>
        private void ModifyGroup(IMContactEventArgs p_contactEventArgs)
        {
            // Exactly one group is required; the renamed group is wrapped in a new GroupEx for the
            // tree manager.
            if (p_contactEventArgs.Data.GroupList.Count == 1)
            {
                GroupEx modifyGroupItem = new GroupEx();
                modifyGroupItem._Group = p_contactEventArgs.Data.GetFirstGroup();
                ContactTreeViewManager.ModifyGroupName(modifyGroupItem);
            }
        }

        /// <summary>
        /// 创建组
        /// </summary>
        /// <param name="p_contactEventArgs"></param>
        private void AddGroup(IMContactEventArgs p_contactEventArgs)
        {
            // Exactly one group is required; otherwise the tree and the confirmation form are left
            // as they are.
            if (p_contactEventArgs.Data.GroupList.Count == 1)
            {
                // An empty tree is rebuilt in full with the configured group type, instead of
                // having one node appended.
                if (MainFormControlManager.GetContactsTreeView.TreeNodes.Count == 0) //没有则初始化TreeView
                    ContactTreeViewManager.InitTreeView(MainFormControlManager.GetContactsTreeView, ToolsUtility._Configure._groupType);
                else
                {
                    GroupEx addGroupTreeNode = new GroupEx();
                    addGroupTreeNode._Group = p_contactEventArgs.Data.GetFirstGroup();
                    ContactTreeViewManager.AddGroup(addGroupTreeNode);
                }

                // Runs after both branches so the add-buddy confirmation form's group list
                // reflects the change.
                InitConfirmAddBuddyFrmGroups();
            }
        }
        private void InitConfirmAddBuddyFrmGroups()
        {
            // Passes null groups when the contact list or its group list is null.
            ConfirmAddBuddyFrm confirmAddBuddyFrm = ShowFormManager.CheckUpShowedForm(ConfirmAddBuddyFrm.GetKeyToString()) as ConfirmAddBuddyFrm;
            if (confirmAddBuddyFrm != null)
                confirmAddBuddyFrm.InitGroups(ContactManager._Contacts != null && ContactManager._Contacts.GroupList != null ? ContactManager._Contacts.GetGroupArray() : null);
        }
        private void DeleteChatFriend(IMContactEventArgs p_contactEventArgs)
        {
            // Removes the node of the first user in the reply only.
            TreeNodesManager.DeleteBuddy(p_contactEventArgs.Data.GetFirstUserInfo().contact._Uri);
        }
        private void AddChatFriend(IMContactEventArgs p_contactEventArgs)
        {
            // Inserts the first returned user into the contact tree.
            ContactTreeViewManager.AddContactSuccess(p_contactEventArgs.Data.GetFirstUserInfo());
        }
        private void ChangeContactDetailInfo()
        {
            // Refreshes detail info across the whole main contacts tree view, not a single node.
            TreeViewPresenceChangeManager.GetTreeViewStatusChangeManagerInstance().DetailInfoChange(MainFormControlManager.GetContactsTreeView);
        }
        private void ShowContactsList(IMContactEventArgs p_contactEventArgs)
        {
            // The event arguments are not read. The tree is rebuilt from current contact data with
            // the configured group type, then the confirmation form's groups are refreshed.
            ContactTreeViewManager.InitTreeView(MainFormControlManager.GetContactsTreeView, ToolsUtility._Configure._groupType);
            InitConfirmAddBuddyFrmGroups();
        }

        #endregion
    }
}
