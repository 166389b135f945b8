/*
 * Routes group (PGGroup) events from the core to UI updates. UpdateGroupManagerUI checks the
 * status code and picks a private handler by the event's action. Each handler reads the groups
 * carried in the event's PGGroupArr dictionary, most of them only the first non-null one through
 * GetFirstPGroupInfo. The handlers then update the shared group store in PGGroupManager._PGGroup,
 * the group tree, chat sessions, an open chat window or the groups menu. ShowPGGroupList is the
 * only place here that creates and fills that shared store, so lookups in PresenceChanged and
 * PGJoinGroup depend on it having run.
 */
using System;

using System.Collections;
using System.Drawing;


using System.IO;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor;
using Imps.Client.Mobile.Utility.Entity;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Sp.Chatting;

namespace Imps.Client.Mobile.Sp.Refactoring.NetCallBackRefactor
{
    /// <summary>
    /// 用于群组改变时更新UI
    /// </summary>
    public class GroupChangedHandler
    {
        /// <summary>
        /// Holds no state; every handler works through static managers, so one instance can serve
        /// any number of events.
        /// </summary>
        public GroupChangedHandler()
        {
 
        }

        /// <summary>
        /// 用于处理群组响应的UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void UpdateGroupManagerUI(object sender, EventArgs e)
        {
            // The argument is typed as plain EventArgs so the method fits a standard event handler
            // signature; any other argument type is ignored.
            PGGroupEventArgs myPGGroupArgs = e as PGGroupEventArgs;
            if (null == myPGGroupArgs )return;

            // Only 2xx codes reach the normal dispatch; for example 200 and 299 pass, while 300 or
            // 404 fall to the failure branch.
            if ((myPGGroupArgs.StatusCode >= 200) && (myPGGroupArgs.StatusCode < 300))
            {
                switch (myPGGroupArgs.Action)
                {
                    case PGGroupAction.Apply:
                        ApplyPGGroup(myPGGroupArgs);
                        break;
                    case PGGroupAction.ApplyResult:
                        ApplyPGGroupResult(myPGGroupArgs);
                        break;
                    case PGGroupAction.GetInfo:
                        ShowPGGroupInfo(myPGGroupArgs);
                        break;
                    case PGGroupAction.GetList:
                        ShowPGGroupList(myPGGroupArgs);
                        break;
                    case PGGroupAction.Search:
                        SearchPGGroupResult(myPGGroupArgs);
                        break;
                    case PGGroupAction.PresenceChanged:
                        PresenceChanged(myPGGroupArgs);
                        break;
                    case PGGroupAction.Deleted:
                        DeletedPGGroup(myPGGroupArgs);
                        break;
                    // Quit and RejectPGGroup share one path; Kick also goes to QuitPGGroup, which
                    // branches on e.Action to add the removal notices.
                    case PGGroupAction.Quit:
                    case PGGroupAction.RejectPGGroup:
                        QuitPGGroup(myPGGroupArgs);
                        break;
                    case PGGroupAction.QuitResp:
                        QuitPGGroupRsp(myPGGroupArgs);
                        break;
                    case PGGroupAction.Kick:
                        QuitPGGroup(myPGGroupArgs);
                        break;
                    case PGGroupAction.JoinPGGroupSuccess:
                        PGJoinGroup(myPGGroupArgs);
                        break;
                }
            }
            else
            {
                // On a non-2xx status only a failed Apply gets UI feedback; every other failed
                // action is dropped.
                switch (myPGGroupArgs.Action)
                {
                    case PGGroupAction.Apply:
                        ApplyPGGroupFaild(myPGGroupArgs);
                        break;
                }
            }
        }

        /// <summary>
        /// Handles another member joining: the cached group's member count and online count each go
        /// up by one, then its tree node is refreshed.
        /// </summary>
        private void PGJoinGroup(PGGroupEventArgs e)
        {
            if (e.PGGroupArr.Count == 0)
                return;

            PGGroup myPGGroup = GetFirstPGroupInfo(e);
            if (myPGGroup != null)
            {
                // A join by the signed-in user is skipped here.
                if (myPGGroup.MemberUri != AccountsManager._MyUserInfoConfig.userInfo.contact._Uri)
                {
                    // The counts change on the cached copy from the shared store, not on the
                    // event's copy, so they accumulate; a group absent from the store is ignored.
                    PGGroup mypggroup = Imps.Client.IMCore.PGGroupManager._PGGroup.GetPGGroup(myPGGroup.Uri);
                    if (mypggroup == null) return;
                    mypggroup.CurrentMemberCount++;
                    mypggroup.MemberOnlineCount++;
                    TreeNodesManager.UpdateGroupTreeNodeInfoByApplyResult(mypggroup);
                }
            }
        }
        #region CreatePGGroup

        /// <summary>
        /// 申请加入群返回结果
        /// </summary>
        /// <param name="e">成功加入群信息</param>
        private void ApplyPGGroup(PGGroupEventArgs e)
        {
            // Guards against a null event, a null dictionary and an empty one before the whole
            // dictionary goes to the tree view.
            if (null == e || null == e.PGGroupArr || e.PGGroupArr.Count == 0)return;
            //Don't Add To IMCore.AccountsManager._MyUserInfoConfig.userInfo.contact.PGGroupCollections
            GroupTreeViewManager.AddPGGroup(e.PGGroupArr);
        }
        #endregion

        #region ApplyPGGroup

        /// <summary>
        /// 申请加入群成员处理群的返回结果
        /// </summary>
        /// <param name="e">成功加入群</param>
        private void ApplyPGGroupResult(PGGroupEventArgs e)
        {
            if (e.PGGroupArr.Count == 0)
                return;

            // Only the first group in the reply is used, even if the dictionary holds several.
            PGGroup myPGGroup = GetFirstPGroupInfo(e);
            if (myPGGroup != null)
            {
                TreeNodesManager.UpdateGroupTreeNodeInfoByApplyResult(myPGGroup);
                // Only a Subscribed status enables the group menu items and opens a chat session
                // for the group; any other status only refreshes the tree node.
                if (myPGGroup.SubscriptionStatus == PGGroupSubscriptionStatus.Subscribed)
                {
                    // Menu positions are fixed: the first top-level item, and the first two
                    // children of the second item.
                    MainFormControlManager.GetGroupsMainMenu.MenuItems[0].Enabled = true;
                    MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[0].Enabled = true;
                    MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[1].Enabled = true;
                    PGGroupChatSessionManager.AddPGGroupSession(myPGGroup.Uri);
                }
            }
        }

        /// <summary>
        /// 申请加入群成员结果显示
        /// </summary>
        /// <param name="e">申请返回结果</param>
        private void ApplyPGGroupFaild(PGGroupEventArgs e)
        {
            // Acts only when the group search result form is already shown, telling it the join
            // failed with the default validation type.
            FormGroupSearchResult newFormGroupSearchResult = ShowFormManager.CheckUpShowedForm(FormGroupSearchResult.GetKeyToString()) as FormGroupSearchResult;
            if (null != newFormGroupSearchResult)
                newFormGroupSearchResult.JoinPGGroupResult(PGGroupValidateType.DefaultType);
        }

        #endregion 

        #region Quit PG Group

        /// <summary>
        /// 退出群处理响应
        /// </summary>
        /// <param name="e"></param>
        private void QuitPGGroup(PGGroupEventArgs e)
        {
            // Returns early unless the first group's member URI is the signed-in user's, so quits
            // and kicks of other members change nothing here.
            PGGroup myPGGroup = GetFirstPGroupInfo(e);
            if (myPGGroup == null) return;
            if(myPGGroup.MemberUri!= AccountsManager._MyUserInfoConfig.userInfo.contact._Uri)return;
            // The tree node is removed for every action that gets past the checks above.
            TreeViewRefactor.GroupTreeViewManager.DeleGroupSuccess(myPGGroup);
            // Kicks inform the user; plain quits and rejections only drop the chat node.
            if(e.Action== PGGroupAction.Kick)
            {
                ChatListItem myChatListItem = ChattingListControlItems.CheckupExistChatListControlItemByUri(myPGGroup.Uri);
                // With no open chat item for the group, the session is removed and a message box
                // names the group.
                if (myChatListItem == null || myChatListItem.Contact == null)
                {
                    string tempPGGroupName = PGGroupManager._PGGroup.GetPGGroupNickName(myPGGroup.Uri);
                    PGGroupChatSessionManager.DelePGGroupSession(myPGGroup.Uri);
                    MainFormControlManager.MyMainForm.ShowMessageBox("提示", "您被" + tempPGGroupName + "群的群组管理员,移除群组!");
                    ShowFormManager.BringLastFormFront();
                    // Returning here skips the session removal at the end of the method, which
                    // this branch has already done.
                    return;
                }
                else
                {
                    // With a chat item open, the session is ended with a bye and marked as a group
                    // friend type before the notice is delivered.
                    ChattingSession myChattingSession = myChatListItem.Contact as ChattingSession;
                    myChattingSession._MessageInstance._IMSendManager.SendBye();
                    myChattingSession._FriendType = FriendsType.Group;

                    // Chat form not shown: a new-message tip is raised.
                    if (ShowFormManager.CheckUpShowedForm(ChatManage.ChatFrm.GetKeyToString()) == null)
                        InstantMessagingHandler.NewMessageTip(myChattingSession, myChatListItem, SearchChatPageType.NewMessage);
                    else
                    {
                        // If the chat form shows this group, its first menu item is disabled and a
                        // system message added; if it shows another session, a default tip and an
                        // unread message are used.
                        if (ChatManage.ChatFrmManager.GetChatFrmManagerInstance().CheckUpCurrentSessionByUri(myPGGroup.Uri))
                        {
                            ChatManage.ChatFrmManager.GetChatFrmManagerInstance()._chatFrm.Menu.MenuItems[0].Enabled = false;
                            ChatManage.ChatFrmManager.GetChatFrmManagerInstance().AddMessage("提示", "您被管理员移出群组", MessageType.SystemMessage);
                        }
                        else
                        {
                            InstantMessagingHandler.NewMessageTip(myChattingSession, myChatListItem, SearchChatPageType.Default);
                            ChatManage.ChatFrmManager.GetChatFrmManagerInstance().AddUnReadMessage("您被管理员移出群组");
                        }
                    }
                    // In every branch the notice is also stored in the session's memory and
                    // counted as unread.
                    ChatCommonMethod.AddMessageToMemory(myChattingSession, "提示", string.Empty, MessageType.ReceiveMessage, "您被管理员移出群组", false,myPGGroup.Uri);
                    myChattingSession._UnReadMessageCount++;
                }
            }
            else
                ChattingManager.DeleteChattingNode(myPGGroup.Uri);

            // Reached by plain quits and rejections, and by kicks with an open chat item.
            PGGroupChatSessionManager.DelePGGroupSession(myPGGroup.Uri);
        }

        /// <summary>
        /// Reply to the user's own quit request: unlike QuitPGGroup it has no member URI check,
        /// removes the tree node, the session and the chat node, then switches to the groups tab.
        /// </summary>
        private void QuitPGGroupRsp(PGGroupEventArgs e)
        {
            PGGroup myPGGroup = GetFirstPGroupInfo(e);
            if (myPGGroup == null)
                return;
            TreeViewRefactor.GroupTreeViewManager.DeleGroupSuccess(myPGGroup);
            PGGroupChatSessionManager.DelePGGroupSession(myPGGroup.Uri);           
            ChattingManager.DeleteChattingNode(myPGGroup.Uri);
            MainFormControlManager.TabPageContainer.SetSelectTabPage(MainFormControlManager.GetGroupTabPage);
        }
        #endregion


        /// <summary>
        /// Group deleted by its administrator: follows the kick branch of QuitPGGroup, without the
        /// member URI check.
        /// </summary>
        private void DeletedPGGroup(PGGroupEventArgs e)
        {
            PGGroup myPGGroup = GetFirstPGroupInfo(e);
            if (myPGGroup == null) return;
            TreeViewRefactor.GroupTreeViewManager.DeleGroupSuccess(myPGGroup);
            ChatListItem myChatListItem = ChattingListControlItems.CheckupExistChatListControlItemByUri(myPGGroup.Uri);
            // With no open chat item, only a message box naming the group is shown.
            if (myChatListItem == null || myChatListItem.Contact == null)
            {
                string tempPGGroupName = PGGroupManager._PGGroup.GetPGGroupNickName(myPGGroup.Uri);
                MainFormControlManager.MyMainForm.ShowMessageBox("提示", tempPGGroupName + "群的群组管理员删除该群组");
                ShowFormManager.BringLastFormFront();
            }
            else
            {
                ChattingSession myChattingSession = myChatListItem.Contact as ChattingSession;
                myChattingSession._MessageInstance._IMSendManager.SendBye();
                myChattingSession._FriendType = FriendsType.Group;
                if (ShowFormManager.CheckUpShowedForm(ChatManage.ChatFrm.GetKeyToString()) == null)
                    InstantMessagingHandler.NewMessageTip(myChattingSession, myChatListItem, SearchChatPageType.NewMessage);
                else
                {
                    if (ChatManage.ChatFrmManager.GetChatFrmManagerInstance().CheckUpCurrentSessionByUri(myPGGroup.Uri))
                    {
                        ChatManage.ChatFrmManager.GetChatFrmManagerInstance()._chatFrm.Menu.MenuItems[0].Enabled = false;
                        ChatManage.ChatFrmManager.GetChatFrmManagerInstance().AddMessage("提示", "群组管理员删除该群组", MessageType.SystemMessage);
                    }
                    else
                    {
                        InstantMessagingHandler.NewMessageTip(myChattingSession, myChatListItem, SearchChatPageType.Default);
                        ChatManage.ChatFrmManager.GetChatFrmManagerInstance().AddUnReadMessage("群组管理员删除该群组");
                    }
                }
                // As in the kick path, the notice is also stored in memory and counted as unread.
                ChatCommonMethod.AddMessageToMemory(myChattingSession, "提示", string.Empty, MessageType.ReceiveMessage, "群组管理员删除该群组", false, myPGGroup.Uri);
                myChattingSession._UnReadMessageCount++;

              
            }
        }

        #region ShowPGGroupList
        /// <summary>
        /// 显示群组列表
        /// </summary>
        /// <param name="e"></param>
        private void ShowPGGroupList(PGGroupEventArgs e)
        {
            // Every group in the reply gets a thumbnail and goes into the shared store, which is
            // created here on first use; the tree is built from the event even when the reply is
            // empty.
            if (e.PGGroupArr.Count > 0)
            {
                System.Collections.IDictionaryEnumerator myPGroupEnumerator = e.PGGroupArr.GetEnumerator();
                if (PGGroupManager._PGGroup == null)
                    PGGroupManager._PGGroup = new RspPGGroup();
                while (myPGroupEnumerator.MoveNext())
                {
                    PGGroup myPGGroup = myPGroupEnumerator.Value as PGGroup;
                    // The cached portrait path is the portrait directory plus "\pg", the group's
                    // Sid and ".bmp"; for example Sid 123 gives the file pg123.bmp in that
                    // directory.
                    string imgPath = StringTable.CommonClass.Default_Directory_Portraint_Path + "\\pg" + myPGGroup.Sid + ".bmp";
                    if (File.Exists(imgPath))
                    {
                        myPGGroup.ThumbNail = new Bitmap(imgPath);
                    }
                    else
                    {
                        // Without a cached file, a new Bitmap is made from the default group
                        // portrait.
                        myPGGroup.ThumbNail = new Bitmap(CommonManager.GetPGGroupDefaultPortrait);
                    }
                    PGGroupManager._PGGroup.AddPGGroup(myPGGroup);
                }
            }
            TreeViewRefactor.GroupTreeViewManager.InitGroupTreeView(e);
        }
        #endregion

        #region SearchPGGroupResult

        /// <summary>
        /// 导出搜索到的群
        /// </summary>
        /// <param name="e"></param>
        private void SearchPGGroupResult(PGGroupEventArgs e)
        {
            // Search results are dropped unless the search result form is shown; the form gets
            // PGGroupArrList, not the dictionary.
            FormGroupSearchResult newFormGroupSearchResult = ShowFormManager.CheckUpShowedForm(FormGroupSearchResult.GetKeyToString()) as FormGroupSearchResult;
            if (newFormGroupSearchResult == null)
                return;
            newFormGroupSearchResult.ShowGroupSearchResult(e.PGGroupArrList);
        }
        #endregion

        #region ShowPGGroupInfo

        /// <summary>
        /// 显示群组成员
        /// </summary>
        /// <param name="e"></param>
        private void ShowPGGroupInfo(PGGroupEventArgs e)
        {
            if (e.PGGroupArr.Count == 0)
                return;
            // The whole dictionary goes to the tree update, not just its first group.
            TreeNodesManager.UpdateGroupTreeNodeInfoByPGGroupInfo(e.PGGroupArr);
        }
        #endregion

        #region PresenceChanged
        private void PresenceChanged(PGGroupEventArgs e)
        {
            if (e.PGGroupArr == null || e.PGGroupArr.Count == 0)
                return;
            IDictionaryEnumerator myPGroupEnumerator = e.PGGroupArr.GetEnumerator();
            while (myPGroupEnumerator.MoveNext())
            {
                PGGroup myPGGroup = myPGroupEnumerator.Value as PGGroup;
                // A group whose name, introduction and bulletin are all null and whose ThumbCRC is
                // the string "0" counts as a counts-only update; anything else is an info change.
                if (myPGGroup.Name == null && myPGGroup.Introduction == null && myPGGroup.Bulletin == null && myPGGroup.ThumbCRC == "0")
                {//只更新群在线状态
                    PGGroup myPGGroupInfo = PGGroupManager._PGGroup.GetPGGroup(myPGGroup.Uri);
                    if (myPGGroupInfo != null)
                    {
                        // Both counts overwrite the cached values, unlike PGJoinGroup, which adds
                        // one to each.
                        myPGGroupInfo.MemberOnlineCount = myPGGroup.MemberOnlineCount;
                        myPGGroupInfo.CurrentMemberCount = myPGGroup.CurrentMemberCount;
                        TreeNodesManager.UpdateGroupTreeNodeInfoByApplyResult(myPGGroupInfo);
                    }
                }
                else
                {
                    // An info change without a name updates nothing.
                    if (myPGGroup.Name != null)
                    {//更新群昵称                      
                        // The open chat's nickname changes only when the chat form is shown and
                        // its current session is this group.
                        if (ShowFormManager.CheckUpShowedForm(ChatManage.ChatFrm.GetKeyToString()) != null)
                        {
                            if (ChatManage.ChatFrmManager.GetChatFrmManagerInstance().CheckUpCurrentSessionByUri(myPGGroup.Uri))
                                ChatManage.ChatFrmManager.GetChatFrmManagerInstance().UpdateNickName("", myPGGroup.Name);
                        }
                        // The whole dictionary is passed, so with several renamed groups in one
                        // event the tree update runs once per renamed group.
                        TreeNodesManager.UpdateGroupTreeNodeInfoByPGGroupInfo(e.PGGroupArr);
                    }
                }

            }
        }
        #endregion

        /// <summary>
        /// Returns the first value that is a PGGroup, in the dictionary's enumeration order;
        /// returns null for a null or empty dictionary, or when no value is a PGGroup.
        /// </summary>
        private PGGroup GetFirstPGroupInfo(PGGroupEventArgs e)
        {
            if (e.PGGroupArr == null || e.PGGroupArr.Count == 0)
                return null;

            foreach (DictionaryEntry myDictionaryEntry in e.PGGroupArr)
            {
                PGGroup myPGGroup = myDictionaryEntry.Value as PGGroup;
                if (myPGGroup != null)
                    return myPGGroup;
            }

            return null;
        }
    }
}
