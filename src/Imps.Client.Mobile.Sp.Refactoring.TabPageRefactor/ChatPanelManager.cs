/*
 * Builds a ChatPanel for one chat session and fills it with the session's stored messages.
 * CreateChatPanel sets the title and time display, hooks the message list events, builds the
 * button bar through ChatPageButtonManager and disables buttons for disconnected or SMS login
 * states. It then replays the history. The two static AddMessageToChatPanel overloads turn one
 * message into a list item: one handles text and system messages, the other handles file and
 * voice-clip messages. OK key, click and gesture on any panel's list all open the context menu for
 * the item selected in ChatFrmManager's current panel.
 */
using Imps.Client.Mobile.ControlsEx;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Controls;
using System.Drawing;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;
using Imps.Client.Mobile.Sp.CoreInterface;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Util;

namespace Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor
{
    public class ChatPanelManager
    {
        #region Fields

        /// <summary>
        /// One context menu manager is shared by every panel this instance creates.
        /// </summary>
        ContextMenuExManager _ContactMenuExManager;

        #endregion
        #region Constructors

        public ChatPanelManager()
        {
            this._ContactMenuExManager = new ContextMenuExManager();
        }

        #endregion
        #region Methods

        /// <summary>
        /// 创建聊天面板
        /// </summary>
        public ChatPanel CreateChatPanel(ChattingSessionBase chatSession)
        {
            ChatPanel chatPanel = new ChatPanel();

            chatPanel.Location = new Point(0, 0);

            chatPanel.ShowTime = ToolsUtility.MyFetionConfigure.SendTime;

            chatPanel.TitleTab.BgIco = BmpManager.Tab.BgBmp;
            chatPanel.TitleTab.XqMessage = chatSession.m_sNickName;

            RegisterChatPanelEvent(chatPanel);

            ChatPageButtonManager.CreateChatButtonBar(chatPanel, chatSession);

            // A logon status value of 4 and the SMS login mode both put the button bar into its
            // disconnected-mode state; SMS mode also shows the SMS icon in the title tab.
            if (LoginInfo.LoginInfoInstance.GetLoginInfoInstance()._UserLogonStatus.currentStatus == 4)
            {
                ChatPageButtonManager.SetDisconnModeButtonEnable(chatPanel);
            }
            if (ToolsUtility._loginStatu == LoginModel.SmsMode)//sms mode
            {
                ChatPageButtonManager.SetDisconnModeButtonEnable(chatPanel);
                chatPanel.TitleTab.EquipmentIco = BmpManager.Chat.SmsBmp;
            }

            // History is replayed last, into a panel whose title and buttons are already set.
            AddMsgToChatPanel(chatSession, chatPanel);

            return chatPanel;
        }

        /// <summary>
        /// Each null check and the count check guard the next step, so a missing message instance,
        /// a null list or an empty list leaves the panel empty.
        /// </summary>
        void AddMsgToChatPanel(ChattingSessionBase contact, ChatPanel chatPanel)
        {
            if (contact._MessageInstance != null)
            {
                if (contact._MessageInstance._MessageList != null)    //如果聊天对象的消息记录链表不为空
                {
                    if (contact._MessageInstance._MessageList.Count > 0)
                    {
                        string name = string.Empty;

                        // The list's SyncRoot is held for the whole loop, so code that takes the
                        // same lock cannot change the list during enumeration.
                        lock (contact._MessageInstance._MessageList.SyncRoot)
                        {
                            foreach (MessageItemBase msg in contact._MessageInstance._MessageList)//遍历
                            {
                                if (msg != null)
                                {
                                    // File messages go to the file overload with their share
                                    // arguments, item ID and file URL; every other message takes
                                    // the text path below.
                                    FileMessageItem fileMsg = msg as FileMessageItem;

                                    if (fileMsg != null)
                                    {
                                        AddMessageToChatPanel(fileMsg._fileShareContentArgs, fileMsg._FromNickName,
                                            fileMsg._Time, msg._MessageContent, fileMsg.m_bSelf, msg.m_MsgItemType,
                                            fileMsg._itemId, fileMsg._FileUrl, chatPanel);
                                    }
                                    else
                                    {
                                        // The first matching rule picks the display name.
                                        // Multi-party sessions, PC-to-mobile sends and messages
                                        // whose URI equals the message box caption string keep the
                                        // raw sender nickname. The user's own URI goes through
                                        // GetMyNickName. Anything else is resolved against the
                                        // contact by GetMessageNickName.
                                        if (contact._MessageInstance._IMSendManager != null
                                            && contact._MessageInstance._IMSendManager.MultiParty)
                                        {
                                            name = msg._FromNickName;
                                        }
                                        else if (contact._SendType == SendType.kPcToMobileSendMessage)
                                        {
                                            name = msg._FromNickName;
                                        }
                                        else if (msg._Uri != null && msg._Uri == AccountsManager._MyUserInfoConfig.userInfo.contact._Uri)
                                        {
                                            name = CommonManager.GetMyNickName(msg._FromNickName);
                                        }
                                        else if (msg._Uri == StringTable.MessageBox.InfoCaption)
                                        {
                                            name = msg._FromNickName;
                                        }
                                        else
                                        {
                                            name = CommonManager.GetMessageNickName(msg._FromNickName, contact);
                                        }

                                        // A message with a null name or null content is not shown,
                                        // but it is still marked read below.
                                        if (name != null && msg._MessageContent != null)
                                        {
                                            AddMessageToChatPanel(name, msg._Time, msg._MessageContent,
                                                  msg.m_bSelf, msg.m_MsgItemType, chatPanel);
                                        }
                                    }

                                    // Every non-null message is marked read once it has been
                                    // visited, whether or not it was added to the panel.
                                    msg._IsReadedMessage = true;
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// A system message is always added, without a name check. Any other type needs a non-blank
        /// name, or it is dropped. Both kinds are appended with Push_Back_UpdateScroll.
        /// </summary>
        public static void AddMessageToChatPanel(string name, System.DateTime dTime, string msg, bool bSelf
            , ChatMsgItemType msgItemType, ChatPanel chatPanel)
        {
            ChatListBoxItem item = null;

            switch (msgItemType)
            {
                case ChatMsgItemType.SYSTEM_TYPE:
                    ChatMsgItemSystem sysChatMsgItem = new ChatMsgItemSystem(dTime, msg, chatPanel.MsgListBox);
                    sysChatMsgItem.m_ItemStatusType = msgItemType;

                    item = new ChatListBoxItem(sysChatMsgItem);
                    chatPanel.MsgListBox.Push_Back_UpdateScroll(item);
                    break;
                default:
                    // IsNullOrEmpty alone lets whitespace through; the Trim test also rejects a
                    // name such as three spaces.
                    if (!string.IsNullOrEmpty(name) && !(name.Trim() == string.Empty))
                    {
                        ChatMsgItemNormal cmin = new ChatMsgItemNormal(name, dTime, msg, bSelf, chatPanel.MsgListBox);

                        cmin.m_ItemStatusType = msgItemType;

                        item = new ChatListBoxItem(cmin);
                        chatPanel.MsgListBox.Push_Back_UpdateScroll(item);
                    }
                    break;
            }

            //发送消息后清空消息编辑框
            if (bSelf)
                chatPanel.MsgTextBox.Text = string.Empty;
        }

        /// <summary>
        /// Only the listed file and voice-clip types produce an item. Each item carries the share
        /// arguments in Tag, the item ID in m_nID and the path in m_sSendFilePath. A self message
        /// clears the edit box even when its type added nothing.
        /// </summary>
        public static void AddMessageToChatPanel(ShareContentEventArgs args, string name
            , System.DateTime dTime, string msg, bool bSelf
            , ChatMsgItemType msgItemType, int nItemID, string sLocalPath
            , ChatPanel chatPanel)
        {
            ChatListBoxItem item = null;

            switch (msgItemType)
            {
                case ChatMsgItemType.NORMAL_FILE_MESSAGE_NEW_TYPE:           //普通新版文件
                case ChatMsgItemType.NORMAL_FILE_MESSAGE_DOWNLOAD_TYPE:      //普通接收文件
                case ChatMsgItemType.NORMAL_FILE_MESSAGE_DOWNLOADED_TYPE:     //普通下载文件
                case ChatMsgItemType.NORMAL_FILE_MESSAGE_SEND_TYPE:          //普通发送文件
                case ChatMsgItemType.NORMAL_FILE_MESSAGE_SENDED_TYPE:        //普通发送文件
                case ChatMsgItemType.NORMAL_FILE_MESSAGE_DOWNLOAD_TYPE_GROUP://群发接收文件
                case ChatMsgItemType.NORMAL_FILE_MESSAGE_DOWNLOADED_TYPE_GROUP://群发下载文件
                case ChatMsgItemType.NORMAL_FILE_MESSAGE_SEND_TYPE_GROUP:    //群发发送文件
                case ChatMsgItemType.NORMAL_FILE_MESSAGE_SENDED_TYPE_GROUP:  //群发发送文件
                    ChatMsgItemFile cmif = new ChatMsgItemFile(name, dTime, msg, bSelf, chatPanel.MsgListBox);

                    cmif.m_ItemStatusType = msgItemType;

                    item = new ChatListBoxItem(cmif);
                    item.Tag = args;
                    item.m_nID = nItemID;
                    item.m_sSendFilePath = sLocalPath;
                    // File and voice items are appended with Push_Back, unlike the text overload,
                    // which uses Push_Back_UpdateScroll.
                    chatPanel.MsgListBox.Push_Back(item);
                    break;
                case ChatMsgItemType.NORMAL_VOICECLIP_MESSAGE_NEW_TYPE:
                case ChatMsgItemType.NORMAL_VOICECLIP_MESSAGE_RECVING_TYPE:     //接收语音（对方录制短信息语音）
                case ChatMsgItemType.NORMAL_VOICECLIP_MESSAGE_RECVED_TYPE:      //接收语音下载（对方录制短信息语音）
                case ChatMsgItemType.NORMAL_VOICECLIP_MESSAGE_SENDING_TYPE:     //发送语音（对方录制短信息语音）
                case ChatMsgItemType.NORMAL_VOICECLIP_MESSAGE_SENDED_TYPE:      //发送语音成功（对方录制短信息语音）
                case ChatMsgItemType.GROUP_VOICECLIP_MESSAGE_NEW_TYPE:
                case ChatMsgItemType.GROUP_VOICECLIP_MESSAGE_RECVING_TYPE:
                case ChatMsgItemType.GROUP_VOICECLIP_MESSAGE_RECVED_TYPE:
                case ChatMsgItemType.GROUP_VOICECLIP_MESSAGE_SENDING_TYPE:
                case ChatMsgItemType.GROUP_VOICECLIP_MESSAGE_SENDED_TYPE:
                    ChatMsgItemVoiceClip cmiv = new ChatMsgItemVoiceClip(name, dTime, msg, bSelf, chatPanel.MsgListBox);

                    cmiv.m_ItemStatusType = msgItemType;

                    item = new ChatListBoxItem(cmiv);
                    item.Tag = args;
                    item.m_nID = nItemID;
                    item.m_sSendFilePath = sLocalPath;
                    chatPanel.MsgListBox.Push_Back(item);
                    break;
                // Any other type adds no item.
                default:
                    break;
            }

            //发送消息后清空消息编辑框
            if (bSelf)
                chatPanel.MsgTextBox.Text = string.Empty;
        }

        void RegisterChatPanelEvent(ChatPanel chatPanel)
        {
            // All three list events end in the same handler, so OK key, tap and gesture open the
            // same context menu.
            chatPanel.MsgListBox.OKKeyEvent += new ControlBase.OKKeyHandler(MsgListBox_OKKeyEvent);
            chatPanel.MsgListBox.ClickEvent += new ControlBase.ClickHandler(MsgListBox_ClickEvent);
            chatPanel.MsgListBox.GestureEvent += new ControlBase.GestureHandler(MsgListBox_GestureEvent);
        }

        /// <summary>
        /// The gesture point is ignored; the gesture acts as an OK key press.
        /// </summary>
        void MsgListBox_GestureEvent(Point ptInControl)
        {
            MsgListBox_OKKeyEvent();
        }

        /// <summary>
        /// The point and the repeat-click flag are ignored.
        /// </summary>
        void MsgListBox_ClickEvent(Point ptInControl, bool bClickAgain)
        {
            MsgListBox_OKKeyEvent();
        }

        void MsgListBox_OKKeyEvent()
        {
            // The selection is read from ChatFrmManager's current m_ChatPanel, not from the list
            // that raised the event. The as-cast yields null when nothing is selected or the item
            // is not a ChatListBoxItem, and that null is passed on unchanged.
            ChatListBoxItem item = ChatFrmManager.GetChatFrmManagerInstance().m_ChatPanel.MsgListBox.SelectedItem as ChatListBoxItem;

            this._ContactMenuExManager.InitContextMenu(item);
        }

        #endregion
    }
}
