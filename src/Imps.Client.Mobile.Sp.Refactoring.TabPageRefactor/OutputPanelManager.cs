/*
 * Builds and drives the chat output panel. CreateOutputPanel makes a new OutputPanel, wires its
 * record-completed and item-click events, parents it to the chat tab control, sets up its buttons,
 * and replays the session's stored messages into it. Item clicks are routed by message type and
 * transfer status to a context menu built by the ContextMenuExManager this instance owns. The
 * static helpers turn the login mode, the SMS flag, or a contact's friend type and presence into
 * tip text built from the hint formats in ToolsUtility._systemConfig, and return an empty string
 * when that config is missing.
 */
using System;
using System.Windows.Forms;
using TabControlEx;
using Imps.Client.Mobile.Controls.OutputPanel;
using Imps.Client.Mobile.AutoUpdater.Common;
using Imps.Client.IMCore.MessageForm;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp;
using Imps.Client.IMCore;

namespace Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor
{
	public class OutputPanelManager
	{
		/// <summary>
		/// Created once in the constructor and shared by every panel whose ItemClick event this
		/// instance handles.
		/// </summary>
		private ContextMenuExManager _ContactMenuExManager;
		public OutputPanelManager()
		{
			_ContactMenuExManager = new ContextMenuExManager();
		}
			#region 聊天窗口输出Panel
		/// <summary>
		/// 创建输出Panel
		/// </summary>
		/// <returns>返回输出Panel</returns>
		public OutputPanel CreateOutputPanel(ChatTabControl tp, ChattingSession tag)
		{
			// Order: handlers are attached, then the panel is parented and focused, then buttons
			// are set up and history is replayed. The same tag drives both the button setup and
			// the replay.
			OutputPanel outputPanel = new OutputPanel();
			//事件注册:
			RegisterOutputPanelEvent(outputPanel);
			//添加控件:
			InitOutputPanelControl(outputPanel, tp);
			//初始化按钮
			ChatPageButtonManager.InitChatPageButtons(outputPanel,tag);
			//显示输出框：
			AddMsgToOutputPanel(tag, outputPanel);
			return outputPanel;
		}
		/// <summary>
		/// 添加控件:
		/// </summary>
		private void InitOutputPanelControl(OutputPanel outputPanel, ChatTabControl tp)
		{
			//聊天窗口输入框设置：
			outputPanel.Parent = tp;
			//光标停在输出框内：
			outputPanel.tbInput.Focus();
		}

		/// <summary>
		/// 根据内存中存的信息进行显示
		/// </summary>
		private void AddMsgToOutputPanel(ChattingSession contact, OutputPanel op)
		{
			//在有消息的情况下显示:
			if (contact._MessageInstance != null && contact._MessageInstance._MessageList != null && contact._MessageInstance._MessageList.Count != 0)
			{
                // nickName is reassigned for each non-file message, so no value carries over from
                // the previous entry.
                string nickName = string.Empty;
                // The list is enumerated under its SyncRoot so that other code locking the same
                // root cannot change it during the replay.
                lock (contact._MessageInstance._MessageList.SyncRoot)
				{
                    foreach (object m in contact._MessageInstance._MessageList)
                    {
                        // Null entries are skipped entirely and are not marked as read.
                        if (m == null)
                            continue;

                        MessageItemBase mb = m as MessageItemBase;
                        FileMessageItem mitem = m as FileMessageItem;
                        // File messages go to the file-transfer controller together with op and
                        // the session, instead of going through AddMessageToOutputPanel.
                        if (mitem != null)
                        {                            
                            FileTransferControler.GetFileTransferContrler().FileTransferFromMemoryMessage(mitem._fileShareContentArgs, op, mitem,mitem._FromNickName, contact);
                        }
                        else
                        {
                            // Name precedence: a multi-party session uses the stored sender name.
                            // Otherwise the logged-in user's own URI goes through GetMyNickName,
                            // the info-caption URI used for system messages keeps its source name,
                            // and any other sender is resolved against the contact.
                            if (contact._MessageInstance._IMSendManager != null && contact._MessageInstance._IMSendManager.MultiParty)
                                nickName = mb._FromNickName;
                            else if (mb._Uri != null && mb._Uri == AccountsManager._MyUserInfoConfig.userInfo.contact._Uri)
                                nickName = CommonManager.GetMyNickName(mb._FromNickName);
                            else if (mb._Uri == StringTable.MessageBox.InfoCaption)
                                nickName = mb._FromNickName;//如果是系统消息，那么直接用来源的名字：
                            else
                                nickName = CommonManager.GetMessageNickName(mb._FromNickName, contact);

                            // The time is shown only as a short time string, so the date is
                            // dropped.
                            AddMessageToOutputPanel(nickName, mb._MessageContent, mb._Time.ToShortTimeString(), mb._MessageType, op);
                        }
                        // Each replayed entry, whether a file or text message, is flagged as read
                        // while the lock is still held.
                        mb._IsReadedMessage = true;
                    }  
				}
			}
		}

		/// <summary>
		/// A static wrapper, so that static code such as the record-completed handler can write to
		/// a panel it gets from ChatFrmManager.
		/// </summary>
		public static void AddMessageToOutputPanel(string name, string msg, string datetime, MessageType messageType, OutputPanel op)
		{
            op.AddMessage(name, msg, datetime, messageType);
		}

		/// <summary>
		/// 输出Panel事件
		/// </summary>
		private void RegisterOutputPanelEvent(OutputPanel outputPanel)
		{
			//录音完成
			outputPanel.RecordCompleted += new EventHandler(outputPanel_RecordCompleted);
			//选择左键菜单：
			outputPanel.ItemClick += new EventHandler(outputPanel_ItemClick);
		}

		/// <summary>
		/// The clicked item arrives as sender, not e. Any sender that is not a MessageItems, as
		/// well as system tips and base messages, gets no menu.
		/// </summary>
		private void outputPanel_ItemClick(object sender, EventArgs e)
		{
			MessageItems msgItem = sender as MessageItems;
			if (msgItem==null || msgItem.MsgType == MessageType.SystemTip || msgItem.MsgType == MessageType.BaseMessage)
				return;
			if (msgItem.MsgType == MessageType.Voice)//语音消息
			{
				// In SMS login mode, voice items get no menu at all.
				if (Common._loginStatu == LoginModel.Sms)
					return;
				// Finished transfers (failed, cancelled, completed) get the menu with false, and a
				// transfer still at None gets it with true. Any other status shows nothing.
				if (msgItem.TransferStatus == TransmissionStatus.Faile || msgItem.TransferStatus == TransmissionStatus.Cancel ||
					msgItem.TransferStatus == TransmissionStatus.Completed)
					//传输失败，取消 ，成功，右击菜单
					_ContactMenuExManager.InitTransferContextMenu2(msgItem, false);
				else if (msgItem.TransferStatus == TransmissionStatus.None)
					//传输中，右击菜单
					_ContactMenuExManager.InitTransferContextMenu2(msgItem, true);
			}
			else if (msgItem.MsgType == MessageType.File) //文件消息
			{
				//传入菜单类型：完成，已通知，失败，取消
				if (msgItem.TransferStatus == TransmissionStatus.Success)
					_ContactMenuExManager.InitDownloadContectMenu2(msgItem, fileDownloadStatus.Completed);
				else
				{
					// This check is reached only when the file is not at Success. A completed
					// download therefore still gets its menu in SMS mode, while every other status
					// is suppressed there.
					if (Common._loginStatu == LoginModel.Sms)
						return;
					if (msgItem.TransferStatus == TransmissionStatus.Faile)
						_ContactMenuExManager.InitDownloadContectMenu2(msgItem, fileDownloadStatus.Failed);
					else if (msgItem.TransferStatus == TransmissionStatus.Inform)
						_ContactMenuExManager.InitDownloadContectMenu2(msgItem, fileDownloadStatus.Notified);
						//已通知，右击菜单
					else if(msgItem.TransferStatus == TransmissionStatus.None)//传输中右击菜单换成取消菜单
					{ 
						// A file transfer still at None maps to the Cancel menu kind. Statuses not
						// listed here show no menu.
						_ContactMenuExManager.InitDownloadContectMenu2(msgItem, fileDownloadStatus.Cancel);
					}
				}
			}
			//类型为语音：
			else if (msgItem.MsgType == MessageType.VoiceClip)
				//右击菜单，多人下载，成功，失败
				_ContactMenuExManager.InitVoiceClipContextMenu2(msgItem, msgItem.TransferStatus);
			//类型为语音附件：
			else if (msgItem.MsgType == MessageType.VoiceAttachment)
				_ContactMenuExManager.InitDownVoiceClipContextMenu(msgItem, msgItem.TransferStatus);			
		}
		/// <summary>
		/// 录音完成
		/// </summary>
		private static void outputPanel_RecordCompleted(object sender, EventArgs e)
		{
			// IsRecording is cleared first, whatever the outcome.
			ChatManager.IsRecording = false;
			// IsCancelRecord chooses between sending and logging a cancel notice, and it is reset
			// to false below on both paths so that the next recording starts uncancelled. When not
			// cancelled, the clip is sent only if sender is a string, which it treats as the
			// recording's path.
			if (!ToolsUtility.IsCancelRecord)
			{
				//如果结束，发送附件：
				if (sender != null && sender is string)
					ChatCommonMethod.TransferVoiceClip((string) sender);
				MainFormControlManager.SetChatMenuRightBaseMenuItem(true);
			}
			else
			{
				//添加一条已取消的信息：
				string msg = "您取消了本次语音消息！";
				// The cancel notice is shown in the current chat form's panel and also stored on
				// that form's session through AddMessageToMemory, both under the info caption as a
				// system tip.
				OutputPanelManager.AddMessageToOutputPanel( StringTable.MessageBox.InfoCaption, msg, DateTime.Now.ToShortTimeString(), MessageType.SystemTip, ChatFrmManager.GetChatFrmManagerInstance()._outputPanel);
				ChatCommonMethod.AddMessageToMemory(ChatFrmManager.GetChatFrmManagerInstance()._chattingContact, StringTable.MessageBox.InfoCaption, "", MessageType.SystemTip, msg, true, "");
			}
			ToolsUtility.IsCancelRecord = false;
			// Runs on both paths, after the cancel flag has been reset.
			ChatPageButtonManager.CheckupInviteAddBuddyMultiChat(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel, ChatFrmManager.GetChatFrmManagerInstance()._chattingContact, 5);
		}	

		private static void outputPanel_CancelFileTransfer(object sender, EventArgs e)
		{}

		private static void outputPanel_Popup(object sender, EventArgs e)
		{}

		private static void outputPanel_OpenFile(object sender, EventArgs e)
		{}

		private static void outputPanel_DownloadFile(object sender, EventArgs e)
		{}


		#region 通知某人状态改变时会话框显示方法
		/// <summary>
		/// 通知在线状态改变时的会话框的显示的方法
		/// </summary>
		public static void PromptStatusChanged(IMPresenceEventArgs p_imPresenceEventArgs, OutputPanel op, int index)
		{
			// index selects which entry of TargetUserInfoList is reported. MaintainStatusTip is
			// switched off before the status text is shown.
			string nickName = ContactsManager.GetUserNickName(p_imPresenceEventArgs.TargetUserInfoList[index].contact._Uri);
			op.MaintainStatusTip = false;
            op.ShowStatusText(GetStatusString(p_imPresenceEventArgs.TargetUserInfoList[index].contact._statuType));
		}

		/// <summary>
		/// 通用输出面板消息(在线好友，手机好友显示)
		/// </summary>
		public static string GetTipMessage(Contact c, bool isSendSms)
		{
			// Precedence: SMS login mode beats isSendSms, which beats anything about the contact.
			// A null contact yields an empty string.
			if (Common._loginStatu == LoginModel.Sms)
				return StringTable.Send_Message_By_Sms;
			else if(isSendSms)
				return StringTable.Send_Sms_To_Buddy_Text;
			else
			{
				if (c != null)
				{
					if (c._friendsType == FriendsType.MobileBuddy)
						return GetMobileBuddyTipMessage(c.GetNickName);
					else
					{
						// Strangers get a fixed notice before any presence check.
						if (c._friendsType == FriendsType.Stranger)
							return "对方不在您的好友列表中。";

	                    // Away, Busy and OnThePhone return the status hint directly.
	                    // GetStatusString has no case for OnThePhone, so that status yields an
	                    // empty string.
	                    if ((c._statuType == StatusType.Away || c._statuType == StatusType.Busy || c._statuType == StatusType.OnThePhone))
							return GetStatusString(c._statuType);
						else
						{
							// Otherwise the SMS-only state is checked before offline. A contact
							// matching neither falls through to an empty string.
							if (TreeViewPresenceChangeManager.IsSmsStatus(c, true))
	                            return GetStatusString(StatusType.OutOfWatchlist);
	                        if (TreeViewPresenceChangeManager.IsOfflineStatus(c, true))
	                            return GetStatusString(StatusType.Offline);
						}
					}
				}
			}
			return string.Empty;
		}
		/// <summary>
		/// 获取手机好友的提示信息
		/// </summary>
		public static string GetMobileBuddyTipMessage(string nickName)
		{
			if (ToolsUtility._systemConfig != null && ToolsUtility._systemConfig.Hints != null && ToolsUtility._systemConfig.Hints.user_sms_status_hint != null)
			{
				string formatStr = string.Empty;
				// The hint is used only when it starts with the fixed not-logged-in prefix, which
				// is swapped for the mobile-buddy phrase. Any other hint leaves formatStr empty,
				// and the method returns an empty string.
				if (ToolsUtility._systemConfig.Hints.user_sms_status_hint.StartsWith("{0}没有登录"))
					formatStr = ToolsUtility._systemConfig.Hints.user_sms_status_hint.Replace("{0}没有登录", "{0} 是您的手机好友");
				if (formatStr != null && formatStr.Length > 0)
					return string.Format(formatStr, "对方", ToolsUtility._systemConfig.Parameters.max_sms_length, ((int) 3));
			}
			return string.Empty;
		}
		/// <summary>
		/// 获取在线状态信息
		/// </summary>
		public static string GetStatusString(StatusType statuType)
		{
			string status;
			// Each case formats a hint from _systemConfig.Hints. The offline hint takes one
			// argument. The busy hint serves both Busy and Away, differing only in the status
			// word. Any other status, or missing config, gives an empty string.
			if (ToolsUtility._systemConfig != null && ToolsUtility._systemConfig.Hints != null)
			{
				switch (statuType)
				{
					case StatusType.OutOfWatchlist: status = string.Format(ToolsUtility._systemConfig.Hints.user_sms_status_hint, "对方", ToolsUtility._systemConfig.Parameters.max_sms_length, ((int) 3));
						break;
					case StatusType.Offline: status = string.Format(ToolsUtility._systemConfig.Hints.user_offline_hint, "对方");
						break;
					case StatusType.Busy: status = string.Format(ToolsUtility._systemConfig.Hints.user_busy_hint, "对方", "他/她", StringTable.CommonClass.User_Status_Busy);
						break;
					case StatusType.Away: status = string.Format(ToolsUtility._systemConfig.Hints.user_busy_hint, "对方", "他/她", StringTable.CommonClass.User_Status_Away);
						break;
					default: status = string.Empty;
						break;
				}
			}
			else
				status = string.Empty;
			
			return status;
		}

        #endregion
        #endregion
	}
}
