/*
 * Opens chat sessions from contacts, selections, phone numbers and group entries, and toggles
 * voice recording on the chat page. Each entry point first makes sure the chatting tab page
 * exists. It then looks for an existing chat item, by uri or by mobile number and friend type, and
 * creates a session and adds its node through ChattingManager only when none is found. Finally it
 * opens the chat form or starts the session. One selected uri becomes a one-to-one chat and
 * several become a multi-party session, while the static recording flag is flipped together with
 * the chat menus by RecordVoiceMessage.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Controls.ListBoxEx;
using Imps.Client.Mobile.Controls.OutputPanel;
using Imps.Client.Mobile.Poom;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.AddressList;
using Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using Imps.Client.IMCore;

namespace Imps.Client.Mobile.Sp.Refactoring
{
	/// <summary>
	/// 会话管理器.
	/// </summary>
	public class ChatManager
	{
		/// <summary>
		/// Shared recording state, read through IsRecording and flipped by RecordVoiceMessage;
		/// false means no recording is running.
		/// </summary>
		private static bool _brecord = false;
		/// <summary>
        /// 是否记录或是录制。
		/// </summary>
        public static bool IsRecording
		{
			get
			{
				return _brecord;
			}
			set
			{
				_brecord = value;
			}
		}

		/// <summary>
		/// 多方会话.
		/// </summary>
		/// <param name="sendType"></param>
		/// <param name="mySelectedColl"></param>
		public static void SendMsgByMulti(SendType sendType,ArrayList mySelectedColl)
		{
			// A null or empty selection does nothing.
			if (mySelectedColl == null || mySelectedColl.Count == 0)
				return;

			// A single selection is sent one-to-one: ExternalContact is turned into External
			// first, and the uri string is resolved back to a Contact. Two or more uris go to
			// SendMessageByMulti2 with the default flag as the call id.
			if (mySelectedColl.Count == 1)
			{
				if(sendType==SendType.ExternalContact)
					sendType=SendType.External;
				SendMessage2(ContactsManager.GetContactByUri(mySelectedColl[0].ToString()),sendType);
			}
			else
				SendMessageByMulti2(mySelectedColl,sendType,StringTable.CommonClass.Send_Msg_Default_Flag);
		}

		/// <summary>
		///  根据SID获得发短信的号码.
		/// </summary>
		/// <param name="treeViewTag"></param>
		/// <returns></returns>
		public static string GetSidInSmsChatByContact(Contact treeViewTag)
		{
			string tel = null;
			// Contact and Mcontact use the contact's mobile number when it is non-empty, otherwise
			// the number looked up by uri. Team looks the number up with its friend type, and any
			// other type leaves tel null here.
			if (treeViewTag._friendsType == FriendsType.Contact ||  treeViewTag._friendsType == FriendsType.Mcontact)
			{
				if (treeViewTag.MobileNo != null && treeViewTag.MobileNo != "")
					tel = treeViewTag.MobileNo;
				else
					tel = ContactsManager.GetFemooNumber(treeViewTag._Uri);
			}
			else
			{
				if (treeViewTag._friendsType == FriendsType.Team)
					tel =	ContactsManager.GetFemooNumber(treeViewTag._Uri, treeViewTag._friendsType);
			}
			// A number of at least 11 characters gets the SMS service number put in front.
			// Anything shorter, empty or null is replaced by a second lookup that passes the
			// friend type, and that result is prefixed too. Example: a MobileNo of 11 characters
			// gives the service number plus those 11 characters, while a MobileNo of 8 characters
			// is dropped in favour of the lookup.
			if (tel != "" && tel != null && tel.Length >= 11)
				tel = ToolsUtility._systemConfig.ServiceNo.sms_service_no + tel;
			else
			{
				tel = ContactsManager.GetFemooNumber(treeViewTag._Uri, treeViewTag._friendsType);
				tel = ToolsUtility._systemConfig.ServiceNo.sms_service_no + tel;
			}
			return tel;
		}

		/// <summary>
        /// 根据会话获得要发送短消息的号码。
		/// </summary>
		/// <param name="session"></param>
		/// <returns></returns>
		public static string GetSendSmsNumberByChattingSession(ChattingSession session)
		{
			// Friend types other than Contact, Mcontact and Team return an empty string, and
			// unlike GetSidInSmsChatByContact there is no length threshold. The service prefix is
			// added only when a non-empty number was found.
			string tel = string.Empty;
			if (session._FriendType == FriendsType.Contact || session._FriendType == FriendsType.Mcontact
				||  session._FriendType == FriendsType.Team )
			{
				if (session._MobileNumber !=null && session._MobileNumber.Length>0)
					tel = session._MobileNumber;
				else
					tel = ContactsManager.GetFemooNumber(session._Uri);
			}
			if (tel !=null && tel.Length > 0)
				tel = ToolsUtility._systemConfig.ServiceNo.sms_service_no + tel;
			return tel;
		}

		/// <summary>
		/// Groupware用户联系人固定号码的消息
		/// </summary>
		/// <param name="nodeContactTag"></param>
		public static void  SendMessageWithAddressListUserByTag(Contact nodeContactTag)
		{
			// Without any phone number for this id, the user gets a message box and focus returns
			// to the key handling control; no selection dialog opens.
			if(!PoomLogic.GetPoomLogicInstance().IsHadPhoneNumberById(nodeContactTag._Uri))
			{
				System.Windows.Forms.MessageBox.Show("此手机通讯录联系人没有电话号码，无法发送短信操作");	
				MainFormControlManager.TabPageContainer.tbKeyDeal.Focus();
			}
			else
			{
				HybridDictionary hybridDict;
				// Outlook contacts offer just one number, stored under the SIM phone key; other
				// address list entries offer every number stored for the id.
				if (nodeContactTag._addressListType == AddressListType.OutlookContact )
				{
					hybridDict= new HybridDictionary();
					AddressListContactBase bb = PoomLogic.GetPoomLogicInstance().GetAddressListInfoByNodeContactTag(nodeContactTag);
					hybridDict.Add(frmPhoneSelectText.Combox_Sim_Phone_Number,bb.phoneNumber);
				}
				else //group
				{
					hybridDict	= PoomLogic.GetPoomLogicInstance().GetContactAllPhoneNumberById(nodeContactTag._Uri);
				}
				frmPhoneSelect frmPhoneSelectFoSms = new frmPhoneSelect(hybridDict);
				frmPhoneSelectFoSms.IsSendSms = true;
				ShowFormManager.AddShowedForm(frmPhoneSelectFoSms);
				// On OK, the selected number opens an SMS chat as a PoomUser, keyed by the address
				// list id. On cancel, focus is restored and the method returns. In both branches
				// the form is removed from ShowFormManager only after ShowDialog returns.
				if(System.Windows.Forms.DialogResult.OK == frmPhoneSelectFoSms.ShowDialog())
				{
					string selectedphone = frmPhoneSelectFoSms.SelectedPhone;
					ShowFormManager.CloseShowedForm(frmPhoneSelectFoSms);
					SendMessageWithAddressListUserByPhoneNumber2(selectedphone, nodeContactTag._locationName, FriendsType.PoomUser, nodeContactTag._Uri);
				}
				else
				{
                    ShowFormManager.CloseShowedForm(frmPhoneSelectFoSms);
					MainFormControlManager.TabPageContainer.tbKeyDeal.Focus();
					return;
				}
				MainFormControlManager.TabPageContainer.tbKeyDeal.Focus();
			}
		}

		/// <summary>
		/// 发送非在线模式下的AddressList中的联系人消息.
		/// </summary>
		/// <param name="mobileNumber"></param>
		/// <param name="nickName"></param>
		/// <param name="friendType"></param>
		/// <param name="localAddresslistId"></param>
		public static void  SendMessageWithAddressListUserByPhoneNumber2(string mobileNumber, string nickName, FriendsType friendType,string localAddresslistId)
		{
			//检查当前会话选项卡是否存在。
			CheckUpExistChattingTabPage();
			// Reuses an existing chat item matched on both mobile number and friend type; an item
			// without a Contact counts as missing.
			ChatListItem chattingContact= ChattingListControlItems.CheckupExistChatListControlItemByMobileNo(mobileNumber,friendType);
			if (chattingContact==null || chattingContact.Contact == null)
			{
				// A new node is created with the given nickname. Its friend type is then
				// overwritten and, when a non-empty local address list id is given, its uri is set
				// to that id.
				chattingContact = GetChattingContactAndAddNodeToChattingPageByMobileNo(mobileNumber,nickName);
				if (chattingContact !=null && chattingContact.Contact !=null && chattingContact.Contact is ChattingSession)
				{
					//设置联系人的好友类型.
					(chattingContact.Contact as ChattingSession)._FriendType = friendType;
					if (localAddresslistId != null && localAddresslistId.Length>0)
						(chattingContact.Contact as ChattingSession)._Uri=localAddresslistId;
				}
			}
			// Either the found item or the new one is started; if creation returned null, nothing
			// happens.
			if(chattingContact!=null)
				ChattingManager.StartChattingSession(chattingContact);
		}

		/// <summary>
		/// 获取一个新的会话消息节点.
		/// </summary>
		/// <param name="mobileNumber"></param>
		/// <param name="nickName"></param>
		/// <returns></returns>
		public static ChatListItem GetChattingContactAndAddNodeToChattingPageByMobileNo(string mobileNumber,string nickName)
		{
			// Builds a session for the mobile number, names it and adds the node. Callers set the
			// friend type and uri on the returned item's session afterwards.
			ChattingSession chattingSession = TabPageTagManager.CreateChattingContactByAddressListContact(mobileNumber, false);

			chattingSession._NickName=nickName;
			ChatListItem chatListControlItem = ChattingManager.AddChattingNode(chattingSession);
			return chatListControlItem;
		}

		/// <summary>
		/// 创建多方会话.
		/// </summary>
		/// <param name="mySelectedColl"></param>
		/// <param name="sendType"></param>
		/// <param name="callId"></param>
		public static void SendMessageByMulti2(ArrayList mySelectedColl,SendType sendType,int callId)
		{
			// The tab page must exist before the node is added. A null session from the factory
			// means nothing is added or opened; otherwise the display name is built from the
			// nicknames of every uri in the session's uri list.
			CheckUpExistChattingTabPage();
			ChattingSession mtSession = TabPageTagManager.CreateMultiChatChattingContact(sendType, mySelectedColl,callId);
			if(mtSession!=null)
			{
                mtSession._NickName = ContactsManager.GetNickNamesByUris(mtSession._UriList); //获取多方通话的会话名称拼接
				ChattingManager.AddChattingNode(mtSession);
				ChattingManager.OpenChatFrm(mtSession);
			}
		}

		/// <summary>
		/// 检查会话选项卡是否存在，不存在则插入会话选项卡.
		/// </summary>
		public static void CheckUpExistChattingTabPage()
		{
			// _IsFetionActive is saved before and written back after, so inserting and selecting
			// the tab page cannot leave this flag changed by this call.
			bool saveFetionActive = FetionApiCallBackManager._IsFetionActive;
			if(!ChattingManager.IsExistChattingTabPage())
			{
				// The chatting page goes in at index 0 and is labelled and tagged with the user's
				// own contact. The currently selected page is then selected again and the
				// container redrawn.
				MainFormControlManager.TabPageContainer.TabPages.Insert(MainFormControlManager.GetChattingTabPage,0);
				MainFormControlManager.GetChattingTabPage.TipText=AccountsManager._MyUserInfoConfig.userInfo.contact._nickName;
				MainFormControlManager.GetChattingTabPage.contact = AccountsManager._MyUserInfoConfig.userInfo.contact;
				MainFormControlManager.TabPageContainer.SetSelectTabPage(MainFormControlManager.TabPageContainer.SelectedTabPage);
				MainFormControlManager.TabPageContainer.Invalidate();
			}			
			FetionApiCallBackManager._IsFetionActive = saveFetionActive;
		}

		/// <summary>
		/// 发送消息1对1.
		/// </summary>
		/// <param name="treeViewTag"></param>
		/// <param name="sendType"> SingleChat or SMS. </param>
		public static void SendMessage2(Contact treeViewTag, SendType sendType)
		{
			// OnlineMulti skips the lookup by uri, so it always creates a new node; other send
			// types reuse an existing session for the uri.
			CheckUpExistChattingTabPage();
			ChattingSession chattingContact = null;
			if (sendType != SendType.OnlineMulti)
				chattingContact = ChattingListControlItems.CheckupExistChattingItemByUri(treeViewTag._Uri);
			// New sessions for EnterpriseGroupDepartment take the PG group path and all others
			// take the contact path. For a reused session, the matching list item's unread count
			// is reset to 0.
			if(chattingContact==null)
			{
				if(sendType == SendType.EnterpriseGroupDepartment)
					chattingContact = AddNodeToChattingPageByPGGroup(treeViewTag,sendType);
				else
					chattingContact = AddNodeToChattingPageByContact(treeViewTag,sendType);
			}
			else
			{
				ChatListItem chatItem = ChattingListControlItems.CheckupExistChatListControlItemByUri(treeViewTag._Uri);
				if (chatItem != null)
					ChattingListControlItems.UpdateListControlItemByUnreadCount(0,chatItem);
			}
			// The session's new-message tip is removed before the chat form opens.
			if (chattingContact != null)
			{
				NewMessageTipManager.DeleteTAbControlsNewMessagesTip(chattingContact);
				ChattingManager.OpenChatFrm(chattingContact);
			}
		}

		/// <summary>
		/// 按Uri发送消息1对1.
		/// </summary>
		/// <param name="uri"></param>
		public static void SendMessage2(string uri)
		{
			// Unknown uris are ignored; known ones open a plain Chat session.
			Contact c = ContactsManager.GetContactByUri(uri);
			if (c != null)
				SendMessage2(c, SendType.Chat);
		}

		/// <summary>
		/// 用本机短信给号码发消息(打开短信会话).
		/// </summary>
		public static void SendMessageByLocalSms(string number, string name)
		{
			SendMessageByLocalSms(number, name, null);
		}

		/// <summary>
		/// 用本机短信给号码发消息, text放入输入框待发送(转发短信).
		/// </summary>
		public static void SendMessageByLocalSms(string number, string name, string text)
		{
			// A null or empty number does nothing.
			if (number == null || number.Length == 0)
				return;
			CheckUpExistChattingTabPage();
			// Existing local SMS chats are matched by number with the PoomUser type. A new node
			// uses the number as its name when name is null or empty, and is then marked PoomUser.
			ChatListItem chattingContact = ChattingListControlItems.CheckupExistChatListControlItemByMobileNo(number, FriendsType.PoomUser);
			if (chattingContact == null || chattingContact.Contact == null)
			{
				chattingContact = GetChattingContactAndAddNodeToChattingPageByMobileNo(number, (name == null || name.Length == 0) ? number : name);
				if (chattingContact != null && chattingContact.Contact is ChattingSession)
					(chattingContact.Contact as ChattingSession)._FriendType = FriendsType.PoomUser;
			}
			// Returns without starting anything if no session item could be obtained.
			if (chattingContact == null || !(chattingContact.Contact is ChattingSession))
				return;
			// Only a non-null text replaces the pending input, so the two-argument overload keeps
			// whatever was already typed.
			if (text != null)
				(chattingContact.Contact as ChattingSession)._InputtingMessage = text;
			ChattingManager.StartChattingSession(chattingContact);
		}

		/// <summary>
		/// singleChat or smsChat.
		/// </summary>
        /// <param name="treeViewTag"></param>
		/// <param name="sendType"> singleChat or smsChat </param>
		/// <returns></returns>
		public static ChattingSession AddNodeToChattingPageByContact(Contact treeViewTag,SendType sendType)
		{
			ChattingSession chattingSession = null;
			// When online, the session is created for the requested send type with the default
			// flag. In any other login state an SMS-model session is built with SendType.Sms
			// regardless of sendType, using the service-prefixed number from
			// GetSidInSmsChatByContact.
			if (Common._loginStatu == LoginModel.Online)
			{
				chattingSession = TabPageTagManager.CreateSingleChattingContactByOnline(treeViewTag._Uri,treeViewTag._friendsType,sendType,StringTable.CommonClass.Send_Msg_Default_Flag,treeViewTag.MobileNo);
			}
			else
			{
				chattingSession = TabPageTagManager.CreateSingleChattingContactBySmsModel(treeViewTag._friendsType,SendType.Sms,
					GetSidInSmsChatByContact(treeViewTag),treeViewTag._Uri,treeViewTag.MobileNo);
			}
			// EnterpriseGroupDepartment sessions become PGGroup chats named after the group, and
			// others take the contact's nickname. SendMessage2 never reaches this branch, because
			// it routes that send type to AddNodeToChattingPageByPGGroup.
			if (sendType == SendType.EnterpriseGroupDepartment)
			{
				chattingSession._ChatType = ChatType.PGGroup;
				chattingSession._NickName =	PGGroupManager._PGGroup.GetPGGroupNickName(treeViewTag._Uri);
			}
			else
				chattingSession._NickName = ContactsManager.GetUserNickName(treeViewTag._Uri);
			ChattingManager.AddChattingNode(chattingSession);
			return chattingSession;
		}

		/// <summary>
		/// 增加PGGroup node.
		/// </summary>
		/// <param name="treeViewTag"></param>
		/// <param name="sendType"></param>
		/// <returns></returns>
		public static ChattingSession AddNodeToChattingPageByPGGroup(Contact treeViewTag,SendType sendType)
		{
			ChattingSession chattingSession = null;
			if (Common._loginStatu == LoginModel.Online)
			{
				// When online, an existing PG group session for the uri is reused; otherwise a new
				// one is created and given the send type. A missing nickname is then filled from
				// the contact. In any other login state an empty session is added.
				if (!PGGroupChatSessionManager.CheckPGGroupSession(treeViewTag._Uri))
				{
					chattingSession = TabPageTagManager.CreatePGGroupChattingSession(treeViewTag._Uri, StringTable.CommonClass.Send_Msg_Default_Flag);
					chattingSession._SendType = sendType;
				}
				else
					chattingSession = PGGroupChatSessionManager.GetPGGroupSession(treeViewTag._Uri, true);
				if (chattingSession._NickName == null && treeViewTag.GetNickName != null)
					chattingSession._NickName = treeViewTag.GetNickName; 
			}
			else
				chattingSession = new ChattingSession();
			ChattingManager.AddChattingNode(chattingSession);
			return chattingSession;
		}

		/// <summary>
		/// 录制语音内容.
		/// </summary>
		/// <param name="op">listControl类型的op.</param>
		public static void RecordVoiceMessage(OutputPanel op)
		{
			// A press while recording stops it and restores the right menu, the send item and the
			// invite button. A press while idle starts recording, shows a system hint in the
			// output panel and switches those menus over. The flag is set right after each panel
			// call, so it follows the panel's state.
			if (_brecord)
			{
				op.StopRecord(false);
				_brecord = false; 
                MainFormControlManager.SetChatMenuRightBaseMenuItem(true);
                ChatCommonMethod.SetSendMessageMenuItemProperty(MenuItemsControlManager.ChatSend, 310);
                ChatPageButtonManager.CheckupInviteAddBuddyMultiChat(op
					, ChatFrmManager.GetChatFrmManagerInstance()._chattingContact
					, 5);
			}
			else
			{
				op.StartRecord();
				_brecord = true;
                op.AddMessage(StringTable.MessageBox.InfoCaption, "录制语音消息中，按录音图标或“发送”菜单发送语音消息，按“取消”菜单取消语音消息。", String.Empty, MessageType.SystemMessage);
                MainFormControlManager.SetChatMenuRightBaseMenuItem(false);
                ChatCommonMethod.SetSendMessageMenuItemProperty(MenuItemsControlManager.ChatSend, 312);
                ChatPageButtonManager.SetInviteAddBuddyToMultiChatButton(op, 5, false);
			}
		}
	}
}
