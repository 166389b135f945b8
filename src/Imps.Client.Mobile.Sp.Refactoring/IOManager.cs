/*
 * Runs user actions that go through dialogs and server requests. Each dialog is registered with
 * ShowFormManager before ShowDialog, removed after it returns, and then disposed. Blacklist and
 * presence requests go through the shared contacts or accounts manager, and the string of each
 * returned value is added to the send-operator list with an operation name. MultiOperator turns a
 * multi-select dialog result into a send type and hands it to ChatManager.SendMsgByMulti. Logout
 * asks for confirmation when told to and then tears down sessions, connection and memory in a
 * fixed order, while FastInputManager keeps a short list of recent messages.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.IMCore;

namespace Imps.Client.Mobile.Sp.Refactoring
{
	/// <summary>
	/// 通用逻辑管理.
	/// </summary>
	public class CommonLogicLayerMethod
	{
		/// <summary>
		/// 关闭form并将焦点设置到按键处理控件.
		/// </summary>
		/// <param name="frm"></param>
		/// <param name="isTreeViewGetGocus">是否将TreeView设置得到焦点的标志.</param>
		public static void DisposeForm(System.Windows.Forms.Form frm,bool isTreeViewGetGocus)
		{
			// Disposes the form and moves keyboard focus back to the tab container's key handling
			// control.
			frm.Dispose();
			frm = null;
			MainFormControlManager.TabPageContainer.tbKeyDeal.Focus();
		}
		
		/// <summary>
		/// 关闭form并控制控件焦点设置.
		/// </summary>
		/// <param name="frm"></param>
		public static void DisposeChatFrmAndSetFocus(System.Windows.Forms.Form frm)
		{
			frm.Dispose();
			frm = null;
			if (MainFormControlManager.TabPageContainer.SelectedTabPage == MainFormControlManager.GetContactPage)
			{
                return;
			}
			else if (MainFormControlManager.TabPageContainer.SelectedTabPage == MainFormControlManager.GetChattingTabPage)
			{
                return;
			}
		}

		/// <summary>
		/// 关闭form.
		/// </summary>
		/// <param name="frm"></param>
		public static void DisposeFormNotSetFocus(System.Windows.Forms.Form frm)
		{
			frm.Dispose();
			frm = null;
			return;
		}

		/// <summary>
		/// 条件搜索.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public static void ConditionalSearch(object sender,EventArgs e)
		{
			// The search form is shown modally and disposed as soon as it closes; its dialog
			// result is not examined.
			ConditionSearchFrm conditionSearch = new ConditionSearchFrm();
			ShowFormManager.AddShowedForm(conditionSearch);
			conditionSearch.ShowDialog();
            ShowFormManager.CloseShowedForm(conditionSearch);
			conditionSearch.Dispose();
			conditionSearch = null;      
		}

		/// <summary>
		/// 授权.
		/// </summary>
		/// <param name="type">AuthorizationType.Normal个人，AuthorizationType.Globa全局.</param>
		public static void Authorization(Imps.Client.Mobile.Util.AuthorizationType type)
		{
			//全局授权
			if (type == Imps.Client.Mobile.Util.AuthorizationType.Global)
			{
				// Global authorization needs no contact. The personal form takes the contact of
				// the node selected in the contacts tree, so a node must be selected.
				frmGlobalAuthorization globalAuthorization = new frmGlobalAuthorization();
				ShowFormManager.AddShowedForm(globalAuthorization);
				globalAuthorization.ShowDialog();
                ShowFormManager.CloseShowedForm(globalAuthorization);
				DisposeForm(globalAuthorization,true);
			}
			else
			{
				PersonalAuthorizationFrm personalAuthorization = new PersonalAuthorizationFrm(MainFormControlManager.GetContactsTreeView.SelectedNode.Contact);
				ShowFormManager.AddShowedForm(personalAuthorization);
				personalAuthorization.ShowDialog();
                ShowFormManager.CloseShowedForm(personalAuthorization);
				DisposeForm(personalAuthorization,true);
			}
		}

		/// <summary>
		/// 增加黑名单.
		/// </summary>
        /// <param name="p_objContact"></param>
		public static void AddToBlacklist(Contact p_objContact)
		{
			if(p_objContact == null)
				return;
			// The contact is wrapped in a one-element UserInfo array for the manager call, and the
			// returned value's string is recorded under the name AddToBlacklist.
			UserInfo userInfo = new UserInfo();
			userInfo.contact = p_objContact;
			Common.GetSendOperatorListInstance().Add(Common.GetContactsManagerInstance().AddToBlackList(new UserInfo[] { userInfo }).ToString(), "AddToBlacklist");
		}

		/// <summary>
		/// 删除黑名单.
		/// </summary>
		/// <param name="tag"></param>
		public static void RemoveFromBlackList(Contact tag)
		{
			if(tag == null)
				return;
			// Removal needs only the uri, and the result is recorded under RemoveFromBlacklist.
			Common.GetSendOperatorListInstance().Add(Common.GetContactsManagerInstance().RemoveFromBlackList(tag._Uri).ToString(), "RemoveFromBlacklist");
		}
		
		/// <summary>
		/// frmCopyToGroup 是有的将其移动到群，有的是复制到群.
		/// </summary>
		/// <param name="frm"></param>
		/// <param name="isMoveBuddyGroupId">true if Move buddy from source buddy parent group; otherwise False copy to</param>
		public static void ChangeBuddyGroupId(frmCopyToGroup frm,bool isMoveBuddyGroupId)
		{
			// IsCopy is the inverse of the flag: true moves the buddy out of its current group,
			// and false copies it. The current group is the uri of the selected node's parent, and
			// the buddy's own group id list is passed as well.
			frm.IsCopy = !isMoveBuddyGroupId;
			Contact selectContact =	MainFormControlManager.GetContactsTreeView.SelectedNode.Contact;
			frm.NickName = ContactsManagerEx.GetNickName(selectContact);
			frm.Uri = selectContact._Uri;
			frm._FriendType = selectContact._friendsType;
			frm.CurrentGroupId = MainFormControlManager.GetContactsTreeView.SelectedNode.Parent.Contact._Uri;
			frm._Groups = selectContact._parentContactListId;
			ShowFormManager.AddShowedForm(frm);
			frm.ShowDialog();
            ShowFormManager.CloseShowedForm(frm);
			DisposeForm(frm,true);
		}

		/// <summary>
		/// 删除好友.
		/// </summary>
        /// <param name="type"></param>
		public static void DeleteBuddy(Imps.Client.Mobile.Util.UserRemoveType type)
		{
			DeleteUserFrm frmDelete = new DeleteUserFrm();
			Contact selectContact =	MainFormControlManager.GetContactsTreeView.SelectedNode.Contact;
			if (selectContact == null)
				return;
			frmDelete.Contact = selectContact;
			frmDelete.NickName = selectContact.GetNickName;
			frmDelete.Sid = selectContact._Sid;				
			// The parent node's uri becomes the group id, with null turned into an empty string.
			// The selected node and its parent are read from the tree, so both must exist.
			frmDelete.ContactsID = MainFormControlManager.GetContactsTreeView.SelectedNode.Parent.Contact._Uri ==null ? String.Empty: MainFormControlManager.GetContactsTreeView.SelectedNode.Parent.Contact._Uri;
			frmDelete.ContactsName = MainFormControlManager.GetContactsTreeView.SelectedNode.Parent.Contact.GetNickName;
			frmDelete.RemoveType = type;
			
			ShowFormManager.AddShowedForm(frmDelete);
			frmDelete.ShowDialog();
            ShowFormManager.CloseShowedForm(frmDelete);
			DisposeForm(frmDelete,true);
		}

		/// <summary>
		/// 发送消息时候选择用户类型多方.
		/// </summary>
		/// <param name="multiOpeartorType"></param>
		/// <param name="mySelectedColl"> out the uri selected.</param>
		public static bool MultiOperator(MultiOperatorType multiOpeartorType,ref ArrayList mySelectedColl)
		{
			bool isShowOk = false;
			MultiOperatorFrm frmMultiOperator = new MultiOperatorFrm();
			frmMultiOperator.MyMultiOperatorType = multiOpeartorType;
			// Only in invite mode does the caller's list go into the dialog, as the uris already
			// present in the chat.
			if (multiOpeartorType == MultiOperatorType.ChatFrmInviteAddMutiBuddy)
				frmMultiOperator.MyAlreadyInTabUris = mySelectedColl;
			ShowFormManager.AddShowedForm(frmMultiOperator);
			if (DialogResult.OK == frmMultiOperator.ShowDialog())
			{
				isShowOk = true;
				mySelectedColl = frmMultiOperator.SelectedUris;
				// An accepted dialog with no selection returns false at once, before the null
				// replacement at the end, so the caller's list can come back null here.
				if (frmMultiOperator.SelectedUris == null ||frmMultiOperator.SelectedUris.Count == 0)
				{
					ShowFormManager.CloseShowedForm(frmMultiOperator);
					return false;	
				}
				// Multi is the fallback for modes not listed. One uri narrows MultiChat to
				// SingleChat and keeps Sms as Sms, while several give Multi or GroupSms. For
				// example, three selected Sms uris give GroupSms, which SendMsgByMulti then sends
				// as one multi-party session. MultiChatSearch also clears the IVR invited flag.
				SendType sendType = SendType.Multi;
				switch (multiOpeartorType)
				{
					case MultiOperatorType.MultiChat:
						if (frmMultiOperator.SelectedUris.Count == 1)
                            sendType = SendType.SingleChat;
						else
							sendType = SendType.Multi;
						break;
                    case MultiOperatorType.ExternalContactInviteChat:
                        sendType = SendType.ExternalContact;
                        break;
					case MultiOperatorType.Sms:
						if (frmMultiOperator.SelectedUris.Count == 1)
							sendType = SendType.Sms;
						else
							sendType = SendType.GroupSms;
						break;
					case MultiOperatorType.IVR:
						sendType = SendType.IVR;
						break;
					case MultiOperatorType.MultiChatSearch:
						sendType = SendType.OnlineMulti;
                        Common._IsIVREndInvited = false;
						break;
				}
				ShowFormManager.CloseShowedForm(frmMultiOperator);
				
				// Invite mode only returns the selection for the caller to use; every other mode
				// sends right away.
				if (multiOpeartorType != MultiOperatorType.ChatFrmInviteAddMutiBuddy)
					ChatManager.SendMsgByMulti(sendType,mySelectedColl);
			}
			else
				ShowFormManager.CloseShowedForm(frmMultiOperator);
			// Except on the early return above, the caller never gets a null list back.
			if (mySelectedColl == null)
				mySelectedColl = new ArrayList();
			return isShowOk;
		}

        /// <summary>
        /// 退出程序.
        /// </summary>
		public static void Logout(bool notified)
		{
			// With notified set, teardown happens only after the user confirms, and cancelling
			// leaves everything as it was. Either way the logout type is set to Normal before
			// ClearResource.
			if (notified)
			{
				DialogResult result = MessageBox.Show(StringTable.CommonClass.Logout_Sms_Confirm_Text,StringTable.CommonClass.Warn_Caption,MessageBoxButtons.OKCancel,MessageBoxIcon.Question,MessageBoxDefaultButton.Button1);
				if (result == DialogResult.OK)
				{
					Common._MyLogtouType = LogoutType.Normal;
					ClearResource();
				}
			}
			else
			{
				Common._MyLogtouType = LogoutType.Normal;
				ClearResource();
			}
		}

		/// <summary>
		/// 清理资源.
		/// </summary>
		public static void ClearResource()
		{
			// Steps run in this order: AddLastMsgList on the fast input messages, closing every
			// chat session, the connection check, clearing memory, and ProgramManager.Logout last.
			AccountsManager._fastInputMessage.AddLastMsgList();
			ChattingManager.CloseAllChattingSession();
			MainFormManager.HasNetClientUnConnect();
			Common.ClearMemoryReosurce();
			ProgramManager.Logout();
		}

		/// <summary>
		/// 变更状态.
		/// </summary>
		/// <param name="statuType"></param>
		public static void ChangeStatus(StatusType statuType)
		{
			// Sets presence with a null second argument and records the returned value's string
			// under SetPresence.
			Common.GetSendOperatorListInstance().Add(Common.GetAccountsManagerInstance().SetPresence(statuType,null).ToString(), "SetPresence");
		}
	}

	/// <summary>
	/// 快速输入相关.
	/// </summary>
	public class FastInputManager
	{
		/// <summary>
		/// 快速输入.
		/// </summary>
		/// <param name="msg"></param>
		public static void LastMessage(string msg)
		{
			// msg must not be null, and whitespace-only text is ignored.
			if (msg.Trim() == "")
				return;
			// The list is changed only under its SyncRoot lock. A message already in the list is
			// skipped and not moved. With 10 or more entries the oldest, at index 0, is removed
			// before adding, so a full list of 10 stays at 10. The new message is also passed to
			// the menu's last-input item.
			lock (AccountsManager._fastInputMessage.LastMsgList.SyncRoot)
			{
				if (!AccountsManager._fastInputMessage.LastMsgList.Contains(msg))
				{
					if (AccountsManager._fastInputMessage.LastMsgList.Count >= 10)
						AccountsManager._fastInputMessage.LastMsgList.RemoveAt(0);
					AccountsManager._fastInputMessage.LastMsgList.Add(msg);
                    MenuItemsControlManager.SetLastInputMessage(msg);
				}
			}
		}
	}
}
