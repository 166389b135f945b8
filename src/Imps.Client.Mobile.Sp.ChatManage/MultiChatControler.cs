/*
 * Turns multi-party join and leave notices into chat-session updates, on-screen messages and
 * button states, through one shared controller. MuiliPartyNotify2 finds the session by call ID and
 * drops notices whose endpoint is already one of the session's URIs. An endpoints value of "1"
 * goes to AddContactToMultiChat; any other value goes to LogoutMultiChat. Both helpers parse the
 * notice with SplitNotice into URI, nickname and text, and act only when three parts come back. If
 * the chat form is showing this session, the tab caption, portrait and call buttons change;
 * otherwise only the session and its unread count do.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.UI.Utility.History;
using TabControlEx;

namespace Imps.Client.Mobile.Sp.ChatManage
{
	/// <summary>
	/// 这个对象负责实现多方聊天所需要的处理部分
	/// 比如实现显示，通知等的多方聊天特殊的处理
	/// 此对象实现单例模式
	/// </summary>
	public class MultiChatControler
	{
		/// <summary>
		/// Single shared instance, created by the first call to GetMultiChatControlerInstance and
		/// reused afterwards. The private constructor makes that method the only way to get it.
		/// </summary>
		static MultiChatControler _multiChatControler;
		private MultiChatControler()
		{
		}
		/// <summary>
		/// 获取这个对象的实例
		/// </summary>
		/// <returns></returns>
        public static MultiChatControler GetMultiChatControlerInstance()
		{
			if(_multiChatControler == null)
				_multiChatControler = new MultiChatControler();
			return _multiChatControler;
		}

		#region 处理多方消息的方法
		/// <summary>
		/// 处理多方通话时的显示，通知等信息
		/// </summary>
		/// <param name="p_imMessageEventArgs"></param>
		public void MuiliPartyNotify2(IMMessengerEventArgs p_imMessageEventArgs)
		{
			// The event ID is the call ID. Without a matching list item, or a ChattingSession
			// behind it, the notice is ignored.
			ChatListItem item = ChattingListControlItems.CheckupExistChatListControlItemById(p_imMessageEventArgs.ID);
			if(item == null) return;
			ChattingSession sender = item.Contact as ChattingSession;
			if(sender == null) return ;  //没有此Tab页面则直接返回

			//如果是自己发出的通知消息，则不做处理
			if(!CheckupNotify(sender,p_imMessageEventArgs)) return ;

			// Passed to AddMessageToMemory. It stays false in the background branch, so notices
			// for a hidden session are stored without being shown.
			bool _isShowMessageNotify = false;
			//如果聊天消息窗口打开,当前消息是显示页面发出来的消息
			if(ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) != null && ChatFrmManager.GetChatFrmManagerInstance().CheckUpCurrentSessionByCallId(p_imMessageEventArgs.ID))
			{
				_isShowMessageNotify = true;
				// An endpoints value of "1" marks a join; every other value is treated as a
				// participant leaving.
				if(p_imMessageEventArgs.endpoints == "1")							//别人邀请进来
				{
					ChatCommonMethod.AddMessageToMemory(sender,StringTable.MessageBox.InfoCaption,"",MessageType.Notice,GetMultiMessageNotifyInfo(p_imMessageEventArgs),_isShowMessageNotify,StringTable.MessageBox.InfoCaption);
					AddContactToMultiChat(p_imMessageEventArgs,sender,true);
					// Joined sessions send as MMS. The return below skips the shared notice at the
					// end of the method, because this branch has already stored it.
					sender._SendType = SendType.MMS;
					//当前多方通话的成员大于8，把群呼和邀请语音会议隐藏
					if(sender._MessageInstance._IMSendManager.uriList.Count > int.Parse(ToolsUtility._systemConfig.Parameters.max_ivr_participants))
						ChatPageButtonManager.SetInviteVoiceCallButtonStatu(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel,4,false);
					// Direct call (index 3) and voice clip (index 6) are hidden on every join. The
					// invite button (index 4) is hidden only once the member count exceeds
					// max_ivr_participants, which is parsed from config on each call.
					ChatPageButtonManager.SetDirectCallButtonStatu(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel,3,false);							//强制隐藏直接电话
					ChatPageButtonManager.SetVoiceClipButtonStatu(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel,6,false);
					return;
				}
				else																//别人退出会话
				{	
					// The count checks below read the send manager's URI list. The invite button
					// comes back once that count is at or under max_ivr_participants.
					LogoutMultiChat(p_imMessageEventArgs,sender,true);
					if(sender._MessageInstance._IMSendManager.uriList.Count <= int.Parse(ToolsUtility._systemConfig.Parameters.max_ivr_participants))
						ChatPageButtonManager.SetInviteVoiceCallButtonStatu(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel,4,true);
					//如果只剩下一个联系人的时候，需要还原为单方语音留言功能
					if(sender._MessageInstance._IMSendManager.uriList.Count == 2)
					{
						// A count of 2 means the user and one buddy remain. The session goes back
						// to SMS, direct call is re-enabled only when a mobile number is known,
						// and the single-party voice clip option is requested again.
						sender._SendType = SendType.SMS;
						if (sender._MobileNumber != null &&　sender._MobileNumber.Length >0)　
							ChatPageButtonManager.SetDirectCallButtonStatu(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel,3,true);
						sender._MessageInstance._IMSendManager.OptionsVoiceClipUAC();
					}
					
				}
			}
			else
			{
				// Hidden sessions count the notice as unread; no buttons or tab caption change.
				sender._UnReadMessageCount++;
				if(p_imMessageEventArgs.endpoints == "1")		//别人邀请进来,对方视为普通单方聊天会话
				{
					ChatCommonMethod.AddMessageToMemory(sender,StringTable.MessageBox.InfoCaption,"",MessageType.Notice,GetMultiMessageNotifyInfo(p_imMessageEventArgs),_isShowMessageNotify,StringTable.MessageBox.InfoCaption);
					AddContactToMultiChat(p_imMessageEventArgs,sender,false);
					sender._SendType = SendType.MMS;
					return;
				}
				else													//别人退出会话
					LogoutMultiChat(p_imMessageEventArgs,sender,false);

			}

			// Leave notices from both branches reach this line and store the notice text once.
			// Join notices returned earlier, after storing it themselves.
			ChatCommonMethod.AddMessageToMemory(sender,StringTable.MessageBox.InfoCaption,"",MessageType.Notice,GetMultiMessageNotifyInfo(p_imMessageEventArgs),_isShowMessageNotify,StringTable.MessageBox.InfoCaption);			
		}

		#region 查询出昵称
		/// <summary>
		/// Joins the nicknames of every URI in the list except the user's own, skipping null or
		/// empty entries. For example, [own, A, B] gives "nickA,nickB". A null manager, a null list
		/// or an empty list gives an empty string.
		/// </summary>
		public string GetMultiNickName(IMManager senderManager)
		{
			if(senderManager == null || senderManager.uriList == null || senderManager.uriList.Count == 0)
				return string.Empty;
			System.Text.StringBuilder GetMultiNickName = new System.Text.StringBuilder();
			bool First = true;
			foreach(string liString in senderManager.uriList)
			{
				if(liString != null && liString.Length > 0 && AccountsManager._MyUserInfoConfig.userInfo.contact._Uri != liString)
				{
					if(!First)
						GetMultiNickName.Append(",");
					First = false;
					GetMultiNickName.Append(ContactsManager.GetUserNickName(liString));
				}
			}
			return GetMultiNickName.ToString();
		}
		#endregion
		
		#region 别人退出会话的操作


		/// <summary>
		/// 从群通话中移除退出的成员
		/// </summary>
		/// <param name="p_imMessageEventArgs"></param>
		/// <param name="tag"></param>
		/// <param name="isActiveChatFrm"></param>
		private void LogoutMultiChat(IMMessengerEventArgs p_imMessageEventArgs,ChattingSession tag,bool isActiveChatFrm)
		{
			// Only a three-part notice is processed; anything else leaves the session unchanged.
			string message_string = p_imMessageEventArgs.Message;								//通知内容解析,退出会话消息体格式为:sipuri:0:nickname
			string[] attrStrings = SplitNotice(message_string);
			if(attrStrings.Length == 3)					
			{
				// Builds a string such as "A,B," from each URI other than the user's own that
				// resolves to a contact. hasName records that at least one name was added, which
				// guards the later trailing-comma cut against an empty builder.
				System.Text.StringBuilder stringbuilder = new System.Text.StringBuilder(15);		
				bool hasName = false;
				if(tag._MessageInstance != null && tag._MessageInstance._IMSendManager != null && tag._MessageInstance._IMSendManager.uriList != null)
					foreach(string uri in tag._MessageInstance._IMSendManager.uriList)
					{
						if(uri != AccountsManager._MyUserInfoConfig.userInfo.contact._Uri)
						{
							Contact contact = ContactsManager.GetContactByUri(uri);
							if(contact != null)
							{
								stringbuilder.Append(contact.GetNickName);
								stringbuilder.Append(",");
								hasName = true;
							}
						}
					}

				// Only the session's _UriList loses the leaving URI. IsSingleChat reads the send
				// manager's list as it stands.
				bool _deleted_Contact = false;
				if(tag._UriList != null && tag._UriList.Contains(attrStrings[0]))
				{
					tag._UriList.Remove(attrStrings[0]);
					_deleted_Contact = true;
				}
				//判断是否是2方通话，若是则做单方聊天的处理
				if(IsSingleChat(tag._MessageInstance._IMSendManager.uriList))
				{
					//更改会话会话类型为单方聊天
					tag._Uri = GetChatBuddyUri(tag._MessageInstance._IMSendManager.uriList);	
					tag._ChatType = ChatType.SINGLE;
					tag._SendType = SendType.SMS;
				}
				// The caption and notice text go to the form only for the active tab, and only
				// when at least one name was found.
				if(isActiveChatFrm)					//如果是激活窗口,显示在屏幕上
				{
					if(hasName)
					{
						// Removing the last character strips the trailing comma, so "Ann,Bob,"
						// becomes "Ann,Bob".
						ChatFrmManager.GetChatFrmManagerInstance()._ChatTabControl.NickName = stringbuilder.ToString().Remove(stringbuilder.Length - 1, 1);
							TabPageManager.SetMultiPic(ChatFrmManager.GetChatFrmManagerInstance()._ChatTabControl);
						ChatFrmManager.GetChatFrmManagerInstance().AddMessage(StringTable.MessageBox.InfoCaption,attrStrings[2],MessageType.Notice);
					}
				}
				if(hasName)
					tag._NickName = stringbuilder.ToString().Remove(stringbuilder.Length - 1, 1);
				ChattingListControlItems.UpdateItemTextByChattingContact(tag);
				// History is written under the ID that ContactsManagerEx.GetFetionId returns for
				// the leaving URI. It starts at the index ChattingManager reports for that ID and
				// session.
				string sid = ContactsManagerEx.GetFetionId(attrStrings[0], FriendsType.Buddy);
				HistoryManager.GetHistoryManagerInstance().WriteHistoryMessageInfos(tag._MessageInstance._MessageList,sid,GetRecordStartIndex(sid,tag),SaveMessageType.ADD);
			}
		}

		/// <summary>
		/// Delegates to ChattingManager with the same arguments.
		/// </summary>
		private int GetRecordStartIndex(string sid,ChattingSession session)
		{
			return ChattingManager.GetRecordStartIndex(sid,session);
		}

		/// <summary>
		/// 从链表中获取非SipAccount之外的其他联系人的Uri
		/// </summary>
		/// <param name="urilist"></param>
		/// <returns></returns>
		private string GetChatBuddyUri(System.Collections.ArrayList urilist)
		{
			// Returns the first URI that is not the user's own, or an empty string when the list
			// holds only the user or is empty.
			foreach(string item in urilist)
			{
				if(item != AccountsManager._MyUserInfoConfig.userInfo.contact._Uri)
					return item;
			}
			return string.Empty;
		}

		/// <summary>
		/// 判断是否会话的参与者小于3人,是的话,取消此会话,回复到单方会话
		/// </summary>
		/// <param name="uriList"></param>
		/// <returns></returns>
		private bool IsSingleChat(System.Collections.ArrayList uriList)
		{
			// More than two members means multi-party. Exactly two counts as single only if one of
			// them is the user: [own, A] gives true, [A, B] gives false. Zero or one member always
			// counts as single.
			if(uriList.Count > 2)
				return false;
			else if(uriList.Count == 2)
				if(uriList.Contains(AccountsManager._MyUserInfoConfig.userInfo.contact._Uri))
					return true;
				else
					return false;
			else
				return true;
		}
		#endregion

		#region 邀请他人进入会话的操作
		/// <summary>
		/// 检查是否是自己发出的通知信息
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="p_imMessageEventArgs"></param>
		/// <returns></returns>
		private bool CheckupNotify(ChattingSession tag,IMMessengerEventArgs p_imMessageEventArgs)
		{
			//如果消息是当前用户自己发出来的,则直接返回
			if(tag._Uri == p_imMessageEventArgs.endpoints)
				return false;
			else if(tag._UriList != null && tag._UriList.Contains(p_imMessageEventArgs.endpoints))
				return false;
			else
				return true;
		}

		/// <summary>
		/// 向群通话中添加成员
		/// </summary>
		/// <param name="p_imMessageEventArgs"></param>
		/// <param name="tag"></param>
		/// <param name="isActiveChatFrm"></param>
		private void AddContactToMultiChat(IMMessengerEventArgs p_imMessageEventArgs,ChattingSession tag,bool isActiveChatFrm)
		{
			// Read up front so the call to SetChatPageImage at the end uses the same tab control.
			ChatTabControl _currentTab = ChatFrmManager.GetChatFrmManagerInstance()._ChatTabControl;

			string[] attrStrings = SplitNotice(p_imMessageEventArgs.Message);		//这个消息包含昵称跟发消息的人的URI,格式为:SIPURI:昵称:MESSANGE,并且URI不是156格式
			// The three parts are URI, nickname and text. If parsing yields fewer, membership is
			// left alone, but an active tab still gets the multi-party portrait below.
			if(attrStrings.Length == 3)
			{
				RecordHistoryParticipantFlag(tag,attrStrings[0]);//记录邀请者
				// A session without a URI list gets one seeded with its own _Uri. If that stays
				// null, the method returns before the portrait update.
				if(tag._UriList == null)
				{
					SetChattingContactUriList(tag);
					if(tag._UriList == null) return ;
				}
				//如果用户列表中没有被邀请的用户，则添加.
				if(!tag._UriList.Contains(attrStrings[0]))
				{
					//如果是激活窗口,则修改
					if(isActiveChatFrm)
					{
						//修改Tab控件的名称,如果已经划去,就恢复,否则添加名称
						string[] tempNickString = _currentTab.NickName.Split(':');
						System.Text.StringBuilder stringbuilder = new System.Text.StringBuilder();
						// A caption such as "Group:" splits into ["Group", ""] and is rebuilt as
						// "Group:Bob". Any other caption, for example "Group:Ann", gets ",Bob"
						// appended.
						if(tempNickString.Length >= 2)
							if(tempNickString[1] == "")
							{
								stringbuilder.Append(tempNickString[0]);stringbuilder.Append(':');stringbuilder.Append(attrStrings[1]);
								_currentTab.NickName = stringbuilder.ToString();
							}
							else
								_currentTab.NickName += "," + attrStrings[1];
						else
							_currentTab.NickName += "," + attrStrings[1];
						tag._NickName = _currentTab.NickName;
					}
					else
					{
						// Background sessions just append the nickname and are marked multi-party.
						// The active tab is marked by SetChatPageImage instead.
						tag._NickName += "," + attrStrings[1];												//在未激活的会话中添加被邀请的人的昵称
						tag._ChatType = ChatType.MULTI;
					}
					ChattingListControlItems.UpdateItemTextByChattingContact(tag);															//更新会话列表中的显示文字
					tag._UriList.Add(attrStrings[0]);																//添加被邀请人的Uri
				}

				if(isActiveChatFrm)
					ChatFrmManager.GetChatFrmManagerInstance().AddMessage(StringTable.MessageBox.InfoCaption,attrStrings[2],MessageType.Notice);
			}
			// Runs even when the URI was already a member or the notice did not parse, so an
			// active tab always ends up multi-party.
			if(isActiveChatFrm) SetChatPageImage(_currentTab,tag,attrStrings[0]);
		}

		/// <summary>
		/// 拆分通知 uri:昵称:内容（uri 本身含有':'，取最后两个':'）
		/// </summary>
		private static string[] SplitNotice(string notice)
		{
			// Splits at the last two colons because the URI part may itself contain colons. For
			// example, "sip:u@h:Bob:joined" gives "sip:u@h", "Bob" and "joined".
			int b = notice.LastIndexOf(':');
			// Checking b > 0 keeps the second search in range. With only one colon, or a colon at
			// position 0, a stays at -1.
			int a = b > 0 ? notice.LastIndexOf(':', b - 1) : -1;
			// With at most one colon, a plain split returns one or two parts, and callers skip the
			// notice.
			if (a < 0)
				return notice.Split(':');
			return new string[] { notice.Substring(0, a), notice.Substring(a + 1, b - a - 1), notice.Substring(b + 1) };
		}

		/// <summary>
		/// Records, per participant ID, the message index from which that participant takes part.
		/// In a single chat, only the first call adds the buddy, at "0". In a multi-party chat, a
		/// new participant is stored at the current message count (for example "5" after five
		/// messages), and repeat IDs are ignored.
		/// </summary>
		private void RecordHistoryParticipantFlag(ChattingSession session,string uri)
		{
			if(session._ChatType == ChatType.SINGLE)
			{
				if(session._MessageInstance._ReocrdHistoryParticipantFlagColl.Count == 0)
					session._MessageInstance._ReocrdHistoryParticipantFlagColl.Add
						(ContactsManagerEx.GetFetionId(session._Uri, FriendsType.Buddy),"0");
			}
			else
			{
				if(!session._MessageInstance._ReocrdHistoryParticipantFlagColl.Contains
					(ContactsManagerEx.GetFetionId(uri, FriendsType.Buddy)))
					session._MessageInstance._ReocrdHistoryParticipantFlagColl.Add
						(ContactsManagerEx.GetFetionId(uri, FriendsType.Buddy),
						session._MessageInstance._MessageList.Count.ToString());
			}
			return;
		}

		/// <summary>
		/// 从IMMessengerEventArgs中获显示给用户的Message
		/// </summary>
		/// <param name="p_imMessageEventArgs"></param>
		/// <returns></returns>
		private string GetMultiMessageNotifyInfo(IMMessengerEventArgs p_imMessageEventArgs)
		{
			string message_string = p_imMessageEventArgs.Message;
			string[] attrStrings = SplitNotice(message_string);		//这个消息包含昵称跟发消息的人的URI,格式为:SIPURI:昵称:MESSANGE,并且URI不是156格式
			// Only the text part is shown; a notice that does not split into three parts gives an
			// empty string.
			if(attrStrings.Length == 3)
				return attrStrings[2];
			else
				return string.Empty;
		}

		private void SetChattingContactUriList(ChattingSession contact)
		{
			// Leaves _UriList null when the session has an empty URI, which makes
			// AddContactToMultiChat stop.
			if(contact._Uri != string.Empty && contact._Uri.Length > 0)
			{
				ArrayList uriList = new ArrayList();
				uriList.Add(contact._Uri);
				contact._UriList = uriList;
			}
		}

		/// <summary>
		/// 当为多方会话时更改头像
		/// </summary>
		private void SetChatPageImage(ChatTabControl tp,ChattingSession tag,string uri)
		{
			// Marks the session multi-party and asks the chat form to refresh its multi-party
			// portrait.
			tag._ChatType = ChatType.MULTI;
			ChatFrmManager.GetChatFrmManagerInstance().UpdateMultiPortrait();

		}
		#endregion
		#endregion

	}
}
