/*
 * Routes instant-messaging callbacks from the messaging core to the chat UI. UpdateMessagingUI
 * unwraps a MessageEventArgsEx, takes Common._chatLock and dispatches on the messenger status to
 * one handler per kind of event. The chat-message, error and IVR-status handlers share one
 * pattern. Each finds the chat session for the event, then either appends the text to the open
 * ChatFrm when that window shows the session, or raises the session's unread count and adds a tab
 * tip. Each then stores the text in the session's memory, passing true only when it was already
 * shown in the window. IVR invites and auto-accepts open modal forms, and the Common IVR invite
 * list links an invite's IVR ID to its later reject, cancel or timeout. System notices are
 * appended to a history file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Sp;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.Managers;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Api.Today;
using Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor;

namespace Imps.Client.Mobile.Sp.Refactoring.NetCallBackRefactor
{
    public class InstantMessagingHandler
    {
        public InstantMessagingHandler()
        {
        }

        /// <summary>
        /// Event handler entry point. Any EventArgs that is not a MessageEventArgsEx, including
        /// null, makes "as" yield null and is ignored. Statuses not listed in the switch are
        /// dropped without any action.
        /// </summary>
        public void UpdateMessagingUI(object sender, EventArgs e)
        {
            MessageEventArgsEx arg = e as MessageEventArgsEx;
            if (arg == null)
            {
                return;
            }
            // The whole dispatch runs under Common._chatLock. Every handler below therefore holds
            // that lock for its full duration, including the modal ShowDialog calls in the IVR
            // invite and auto-accept handlers.
            lock (Common._chatLock)
            {
                switch (arg.MyIMMessengerEventArgs.Status)
                {
                        
                    // NetError and Warning share one path: both are shown as a send failure in the
                    // matching session.
                    case IMCore.MessengerStatus.NetError:
                    case IMCore.MessengerStatus.Warning:

                        ErrorMessage2(arg.MyIMMessengerEventArgs);

                        break;
                    //新信息提示事件
                    case IMCore.MessengerStatus.MessageNotify:
                        NewMessage2(arg.MyIMMessengerEventArgs);
                        break;
                    case IMCore.MessengerStatus.SystemNotify:
                        SystemMessage(arg.MyIMMessengerEventArgs);
                        break;
                    case IMCore.MessengerStatus.MuiliPartyNotify:

                        MuiliPartyNotify2(arg.MyIMMessengerEventArgs);

                        break;
                    case IMCore.MessengerStatus.IVRAutoAccept:

                        IVRAutoAccept(arg.MyIMMessengerEventArgs);

                        break;
                    case IMCore.MessengerStatus.IVRInvite:

                        IVRInviteVoice(arg.MyIMMessengerEventArgs);

                        break;

                    //IVRAllCancel IVr被所有方挂断
                    case IMCore.MessengerStatus.IVRAllCancel:

                        // IVRAllCancel is reported as IVR_CANCLE through the invite-list path,
                        // while IVRCancel further down goes through IVRInviteVoiceAllCancel with
                        // IVR_ALLCANCLE.
                        IVRInviteVoiceProcessStatu(arg.MyIMMessengerEventArgs, IVRStatuType.IVR_CANCLE);

                        break;

                    //IVR__ACCEPT 好友接受
                    case IMCore.MessengerStatus.IVRAccept:

                        IVRInviteVoiceOK(arg.MyIMMessengerEventArgs);

                        break;

                    //IVR__REJECT 好友拒绝
                    case IMCore.MessengerStatus.IVRReject:

                        IVRInviteVoiceProcessStatu(arg.MyIMMessengerEventArgs, IVRStatuType.IVR_REJECT);

                        break;

                    case IMCore.MessengerStatus.IVRTimeout:

                        IVRInviteVoiceProcessStatu(arg.MyIMMessengerEventArgs, IVRStatuType.IVR_TIMEOUT);

                        break;
                    case IMCore.MessengerStatus.IVRCancel:

                        IVRInviteVoiceAllCancel(arg.MyIMMessengerEventArgs);

                        break;
                    case IMCore.MessengerStatus.IVRFinishCall:

                        // IVRFinishCall only marks the IVR as ended; no UI is updated.
                        Common._IsIVREndInvited = true;

                        break;
                    case IMCore.MessengerStatus.VoiceClipOption:

                        OnVoiceClipOptionNotify(arg.MyIMMessengerEventArgs);

                        break;
                    case IMCore.MessengerStatus.SharedMsgNotify:
                        OnSharedContentOptionNotify(arg.MyIMMessengerEventArgs);
                        break;
                    case IMCore.MessengerStatus.GetStatusCodeNotity:

                        OnGetStatuCodeNotify(arg.MyIMMessengerEventArgs);

                        break;
                }
            }
        }
        /// <summary>
        /// Appends the notice to the system-message history file, creating the file's directory
        /// first; CreateDirectory is a no-op when the directory already exists. Each entry is a
        /// separator line, the local time in general ("G") format, then the message text, all
        /// ending in CRLF. The writer opens in append mode, so earlier entries are kept.
        /// </summary>
        private void SystemMessage(IMMessengerEventArgs p_imMessageEventArgs)
        {
            if (p_imMessageEventArgs.Message == null) return;

            //username
            string username = p_imMessageEventArgs.endpoints;
            //文件夹
            string FilceFileName = Imps.Client.UI.Utility.History.HistoryManager.SystemMessageFile;

            string dirStr = Path.GetDirectoryName(FilceFileName);
            Directory.CreateDirectory(dirStr);
            StreamWriter srr = new StreamWriter(FilceFileName, true);
            srr.NewLine = "\r\n";
            srr.WriteLine("#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*");
            srr.WriteLine(DateTime.Now.ToString("G"));
            srr.WriteLine(p_imMessageEventArgs.Message);
            srr.Close();
        }

        /// <summary>
        /// Shows the all-cancel status in the session and marks the IVR as ended. It then resets
        /// the send menu item with the same 310 argument the other IVR paths use.
        /// </summary>
        private void IVRInviteVoiceAllCancel(IMMessengerEventArgs p_imMessageEventArgs)
        {
            DisplayIVRStatusInfo2(IVRStatuType.IVR_ALLCANCLE, p_imMessageEventArgs);
            Common._IsIVREndInvited = true;
            ChatCommonMethod.SetSendMessageMenuItemProperty(MenuItemsControlManager.ChatSend, 310);
        }

        /// <summary>
        /// Unlike the cancel path, this method does not reset the send menu item itself.
        /// DisplayIVRStatusInfo2 does that only when the chat window is showing this IVR's session.
        /// </summary>
        private void IVRInviteVoiceOK(IMMessengerEventArgs p_imMessageEventArgs)
        {
            DisplayIVRStatusInfo2(IVRStatuType.IVR_ACCEPT_ME, p_imMessageEventArgs);
            Common._IsIVREndInvited = true;
        }

        /// <summary>
        /// Two paths, keyed on whether the IVR ID, as a string, is still in the Common invite list
        /// that IVRInviteVoice fills. If it is listed and the invite form is open, a reject sets
        /// the form's TimeOutIVRId, and a cancel or timeout sets CancelIVRId. Otherwise the status
        /// text goes into the chat session and the send menu item is reset. Both paths end with the
        /// notify call.
        /// </summary>
        private void IVRInviteVoiceProcessStatu(IMMessengerEventArgs p_imMessageEventArgs, IVRStatuType statuType)
        {

            //如果邀请界面没有出来， 则不再将这条消息加入队列中
            if (Common.GetIVRInviteList().Contains(p_imMessageEventArgs.IVRID.ToString()))
            {
                //邀请接受界面还存在，告诉邀请界面关闭
                IVRInviteFrm ivrInviteFrm = ShowFormManager.CheckUpShowedForm(IVRInviteFrm.GetKeyToString()) as IVRInviteFrm;
                if (ivrInviteFrm != null)
                {
                    if (statuType == IVRStatuType.IVR_REJECT)
                    {
                        ivrInviteFrm.TimeOutIVRId = p_imMessageEventArgs.IVRID.ToString();
                    }
                    else if (statuType == IVRStatuType.IVR_CANCLE || statuType == IVRStatuType.IVR_TIMEOUT)
                    {
                        ivrInviteFrm.CancelIVRId = p_imMessageEventArgs.IVRID.ToString();
                    }

                }

                // The ID is removed even when no invite form is open. A later status for the same
                // IVR ID therefore takes the else path and is shown in the chat session.
                Common.GetIVRInviteList().Remove(p_imMessageEventArgs.IVRID.ToString());
            }
            else
            {
                DisplayIVRStatusInfo2(statuType, p_imMessageEventArgs);
                ChatCommonMethod.SetSendMessageMenuItemProperty(MenuItemsControlManager.ChatSend, 310);
            }

            ChatTabPageManager.MessageNotifyByFetionWav();
        }

        /// <summary>
        /// Does nothing unless a chatting tab page exists and a list item with a ChattingSession is
        /// found for the IVR ID. The message text comes from IVRManager for this status and
        /// session. In both branches, the session's IVR ID is then reset and the text is stored in
        /// memory.
        /// </summary>
        private void DisplayIVRStatusInfo2(IVRStatuType statuType, IMMessengerEventArgs p_imMessageEventArgs)
        {
            if (!ChattingManager.IsExistChattingTabPage()) return;

            ChatListItem item = ChattingListControlItems.CheckupExistChatListControlItemByIVRID(p_imMessageEventArgs.IVRID.ToString());
            if (item == null || item.Contact == null) return;
            ChattingSession contact = item.Contact as ChattingSession;
            if (contact == null) return;
            string message = IVRManager.GetIVRMessage(p_imMessageEventArgs, statuType, contact);
            bool isSaveMemory = false;
            //是否打开了聊天窗口 消息显示到消息界面,如果界面是关闭的不用显示到界面上， 直接存储到Memory中
            if (ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) != null
                 && ChatFrmManager.GetChatFrmManagerInstance().CheckUpCurrentSessionByIVRId(
                 (int)p_imMessageEventArgs.IVRID))//状态消息
            {

                // The chat window is open on this IVR's session, so the text is shown directly.
                // The voice-call button is updated, the IVR is marked ended and the send item is
                // reset.
                ChatFrmManager.GetChatFrmManagerInstance().AddMessage(StringTable.MessageBox.InfoCaption,
                    message, MessageType.SystemSuggest);

                ChatPageButtonManager.SetInviteVoiceCallButtonStatu(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel, 4, true);
                Common._IsIVREndInvited = true;
                ChatCommonMethod.SetSendMessageMenuItemProperty(MenuItemsControlManager.ChatSend, 310);
                isSaveMemory = true;
            }
            else
            {
                // The unread count is pre-incremented, so the list item receives the new value;
                // for example, 2 unread becomes 3 and 3 is displayed.
                ChattingListControlItems.UpdateListControlItemByUnreadCount((++contact._UnReadMessageCount), item);
                NewMessageTipManager.AddNewMessageToTabControlBySessionId(contact._CallId.ToString());

            }

            //将seesion。_IVRId设置为默认的umove的callid
            IVRManager.SetDefaultIVRID(contact, statuType);

            ChatCommonMethod.AddMessageToMemory(contact,
                StringTable.MessageBox.InfoCaption, "", MessageType.SystemSuggest, message, isSaveMemory,
                StringTable.MessageBox.InfoCaption);

            ChatTabPageManager.MessageNotifyByFetionWav();
        }

        /// <summary>
        /// Shows a modal auto-accept notice naming the caller. GetNickNameAndSidByUri returns the
        /// display text and sets userSid through its out parameter. The form is registered with
        /// ShowFormManager before ShowDialog, then unregistered and disposed after it returns, so
        /// CheckUpShowedForm can find it only while it is open.
        /// </summary>
        private void IVRAutoAccept(IMMessengerEventArgs p_imMessageEventArgs)
        {
            IVRAutoAcceptFrm ivrautoAcceptFrm = new IVRAutoAcceptFrm();
            string userSid = "";
            string caller = ContactsManager.GetNickNameAndSidByUri(p_imMessageEventArgs.endpoints, out userSid);

            ivrautoAcceptFrm.UserSid = userSid;
            ivrautoAcceptFrm.TipInfo = caller;
            ShowFormManager.AddShowedForm(ivrautoAcceptFrm);
            ivrautoAcceptFrm.Capture = true;
            ivrautoAcceptFrm.ShowDialog();
            ShowFormManager.CloseShowedForm(ivrautoAcceptFrm);
            CommonLogicLayerMethod.DisposeFormNotSetFocus(ivrautoAcceptFrm);


        }

        /// <summary>
        /// A null event or an empty endpoint ends the call early. If an IVRInviteFrm is already
        /// shown, the new invite is only added to it through AddInvitedData, and no second dialog
        /// opens. Otherwise a new form is created, filled and shown modally.
        /// </summary>
        private void IVRInviteVoice(IMMessengerEventArgs p_imMessageEventArgs)
        {
            if (p_imMessageEventArgs == null || p_imMessageEventArgs.endpoints == "") return;
            IVRInviteFrm ivrInviteFrm = ShowFormManager.CheckUpShowedForm(IVRInviteFrm.GetKeyToString()) as IVRInviteFrm;
            bool showFrmStatu = true;
            if (ivrInviteFrm == null)
            {
                showFrmStatu = false;
                ivrInviteFrm = new IVRInviteFrm();
            }
            string userSid = "";
            IVRInvitedData ivrData = new IVRInvitedData();
            ivrData.nickName = ContactsManager.GetNickNameAndSidByUri(p_imMessageEventArgs.endpoints, out userSid);
            // When the contact lookup gives no sid, ContactsManager's number lookup for the
            // endpoint URI is used instead.
            if ("" == userSid)
                userSid = ContactsManager.GetFemooNumber(p_imMessageEventArgs.endpoints);
            ivrData.sid = userSid;
            ivrData.uri = p_imMessageEventArgs.endpoints;
            ivrData.ivrCallid = (int)p_imMessageEventArgs.IVRID;
            ivrInviteFrm.AddInvitedData = ivrData;

            //如果邀请列表中不包含他 则加入到Common._ivrInviteLIst列表中
            if (!Common.GetIVRInviteList().Contains(p_imMessageEventArgs.IVRID.ToString()))
            {
                lock (IMCore.Messenger.IVRManagerList.SyncRoot)
                {
                    Common.GetIVRInviteList().Add(p_imMessageEventArgs.IVRID.ToString(), IMCore.Messenger.IVRManagerList[p_imMessageEventArgs.IVRID.ToString()]);
                }
            }



            // Only the call that created the form shows it. ShowDialog blocks until the form
            // closes; the form is then unregistered and disposed.
            if (showFrmStatu == false)
            {
                ShowFormManager.AddShowedForm(ivrInviteFrm);
                ivrInviteFrm.Capture = true;
                ivrInviteFrm.Capture = false;
                ivrInviteFrm.ShowDialog();
                ShowFormManager.CloseShowedForm(ivrInviteFrm);
                CommonLogicLayerMethod.DisposeFormNotSetFocus(ivrInviteFrm);
            }


        }

        private string GetIVRCallID(IMMessengerEventArgs p_imMessageEventArgs)
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(p_imMessageEventArgs.IVRID.ToString());
            strBuilder.Append("#");
            strBuilder.Append(p_imMessageEventArgs.endpoints);
            return strBuilder.ToString();
        }


        /// <summary>
        /// 显示一句话和闪图
        /// </summary>
        /// <param name="messageEventArgs"></param>
        private void OnSharedContentOptionNotify(IMMessengerEventArgs messageEventArgs)
        {
            // Refreshes the share-content options only in one case. The event must belong to a
            // known chatting session, and the open ChatFrm's current session must match it by call
            // ID or, failing that, by endpoint URI. In every other case the notice is dropped.
            ChattingSession session = ChattingListControlItems.CheckupExistChattingItemByIMMessengerEventArgs(messageEventArgs);
            if (session == null)
                return;
            if (ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) != null)
            {
                if (ChatFrmManager.GetChatFrmManagerInstance().CheckUpCurrentSessionByCallId(messageEventArgs.ID) ||
                    ChatFrmManager.GetChatFrmManagerInstance().CheckUpCurrentSessionByUri(messageEventArgs.endpoints))
                    ChatFrmManager.GetChatFrmManagerInstance().UpdateShareContentOption();
            }
        }

        private void OnVoiceClipOptionNotify(IMMessengerEventArgs messageEventArgs)
        {
            // Same matching rules as the share-content notice, but the voice-clip options are
            // refreshed instead.
            ChattingSession session = ChattingListControlItems.CheckupExistChattingItemByIMMessengerEventArgs(messageEventArgs);
            if (session == null) return;
            if (ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) != null)
            {
                if (ChatFrmManager.GetChatFrmManagerInstance().CheckUpCurrentSessionByCallId(messageEventArgs.ID) ||
                    ChatFrmManager.GetChatFrmManagerInstance().CheckUpCurrentSessionByUri(messageEventArgs.endpoints))
                    ChatFrmManager.GetChatFrmManagerInstance().UpdateVoiceClipOption();
            }
        }

        private void MuiliPartyNotify2(IMMessengerEventArgs p_imMessageEventArgs)
        {
            // Multi-party notices are handled entirely by the MultiChatControler singleton.
            MultiChatControler.GetMultiChatControlerInstance().MuiliPartyNotify2(p_imMessageEventArgs);
        }

        /// <summary>
        /// Handles an incoming chat message; null message text ends the call early. A sender with
        /// no list item or session gets a new session from GetChattingContact, which is added as a
        /// chat node with a tab tip. For an existing session, the display name depends on the chat
        /// type. The message is then shown in ChatFrm when that window is on the same call ID, or
        /// counted as unread otherwise. Both cases then feed the fast-input history and, when
        /// enabled, the Today unread list, and end with the notify call.
        /// </summary>
        private void NewMessage2(IMMessengerEventArgs p_imMessageEventArgs)
        {
            if (p_imMessageEventArgs.Message == null) return;
            ChatManager.CheckUpExistChattingTabPage();

            ChatListItem item = ChattingListControlItems.CheckupExistChatListControlItemByIMMessengerEventArgs(p_imMessageEventArgs);
            ChattingSession contact = null;

            bool isSaveMemoryMessage = false;
            string nickName = string.Empty;//显示的昵称
            //获得发送消息人的 昵称
            nickName = ContactsManager.GetUserNickName(p_imMessageEventArgs.endpoints);
            //判断这条消息是否属于已经存在的siession
            if (item == null || item.Contact == null)
            {
                //新增一个聊天节点
                contact = GetChattingContact(p_imMessageEventArgs);
                ChattingManager.AddChattingNode(contact);

                NewMessageTipManager.AddNewMessageToTabControlBySessionId(contact._CallId.ToString());

                // For a no-contact session, the display name is the new session's own _NickName
                // rather than the user nick name looked up above.
                if (contact._SendType == SendType.NoContactFlag)
                    nickName = contact._NickName;

                // In the new-session branch the message is never drawn in the window; an open
                // ChatFrm is only told of an unread message. The memory store and the unread
                // increment were already done inside GetChattingContact.
                if (ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) != null) ChatFrmManager.GetChatFrmManagerInstance().AddUnReadMessage(p_imMessageEventArgs.Message);

            }
            else
            {

                contact = item.Contact as ChattingSession;
                // The send manager is attached lazily by the event ID when it is missing, because
                // the MultiParty check just below dereferences it.
                if (contact._MessageInstance._IMSendManager == null)
                    contact._MessageInstance._IMSendManager = TabPageTagManager.GetIMMessagerById(p_imMessageEventArgs.ID);

                if (contact._MessageInstance._IMSendManager.MultiParty)
                {
                    nickName = ContactsManager.GetUserNickName(p_imMessageEventArgs.endpoints);
                   
                }
                else
                {
                if (contact._SendType == SendType.NoContactFlag)
                {
                    // Prefers the nick name carried by the event. When that is null, the name
                    // falls back to ContactsManagerEx's ID lookup for a no-contact friend type.
                    nickName = p_imMessageEventArgs.m_sNickName;
                    if (nickName == null)
                        nickName = ContactsManagerEx.GetFetionId(p_imMessageEventArgs.endpoints, FriendsType.NoContact);
                }
                else
                {
                    Contact c = ContactsManager.GetContactByUri(p_imMessageEventArgs.endpoints);
                    // For a regular contact, the name comes from CommonManager.GetMessageNickName,
                    // given the user nick name and the Contact found by URI, which can be null.
                    nickName = CommonManager.GetMessageNickName(ContactsManager.GetUserNickName(p_imMessageEventArgs.endpoints), c);

                }
                }

                //是否打开了聊天窗口 消息显示到消息界面,如果界面是关闭的不用显示到界面上， 直接存储到Memory中
                if (ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) == null)
                {
                    // With no chat window open, the message is counted as unread on its list item
                    // and tab.
                    NewMessageTip(contact, item, SearchChatPageType.Contact);
                }
                else
                {
                    // Matching here uses the call ID only, unlike the share and voice-clip
                    // notices, which also accept a URI match.
                    if (ChatFrmManager.GetChatFrmManagerInstance().CheckUpCurrentSessionByCallId(p_imMessageEventArgs.ID))
                    {
                        //添加消息
                        ChatFrmManager.GetChatFrmManagerInstance().AddMessage(
                          nickName,
                          p_imMessageEventArgs.Message,
                          MessageType.MessageFromOthers);
                        isSaveMemoryMessage = true;
                    }
                    else
                    {
                        NewMessageTip(contact, item, SearchChatPageType.Contact);
                        // A different session is open, so the tip is added and ChatFrm is also
                        // told of the unread message.
                        ChatFrmManager.GetChatFrmManagerInstance().AddUnReadMessage(p_imMessageEventArgs.Message);
                    }
                }



                //保存到MemoryStream
                ChatCommonMethod.AddMessageToMemory(contact, nickName, "", MessageType.MessageFromOthers,
                    p_imMessageEventArgs.Message, isSaveMemoryMessage, p_imMessageEventArgs.endpoints);
            }

            //输入法热词保存
            FastInputManager.LastMessage(p_imMessageEventArgs.Message);

            // When this flag is set, the call ID, icon type, name and text are added to the unread
            // list. The Today manager is then asked to update with reason NewMessage.
            if (FetionApiCallBackManager.IsSendMessageToToday)
            {
                TodayUnReadMessageManager.GetUnReadMessage(p_imMessageEventArgs.ID.ToString(),
                TodayUnReadMessageManager.GetChatIcoType(contact),
                nickName, p_imMessageEventArgs.Message);

                //发送消息给堂主
                FetionApiCallBackManager.GetTodayManagerInstance().UpdateMsgToToday(TodayApi.enumUpdateReason.NewMessage);
            }


            ChatTabPageManager.MessageNotifyByFetionWav();
        }

        /// <summary>
        /// Public static, so other pages can raise an unread tip. It increments the session's
        /// unread count first, then writes that new count to the list item.
        /// </summary>
        public static void NewMessageTip(ChattingSession contact, ChatListItem item, SearchChatPageType type)
        {
            ++contact._UnReadMessageCount;
            ChattingListControlItems.UpdateListControlItemByUnreadCount(contact._UnReadMessageCount, item);

            // Contact pages tip by the session's call ID; any other page type tips by SMS number.
            // For example, an _SmsNumber that is "" or null makes _MobileNumber the key.
            if (type == SearchChatPageType.Contact)
                NewMessageTipManager.AddNewMessageToTabControlBySessionId(contact._CallId.ToString());
            else
                if (contact._SmsNumber != null && contact._SmsNumber.Length > 0)
                    NewMessageTipManager.AddNewMessageToTabControlBySmsSid(contact._SmsNumber);
                else
                    NewMessageTipManager.AddNewMessageToTabControlBySmsSid(contact._MobileNumber);//添加未读消息提示到Tab
        }


        /// <summary>
        /// Builds the session for a sender's first message. Multi-party events get a multi-chat
        /// session named after the nick names of its URI list. Group messages reuse the group's
        /// session, named after the group. Other messages, and group messages whose session lookup
        /// returns null, get a single-chat session for the endpoint. Its friend type and mobile
        /// number come from the contact when one is known, and default to Stranger and empty
        /// otherwise.
        /// </summary>
        private ChattingSession GetChattingContact(IMMessengerEventArgs p_imMessageEventArgs)
        {
            ChattingSession contact = null;
            string nickName = ContactsManager.GetUserNickName(p_imMessageEventArgs.endpoints);

            if (p_imMessageEventArgs.multiParty)
            {
                contact = TabPageTagManager.CreateMultiChatChattingContact(SendType.MultiNeedSave,
                    null, p_imMessageEventArgs.ID);//设置聊天对象为多人聊天
                contact._SendType = SendType.MultiNotSave;
                contact._NickName = ContactsManager.GetNickNamesByUris(contact._UriList);
            }
            else
            {
                Contact c = ContactsManager.GetContactByUri(p_imMessageEventArgs.endpoints);
                FriendsType fType= FriendsType.Stranger;
                string mobileNo = string.Empty;
                        // The Contact c looked up above feeds the single-chat session only when
                        // this is not a group message.
                        if (p_imMessageEventArgs.bIsPGGroupMsg)
                        {
                            //群消息
                            contact = PGGroupChatSessionManager.GetPGGroupSession(p_imMessageEventArgs.sPGGroupUrl,true);
                            if (contact != null)
                            contact._NickName = PGGroupsManager.GetGroupName(p_imMessageEventArgs.sPGGroupUrl);
                        }
                else
                        {
                            if (c != null)
                            {
                                fType = c._friendsType;
                                mobileNo = c.MobileNo;
                            }
 
                        }
                if (contact == null)//根据Uri建立临时联系人
                {
                    contact = TabPageTagManager.CreateSingleChattingContactByOnline(
                    p_imMessageEventArgs.endpoints, fType, SendType.MultiNeedSave,
                    p_imMessageEventArgs.ID, mobileNo);

                // The nick name is set only on sessions created here; a found group session keeps
                // the group name.
                contact._NickName = nickName;
            }
            }
            // The message is stored with the not-shown flag, and the unread count starts
            // incremented. NewMessage2's new-session branch relies on this and does not count the
            // message again.
            ChatCommonMethod.AddMessageToMemory(contact, nickName, "", MessageType.MessageFromOthers,
                 p_imMessageEventArgs.Message, false, p_imMessageEventArgs.endpoints);
            ++contact._UnReadMessageCount;

            return contact;
        }

        private void OnGetStatuCodeNotify(IMMessengerEventArgs statuMessageEventArgs)
        {
            // Forwards the event's endpoints string unchanged to PGGroupsManager.
            PGGroupsManager.SetPGgroupStatusCode(statuMessageEventArgs.endpoints);
        }

        /// <summary>
        /// Reports a send failure in the session found by call ID; an unknown ID is ignored. When
        /// ChatFrm shows that session, error codes 4334 and 4335 each get their own string-table
        /// text. Any other code gets the generic send-error text built from the event message.
        /// Otherwise the session gains an unread count and a tab tip.
        /// </summary>
        private void ErrorMessage2(IMMessengerEventArgs p_imMessageEventArgs)
        {
            ChattingSession contact = ChattingListControlItems.CheckupExistChattingItemById(p_imMessageEventArgs.ID);
            if (contact == null)
                return;
            bool isSaveMemory = false;
            if (ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) != null
                 && ChatFrmManager.GetChatFrmManagerInstance().CheckUpCurrentSessionByCallId(p_imMessageEventArgs.ID))
            {
                if (p_imMessageEventArgs.ErrorCode == 4334)
                    ChatFrmManager.GetChatFrmManagerInstance().AddMessage(StringTable.CommonClass.Warn_Caption,
                        string.Format(StringTable.ErrorCode.Error4334, ""),
                        MessageType.SystemSuggest);
                else if (p_imMessageEventArgs.ErrorCode == 4335)
                    ChatFrmManager.GetChatFrmManagerInstance().AddMessage(StringTable.CommonClass.Warn_Caption,
                        string.Format(StringTable.ErrorCode.Error4335, ""),
                        MessageType.SystemSuggest);
                else
                    ChatFrmManager.GetChatFrmManagerInstance().AddMessage(StringTable.CommonClass.Warn_Caption,
                        string.Format(StringTable.CommonClass.Chat_Send_Error_Msg, p_imMessageEventArgs.Message),
                        MessageType.SystemSuggest);
                isSaveMemory = true;
            }
            else//发送消息不成功
            {
                ++contact._UnReadMessageCount;
                NewMessageTipManager.AddNewMessageToTabControlBySessionId(contact._CallId.ToString());
            }

            // Memory always receives the generic send-error text, even when the window showed the
            // text for 4334 or 4335.
            ChatCommonMethod.AddMessageToMemory(contact,
                StringTable.MessageBox.InfoCaption, "", MessageType.SystemSuggest,
                string.Format(StringTable.CommonClass.Chat_Send_Error_Msg, p_imMessageEventArgs.Message)
                , isSaveMemory,
                StringTable.MessageBox.InfoCaption);
            ChatTabPageManager.MessageNotifyByFetionWav();
        }
    }//end class
}//end namespace
