/*
 * Static helpers behind the chat window's actions: sending typed text, inserting emoticons,
 * inviting contacts to a voice call or a group chat, sharing files, voice clips and camera photos,
 * and closing the chat page. Most methods read the current session and output panel from the
 * ChatFrmManager singleton instead of taking them as arguments, so they act on whatever chat is
 * active when called. A send runs GetSendMsg, then CheckUpSendManager, then CheckupConfigure
 * (which records and displays the text), then OnlineSendMessage or SmsSendMessage depending on
 * login state and send type. Shared static state is the close flag, which lets CloseChatPage run
 * once, Common._IsIVREndInvited, which gates voice invites and the close check, and a camera
 * object reused across captures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Api;
using System.IO;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Controls.OutputPanel;
using Imps.Client.Mobile.Utility.ImpsUtil;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Api.Sms;
using Imps.Client.Mobile.Util;

using Imps.Client.IMCore;
using Imps.Client.Mobile.Utility.StringTable;
using StringTable = Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.AutoUpdater.Common;
using Imps.Client.Mobile.Utility.FolderBrowser;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor;
using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;


namespace Imps.Client.Mobile.Sp.Refactoring
{
    /// <summary>
    /// Stateless apart from the static close flag and the cached camera; every public member is
    /// static and acts on the chat currently held by ChatFrmManager.
    /// </summary>
    public class ChatCommonMethod
    {
        /// <summary>
        /// Exposes the close flag; once CloseChatPage has set it to true, later calls to
        /// CloseChatPage do nothing until it is set back to false through this setter.
        /// </summary>
        public static bool IsCloseChatFrm
        {
            get { return ChatCommonMethod._isCloseChatFrm; }
            set { ChatCommonMethod._isCloseChatFrm = value; }
        }
        private static bool _isCloseChatFrm = false;
        #region 方法

        #region Public 方法

        /// <summary>
        /// 添加发送的文件传输的消息
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="fromName"></param>
        /// <param name="toName"></param>
        /// <param name="message"></param>
        /// <param name="fileUrl"></param>
        /// <param name="locationPath"></param>
        /// <param name="messageType"></param>
        /// <param name="args"></param>
        /// <param name="itemId"></param>
        /// <param name="transmissionStatus"></param>
        public static void AddFileTransferMessageToMemory(ChattingSession tag, string fromName, string toName, string message, string fileUrl, string locationPath, MessageType messageType, ShareContentEventArgs args, int itemId, TransmissionStatus transmissionStatus)
        {
            // Builds an outgoing file-transfer record and appends it to the session's in-memory
            // message list; tag, its _MessageInstance and args are used without null checks.
            FileMessageItem memoryMessage = new FileMessageItem();

            memoryMessage._FromNickName = fromName;
            memoryMessage._ToNickName = toName;
            memoryMessage._MessageType = messageType;
            memoryMessage._FileUrl = fileUrl;
            memoryMessage._Time = DateTime.Now;
            memoryMessage._FileLocationPath = locationPath;
            memoryMessage._MessageContent = message;
            memoryMessage._fileShareContentArgs = args;
            // Writes itemId into the supplied args so the record and its share arguments carry the
            // same file id that CheckupAllowCloseFrm later uses to cancel the transfer.
            memoryMessage._fileShareContentArgs.fileid = itemId;
            // Always marked as read, whatever the transfer state.
            memoryMessage._IsReadedMessage = true;
            memoryMessage._itemId = itemId;
            memoryMessage._transferStatus = transmissionStatus;
            tag._MessageInstance._MessageList.Add(memoryMessage);

        }

        /// <summary>
        /// 添加消息到内存列表
        /// </summary>
        public static void AddMessageToMemory(ChattingSession tag, string fromName, string toName, MessageType messageType, string message, bool isReadedMessge, string senderUri)
        {
            // Plain text record stamped with the local current time and appended to the session's
            // message list; unlike the file variant it carries the sender uri.
            MessageItemBase memoryMessage = new MessageItemBase();

            memoryMessage._FromNickName = fromName;
            memoryMessage._ToNickName = toName;
            memoryMessage._Time = DateTime.Now;
            // Strips every "\r\n" pair before storing, so "ab\r\ncd" is kept as "abcd"; null or
            // empty text is stored unchanged.
            if (message != null && message.Length > 0)
            {
                message = message.Replace("\r\n", "");
            }
            memoryMessage._MessageContent = message;
            memoryMessage._MessageType = messageType;
            memoryMessage._IsReadedMessage = isReadedMessge;
            memoryMessage._Uri = senderUri;
            tag._MessageInstance._MessageList.Add(memoryMessage);
        }

        /// <summary>
        /// 插入表情
        /// </summary>
        public static void InsertFace()
        {
            // The panel is fetched before the dialog opens; if it is null the chosen emoticon is
            // dropped, but the dialog is still registered, closed and disposed.
            OutputPanel op = ChatFrmManager.GetChatFrmManagerInstance()._outputPanel;

            SelectExpressionFrm frm = new SelectExpressionFrm();

            // Registered with ShowFormManager before showing; the matching CloseShowedForm below
            // runs whichever button closed the dialog.
            ShowFormManager.AddShowedForm(frm);

            if (frm.ShowDialog() == DialogResult.OK)
            {
                if (op != null)
                {
                    // Inserts the emoticon token at the caret and moves the caret past it: text
                    // "ab" with the caret at 1 and token "(x)" becomes "a(x)b" with the caret at
                    // 4.
                    string input = op.tbInput.Text;
                    int num = op.tbInput.SelectionStart;
                    string selectedEmotion = frm.SelectedEmotion;
                    // The token "(&&)" returned by the dialog is inserted as "(&)".
                    if (selectedEmotion == "(&&)") selectedEmotion = "(&)";

                    op.tbInput.Text = input.Insert(num, selectedEmotion);
                    op.tbInput.SelectionStart = num + selectedEmotion.Length;
                }
            }

            ShowFormManager.CloseShowedForm(frm);

            // Disposes the dialog without moving focus, after it has been removed from the
            // shown-forms list.
            CommonLogicLayerMethod.DisposeFormNotSetFocus(frm);
        }
        /// <summary>
        /// 插入邀请语聊
        /// </summary>
        public static void InviteVoice()
        {
            // Starts a voice (IVR) call with the current chat's participants after rate-limit and
            // confirmation checks, then disables the invite button and posts a system note.
            ChattingSession tag = ChatFrmManager.GetChatFrmManagerInstance()._chattingContact;
            if (tag == null)
            {
                return;
            }
            // Proceeds only while Common._IsIVREndInvited is true; CancelVoiceInvite sets it back
            // to true after cancelling a call.
            if (Common._IsIVREndInvited == false)
            {
                return;
            }
            // IVRCountControl decides whether the per-minute call limit is exceeded; if so a
            // warning is shown and nothing is started.
            if (IVRCountControl.GetIVRCountingInstance().IsExcessIVRCount())
            {
                MessageBox.Show("一分钟之内只能发起三次手机语聊，请稍后再重新发起！", StringTable.StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                return;

            }

            // Declining the confirmation disables ToolsUtility.ipanel, the same thing MakeCall
            // does on cancel.
            DialogResult dr = MessageBox.Show(StringTable.StringTable.CommonClass.Warning_Start_IVR, StringTable.StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (dr != DialogResult.OK)
            {
                ToolsUtility.ipanel.Enabled = false;
                return;
            }
            ArrayList uriList = null;
            // GetUriColl returns null when the group is too large (after showing its own warning)
            // or the session's raw _UriList, which may be null or empty; both stop here.
            uriList = GetUriColl(tag);

            if (uriList == null || uriList.Count == 0)
            {
                return;
            }
            string[] list = uriList.ToArray(typeof(string)) as string[];
            // The participant list is handed over as a string array, so every entry in uriList
            // must be a string or ToArray throws.
            IVRManager.GetIVRSession(list, tag);
            // Button index 4 is set to false here and back to true in CancelVoiceInvite.
            ChatPageButtonManager.SetInviteVoiceCallButtonStatu(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel, 4, false);
            OutputPanel op = ChatFrmManager.GetChatFrmManagerInstance()._outputPanel;
            if (op != null)
            {
                // Falls back to the default buddy name when no nicknames can be resolved for the
                // uris.
                string nickNames = ContactsManager.GetNickNamesByUris(uriList);
                if (nickNames == null || nickNames == "")
                {
                    nickNames = StringTable.StringTable.CommonClass.Buddy_Default_NickName_String;
                }
                string message = string.Format(StringTable.StringTable.CommonClass.IVR_Invite_OutPutPanel_Text, nickNames);
                // The note is stored in session memory with the info caption as both sender name
                // and uri, and shown in the panel as a system message.
                ChatCommonMethod.AddMessageToMemory(tag, StringTable.StringTable.MessageBox.InfoCaption, "", MessageType.Other, message, true, StringTable.StringTable.MessageBox.InfoCaption);
                OutputPanelManager.AddMessageToOutputPanel(StringTable.StringTable.CommonClass.Add_Message_Type_System, message, "", MessageType.Other, op);
                // While online, the send menu item is switched to id 311, which
                // SetSendMessageMenuItemProperty maps to the cancel text; CancelVoiceInvite
                // switches it back with 310.
                if (Common._loginStatu == LoginModel.Online)
                {
                    ChatCommonMethod.SetSendMessageMenuItemProperty(MenuItemsControlManager.ChatSend, 311);
                }
                op.tbInput.Focus();
            }
        }
        /// <summary>
        /// 插入邀请会话
        /// </summary>
        public static void InviteTempGroup()
        {
            // Lets the user add contacts to the current chat, upgrading a one-to-one chat to a
            // multi-party one or adding participants to an existing group.
            ChattingSession tag = ChatFrmManager.GetChatFrmManagerInstance()._chattingContact;
            if (tag._ChatType == ChatType.P2P)
            {
                // For one-to-one chats, contacts whose group relation is blocked or who are
                // phone-type friends cannot be invited, and the method stops silently.
                UserInfo user = ContactsManager.GetUserDetailsByUri(tag._Uri);
                if (user.Enable_Group == RelationStatus.Blocked)
                {
                    return;
                }
                if (user.contact._friendsType == FriendsType.Phone)
                {
                    return;
                }
            }
            // The starting list is the single peer for P2P; for groups it is the send manager's
            // own list object or the session's _UriList, not a copy.
            ArrayList uriList = new ArrayList();
            if (tag._ChatType == ChatType.P2P)
            {
                uriList.Add(tag._Uri);
            }
            else if (tag._MessageInstance != null && tag._MessageInstance._IMSendManager != null && tag._MessageInstance._IMSendManager.uriList != null)
            {
                uriList = tag._MessageInstance._IMSendManager.uriList;
            }
            else if (tag._UriList != null)
            {
                uriList = tag._UriList;
            }
            // Only when MultiOperator returns true is the list, as it left it through the ref
            // argument, applied to the session.
            if (CommonLogicLayerMethod.MultiOperator(MultiOperatorType.AddUri, ref uriList))
            {
                // A P2P chat is switched to P2MP before the session upgrade, and UpgradeSession
                // receives the whole list including the original peer.
                if (tag._ChatType == ChatType.P2P)
                {
                    tag._ChatType = ChatType.P2MP;
                    if (uriList != null && tag._MessageInstance != null && tag._MessageInstance._IMSendManager != null)
                    {
                        string[] list = uriList.ToArray(typeof(string)) as string[];
                        tag._MessageInstance._IMSendManager.UpgradeSession(list);
                    }
                }
                else if (tag._MessageInstance != null && tag._MessageInstance._IMSendManager != null && uriList != null)
                {
                    // An existing group instead gets each uri from the list added one by one
                    // through AddParticipant.
                    foreach (string uri in uriList)
                    {
                        tag._MessageInstance._IMSendManager.AddParticipant(uri);
                    }
                }
            }
        }
        /// <summary>
        /// 分享文件
        /// </summary>
        public static void ShareFile()
        {
            // Lets the user pick a file and sends it to the current chat; P2P chats with
            // phone-type or unknown-subscription contacts are refused silently.
            ChattingSession tag = ChatFrmManager.GetChatFrmManagerInstance()._chattingContact;
            if (tag._ChatType == ChatType.P2P && tag._Uri != "")
            {
                StatusType statu = ContactsManager.GetStatuType(tag._Uri);
                FriendsType friend = ContactsManager.GetFriendType(tag._Uri);
                if (friend == Utility.FriendsType.Phone || friend == FriendsType.UnknowSubscribe)
                {
                    return;
                }
            }
            // Devices reporting an OS major version of 4 or lower use the app's own FolderBrowser,
            // kept in ToolsUtility.FolderBrowser; newer ones use the native open-file dialog.
            if (Environment.OSVersion.Version.Major <= 4)
            {
                ToolsUtility.FolderBrowser = new FolderBrowser();
                ToolsUtility.FolderBrowser.FilterImage = false;
                ShowFormManager.AddShowedForm(ToolsUtility.FolderBrowser);
                if (ToolsUtility.FolderBrowser.ShowDialog() == DialogResult.OK)
                {
                    // The first character of SelectFile is dropped before the path is passed to
                    // TransferFile.
                    string filePath = ToolsUtility.FolderBrowser.SelectFile.Substring(1);
                    TransferFile(filePath);
                }
                ShowFormManager.CloseShowedForm(ToolsUtility.FolderBrowser);
            }
            else
            {
                OutputPanel op = ChatFrmManager.GetChatFrmManagerInstance()._outputPanel;
                Imps.Client.Mobile.Utility.PInvokeLib.OpenFileDialogEx openFileDialog = new Imps.Client.Mobile.Utility.PInvokeLib.OpenFileDialogEx(MainFormControlManager.MyMainForm, false);
                // The forbidden-type list comes from system configuration, is uppercased, and gets
                // ";VOL;HIF" appended.
                string forbiddenContentType = ToolsUtility._systemConfig.Parameters.forbidden_share_content_type.ToUpper();
                forbiddenContentType = forbiddenContentType + ";VOL;HIF";

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Only this branch checks for an ongoing reconnect and for forbidden file
                    // types, and both checks happen after the user has chosen a file.
                    if (MainFormControlManager.IsConnecting)
                    {
                        MessageBox.Show("你现在处于断线重连过程中,文件无法传送");
                        return;
                    }
                    // The extension is the text after the last dot, uppercased, so "photo.jpg"
                    // gives "JPG"; a name with no dot gives LastIndexOf -1, so the whole name is
                    // used.
                    string exten = openFileDialog.FileName.Substring(openFileDialog.FileName.LastIndexOf(".") + 1).ToUpper();
                    // Matching is a plain substring search over the whole semicolon-joined list
                    // string.
                    if (forbiddenContentType.IndexOf(exten) > -1)
                    {
                        MessageBox.Show("该文件可能存在安全隐患,为了保护您和您好友的系统安全,将不会发送");
                        return;
                    }

                    TransferFile(openFileDialog.FileName);
                }
            }


        }

        /// <summary>
        /// 检查是否允许关闭会话窗口
        /// </summary>
        public static bool CheckupAllowCloseFrm()
        {
            // Decides whether the chat window may close, asking the user to cancel pending
            // transfers or a pending voice call; returns false while a voice message is being
            // recorded.
            if (ChatManager.IsRecording)
            {
                MessageBox.Show("正在录制语音消息中，取消录制语音消息后才能关闭会话窗口!", StringTable.StringTable.MessageBox.InfoCaption);
                return false;
            }


            // With no voice call pending, only unsent files can block the close; with zero
            // untransferred files the window closes without asking.
            if (Common._IsIVREndInvited)
            {
                if (ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._MessageInstance._FileUnTransferedCount > 0)
                {
                    if (DialogResult.OK == MessageBox.Show(StringTable.StringTable.CommonClass.Chat_File_Transport_Text, StringTable.StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                    {

                        // The count is read again after the dialog, since it may have changed
                        // while the question was open.
                        if (ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._MessageInstance._FileUnTransferedCount > 0)
                        {
                            // Iterates under the list's SyncRoot so it does not run alongside
                            // other code that locks the same root while changing the list.
                            lock (ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._MessageInstance._MessageList.SyncRoot)
                            {
                                foreach (MessageItemBase item in ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._MessageInstance._MessageList)
                                {

                                    if (item == null) continue;

                                    FileMessageItem fit = item as FileMessageItem;
                                    if (null == fit)
                                    {
                                        continue;
                                    }
                                    // Only items still Waiting or marked Failure are cancelled;
                                    // TransferFile2 records new transfers as Failure, so freshly
                                    // queued files are caught here too.
                                    if (fit._transferStatus == TransmissionStatus.Waiting || fit._transferStatus == TransmissionStatus.Failure)
                                    {
                                        // Each cancelled file is stopped by its item id and its
                                        // memory and history status updated to Cancel.
                                        ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._MessageInstance._IMSendManager.CancelFile(fit._itemId);
                                        FileTransferControler.GetFileTransferContrler().AddMessageToMemoryAndSyncMessageHistoryStatus(ChatFrmManager.GetChatFrmManagerInstance()._chattingContact, string.Empty, fit._fileShareContentArgs, TransmissionStatus.Cancel, false);
                                    }
                                }
                            }

                            // The counter is reset to zero regardless of how many items were
                            // actually cancelled.
                            ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._MessageInstance._FileUnTransferedCount = 0;


                        }

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // With a voice call pending, closing requires confirming that the call will be
                // cancelled; CancelVoiceInvite then runs before true is returned.
                if (DialogResult.OK == MessageBox.Show("如果关闭此会话窗口，将取消本次手机语聊操作！", StringTable.StringTable.MessageBox.InfoCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                {
                    //取消发邀请
                    ChatCommonMethod.CancelVoiceInvite();
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// 关闭会话页面方法开始
        /// 此方法必须以下的私有成员方法组成如下：
        /// 1.ClearChatFrmResouce();关闭窗口前清除资源
        /// 2._isCloseChatFrm=true;
        /// 3.CloseChatFrm();关闭窗口
        /// </summary>
        public static void CloseChatPage()
        {
            // Runs its steps only while the flag is false; the draft is saved and the panel and
            // tabs disposed before the flag is set and the form closed, so a repeat call cannot
            // dispose them twice.
            if (!_isCloseChatFrm)
            {
                ClearChatFrmResouce();
                _isCloseChatFrm = true;
                CloseChatFrm();
            }

        }
        /// <summary>
        /// 关闭会话窗口
        /// </summary>
        public static void CloseChatFrm()
        {
            // Looks up the shown chat form by its key and closes it only if it really is a
            // ChatFrm; otherwise nothing happens.
            Form frm = ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString());
            if (frm != null)
            {
                ChatFrm chatFrm = frm as ChatFrm;
                if (chatFrm != null)
                {
                    chatFrm.CloseChatFrm();
                }
            }
        }

        /// <summary>
        /// 截图分享
        /// </summary>
        public static void CamerShareFile()
        {
            // Takes a photo and sends it to the current chat; every exception thrown in here is
            // swallowed.
            try
            {
                ChattingSession tag = ChatFrmManager.GetChatFrmManagerInstance()._chattingContact;
                // Same P2P restriction as ShareFile: phone-type and unknown-subscription contacts
                // are refused silently.
                if (tag._ChatType == ChatType.P2P && tag._Uri != "")
                {
                    StatusType statu = ContactsManager.GetStatuType(tag._Uri);
                    FriendsType friend = ContactsManager.GetFriendType(tag._Uri);
                    if (friend == FriendsType.Phone || friend == FriendsType.UnknowSubscribe)
                    {
                        return;
                    }
                }
                // A null or empty path means nothing to send; on OS major version 4 or lower
                // GetCameraFile returns null and the photo is sent later by
                // camera_CaptureCompleted.
                string camerfile = GetCameraFile();
                if (camerfile == null || camerfile == "")
                {
                    return;
                }
                TransferFile(camerfile);

            }
            catch
            {
            }
        }


        #endregion

        #region Private方法

        /// <summary>
        /// 关闭窗口前清除资源
        /// </summary>
        private static void ClearChatFrmResouce()
        {
            // Keeps the trimmed draft text on the session in _InputtingMessage before disposing
            // the panel, so the unsent input survives the window closing.
            OutputPanel op = ChatFrmManager.GetChatFrmManagerInstance()._outputPanel;
            ChattingSession tag = ChatFrmManager.GetChatFrmManagerInstance()._chattingContact;
            // If either the session or the panel is missing, nothing is saved and nothing is
            // disposed, including the tab control.
            if (tag == null || op == null)
            {
                return;
            }
            tag._InputtingMessage = op.tbInput.Text.Trim();
            op.DisposeAll();
            ChatFrmManager.GetChatFrmManagerInstance()._ChatTabControl.Dispose();
        }

        /// <summary>
        /// 获取语聊参与者的Uri列表
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        private static ArrayList GetUriColl(ChattingSession tag)
        {
            // Builds the uri list for a voice call: the single peer for P2P, or the group's
            // members minus the own account.
            ArrayList uriList = new ArrayList();
            if (tag._ChatType == ChatType.P2P)
            {
                uriList.Add(tag._Uri);
            }
            else if (tag._MessageInstance != null && tag._MessageInstance._IMSendManager != null && tag._MessageInstance._IMSendManager.uriList != null)
            {
                // Groups with more than nine entries are refused: ten entries gives 10 - 1 = 9,
                // which is greater than 8, so the warning is shown and null returned.
                if (tag._MessageInstance._IMSendManager.uriList.Count - 1 > 8)
                {
                    MessageBox.Show(StringTable.StringTable.CommonClass.Warn_Max_IVR_Count);
                    return null;
                }
                foreach (string uri in tag._MessageInstance._IMSendManager.uriList)
                {
                    // The logged-in user's own uri is skipped so the call goes only to the other
                    // members.
                    if (uri != AccountsManager._MyUserInfoConfig.userInfo.contact._Uri)
                    {
                        uriList.Add(uri);
                    }
                }
            }
            else
            {
                // Otherwise the session's own _UriList object is returned as is, and it may be
                // null.
                uriList = tag._UriList;
            }
            return uriList;
        }

        /// <summary>
        /// 去掉手机号码的国家代码
        /// </summary>
        /// <param name="sMobile"></param>
        /// <returns></returns>
        private static string CheckMobileNO(string sMobile)
        {
            // A 13-character number starting with "86" loses those two characters and a
            // 14-character one starting with "+86" loses three, leaving 11 characters in both
            // cases; anything else comes back unchanged.
            if (sMobile.Length == 13 && sMobile.StartsWith("86"))
            {
                return sMobile.Remove(0, 2);
            }
            else if (sMobile.Length == 14 && sMobile.StartsWith("+86"))
            {
                return sMobile.Remove(0, 3);
            }
            return sMobile;
        }

        /// <summary>
        /// 显示或隐藏配置信息时间
        /// </summary>
        /// <returns></returns>
        public static bool IsShowTime()
        {
            // Loads configuration lazily and relies on GetConfigureInfo filling
            // ToolsUtility._Configure before SendTime is read.
            if (ToolsUtility._Configure == null) CommonManager.GetConfigureInfo();
            return ToolsUtility._Configure.SendTime;
        }

        /// <summary>
        /// 检查会话配置信息开始
        /// </summary>
        /// <param name="op"></param>
        /// <param name="tag"></param>
        private static void CheckupConfigure(OutputPanel op, ChattingSession tag, String msg)
        {
            //获取显示时间
            String sendTime = string.Empty;
            // Records the outgoing text in session memory and displays it; the time string stays
            // empty when the send-time option is off.
            if (IsShowTime())
            {
                sendTime = System.DateTime.Now.ToShortTimeString();
            }
            //获取昵称
            String nickName = string.Empty;
            // The own nickname is used when set, otherwise the account's Sid.
            if (AccountsManager._MyUserInfoConfig.userInfo.contact._nickName != null && AccountsManager._MyUserInfoConfig.userInfo.contact._nickName.Length > 0)
            {
                nickName = AccountsManager._MyUserInfoConfig.userInfo.contact._nickName;
            }
            else
            {
                nickName = AccountsManager._MyUserInfoConfig.userInfo.contact._Sid;
            }
            //将信息添加到内存列表中
            ChatCommonMethod.AddMessageToMemory(tag, nickName, "", MessageType.Common, msg, true, AccountsManager._MyUserInfoConfig.userInfo.contact._Uri);

            //添加到消息框
            if (tag._ChatType == ChatType.P2P)
            {
                // ToolsUtility._Configure is safe to read here because IsShowTime above has
                // already loaded it; in P2P chats SingleNick chooses between the own name and a
                // default owner label, while group chats always show the name.
                if (ToolsUtility._Configure.SingleNick)
                {
                    OutputPanelManager.AddMessageToOutputPanel(nickName, msg, sendTime, MessageType.Common, op);
                }
                else
                {
                    OutputPanelManager.AddMessageToOutputPanel(StringTable.StringTable.CommonClass.Send_Msg_Owner_Default_String, msg, sendTime, MessageType.Common, op);
                }
            }
            else
            {
                OutputPanelManager.AddMessageToOutputPanel(nickName, msg, sendTime, MessageType.Common, op);
            }
        }

        /// <summary>
        /// 检查消息发送管理器
        /// </summary>
        /// <param name="tag"></param>
        private static void CheckUpSendManager(ChattingSession tag)
        {
            // Group SMS sessions keep no IM send manager, so nothing is prepared for them.
            if (tag._SendType == SendType.GroupSms)
            {
                return;
            }
            // Work is done only while the call id still equals the default flag, meaning no IM
            // session id has been taken yet.
            if (tag._CallId == StringTable.StringTable.CommonClass.Send_Msg_Default_Flag)
            {
                if (tag._ChatType == ChatType.P2P)
                {
                    // For P2P chats the message instance is rebuilt from the peer's uri before the
                    // call id is read from it.
                    tag._MessageInstance = TabPageTagManager.CreateChattingContactMessageInstanceByUri(tag._Uri);
                }
                if (tag._MessageInstance != null && tag._MessageInstance._IMSendManager != null)
                {
                    try
                    {
                        // If reading the call id throws, or there is no send manager, the default
                        // flag is kept so a later call tries again.
                        tag._CallId = TabPageTagManager.GetCallIdByIMMessager(tag._MessageInstance._IMSendManager);
                    }
                    catch
                    {
                        tag._CallId = StringTable.StringTable.CommonClass.Send_Msg_Default_Flag;
                    }
                }
                else
                {
                    tag._CallId = StringTable.StringTable.CommonClass.Send_Msg_Default_Flag;
                }
            }


        }

        /// <summary>
        /// 发送消息
        /// </summary>
        public static void SendMessage()
        {
            // Sends the input box text; the session comes from the tab control's Tag, not from
            // _chattingContact as in the other methods.
            ChattingSession tag = ChatFrmManager.GetChatFrmManagerInstance()._ChatTabControl.Tag as ChattingSession;
            if (tag == null)
            {
                return;
            }
            OutputPanel op = ChatFrmManager.GetChatFrmManagerInstance()._outputPanel;
            if (op == null)
            {
                return;
            }
            // An empty string, including from a disabled input box, ends the send; whitespace-only
            // text is not filtered and is sent.
            string msg = ChatCommonMethod.GetSendMsg(op, tag);
            if (msg == "")
            {
                return;
            }
            // Strangers and SMS-mode logins skip send-manager preparation.
            if (tag._FriendType != FriendsType.Stranger && Common._loginStatu != LoginModel.Sms)
            {
                CheckUpSendManager(tag);
            }
            // The text is stored and displayed before any sending, so it appears in the panel even
            // if no send manager or SMS number is found later.
            CheckupConfigure(op, tag, msg);

            // Routing: online with FettionSms or any other send type goes through IM, online with
            // Sms or AddressList goes by SMS, and any login state other than Online always goes by
            // SMS.
            if (Common._loginStatu == LoginModel.Online)
            {
                if (tag._SendType == SendType.FettionSms)
                {
                    OnlineSendMessage(msg, tag);
                }
                else if (tag._SendType == SendType.Sms || tag._SendType == SendType.AddressList)
                {
                    SmsSendMessage(msg, tag);
                }
                else
                {
                    OnlineSendMessage(msg, tag);
                }
            }
            else
            {
                SmsSendMessage(msg, tag);
            }
            //添加最常用语
            FastInputManager.LastMessage(msg);
            op.tbInput.Focus();
            op.tbInput.Text = "";
        }


        public static void SendIMInvite(ChattingSession tag)
        {
            // Sends an IM invitation through the session's send manager, creating the manager
            // first if the message instance exists without one.
            if (tag._Uri == null) return;

            if (tag._MessageInstance != null && tag._MessageInstance._IMSendManager != null)
            {
                tag._MessageInstance._IMSendManager.InviteIM();
            }
            else if (tag._MessageInstance != null && tag._MessageInstance._IMSendManager == null)
            {
                // The manager is looked up by call id and uri first, then by uri alone; if the
                // message instance itself is null nothing happens.
                tag._MessageInstance._IMSendManager = Common.GetMessagerInstance().GetIMManager(tag._CallId, tag._Uri);
                if (tag._MessageInstance._IMSendManager == null)
                {
                    tag._MessageInstance._IMSendManager = Common.GetMessagerInstance().GetIMManager(tag._Uri);
                }
                tag._MessageInstance._IMSendManager.InviteIM();
            }
        }

        /// <summary>
        /// 发送延续会话信息
        /// </summary>
        /// <param name="tag"></param>
        public static void SendAliveMessage(NewCreateChatTabPageFlag tag)
        {
        }
        /// <summary>
        /// 在线状态发送
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="tag"></param>
        private static void OnlineSendMessage(string msg, ChattingSession tag)
        {
            // If there is no instance or manager, one is created from the peer uri and the call id
            // is derived from it, falling back to the default flag on error.
            if (tag._MessageInstance == null || tag._MessageInstance._IMSendManager == null)
            {
                tag._MessageInstance = TabPageTagManager.CreateChattingContactMessageInstanceByUri(tag._Uri);
                if (tag._MessageInstance != null && tag._MessageInstance._IMSendManager != null)
                {
                    try
                    {
                        tag._CallId = TabPageTagManager.GetCallIdByIMMessager(tag._MessageInstance._IMSendManager);
                    }
                    catch
                    {
                        tag._CallId = StringTable.StringTable.CommonClass.Send_Msg_Default_Flag;
                    }
                }

            }
            if (tag._MessageInstance != null && tag._MessageInstance._IMSendManager != null)
            {
                // The first online send clears the session's SMS-opened flag.
                if (tag._IsSmsModelOpenSession)
                {
                    tag._IsSmsModelOpenSession = false;
                }
                // If no manager could be obtained, the text is not sent over IM even though it is
                // already shown in the panel.
                tag._MessageInstance._IMSendManager.SendMessage(msg, true, tag._IsSendSms);
            }
        }

        /// <summary>
        /// Sms发送
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="tag"></param>
        private static void SmsSendMessage(string msg, ChattingSession tag)
        {
            // Only P2P and Sms chat types send by SMS; for other types this method does nothing.
            if (tag._ChatType == ChatType.P2P || tag._ChatType == ChatType.Sms)
            {
                // Sms and AddressList sessions text the contact's mobile number; other send types
                // use _SmsNumber, which is looked up once and cached on the session.
                if (tag._SendType == SendType.Sms || tag._SendType == SendType.AddressList)
                {
                    // SmsPhoneUtil decides per number whether the Unicode SMS API is used instead
                    // of the plain one.
                    if (SmsPhoneUtil.IsSendSmsByUnicode(tag._MobileNumber))
                    {
                        SmsApi.SendSmsUnicode(tag._MobileNumber, msg);
                    }
                    else
                    {
                        SmsApi.SendSms(tag._MobileNumber, msg);
                    }
                }
                else
                {
                    if (tag._SmsNumber == null || tag._SmsNumber == "")
                    {
                        tag._SmsNumber = ChatManager.GetSendSmsNumberByChattingSession(tag);
                        // If no SMS number can be found, the message is not sent.
                        if (tag._SmsNumber == null || tag._SmsNumber == "")
                        {
                            return;
                        }
                    }
                    if (SmsPhoneUtil.IsSendSmsByUnicode(tag._SmsNumber))
                    {
                        SmsApi.SendSmsUnicode(tag._SmsNumber, msg);
                    }
                    else
                    {
                        SmsApi.SendSms(tag._SmsNumber, msg);
                    }
                }
            }

        }


        /// <summary>
        /// 获取截面完整路径
        /// </summary>
        /// <returns></returns>
        private static string GetCameraFile()
        {
            try
            {
                // Returns a captured photo path, or null when nothing was captured, the device is
                // the emulator, free space is short, or any error occurs.
                if (Imps.Client.Mobile.Utility.PInvokeLib.GetDeviceType() == "Microsoft DeviceEmulator")//模拟器不支持拍照功能
                    return null;

                // Photos go to a Fetion camera folder under My Documents, created on first use.
                String path = Imps.Client.Mobile.Utility.PInvokeLib.GetFolderPath(FolderTypes.MyDocuments) + "\\Fetion\\FetionCameraFiles";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // At least 204800 bytes (200 × 1024) must be free in the folder, the same limit
                // TransferFile2 applies to files.
                if (Imps.Client.Mobile.Utility.PInvokeLib.GetDiskFreeSpace(path).FreeBytesAvailable < 204800L)
                {
                    MessageBox.Show(string.Format(StringTable.StringTable.FileShare.FreeSpaceWarning, path), StringTable.StringTable.FileShare.FreeSpaceWarningCaption);
                    return null;
                }

                string localpath;
                // On this device model a photo is taken synchronously through the vendor API and
                // its path returned on success; any failure gives null.
                if (ToolsUtility.IsLenovoEt880)
                {
                    localpath = ToolsUtility.GetCameraPicturePath(path);
                    try
                    {
                        if (Imps.Client.Mobile.FetionApiCSharpWrap.Camera.LenovoEt880Api.GetPhoto(localpath))
                        {
                            return localpath;
                        }
                    }
                    catch
                    {
                    }

                    return null;
                }
                else
                {
                    // On OS major version 4 or lower the capture is asynchronous: one shared
                    // camera is created lazily with its completion handler attached only at
                    // creation, so the handler is registered once, and this method then falls
                    // through to return null.
                    if (Environment.OSVersion.Version.Major <= 4)
                    {
                        try
                        {
                            if (null == _camera)
                            {
                                _camera = new Utility.Camera();
                                _camera.Resolution = Utility.Resolution.vgaland640x480;

                                _camera.CaptureCompleted += new CameraEventHandler(camera_CaptureCompleted);
                            }
                            _camera.Capture(path, CaptureType.Still);
                        }
                        catch (Exception ex)
                        {
                            string error = ex.Message;
                        }
                    }
                    else
                    {
                        // Newer systems show the system camera dialog in still mode at 640 × 480
                        // and return the file name when the dialog returns OK with a non-empty
                        // name.
                        Imps.Client.Mobile.Utility.PInvokeLib.SHCAMERACAPTURE capture = new Imps.Client.Mobile.Utility.PInvokeLib.SHCAMERACAPTURE();
                        capture.hwndOwner = IntPtr.Zero;
                        capture.StillQuality = Imps.Client.Mobile.Utility.PInvokeLib.CAMERACAPTURE_STILLQUALITY.CAMERACAPTURE_STILLQUALITY_DEFAULT;
                        capture.pszInitialDir = path;
                        capture.pszDefaultFileName = ToolsUtility.GetCameraPicturePath();
                        capture.pszTitle = MainFormControlManager.MyMainForm.Text;
                        capture.VideoTypes = Imps.Client.Mobile.Utility.PInvokeLib.CAMERACAPTURE_VIDEOTYPES.CAMERACAPTURE_VIDEOTYPE_ALL;
                        capture.nResolutionWidth = 640;
                        capture.nResolutionHeight = 480;
                        capture.nVideoTimeLimit = 15;//15s
                        capture.Mode = Imps.Client.Mobile.Utility.PInvokeLib.CAMERACAPTURE_MODE.CAMERACAPTURE_MODE_STILL;

                        if (Imps.Client.Mobile.Utility.PInvokeLib.ShowCameraDialog(MainFormControlManager.MyMainForm, capture) == DialogResult.OK && capture.szFile != null && capture.szFile.Length > 0)
                        {
                            try
                            {
                                return capture.szFile;
                            }
                            catch (IOException ioe)
                            {
                                string error1 = ioe.Message;
                            }
                            catch (Exception ex)
                            {
                                string error2 = ex.Message;
                            }
                            finally
                            {
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return null;
        }



        /// <summary>
        /// OEM 摄像头捕捉时调用扥方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void camera_CaptureCompleted(object sender, CameraEventArgs e)
        {
            // Completion handler for the shared camera: sends the captured file when a path is
            // given, swallowing any error, then brings the main window to the front by finding it
            // through its title text.
            if (e.Path != string.Empty)
            {
                try
                {
                    TransferFile(e.Path);
                }
                catch (IOException ioe)
                {
                }
                catch (Exception ex)
                {
                }
                finally
                {
                }
            }
            Win32Api.SetForegroundWindow(Win32Api.FindWindow(null, MainFormControlManager.MyMainForm.Text));
        }

        public static void MakeCall()
        {

            // Dials the contact's mobile number after the fee confirmation; cancelling disables
            // ToolsUtility.ipanel, and an empty number means no call.
            if (MessageBox.Show(StringTable.HistoryText.Call_Phone_Fee_Tip, StringTable.StringTable.MessageBox.InfoCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK)
            {
                if (ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._MobileNumber != null && ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._MobileNumber != "")
                {
                    Imps.Client.Mobile.Util.CallPhone.MakeCall(ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._MobileNumber);
                }
            }
            else
            {
                ToolsUtility.ipanel.Enabled = false;
            }
        }

        /// <summary>
        /// 传输语音剪辑
        /// </summary>
        /// <param name="FilePath"></param>
        public static void TransferVoiceClip(string FilePath)
        {
            // Voice clips go through the same path as files, with the VoiceClip type.
            TransferFile2(FilePath, MessageType.VoiceClip);
        }


        /// <summary>
        /// 文件最大信息提示
        /// </summary>
        /// <returns></returns>
        private static string GetFileMaxSizeTip(MessageType type)
        {
            // Any type other than File gets the fixed voice-clip size message.
            if (type == MessageType.File)
            {
                return StringTable.StringTable.FileShare.FileSizeWarning;
            }
            else
            {
                return "语音剪辑最大不超过200K";
            }
        }
        /// <summary>
        /// 传输文件
        /// </summary>
        /// <param name="filepath"></param>
        private static void TransferFile2(string filepath, MessageType type)
        {

            #region 语音剪辑发送
            string path = filepath;
            // The file length is cast to int, and files and voice clips share the 204800-byte
            // limit: a 307200-byte file only shows the size tip and is not sent.
            FileInfo file = new FileInfo(path);
            int filesize = (int)file.Length;
            string filename = file.Name;
            if (filesize > 204800)
            {
                MessageBox.Show(GetFileMaxSizeTip(type), StringTable.StringTable.MessageBox.InfoCaption);
            }
            else
            {
                ChattingSession tag = ChatFrmManager.GetChatFrmManagerInstance()._chattingContact;

                OutputPanel op = ChatFrmManager.GetChatFrmManagerInstance()._outputPanel;
                string nickName = AccountsManager._MyUserInfoConfig.userInfo.contact.GetNickName;
                if (op != null)
                {
                    // A new item id is drawn and the transfer shown in the panel as Waiting; the
                    // last TransferFiles argument is true for voice clips.
                    int itemId = ToolsUtility.GetFileID();
                    TransmissionStatus transmissionStatus = TransmissionStatus.Waiting;
                    if (type == MessageType.File)
                        op.TransferFiles(nickName, path, itemId, transmissionStatus, false, DateTime.Now.ToShortTimeString());
                    else
                        op.TransferFiles(nickName, path, itemId, transmissionStatus, true, DateTime.Now.ToShortTimeString());
                    // The id sent with the file is op.SelectItems.ID, read after TransferFiles,
                    // not itemId.
                    if (tag._MessageInstance != null && tag._MessageInstance._IMSendManager != null)
                    {
                        if (type == MessageType.File)
                        {
                            tag._MessageInstance._IMSendManager.SendFile(tag._Uri, filename, path, filesize, op.SelectItems.ID);
                        }
                        else
                        {
                            tag._MessageInstance._IMSendManager.SendFile_VoiceClip(tag._Uri, tag._Uri, filename, path, filesize, op.SelectItems.ID);
                        }
                    }
                    else if (tag._ChatType == ChatType.P2P)
                    {
                        tag._MessageInstance._IMSendManager = Common.GetMessagerInstance().GetIMManager(tag._Uri);
                        if (tag._MessageInstance._IMSendManager != null)
                        {
                            try
                            {
                                tag._CallId = TabPageTagManager.GetCallIdByIMMessager(tag._MessageInstance._IMSendManager);
                            }
                            catch
                            {
                                tag._CallId = StringTable.StringTable.CommonClass.Send_Msg_Default_Flag;
                            }


                            if (type == MessageType.File)
                            {
                                tag._MessageInstance._IMSendManager.SendFile(tag._Uri, filename, path, filesize, op.SelectItems.ID);
                            }
                            else
                            {
                                tag._MessageInstance._IMSendManager.SendFile_VoiceClip(tag._Uri, tag._Uri, filename, path, filesize, op.SelectItems.ID);
                            }
                        }
                    }
                    // Files get upload-type share args and voice clips download-type args, both
                    // with Waiting status.
                    ShareContentEventArgs args = GetfileShareContentArgs(itemId, type == MessageType.File ? true : false);
                    MessageItems message = op.SelectItems;
                    ShareContentEventArgs tempArg = args;
                    tempArg.filename = filename;
                    message.ShareEventArgs = tempArg;
                    // Raises the untransferred-file count that CheckupAllowCloseFrm checks before
                    // closing.
                    tag._MessageInstance._FileUnTransferedCount++;

                    // The memory record uses the file path as both url and location and is stored
                    // with status Failure, which CheckupAllowCloseFrm treats like Waiting when
                    // cancelling transfers on close.
                    ChatCommonMethod.AddFileTransferMessageToMemory(tag, nickName, "", (type == MessageType.File ? StringTable.FileTransferText.OutputPanel_Send_File_NickName : StringTable.FileTransferText.OutputPanel_Send_Voice_Clip_Text) + path, filepath, filepath, type, args, itemId, Utility.TransmissionStatus.Failure);
                    op.tbInput.Focus();
                }

            }
            #endregion


        }

        private static ShareContentEventArgs GetfileShareContentArgs(int itemId, bool isUploadFile)
        {
            // Builds share arguments for a new transfer with the given id; isUploadFile picks
            // between the upload and download transfer types, and the status always starts as
            // Waiting.
            ShareContentEventArgs args = new ShareContentEventArgs();
            args.fileid = itemId;
            if (isUploadFile)
            {
                args.type = SendItemType.UploadTransferingFile;
            }
            else
            {
                args.type = SendItemType.DownLoadTransferringFile;
            }
            args.StatusType = ShareContentEventType.Waiting;

            return args;
        }

        private static void TransferFile(String FilePath)
        {
            // Ordinary files use TransferFile2 with the File type.
            TransferFile2(FilePath, MessageType.File);
        }

        /// <summary>
        /// 获取发送的消息
        /// </summary>
        /// <param name="op"></param>
        /// <returns></returns>
        private static string GetSendMsg(OutputPanel op, ChattingSession tag)
        {
            // Returns the input text untrimmed, or an empty string when the box is disabled, which
            // SendMessage treats as nothing to send.
            if (op.tbInput.Enabled)
                return op.tbInput.Text;
            return "";
        }

        #endregion
        /// <summary>
        /// 取消发送手机语聊
        /// </summary>
        public static void CancelVoiceInvite()
        {
            // Cancels a pending voice call on the current chat and posts a cancellation note.
            ChattingSession chattingSession = ChatFrmManager.GetChatFrmManagerInstance()._chattingContact;
            //1 发送取消邀请请求
            if (chattingSession._MessageInstance != null && chattingSession._MessageInstance._IVRManager != null)
            {
                // Only when an IVR manager exists are the call cancelled, the call id reset to 0,
                // Common._IsIVREndInvited set back to true and the send menu restored with id 310.
                chattingSession._MessageInstance._IVRManager.Cancel();
                chattingSession._IVRCallId = 0;
                Common._IsIVREndInvited = true;

                ChatCommonMethod.SetSendMessageMenuItemProperty(MenuItemsControlManager.ChatSend, 310);
            }
            //2输出栏中输出（被取消语音聊天）提示
            OutputPanel op = ChatFrmManager.GetChatFrmManagerInstance()._outputPanel;
            // The invite button is re-enabled and the note is stored and shown whether or not a
            // call was actually cancelled.
            if (op != null)
            {
                ChatPageButtonManager.SetInviteVoiceCallButtonStatu(op, 4, true);
                ChatCommonMethod.AddMessageToMemory(chattingSession, StringTable.StringTable.MessageBox.InfoCaption, "", MessageType.Other, StringTable.StringTable.CommonClass.Chat_Cancel_IVR_Text, true, StringTable.StringTable.MessageBox.InfoCaption);
                OutputPanelManager.AddMessageToOutputPanel(StringTable.StringTable.CommonClass.Add_Message_Type_System, StringTable.StringTable.CommonClass.Chat_Cancel_IVR_Text, "", MessageType.Other, op);
                op.tbInput.Focus();
            }
        }

        /// <summary>
        /// 设置发送消息菜单字段
        /// </summary>
        public static void SetSendMessageMenuItemProperty(MenuItem miSendMessage, int id)
        {
            // Changes only menu items that are MenuItemEx: id 311 gets the cancel text, 310 or 312
            // the send text, and any other id leaves both Id and Text unchanged.
            if (miSendMessage == null)
            {
                return;
            }
            MenuItemEx menu = miSendMessage as MenuItemEx;
            if (menu == null)
            {
                return;
            }
            if (id == 311)
            {
                menu.Id = id;
                menu.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.MenuItem_Send_Cancel_Text;
            }
            else if (id == 310 || id == 312)
            {
                menu.Id = id;
                menu.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.MenuItem_Send_Text;
            }
        }
        #endregion

        /// <summary>
        /// 检测邀请多人聊天菜单
        /// </summary>
        /// <param name="tag"></param>
        public static bool CheckUpInviteMultiChat(ChattingSession tag)
        {
            // Decides whether the invite-to-multi-chat option is allowed; SMS sessions,
            // notification sessions, inactive sessions and SMS-mode logins are refused first.
            if (tag == null)
            {
                return false;
            }
            if (tag._IsSendSms)
            {
                return false;
            }
            if (tag._SendType == SendType.Notification)
            {
                return false;
            }
            if (!tag.IsEnableActive)
            {
                return false;
            }
            if (Common._loginStatu == LoginModel.Sms)
            {
                return false;
            }
            // For a group, it is refused once the participant count reaches
            // batch_sms_max_receivers: with a limit of 10, ten uris already give false; MultiChat
            // sessions are refused as well.
            if (IsMultiChat(tag))
            {
                if (tag._MessageInstance._IMSendManager.uriList != null && tag._MessageInstance._IMSendManager.uriList.Count >= Convert.ToInt32(ToolsUtility._systemConfig.Parameters.batch_sms_max_receivers))
                {
                    return false;
                }
                else if (tag._SendType == SendType.MultiChat)
                {
                    return false;
                }
                return true;
            }
            else
            {
                // For a one-to-one chat, the contact's friend type is copied onto the session as a
                // side effect, and only Friends who are online and not blocked qualify.
                UserInfo user = ContactsManager.GetUserDetailsByUri(tag._Uri);
                if (user == null)
                {
                    return false;
                }
                tag._FriendType = user.contact._friendsType;
                if (tag._FriendType == FriendsType.Friends)
                {
                    if (!CheckupOnline(user))
                    {
                        return false;
                    }
                    if (user.Enable_Group == RelationStatus.Blocked)//对方被屏蔽
                    {
                        return false;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }

        }

        /// <summary>
        /// 检测是否在线
        /// </summary>
        /// <param name="buddyInfo"></param>
        /// <returns></returns>
        public static bool CheckupOnline(UserInfo buddyInfo)
        {
            // A status of Offline or a raw value of -1 counts as not online; every other status
            // counts as online.
            if (buddyInfo.contact._statuType == StatusType.Offline || (int)buddyInfo.contact._statuType == -1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检测是否是多人聊天
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static bool IsMultiChat(ChattingSession tag)
        {
            // True only when a send manager exists and reports MultiParty.
            if (tag._MessageInstance != null && tag._MessageInstance._IMSendManager != null && tag._MessageInstance._IMSendManager.MultiParty)
            {
                return true;
            }
            return false;

        }
        /// <summary>
        /// Shared camera for OS major version 4 or lower, created once by GetCameraFile and reused
        /// for later captures.
        /// </summary>
        private static Camera _camera;

    }
}
