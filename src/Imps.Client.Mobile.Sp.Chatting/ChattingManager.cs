/*
 * Static helpers manage the main form's chatting list, where each open conversation is a
 * ChatListItem wrapping a ChattingSession in
 * MainFormControlManager.GetChattingList.ListControlItems, and every loop over that collection
 * runs while locked on it. AddChattingNode subscribes IM_KeepAline to the network pulse when the
 * first item arrives. The delete paths drop the chatting tab and unsubscribe once the list
 * empties. StartChattingSession clears unread state, then OpenChatFrm shows a modal chat form and
 * resets selection and tabs after it closes. CloseChattingSession ends the session, removes its
 * node and writes unread and history records for non-group chats.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Poom;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.UI.Utility;
using Imps.Client.UI.Utility.History;

namespace Imps.Client.Mobile.Sp.Chatting
{
	/// <summary>
	/// Holds no state of its own; every member is static and works on UI and session state kept by
	/// MainFormControlManager and other managers.
	/// </summary>
	public class ChattingManager
	{
		public ChattingManager()
		{
		}

        //手机飞信组手机飞信聊天窗口只需要存在一个
        public static bool IsExistChattingTabPage()
        {
            // Locks the tab page collection itself while scanning and returns true at the first
            // page whose type is Chatting; an empty collection or no match gives false.
            lock (MainFormControlManager.TabPageContainer.TabPages)
            {
                foreach (TabControlEx.TabPage page in MainFormControlManager.TabPageContainer.TabPages)
                {
                    if (page.TabPageType == TabControlEx.TabPageType.Chatting)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Opens at most one chat form: if ShowFormManager already tracks a form under ChatFrm's
        /// key, nothing happens. Otherwise the form is registered and shown modally, and everything
        /// after ShowDialog runs only once the user closes it.
        /// </summary>
        public static void OpenChatFrm(ChattingSession contact)
        {
            if (null == ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()))
            {
                ChatFrm chatFrm = new ChatFrm(contact);
                ShowFormManager.AddShowedForm(chatFrm);
                // Carries the current unread count from NewMessageTipManager into the chat form
                // manager before the form is shown.
                ChatFrmManager.GetChatFrmManagerInstance().AddUnReadMessageCount(NewMessageTipManager.GetUnReadMessageCount());
                // An IM invite is sent for every send type except SMLProxy, GroupSMS, GroupMMS and
                // MMS, which open without one.
                if (SendType.SMLProxy != contact._SendType && SendType.GroupSMS != contact._SendType && SendType.GroupMMS != contact._SendType && SendType.MMS != contact._SendType)
                {
                    ChatCommonMethod.SendIMInvite(contact);
                }
                chatFrm.ShowDialog();

                //设置会话中的选中项
                //刷新会话列表
                int index = ChattingListControlItems.UpdateItemTextByChattingContact(ChatFrmManager.GetChatFrmManagerInstance()._chattingContact);
                SetChattingListDefaultSelected(index, true);

                // The form is unregistered before disposal, so a later OpenChatFrm call finds no
                // showed form and can open a new one.
                ShowFormManager.CloseShowedForm(chatFrm);

                ChatCommonMethod.IsCloseChatFrm = true;
                CommonLogicLayerMethod.DisposeChatFrmAndSetFocus(chatFrm);

                // Disables ToolsUtility.ipanel and brings the chatting tab page back to the front.
                ToolsUtility.ipanel.Enabled = false;
                MainFormControlManager.TabPageContainer.SetSelectTabPage(MainFormControlManager.GetChattingTabPage);
            }
        }

        public static void CloseChattingSession(ChattingSession contact)
        {
            // A null session, or one without a message instance, is ignored.
            if (null == contact || null == contact._MessageInstance)
                return;

            if (null != contact._MessageInstance._IMSendManager)
            {
                // Non-conference sessions say Bye. A P2PConference session says Bye only when its
                // PGGroup's IsInceptOrNoIncept is false; when it is true, the message list is
                // cleared and the session is handed to PGGroupChatSessionManager instead. A null
                // PGGroup sends nothing.
                if (SendType.P2PConference != contact._SendType)
                {
                    contact._MessageInstance._IMSendManager.Bye();
                }
                else
                {
                    PGGroup group = contact.GetPGGroup;
                    if( null != group )
                    {
                        if ( !group.IsInceptOrNoIncept )
                        {
                            contact._MessageInstance._IMSendManager.Bye();
                        }
                        else
                        {
                            contact._MessageInstance._MessageList.Clear();
                            PGGroupChatSessionManager.AddPGGroupSession(contact);
                        }
                    }
                }
            }

            // The node is removed from the chatting list whatever the branch above did.
            DeleteChattingNode(contact);

            // Group chats stop here, so only other chat types get unread messages and history
            // written.
            if (ChatType.Group == contact._ChatType)
                return;

            // 写到历史
            UnReadMsgManager.GetUnReadMsgManagerInstance().WriteUnReadMessageInfos(contact);
            SaveHistoryInfo(contact);
        }

        // 聊天列表中有群组
        public static bool CheckChattingSessionHasPGGroup()
        {
            // Missing or empty lists give false; otherwise items are scanned from last to first,
            // returning true at the first session whose send type is P2PConference.
            if (null == MainFormControlManager.GetChattingList || null == MainFormControlManager.GetChattingList.ListControlItems)
                return false;
            else
            {
                if (0 != MainFormControlManager.GetChattingList.ListControlItems.Count)
                {
                    lock (MainFormControlManager.GetChattingList.ListControlItems)
                    {
                        for (int index = MainFormControlManager.GetChattingList.ListControlItems.Count - 1;
                            index >= 0;
                            index--)
                        {
                            ChatListItem item = MainFormControlManager.GetChattingList.ListControlItems[index] as ChatListItem;
                            if (null != item && null != item.Contact && (item.Contact as ChattingSession)._SendType == SendType.P2PConference)
                                return true;
                        }
                    }
                }
                return false;
            }
        }

        public static void CloseAllChattingSession()
        {
            if (null == MainFormControlManager.GetChattingList || null == MainFormControlManager.GetChattingList.ListControlItems)
                return;

            if (0 != MainFormControlManager.GetChattingList.ListControlItems.Count)
            {
                lock (MainFormControlManager.GetChattingList.ListControlItems)
                {
                    // Walks from the last index down because CloseChattingSession removes the node
                    // from this same list; counting down keeps the unvisited indices valid after
                    // each RemoveAt. The nested lock in DeleteChattingNode succeeds because a
                    // monitor is re-entrant for the same thread.
                    for (int index = MainFormControlManager.GetChattingList.ListControlItems.Count - 1;
                        index >= 0;
                        index--)
                    {
                        ChatListItem item = MainFormControlManager.GetChattingList.ListControlItems[index] as ChatListItem;
                        if (null != item && null != item.Contact)
                            CloseChattingSession(item.Contact as ChattingSession);
                    }

                    // Blocks the calling thread for 2000 ms after all sessions are closed, still
                    // holding the list lock, so other code locking the list waits too.
                    Thread.Sleep(2000);
                }
            }
        }

        public static void SaveHistoryInfo(ChattingSession contact)
        {
            string    sid = null;

            // Fetion-type friends (Contact, GroupMemberContact, PoPContact) are saved per Fetion
            // number. A one-to-one Chat is saved under the session Uri; any other chat type is
            // saved once for each Uri in the send manager's uriList, skipping the user's own Uri.
            if (FriendsType.Contact == contact._FriendType ||
                FriendsType.GroupMemberContact == contact._FriendType ||
                FriendsType.PoPContact == contact._FriendType)
            {
                if (ChatType.Chat == contact._ChatType)
                    SaveSingleFetionHistory(contact._Uri, contact);
                else
                    if (null != contact._MessageInstance && null != contact._MessageInstance._IMSendManager &&
                        null != contact._MessageInstance._IMSendManager.uriList &&
                        0 != contact._MessageInstance._IMSendManager.uriList.Count)
                {
                    // Holds the uriList's SyncRoot for the whole iteration.
                    lock (contact._MessageInstance._IMSendManager.uriList.SyncRoot)
                    {
                        foreach (string uri in contact._MessageInstance._IMSendManager.uriList)
                        {
                            if (uri == AccountsManager._MyUserInfoConfig.userInfo.contact._Uri)
                                continue;

                            SaveSingleFetionHistory(uri, contact);
                        }
                    }
                }
            }
            else
            {
                // Other friend types are saved under an SMS id. It is taken from SmsNumber when
                // that is non-empty and from MobileNumber otherwise, with the service prefix
                // removed by GetSmsSid.
                sid = string.Empty;
                SaveMessageType saveMessageType = SaveMessageType.Fetion;
                if (null != contact._SmsNumber && 0 < contact._SmsNumber.Length)
                    sid = GetSmsSid(contact._SmsNumber);
                else
                    sid = GetSmsSid( contact._MobileNumber );

                // The record type becomes S_IM when the id matches no address book name and
                // AddressList when a name is found. It stays Fetion when the id is empty.
                if (null != sid && 0 < sid.Length)
                {
                    string contactName = PoomLogic.GetPoomLogicInstance().GetAddressListNameByPhoneNumber(sid);
                    if (null == contactName || "" == contactName)
                        saveMessageType = SaveMessageType.S_IM;
                    else
                        saveMessageType = SaveMessageType.AddressList;
                }

                // SMS-side history always starts at record index 0, unlike the Fetion path, which
                // uses GetRecordStartIndex.
                HistoryManager.GetHistoryManagerInstance().WriteHistoryMessageInfos(contact._MessageInstance._MessageList, sid, 0, saveMessageType);
            }
        }

        private static void SaveSingleFetionHistory( string uri, ChattingSession contact )
        {
            // The Uri is turned into a Fetion number by ContactsManager.GetFemooNumber, and that
            // number keys both the start index lookup and the history write.
            string fetionNumber = ContactsManager.GetFemooNumber( uri );
            HistoryManager.GetHistoryManagerInstance().WriteHistoryMessageInfos(contact._MessageInstance._MessageList, fetionNumber,
                GetRecordStartIndex(fetionNumber, contact), SaveMessageType.Fetion);
            // Then asks the file transfer controller to dispose of this session's voice clips that
            // were not saved.
            FileTransferControler.GetFileTransferContrler().DisposeUnSaveVoiceClip(contact);
        }

        /// <summary>
        /// Reads a start index stored as a string under sid and consumes it: once parsed, the entry
        /// is removed, so the next call for the same sid returns 0. For example, an entry "5"
        /// yields 5 once and then 0.
        /// </summary>
        public static int GetRecordStartIndex(string sid, ChattingSession session)
        {
            int index = 0;

            if (session._MessageInstance._ReocrdHistoryParticipantFlagColl.Contains(sid))
            {
                object obj = session._MessageInstance._ReocrdHistoryParticipantFlagColl[sid];
                // A null, non-string or empty value returns 0 and leaves the entry in place.
                if (null == obj || !(obj is string) || ((string)obj) == string.Empty)
                    return index;

                // Int32.Parse throws a FormatException on a non-numeric string.
                index = Int32.Parse((string)obj);

                session._MessageInstance._ReocrdHistoryParticipantFlagColl.Remove(sid);
            }

            return index;
        }

        private static string GetSmsSid(string smsNumber)
        {
            // 这里的smsNumber 为sms proxy 发来的真实的手机号

            if (null == smsNumber || "" == smsNumber)
                return string.Empty;

            // When the system config has a non-empty sms_service_no and the number starts with it,
            // that prefix is cut off. For example, with service number "9", the input "9555"
            // becomes "555". Otherwise the number returns unchanged, and null or empty input gives
            // an empty string.
            if (null != ToolsUtility._systemConfig && null != ToolsUtility._systemConfig.ServiceNo &&
                null != ToolsUtility._systemConfig.ServiceNo.sms_service_no &&
                "" != ToolsUtility._systemConfig.ServiceNo.sms_service_no)
            {
                if (smsNumber.StartsWith(ToolsUtility._systemConfig.ServiceNo.sms_service_no))
                    return smsNumber.Substring(ToolsUtility._systemConfig.ServiceNo.sms_service_no.Length);
                else
                    return smsNumber;
            }
            else
                return smsNumber;
        }

		/// <summary>
		/// Clears the item's unread count, today's unread entry keyed by GetNodeKeyId, and the
		/// tab's new-message tip before the modal chat form opens, so the session already shows as
		/// read.
		/// </summary>
		public static void StartChattingSession(ChatListItem item)
        {
            // 更新会话
            ChattingListControlItems.UpdateListControlItemByUnreadCount(0, item);
            TodayUnReadMessageManager.DeleteUnReadMessageByKeyId(GetNodeKeyId(item.Contact as ChattingSession));
            NewMessageTipManager.DeleteTAbControlsNewMessagesTip(item.Contact as ChattingSession);

            // 打开聊天窗口
            OpenChatFrm( item.Contact as ChattingSession );
        }

		public static ChatListItem AddChattingNode(ChattingSession contact)
        {
            // CreateChatListControlItem may return null; then nothing is added and null is
            // returned.
            ChatListItem item = ChattingListControlItems.CreateChatListControlItem(contact);

            if (null != item)
            {
                // The pulse handler is attached only when the list is empty before this add, so it
                // is attached once per non-empty period; the delete paths detach it when the list
                // empties again. The check and the add share one lock.
                lock (MainFormControlManager.GetChattingList.ListControlItems)
                {
                    // 添加心跳事件
                    if( 0 == MainFormControlManager.GetChattingList.ListControlItems.Count )
                        Common._NetClient.OnIMCorePulse += new EventHandler(IM_KeepAline);
                    
                    MainFormControlManager.GetChattingList.ListControlItems.Add(item);
                }
                // Selects index 0 only if nothing is selected yet; an existing selection is kept.
                SetChattingListDefaultSelected(0, false);
                MainFormControlManager.GetChattingList.Invalidate();
                ShowFormManager.BringLastFormFront();
            }

            return item;
        }

        /// <summary>
        /// 会话心跳回调函数
        /// </summary>
        private static void IM_KeepAline(object sender, EventArgs e)
        {
            // On each pulse, every P2PConference session in the list sends a keep-alive message,
            // and contacts that are not ChattingSession are skipped. The count is read once, and
            // other code that locks the list cannot change it during the loop.
            lock (MainFormControlManager.GetChattingList.ListControlItems)
            {
                int iCount = MainFormControlManager.GetChattingList.ListControlItems.Count;
                for (int index = 0; index < iCount; index++)
                {
                    ChatListItem item = MainFormControlManager.GetChattingList.ListControlItems[index] as ChatListItem;
                    ChattingSession contact = item.Contact as ChattingSession;
                    if (contact == null)
                    {
                        continue;
                    }
                    if( contact._SendType == SendType.P2PConference )
                        contact._MessageInstance._IMSendManager.SendKeepAliveMessage();
                }
            }
        }

        /// <summary>
        /// 当掉线恢复连接时，重新邀请conference会话
        /// </summary>
        public static void IM_ReInvite()
        {
            // Same walk as the pulse handler, but each P2PConference session's send manager
            // re-invites; when the list or its items are null, nothing is done.
            if (null != MainFormControlManager.GetChattingList && null != MainFormControlManager.GetChattingList.ListControlItems)
            {
                lock (MainFormControlManager.GetChattingList.ListControlItems)
                {
                    int iCount = MainFormControlManager.GetChattingList.ListControlItems.Count;
                    for (int index = 0; index < iCount; index++)
                    {
                        ChatListItem item = MainFormControlManager.GetChattingList.ListControlItems[index] as ChatListItem;
                        ChattingSession contact = item.Contact as ChattingSession;
                        if (contact == null)
                        {
                            continue;
                        }

                        if (contact._SendType == SendType.P2PConference)
                            contact._MessageInstance._IMSendManager.ReInviteIM();
                    }
                }
            }
        }

        
        public static void IM_ResetStatus()
        {
            if (null != MainFormControlManager.GetChattingList && null != MainFormControlManager.GetChattingList.ListControlItems)
            {
                lock (MainFormControlManager.GetChattingList.ListControlItems)
                {
                    int iCount = MainFormControlManager.GetChattingList.ListControlItems.Count;
                    for (int index = 0; index < iCount; index++)
                    {
                        ChatListItem item = MainFormControlManager.GetChattingList.ListControlItems[index] as ChatListItem;
                        ChattingSession contact = item.Contact as ChattingSession;
                        if (contact == null)
                        {
                            continue;
                        }

                        // Status is reset for P2PConference, P2P and P2PConferenceSMS sessions
                        // that have a send manager.
                        if (contact._SendType == SendType.P2PConference || contact._SendType == SendType.P2P || contact._SendType == SendType.P2PConferenceSMS)
                            if ( null != contact._MessageInstance._IMSendManager )
                                contact._MessageInstance._IMSendManager.ResetIMStatus();
                    }
                }
            }
        }

        public static void SetPGGroupChatReadOnly( string sUri, string sMsg )
        {
            if (null == MainFormControlManager.GetChattingList || null == MainFormControlManager.GetChattingList.ListControlItems)
                return;

            lock (MainFormControlManager.GetChattingList.ListControlItems)
            {
                for (int index = MainFormControlManager.GetChattingList.ListControlItems.Count - 1; index >= 0; index--)
                {
                    ChatListItem item = MainFormControlManager.GetChattingList.ListControlItems[index] as ChatListItem;
                    if (null != item && null != item.Contact)
                    {
                        ChattingSession session = item.Contact as ChattingSession;
                        // Only the first match found from the end of the list gets a Notice
                        // message added to memory; then the search stops.
                        if (session._Uri == sUri)
                        {
                            ChatCommonMethod.AddMessageToMemory(session, StringTable.MessageBox.InfoCaption, "",
                                       MessageType.Notice, "被移出群组", false, StringTable.MessageBox.InfoCaption);
                            break;
                        }
                    }
                }
            }
        }

        public static void DeleteChattingNode(string sUri)
        {
            if (null == MainFormControlManager.GetChattingList || null == MainFormControlManager.GetChattingList.ListControlItems)
                return;

            bool isDel = false;
            lock (MainFormControlManager.GetChattingList.ListControlItems)
            {
                int index = 0;
                for (index = MainFormControlManager.GetChattingList.ListControlItems.Count - 1; index >= 0; index--)
                {
                    ChatListItem item = MainFormControlManager.GetChattingList.ListControlItems[index] as ChatListItem;
                    if (null != item && null != item.Contact)
                    {
                        ChattingSession session = item.Contact as ChattingSession;
                        // Removes the first item found from the end whose session Uri equals sUri;
                        // a P2PConference session also sends SendBye.
                        if (session._Uri == sUri)
                        {
                            MainFormControlManager.GetChattingList.ListControlItems.RemoveAt(index);
                            isDel = true;
                            if (session._SendType == SendType.P2PConference)
                                session._MessageInstance._IMSendManager.SendBye();
                            break;
                        }
                    }
                }

                // After a removal, an empty list drops the chatting tab, selects the contacts tab,
                // clears new-message tips and detaches the pulse handler. Otherwise the item
                // before the removed one is selected: removing index 3 selects 2, and removing
                // index 0 selects 0.
                if (isDel)
                {
                    if (0 == MainFormControlManager.GetChattingList.ListControlItems.Count)
                    {
                        MainFormControlManager.TabPageContainer.TabPages.Remove(MainFormControlManager.GetChattingTabPage);
                        MainFormControlManager.TabPageContainer.SetSelectTabPage(MainFormControlManager.GetContactPage);
                        NewMessageTipManager.ClearAllNewMessagesTip();
                        Common._NetClient.OnIMCorePulse -= new EventHandler(IM_KeepAline);
                    }
                    else
                        if (0 != index)
                            SetChattingListDefaultSelected(index - 1, true);
                        else
                            SetChattingListDefaultSelected(0, true);

                    MainFormControlManager.GetChattingList.Refresh();
                }
            }
        }

        public static void DeleteChattingNodeByMobile(string sMobile)
        {
            // Finds the item by mobile number and hands its session to the session overload.
            ChatListItem item = ChattingListControlItems.CheckupExistChatListControlItemByMobileNo(sMobile);
            if (null != item && null != item.Contact)
                DeleteChattingNode(item.Contact as ChattingSession);
        }

        public static void DeleteChattingNode(ChattingSession contact)
        {
            bool isDelete = false;
            bool isPGGroup = false;
            if (null == MainFormControlManager.GetChattingList.ListControlItems)
                return;

            // isPGGroup is fixed before the search, so RefreshChattingTabPage can choose the group
            // tab when the list empties.
            if (contact._SendType == SendType.P2PConference )
                isPGGroup = true;

            lock (MainFormControlManager.GetChattingList.ListControlItems)
            {
                int index = 0;
                for (index = MainFormControlManager.GetChattingList.ListControlItems.Count - 1; index >= 0; index--)
                {
                    ChatListItem item = MainFormControlManager.GetChattingList.ListControlItems[index] as ChatListItem;
                    // Matching uses Contact.Equals, so the session type's equality decides which
                    // item is removed.
                    if (null != item && null != item.Contact && item.Contact.Equals(contact))
                    {
                        MainFormControlManager.GetChattingList.ListControlItems.RemoveAt(index);
                        isDelete = true;

                        if (contact._SendType == SendType.P2PConference)
                        {
                            // A conference whose PGGroup is null is removed without sending
                            // anything. Otherwise, IsInceptOrNoIncept true hands the session to
                            // PGGroupChatSessionManager and false sends SendBye.
                            if (null == contact.GetPGGroup)
                                break;

                            if (contact.GetPGGroup.IsInceptOrNoIncept)
                                PGGroupChatSessionManager.AddPGGroupSession(contact);
                            else
                                contact._MessageInstance._IMSendManager.SendBye();
                        }
                        break;
                    }
                }

                // The refresh runs inside the lock, using the index at which the item was removed.
                if (isDelete)
                    RefreshChattingTabPage(index, isPGGroup);
            }
        }

        private static void RefreshChattingTabPage(int index, bool bPGGroup)
        {
            if (0 == MainFormControlManager.GetChattingList.ListControlItems.Count)
            {
                MainFormControlManager.TabPageContainer.TabPages.Remove(MainFormControlManager.GetChattingTabPage);
                
                // When the list empties, a conference removal returns the user to the group tab
                // and any other removal to the contacts tab.
                if( !bPGGroup )
                    MainFormControlManager.TabPageContainer.SetSelectTabPage(MainFormControlManager.GetContactPage);
                else
                   MainFormControlManager.TabPageContainer.SetSelectTabPage(MainFormControlManager.GetGroupTabPage);
                
                NewMessageTipManager.ClearAllNewMessagesTip();
                Common._NetClient.OnIMCorePulse -= new EventHandler(IM_KeepAline);
            }
            else
                if (0 != index)
                    SetChattingListDefaultSelected(index - 1, true);
                else
                    SetChattingListDefaultSelected(0, true);

            // The list is refreshed in both the empty and non-empty cases.
            MainFormControlManager.GetChattingList.Refresh();
        }

        //获取会话id
        public static string GetNodeKeyId(ChattingSession contact)
        {
            // A null session gives an empty string. A session whose _CallId differs from
            // Send_Msg_Default_Flag is keyed by its call id text, and otherwise by its SMS number.
            if( null == contact )
                return string.Empty;
            else	
                if( contact._CallId != StringTable.CommonClass.Send_Msg_Default_Flag )
                return contact._CallId.ToString();
            else return contact._SmsNumber;
        }

        public static void SetChattingListDefaultSelected(int index, bool isReSelectedIndex)
        {
            // Applies index only when nothing is selected or the caller forces it with
            // isReSelectedIndex true, then invalidates the list so it repaints.
            if( null == MainFormControlManager.GetChattingList.SelectedItem || isReSelectedIndex )
            {
                MainFormControlManager.GetChattingList.SelectedIndex = index;
                MainFormControlManager.GetChattingList.Invalidate();
            }
        }
    }
}
