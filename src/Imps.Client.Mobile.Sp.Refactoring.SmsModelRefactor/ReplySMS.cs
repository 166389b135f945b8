/*
 * Handles one incoming SMS notification from start to finish. SmsInfoUpdateUI splits the payload
 * into sender number, name and body, then maps the sender to a Fetion identity with
 * GetFetionSidBySmsNumber. It looks for an existing chat list entry with
 * CheckupChatListControlItem. If there is no entry, it builds a new ChattingSession holding one
 * unread message through GetSmsChattngContactBySmsNumber, GetMessageBase and GetMessageItemBase.
 * Otherwise it puts the text into the open chat window or raises a new-message tip. It then
 * updates the Today screen, the fast-input manager and the shell notification counter, and plays
 * the notification sound.
 */
using System;
using System.Collections;

using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor;
using Imps.Client.Mobile.Sp.Refactoring.NetCallBackRefactor;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.Chatting;

using Imps.Client.IMCore;

namespace Imps.Client.Mobile.Sp.Refactoring.SmsModelRefactor
{	
	/// <summary>
	/// Summary description for NewSmsHandler.
	/// </summary>
	public class NewSmsHandler
	{
		public NewSmsHandler()
		{
		}


		#region UpdateUI In C#

		
		#region common event of class

        public static void SmsInfoUpdateUI(object sender, EventArgs e)
        {
            // A null event, or one that is not an SmsInfoArgsEx, is ignored.
            if (e == null)
                return;

            SmsInfoArgsEx args = e as SmsInfoArgsEx;
            if (args == null)
                return;

            string smsInfo = args.SmsInfo;
            // The payload fields are separated by NUL characters: field 0 is the sender number,
            // field 1 an optional display name and field 2 the body. For example, 123, N and hi
            // joined by NUL give three fields. A payload with fewer than three fields is dropped.
            String[] smsInfoColl = smsInfo.Split('\0');
            if (smsInfoColl.Length < 3)
                return;
            // sid ends up holding the display name. The out parameter of
            // CheckupChatListControlItem below fills it and replaces the value set in the
            // service-number branch.
            string uri = string.Empty;
            string nickName = string.Empty;
            string sid = string.Empty;
            bool isFetionBuddy = false;
            FriendsType friendType = FriendsType.Mobile;
            // An exact match with the SMS service number treats the sender as a virtual mobile
            // contact named by that number. The Fetion lookup is skipped, so uri stays empty.
            if (smsInfoColl[0] == ToolsUtility._systemConfig.ServiceNo.sms_service_no)//是短信服务
            {
                nickName = sid = smsInfoColl[0];
                friendType = FriendsType.VMobile;
            }
            else//普通短信
            {
                // nickName here receives the number returned by the contact lookup. A non-empty
                // uri marks the sender as a Fetion buddy.
                nickName = GetFetionSidBySmsNumber(smsInfoColl[0], out uri);
                if (uri != null && uri.Length > 0) isFetionBuddy = true;
                // The group service prefix is checked first, then the SMS service prefix. A sender
                // that matches neither stays FriendsType.Mobile.
                if (smsInfoColl[0] != null && smsInfoColl[0].StartsWith(ToolsUtility._systemConfig.ServiceNo.PGGroup_Service_No))
                    friendType = FriendsType.VMobile;
                else if (smsInfoColl[0] != null && smsInfoColl[0].StartsWith(ToolsUtility._systemConfig.ServiceNo.sms_service_no))
                    friendType = FriendsType.SMS;
            }
            //如果聊天面板被移出则移回。
            ChatManager.CheckUpExistChattingTabPage();
            // The arguments cross over: nickName goes in as the lookup key, and the resolved
            // display name comes back out in sid.
            Imps.Client.Mobile.Controls.ListControl.ChatListItem item = CheckupChatListControlItem(smsInfoColl, nickName, uri, out sid, friendType); //暂时先暴搜查出聊天框联系人中是否已经有这个短信联系人，如果有的话就用现成的

            string msg = smsInfoColl[2];
            // When the body starts with the display name, every occurrence of that name followed
            // by a colon is removed. With sid X, the body X:hi becomes hi.
            if (sid != null && sid.Length > 0 && smsInfoColl[2] != null && smsInfoColl[2].Length > 0 && smsInfoColl[2].StartsWith(sid))
                msg = smsInfoColl[2].Replace(sid + ":", "");

            ChattingSession chattingSession = null;
            bool IsChatting = false;
            // With no existing chat entry, a new session is created, registered with
            // ChattingManager and flagged on the tab control by sender number. The unread count
            // reaches the chat window only if that form is currently shown.
            if (item == null || item.Contact == null)
            {
                //没找到
	   
                chattingSession = GetSmsChattngContactBySmsNumber(smsInfoColl[0], nickName, sid, msg, isFetionBuddy); //创建一个普通短信聊天会话
                chattingSession._Uri = uri;
               
                ChattingManager.AddChattingNode(chattingSession);
                NewMessageTipManager.AddNewMessageToTabControlBySessionId(smsInfoColl[0]);
                if(ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString())!= null)
                    ChatFrmManager.GetChatFrmManagerInstance().AddUnReadMessage( msg);
            }
            else
            {
           
                // With an existing entry, the text goes straight into the window only if the
                // window is showing this sender's session, matched by number or by Fetion uri;
                // otherwise a tip is raised. IsChatting records which path was taken and is passed
                // to AddMessageToMemory.
                chattingSession = item.Contact as ChattingSession;
                //没开聊天窗
                if (ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) == null)
                {
                    InstantMessagingHandler.NewMessageTip(chattingSession, item, SearchChatPageType.NONE);
                }
                else//有聊天窗口 
                    if ((ChatFrmManager.GetChatFrmManagerInstance().CheckUpCurrentSessionBySmsNumber(smsInfoColl[0])) || (uri != null && uri.Length > 0 && ChatFrmManager.GetChatFrmManagerInstance().CheckUpCurrentSessionByUri(uri)))
                    {
                        ChatFrmManager.GetChatFrmManagerInstance().AddMessage(sid, msg, MessageType.Message);
                        IsChatting = true;
                    }
                    else
                    {
                        InstantMessagingHandler.NewMessageTip(chattingSession, item, SearchChatPageType.NONE);
                        ChatFrmManager.GetChatFrmManagerInstance().AddUnReadMessage(msg);
                    }
                ChatCommonMethod.AddMessageToMemory(chattingSession, sid, " ", MessageType.Message, msg, IsChatting, uri);//放到短消息对象中

            }

            #region 今天添加最近联系人 以及送到今天显示(AlertWindow)
            // The unread text is built and a chat-message refresh is requested only when
            // forwarding to the Today screen is enabled.
            if (FetionApiCallBackManager.IsSendMessageToToday == true)
            {
                String sNewMsg = TodayUnReadMessageManager.GetUnReadMessage(
                    smsInfoColl[0], TodayUnReadMessageManager.GetChatIcoType(chattingSession), sid, msg);
                FetionApiCallBackManager.GetTodayManagerInstance().UpdateMsgToToday(Api.Today.TodayApi.enumUpdateReason.ChatMessage);
            }
            #endregion
            #region 声音输入法语音提示
            FastInputManager.LastMessage(msg);//有新消息通知
            #endregion
            #region 窗口激活 和弹出最前是类似的功能，
            // While the client is inactive, the first message raises a single notification with
            // HTML-escaped text and sets the counter to one. Each later message pre-increments the
            // counter and shows a combined notification, so a third message calls SetMultiNotify
            // with 3.
            if (FetionApiCallBackManager._IsFetionActive != true)
            {
                if (FetionApiCallBackManager.GetTodayManagerInstance()._NotifyCount <= 0)
                {
                    String sEscapedMsgContent = Api.shnotify.shnotify_regex.ConvertToHtml(msg);
                    Api.shnotify.ShNotifyApi.SetSingleNotify(smsInfoColl[0], sid, sEscapedMsgContent, smsInfoColl[0], string.Empty);
                    FetionApiCallBackManager.GetTodayManagerInstance()._NotifyCount++;
                }
                else
                {
                    Api.shnotify.ShNotifyApi.SetMultiNotify(++FetionApiCallBackManager.GetTodayManagerInstance()._NotifyCount);
                }
            }
            #endregion
            ChatTabPageManager.MessageNotifyByFetionWav();
        }

        /// <summary>
        /// Builds a session from the lookup number in mobileNumber and keeps the raw sender number
        /// for later matching. It seeds the session with a single message, so the unread count
        /// starts at one. The caller passes the resolved display name as nickName.
        /// </summary>
        private static ChattingSession GetSmsChattngContactBySmsNumber(string senderNumber, string mobileNumber, string nickName, string msg, bool isFetionBuddy)
        {
            ChattingSession chattingSession = TabPageTagManager.CreateChattingContactByAddressListContact(mobileNumber, isFetionBuddy);
            chattingSession._NickName = nickName;
            chattingSession._SmsNumber = senderNumber;
            ArrayList msgList = new ArrayList();
            msgList.Add(GetMessageItemBase(nickName, msg));
            chattingSession._MessageInstance = GetMessageBase(msgList);
            chattingSession._UnReadMessageCount = 1;
            return chattingSession;
        }
		#endregion common event of class

        /// <summary>
        /// Stores the given list by reference, so the session and this MessageBase share the same
        /// ArrayList.
        /// </summary>
        static MessageBase GetMessageBase(ArrayList messageList)
        {
            MessageBase messageBase = new MessageBase();
            messageBase._MessageList = messageList;
            return messageBase;
        }
        /// <summary>
        /// Stamps the item with the current local time and an empty recipient name. The type is
        /// always a plain message.
        /// </summary>
        public static MessageItemBase GetMessageItemBase(string nickName, string msg)
        {
            MessageItemBase messageItemBase = new MessageItemBase();
            messageItemBase._FromNickName = nickName;
            messageItemBase._MessageContent = msg;
            messageItemBase._MessageType = MessageType.Message;
            messageItemBase._Time = DateTime.Now;
            messageItemBase._ToNickName = "";
            return messageItemBase;
        }
		#region 获得短信接收者联系人姓名
        /// <summary>
        /// Without a uri, the entry is searched by mobile number and friend type, and the name
        /// comes from the SMS payload. With a uri, it is searched by uri and the name comes from
        /// the contact list. The out name is assigned on both paths.
        /// </summary>
        private static ChatListItem CheckupChatListControlItem(
            String[] smsInfoColl, string sid, string uri, out string nickName, FriendsType friendType)
        {
            nickName = string.Empty;
            ChatListItem item = null;
            if (uri == null || uri == "")
            {
                nickName = GetNickNameByNotFetionBuddy(smsInfoColl, sid);
                item = ChattingListControlItems.CheckupExistChatListControlItemByMobileNo(sid, friendType);
            }
            else
            {
                nickName = ContactsManager.GetUserNickName(uri);
                item = ChattingListControlItems.CheckupExistChatListControlItemByUri(uri);
            }
            return item;
        }

        /// <summary>
        /// An empty or null name field falls back to the number passed in.
        /// </summary>
        private static string GetNickNameByNotFetionBuddy(String[] smsInfoColl, string sid)
        {
            if (smsInfoColl[1] == "" || smsInfoColl[1] == null)
                return sid;
            else
                return smsInfoColl[1];
        }

        #endregion 获得短信接收者联系人姓名
        
        #region 获得Uri

        /// <summary>
        /// Maps the SMS number to a Fetion number through the contact list. If that is the user's
        /// own Fetion number or mobile number, the uri is the user's own; otherwise the uri is
        /// looked up by the Fetion number. The Fetion number is returned even when no uri is found.
        /// </summary>
        static string GetFetionSidBySmsNumber(string smsNumber, out string uri)
        {

            string sFemooNo = ContactsManager.GetFemooBySms(smsNumber);
          
            if (sFemooNo == AccountsManager._MyUserInfoConfig.userInfo.contact._Sid ||
                  sFemooNo == AccountsManager._MyUserInfoConfig.userInfo.contact.MobileNo)
                uri = AccountsManager._MyUserInfoConfig.userInfo.contact._Uri;
            else
                uri = ContactsManager.GetUriBySid(sFemooNo);
            return sFemooNo;
        }

        #endregion 获得Uri

		#endregion UpdateUI In C#
	}
}
