/*
 * Builds the ChattingSession tags that describe a chat: single, multi, PG group, SMS-model and
 * address-book sessions. Each factory first fills a bare session (chat type, friend type, send
 * type, URI, default call ID) and then usually attaches a MessageBase whose _IMSendManager comes
 * from the messenger by URI, or from Messenger.MessengerList by an existing call ID. The session's
 * _CallId is read back from that manager's ID. Send_Msg_Default_Flag serves both as the fallback
 * value and as the input meaning "no existing call".
 */
using System;
using TabControlEx;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Sp.ChatManage;
using System.Collections;
using Imps.Client.IMCore.SmsMessaging;

namespace Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor
{
	public class TabPageTagManager
	{
		public TabPageTagManager()
		{
		}
		#region 创建TabPageTag的方法
		public static TabPageTag CreateTabPageTag(TabPageType tabPageType)
		{
			TabPageTag t = new TabPageTag();
			t._tabpageTypes = tabPageType;
			return t;
		}

		#region 创建聊天窗口
		public static ChattingSession CreateMultiChatChattingContact(SendType sendType, ArrayList multiChatUriColl, int callId)
		{
			// A call ID other than the default flag means joining an existing call. In that case
			// the manager, the call ID and the URI list all come from that call, overriding the
			// multiChatUriColl set by CreateMultiTag.
			ChattingSession tag = CreateMultiTag(multiChatUriColl, sendType);
			//多方通话/多功能通话 采用callId方式获得数据
			if (callId != StringTable.CommonClass.Send_Msg_Default_Flag)
			{
				tag._MessageInstance = CreateChattingContactMessageInstanceByCallId(callId);
				tag._CallId = GetCallIdByIMMessager(tag._MessageInstance._IMSendManager);
				tag._UriList = tag._MessageInstance._IMSendManager.uriList;
			}
			//通过在多功能联系人窗口中选择设置的联系人列表获得URI信息
			else
			{
				// With no existing call, a null or empty URI list returns null, so callers must
				// handle a null session.
				if (multiChatUriColl == null || multiChatUriColl.Count == 0)
				{
					return null;
				}
				tag._UriList = multiChatUriColl;
				// ArrayList.ToArray(typeof(string)) throws InvalidCastException if any element is
				// not a string.
				string[] uris = multiChatUriColl.ToArray(typeof (string)) as string[];
				tag._MessageInstance = CreateMultiChatChattingConatctMessageInstanceByUris(uris, sendType);
				tag._CallId = GetCallIdByIMMessager(tag._MessageInstance._IMSendManager);
				// Sms and GroupSms only flag the session. IVR sets up an IVR session and stores an
				// invite notice naming the invitees. Every other send type invites through the new
				// manager.
				if (sendType == SendType.Sms || sendType == SendType.GroupSms)
					tag._IsSendSms = true;
				else if(sendType ==SendType.IVR)//IVR语音转发器
				{
					IVRManager.GetIVRSession(uris, tag);
					//URI-呢称对照：
					string displayText = ContactsManager.GetNickNamesByUris(multiChatUriColl);
					string msg = string.Format(StringTable.CommonClass.IVR_Invite_OutPutPanel_Text, displayText);
					ChatCommonMethod.AddMessageToMemory(tag, StringTable.MessageBox.InfoCaption, "", MessageType.SystemTip, msg, true, StringTable.MessageBox.InfoCaption);
				}
				else 
					tag._MessageInstance._IMSendManager.InviteIM();
			}
			return tag;
		}

		/// <summary>
		/// 通过 触犯Sms窗口的事件创建聊天窗口
		/// </summary>
		public static ChattingSession CreateSingleChattingContactBySmsModel(FriendsType friendType, SendType sendType, string keySid, string uri, string mobileNo)
		{
			// No IM manager is looked up on this path: the session gets an empty MessageBase, and
			// keySid is stored as its SMS number.
			ChattingSession chattingContact = CreateCurrentTag(uri, friendType, sendType);
			chattingContact._MessageInstance = new MessageBase();
			chattingContact._IsSmsModelOpenSession = true;
			chattingContact._SmsNumber = keySid;
			chattingContact._MobileNumber = mobileNo;
			return chattingContact;
		}
		/// <summary>
		/// 通过联系人信息 聊天窗口
		/// </summary>
		public static ChattingSession CreateSingleChattingContactByOnline(string uri, FriendsType friendtype, SendType sendType, int callId, string mobileNumber)
		{
			// The manager is attached first, then the mobile number is filled from the argument
			// or, if that is blank, from the contact list.
			ChattingSession chattingContact = CreateCurrentTag(uri, friendtype, sendType);
			CreateIMSendMessagerInstance(chattingContact, callId);
			CheckUpMobileNo(chattingContact, mobileNumber, uri);			
			return chattingContact;
		}

		public static ChattingSession CreatePGGroupChattingSession(string uri, int callID)
		{
			// PG group sessions are always created as Stranger with PGGroupSend, and they then
			// take the same manager setup as online single chats.
			ChattingSession chattingContact = CreatePGGroupTag(uri, FriendsType.Stranger, SendType.PGGroupSend);
			CreateIMSendMessagerInstance(chattingContact, callID);
			return chattingContact;
		}

		private static ChattingSession CreatePGGroupTag(string uri, FriendsType friendtype, SendType sendType)
		{
			ChattingSession ct = new ChattingSession();
			ct._ChatType		 = ChatType.PGGroup;
			ct._FriendType       = friendtype;
			ct._SendType         = sendType;
			if (sendType == SendType.Bye || sendType == SendType.Sms)
				ct._IsSendSms = true;
			ct._Uri              = uri;
			ct._CallId           = StringTable.CommonClass.Send_Msg_Default_Flag;
			return ct;
		}
		#region 联系人复制粘贴
		/// <summary>
		/// 创建一个联系人的聊天窗口:
		/// </summary>
		public static ChattingSession CreateChattingContactByAddressListContact(string mobileNo, bool isFetionBuddy)
		{
			// Defaults to an address-book contact with AddressList sending. A FetionBuddy becomes
			// SmsModel in SMS login mode and Online otherwise.
			FriendsType friendType = FriendsType.AddressBookContact;
			SendType sendType = SendType.AddressList;
			if(isFetionBuddy)
			{
				friendType = FriendsType.FetionBuddy;

				//手机飞信版中就会是服务器的断线状态了：
				if (Common._loginStatu == LoginModel.Sms)
					sendType = SendType.SmsModel;
				else if(friendType == FriendsType.FetionBuddy)
					sendType = SendType.Online;
				else
					sendType = SendType.Bye;
			}

			ChattingSession ct = CreateCurrentTag(mobileNo, friendType, sendType);
			// mobileNo is used both as the session URI and as _MobileNumber. A FetionBuddy gets
			// SingleChat and any other contact gets BuddyChat.
			if(friendType == FriendsType.FetionBuddy)
				ct._ChatType = ChatType.SingleChat;
			else
				ct._ChatType = ChatType.BuddyChat;
			ct._MobileNumber = mobileNo;
			ct._MessageInstance = new MessageBase();
			return ct;
		}
		#endregion

		private static void CheckUpMobileNo(ChattingSession tag , string mobileNo , string uri )
		{
			// A non-empty explicit number wins. Otherwise the number is copied from the contact
			// found by URI, and it stays unset if no contact is found.
			if (mobileNo != "" && mobileNo != null)
				tag._MobileNumber = mobileNo;
			else
			{
				Contact c = ContactsManager.GetContactByUri(uri);
				if (c != null)
					tag._MobileNumber = c.MobileNo;
			}
		}

		private static ChattingSession CreateCurrentTag(string uri, FriendsType friendtype, SendType sendType)
		{
			ChattingSession ct = new ChattingSession();
			ct._ChatType		 = ChatType.SingleChat;
			ct._FriendType       = friendtype;
			ct._SendType         = sendType;
			// The Bye and Sms send types mark the session as SMS. The call ID stays at the default
			// flag until a manager is attached.
			if (sendType == SendType.Bye || sendType == SendType.Sms)
				ct._IsSendSms = true;
			ct._Uri              = uri;
			ct._CallId           = StringTable.CommonClass.Send_Msg_Default_Flag;
			return ct;
		}

		private static ChattingSession CreateMultiTag(ArrayList uriColl, SendType sendType)
		{
			ChattingSession ct = new ChattingSession();
			ct._UriList			 = uriColl;
			ct._SendType         =sendType;
			ct._ChatType		 = ChatType.MultiChat;
			ct._FriendType       = FriendsType.FetionBuddy;//不存在多个短信好友一起会话。所以不做其他判断
			return ct;
		}

		private static void CreateIMSendMessagerInstance(ChattingSession tag, int callId)
		{
			// With no existing call, Bye sessions take the SMS path, which may split the URI.
			// Other send types get a manager by URI, and IVR also sets up an IVR session and
			// stores an invite notice. With an existing call, the manager is looked up by that ID.
			if (callId == StringTable.CommonClass.Send_Msg_Default_Flag)
			{
				if (tag._SendType == SendType.Bye)
					GetSmsImManagerByChattingContact(tag);
				else
				{
					tag._MessageInstance = CreateChattingContactMessageInstanceByUri(tag._Uri);
					tag._CallId = GetCallIdByIMMessager(tag._MessageInstance._IMSendManager);
					if (tag._SendType == SendType.IVR)//IVR语音转发器
					{
						string[] uris = { tag._Uri };
						IVRManager.GetIVRSession(uris, tag);
						string displayText = string.Format(StringTable.CommonClass.IVR_Invite_OutPutPanel_Text, ContactsManager.GetUserNickName(tag._Uri));
						ChatCommonMethod.AddMessageToMemory(tag, StringTable.MessageBox.InfoCaption, "", MessageType.SystemTip, displayText, true,tag._Uri);
					}
				}
			}
			else
			{
				tag._MessageInstance = CreateChattingContactMessageInstanceByCallId(callId);
				tag._CallId = GetCallIdByIMMessager(tag._MessageInstance._IMSendManager);
			}
		}

		public static MessageBase CreateMultiChatChattingConatctMessageInstanceByUris(string[] uris, SendType sendtype)
		{
			MessageBase messageInstance = new MessageBase();
			messageInstance._IMSendManager = Common.GetMessagerInstance().GetIMManager(uris);
			return messageInstance;
		}

		/// <summary>
		/// 根据Uri拿到Messager
		/// </summary>
		public static MessageBase CreateChattingContactMessageInstanceByUri(string uri)
		{
			MessageBase messageInstance = new MessageBase();
			messageInstance._IMSendManager = Common.GetMessagerInstance().GetIMManager(uri);
			return messageInstance;
		}

		/// <summary>
		/// 根据回话ID 创建会话
		/// </summary>
		private static MessageBase CreateChattingContactMessageInstanceByCallId(int callId)
		{
			IMManager IMManager = GetIMMessagerById(callId);
			MessageBase messageInstance = new MessageBase();
			messageInstance._IMSendManager = IMManager;
			return messageInstance;
		}

		private static void GetSmsImManagerByChattingContact(ChattingSession tag)
		{
			if (tag._Uri == null || tag._Uri == "")
				return;
			// A URI containing '*' is split. For example, "123*abc" sets _SmsNumber to "123" and
			// _Uri to "abc", and any parts after the second are ignored. If the second part is
			// empty, no manager is attached. A URI without '*' is used whole.
			string[] re = tag._Uri.Split('*');
			if (re.Length >= 2)
			{
				tag._SmsNumber = re[0];
				tag._Uri = re[1];
				if (tag._Uri != null && tag._Uri != "")
				{
					tag._MessageInstance = CreateChattingContactMessageInstanceByUri(tag._Uri);
					tag._CallId = GetCallIdByIMMessager(tag._MessageInstance._IMSendManager);
				}
			}
			else
			{
				tag._MessageInstance = CreateChattingContactMessageInstanceByUri(tag._Uri);
				tag._CallId = GetCallIdByIMMessager(tag._MessageInstance._IMSendManager);
			}
		}
		#region 传入IMManager返回会话ID
		public static int GetCallIdByIMMessager(IMManager sendMessager)
		{
			int result;
			// A null manager, or an ID that Convert.ToInt32 cannot convert, gives the default flag
			// instead of throwing.
			if (sendMessager != null)
			{
				try
				{result = Convert.ToInt32(sendMessager.ID);}
				catch
				{
					result = StringTable.CommonClass.Send_Msg_Default_Flag;
				}
			}
			else
				result = StringTable.CommonClass.Send_Msg_Default_Flag;
			return result;
		}
		#endregion


		/// <summary>
		/// 根据会话ID返回IMManager的方法
		/// </summary>
		public static IMManager GetIMMessagerById(int callId)
		{
			// The lookup runs under the list's SyncRoot and uses the call ID's decimal string as
			// the key. A value that is not an IMManager yields null.
			lock(Messenger.MessengerList.SyncRoot)
			{
				return Messenger.MessengerList[callId.ToString()] as IMManager;
			}
		}
		#endregion
		#endregion
	}
}
