/*
 * Builds the soft-key menu for one-to-one contact chats on top of GroupChatMenu. The left key
 * sends. The right Options menu adds share, voice, voice clip, SMS, history and group-invite
 * entries to the inherited face, quick-input and Return entries. GetMainMenu wires both keys, then
 * CreateMainMenu creates every item before attaching it, because attaching reads the fields the
 * initializers fill. On each Options popup, the ChattingSession held in the chat tab control's Tag
 * decides which entries are enabled. The click handlers act on that same session or on the shared
 * output panel.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.History;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor;
using Imps.Client.UI.Utility.History;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    public class ContactsChatMenu : GroupChatMenu
    {
        /// <summary>
        /// miChatShare is only a parent. Its children miChatShareFile and miChatShareCamera carry
        /// the click handlers and are enabled or disabled one by one.
        /// </summary>
        protected MenuItem miChatShare;
        protected MenuItem miChatShareFile;
        protected MenuItem miChatShareCamera;

        protected MenuItem miVoiceClipMessage;
        /// <summary>
        /// miChatVoice is the parent of miChatVoicePhone and miChatVoiceInvite. The popup logic
        /// always leaves this parent enabled and switches only the children.
        /// </summary>
        protected MenuItem miChatVoice;
        protected MenuItem miChatVoicePhone;
        protected MenuItem miChatVoiceInvite;
        protected MenuItem miChatOptionHistory;
        /// <summary>
        /// Checkable toggle whose Checked state is copied into the session's _IsSendSms flag by
        /// miChatOptionSms_Click.
        /// </summary>
        protected MenuItem miChatOptionSms;

        protected MenuItem miChatInviteMultiChat;

        #region 构造

        public ContactsChatMenu() { }

        #endregion

        //注册菜单事件
        private void RegisterBaseMenuItemEvent()
        {
            // Wires the left key as Send with Id 310, the value _myLeftMenuItem_Click dispatches
            // on. The key is stored in MenuItemsControlManager.ChatSend and this menu in
            // MainFormControlManager.GetChatMenuInstance, so they can be reached outside this
            // class.
            _myLeftMenuItem.Text = StringTable.CommonClass.MenuItem_Send_Text;
            _myLeftMenuItem.Click += _myLeftMenuItem_Click;
            _myLeftMenuItem.Id = 310;
            MenuItemsControlManager.ChatSend = _myLeftMenuItem;
            _myRightMenuItem.Text = StringTable.MainForm.miChatOptions;
            _myRightMenuItem.Popup += _myRightMenuItem_Popup;
            MainFormControlManager.GetChatMenuInstance = this;
        }

        /// <summary>
        /// Does not call the base GetMainMenu or the base RegisterBaseMenuItemEvent, so the
        /// left-key and popup handlers attached are this class's own. It returns _myMainMenu
        /// directly once it is built.
        /// </summary>
        public override MainMenu GetMainMenu()
        {
            RegisterBaseMenuItemEvent();
            CreateMainMenu(null);
            return _myMainMenu;
        }

        //创建聊天菜单主菜单
        public override void CreateMainMenu(TabPageTag tag)
        {
            // Right-menu items are created and attached before the two keys are added to the main
            // menu, so the Options key already carries its submenu.
            CreateRightMenuItems();
            _myMainMenu.MenuItems.Add(_myLeftMenuItem);
            _myMainMenu.MenuItems.Add(_myRightMenuItem);
        }

        /// <summary>
        /// Appends the Options entries to _myRightMenuItem and returns it, with fresh separator
        /// items on each call. The item fields must already have been created by
        /// InitializeRightMenuItems, as CreateMainMenu does.
        /// </summary>
        public MenuItem GetRightBaseMenuItem()
        {
            AddRightMenuToBaseRM();
            return _myRightMenuItem;
        }

        //创建聊天菜单右键菜单
        protected override void CreateRightMenuItems()
        {
            // Initialization must come first, because AddRightMenuToBaseRM adds the fields as they
            // stand and would otherwise pass null items.
            InitializeRightMenuItems();
            AddRightMenuToBaseRM();
        }

        #region 右键菜单栏加载

        protected override void AddRightMenuToBaseRM()
        {
            // The add order is the on-screen order: face and quick input, a separator, the
            // share/voice-clip/SMS/voice group, a separator, history and group invite, a
            // separator, then Return. Each separator is a new MenuItem whose Text is "-".
            _myRightMenuItem.MenuItems.Add(miChatInsertFace);
            _myRightMenuItem.MenuItems.Add(miChatInput);
            MenuItem miChatOptionsSpace = new MenuItem { Text = "-" };
            _myRightMenuItem.MenuItems.Add(miChatOptionsSpace);
            _myRightMenuItem.MenuItems.Add(miChatShare);
            _myRightMenuItem.MenuItems.Add(miVoiceClipMessage);
            _myRightMenuItem.MenuItems.Add(miChatOptionSms);
            _myRightMenuItem.MenuItems.Add(miChatVoice);
            MenuItem miChatOptionsSpace3 = new MenuItem { Text = "-" };
            _myRightMenuItem.MenuItems.Add(miChatOptionsSpace3);
            _myRightMenuItem.MenuItems.Add(miChatOptionHistory);
            _myRightMenuItem.MenuItems.Add(miChatInviteMultiChat);
            MenuItem miChatOptionsSpace4 = new MenuItem { Text = "-" };
            _myRightMenuItem.MenuItems.Add(miChatOptionsSpace4);
            _myRightMenuItem.MenuItems.Add(miChatClosePage);
        }

        #endregion

        #region 右键菜单初始化

        protected override void InitializeRightMenuItems()
        {
            // The base items (face, quick input, Return) are created first, then the contact-chat
            // items. Each initializer replaces its fields with new MenuItem objects.
            base.InitializeRightMenuItems();
            InitializemiShare();
            InitializeVoice();
            InitializeVoiceMessage();
            InitializeOption();
            InitializeInviteMultiChat();
        }

        protected override void InitializeInviteMultiChat()
        {
            miChatInviteMultiChat = new MenuItem
            {
                Text = StringTable.MainForm.miChatInvite
            };
            miChatInviteMultiChat.Click += miChatInviteMultiChat_Click;
        }

        protected override void InitializeOption()
        {
            miChatOptionHistory = new MenuItem
            {
                Text = "历史消息"
            };
            miChatOptionHistory.Click += miChatOptionHistory_Click;
            miChatOptionSms = new MenuItem
            {
                Text = StringTable.MainForm.miChatOptionSms
            };
            miChatOptionSms.Click += miChatOptionSms_Click;
        }

        protected void InitializeVoiceMessage()
        {
            miVoiceClipMessage = new MenuItem { Text = "语音消息" };
            miVoiceClipMessage.Click += miVoiceMessage_Click;
        }

        protected override void InitializeVoice()
        {
            // The parent gets no Click handler, only the two children act. The children are
            // created and wired before being added under the parent.
            miChatVoice = new MenuItem { Text = StringTable.MainForm.miChatVoice };
            miChatVoicePhone = new MenuItem { Text = MobileContactMenuText.MakeCallText };
            miChatVoicePhone.Click += miChatVoicePhone_Click;
            miChatVoiceInvite = new MenuItem
            {
                Text = StringTable.MainForm.miChatVoiceInvite
            };
            miChatVoiceInvite.Click += miChatVoiceInvite_Click;
            miChatVoice.MenuItems.Add(miChatVoicePhone);
            miChatVoice.MenuItems.Add(miChatVoiceInvite);
        }

        protected override void InitializemiShare()
        {
            // Uses the same parent/child layout as the voice menu: the file and camera children
            // act, and the parent only opens them.
            miChatShare = new MenuItem { Text = StringTable.MainForm.miShare };
            miChatShareFile = new MenuItem { Text = StringTable.MainForm.miChatShare };
            miChatShareFile.Click += miChatShareFile_Click;
            miChatShareCamera = new MenuItem
            {
                Text = StringTable.MainForm.miShareCamera
            };
            miChatShareCamera.Click += miChatShareCamera_Click;
            miChatShare.MenuItems.Add(miChatShareFile);
            miChatShare.MenuItems.Add(miChatShareCamera);
        }

        private void miChatShareCamera_Click(object sender, EventArgs e) => ChatCommonMethod.CamerShareFile();

        private void miChatShareFile_Click(object sender, EventArgs e) => ChatCommonMethod.ShareFile();

        #endregion

        #region 菜单事件

        private void miChatOptionSms_Click(object sender, EventArgs e)
        {
            // The active session is the Tag of the chat tab control. Without a ChattingSession
            // there, the click does nothing.
            ChattingSession session = ChatFrmManager.GetChatFrmManagerInstance()._ChatTabControl.Tag as ChattingSession;
            if (session == null)
                return;

            // A TemporaryChat session stays in SMS mode. The item is forced checked, and the
            // session flag, tip and input limit are left unchanged.
            if (session._FriendType == FriendsType.TemporaryChat)
            {
                miChatOptionSms.Checked = true;
                return;
            }
            // Any other session flips the check and copies it into session._IsSendSms.
            miChatOptionSms.Checked = !miChatOptionSms.Checked;
            session._IsSendSms = miChatOptionSms.Checked;
            // Turning SMS off releases the pinned status tip, restores the contact's tip through
            // UpdateTipMessage and resets the input length to the chat limit. Turning it on pins
            // the SMS tip and switches to the SMS limit, so the text box limit follows the chosen
            // mode.
            if (miChatOptionSms.Checked == false)
            {
                ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.MaintainStatusTip = false;
                ChatFrmManager.GetChatFrmManagerInstance().UpdateTipMessage(session.GetContact);
                ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.tbInput.MaxLength = Common.GetChatInputMaxLength();
            }
            else
            {
                ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.MaintainStatusTip = true;
                ChatFrmManager.GetChatFrmManagerInstance().SetLabelTipMessage(StringTable.Send_Sms_To_Buddy_Text);
                ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.tbInput.MaxLength = Common.GetSendSmsMaxLength();
            }
            // Runs in both directions, after the session flag has been updated.
            ChatPageButtonManager.CheckupInviteAddBuddyMultiChat(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel, session, 5);
        }

        private void miChatOptionHistory_Click(object sender, EventArgs e)
        {
            ChattingSession session = ChatFrmManager.GetChatFrmManagerInstance()._ChatTabControl.Tag as ChattingSession;
            if (session == null)
                return;
            // The history key comes from the session type; see GetSidFormChattingContact.
            string sid = GetSidFormChattingContact(session);
            // The AllFriends default covers every type not named below, and only MobileStranger
            // switches to SmsContact. For example, a TemporaryChat session gets AllFriends and,
            // from GetSidFormChattingContact, an empty sid.
            SaveMessageType saveType = SaveMessageType.AllFriends;
            if (session._FriendType == FriendsType.Online || session._FriendType == FriendsType.TemporaryChat)
            {
                saveType = SaveMessageType.AllFriends;
            }
            else if (session._FriendType == FriendsType.MobileStranger)
            {
                saveType = SaveMessageType.SmsContact;
            }
            // The form is registered with ShowFormManager while shown modally. It is unregistered
            // only after ShowDialog returns, and then disposed.
            frmViewHistoryInfo frmViewHistory = new frmViewHistoryInfo(sid, saveType, false);
            ShowFormManager.AddShowedForm(frmViewHistory);
            frmViewHistory.ShowDialog();
            ShowFormManager.CloseShowedForm(frmViewHistory);
            CommonLogicLayerMethod.DisposeFormNotSetFocus(frmViewHistory);
        }

        private string GetSidFormChattingContact(ChattingSession tag)
        {
            // Online and OutFriendsChat sessions use the contact's _Sid when the URI is in the
            // contact list. Otherwise they use what ContactsManager.GetFemooNumber returns for the
            // URI.
            if (tag._FriendType == FriendsType.Online || tag._FriendType == FriendsType.OutFriendsChat)
            {
                Contact cont = ContactsManager.GetContactByUri(tag._Uri);
                if (cont == null)
                    return ContactsManager.GetFemooNumber(tag._Uri);
                else
                    return cont._Sid;
            }
            else if (tag._FriendType == FriendsType.MobileStranger)
            {
                // A mobile stranger is keyed by _MobileNumber when it is non-empty, otherwise by
                // _SmsNumber, which may itself be null or empty. Any other friend type yields
                // string.Empty.
                if (tag._MobileNumber != null && tag._MobileNumber.Length > 0)
                    return tag._MobileNumber;
                else
                    return tag._SmsNumber;
            }
            else
                return string.Empty;
        }

        private void miChatInviteMultiChat_Click(object sender, EventArgs e) => ChatCommonMethod.InviteTempGroup();

        private void miChatVoiceInvite_Click(object sender, EventArgs e) => ChatCommonMethod.InviteVoice();

        private void miChatVoicePhone_Click(object sender, EventArgs e) => ChatCommonMethod.MakeCall();

        private void miVoiceMessage_Click(object sender, EventArgs e) => ChatManager.RecordVoiceMessage(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel);

        #endregion

        #region 事件委托

        //用户按下发送或者取消
        private void _myLeftMenuItem_Click(object sender, EventArgs e)
        {
            // While reconnecting, the key only shows a notice and nothing is sent. Otherwise the
            // action follows the key's Id: 310 sends, 311 cancels a voice invite, 312 records a
            // voice message, and any other Id does nothing. Only 310 is assigned in this class.
            if (MainFormControlManager.IsConnecting)
            {
                MessageBox.Show("正在断线重连中,请稍后重试!", StringTable.MessageBox.InfoCaption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }
            else if (_myLeftMenuItem.Id == 310)
            {
                ChatCommonMethod.SendMessage();
            }
            else if (_myLeftMenuItem.Id == 311)
                ChatCommonMethod.CancelVoiceInvite();
            else if (_myLeftMenuItem.Id == 312)
                ChatManager.RecordVoiceMessage(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel);
        }

        //点击聊天菜单事件，获得当前选中tab对应聊天对象
        private void _myRightMenuItem_Popup(object sender, EventArgs e)
        {
            // The quick-input submenus are rebuilt before the session check, so they are refreshed
            // even when no session is selected.
            InitFastInput();
            ChattingSession session = ChatFrmManager.GetChatFrmManagerInstance()._ChatTabControl.Tag as ChattingSession;
            if (session == null)
                return;

            // There are three cases. When temporarily offline, the reduced SMS-mode set allows
            // face, call and non-empty quick-input lists. When reconnecting, when the contact is
            // unknown, or when the session is inactive, nearly everything is disabled. Otherwise
            // ChatControlsControler decides each item from the session.
            if (Common._loginStatu == LoginModel.StateTemporaryOffline)
            {
                SetSmsModelChatMenuItemsDisable(session, false);
            }
            else if (MainFormControlManager.IsConnecting || IsDisableAllMenuItem(session) || !session.IsEnableActive)
            {
                SetSmsModelChatMenuItemsDisable(session, true);
            }
            else
            {
                SetInsertFaceEnable(session);
                miChatInputSetPhrase.Enabled = true;
                miChatVoice.Enabled = true;
                ChatControlsControler.SetVoiceInviteEnable(session, miChatVoiceInvite);
                ChatControlsControler.SetVoicePhoneEnable(session, miChatVoicePhone);
                ChatControlsControler.SetShareFileBroswer(session, miChatShareFile);
                ChatControlsControler.SetShareFileCamera(session, miChatShareCamera);
                ChatControlsControler.SetSendSms(session, miChatOptionSms);
                ChatControlsControler.SetVoiceClipMessage(session, miVoiceClipMessage);
                // The last-message and phrase lists are enabled only when face insertion is
                // allowed for the session and the list has entries.
                SetLastSentMsg(session, miChatInputLastMsg);
                SetLastSentMsg(session, miChatInputPhrase);
                ChatControlsControler.SetInviteMultiChat(session, miChatInviteMultiChat);
                ChatControlsControler.SetMessageHistoryMenuItem(session, miChatOptionHistory);
            }
        }

        private bool IsDisableAllMenuItem(ChattingSession session)
        {
            // Returns true only for a plain one-to-one chat whose URI is not in the contact list.
            // Plain means not MultiChat, not MobileStranger or TemporaryState, and no temporary
            // send type. For example, a MultiChat session returns false without any lookup.
            if (session._ChatType != ChatType.MultiChat && session._FriendType != FriendsType.MobileStranger && session._FriendType != FriendsType.TemporaryState
                && session._SendType != SendType.TemporarySms && session._SendType != SendType.TemporarySmsState
                && session._SendType != SendType.TemporaryState && session._SendType != SendType.Temporary)
            {
                Contact cont = ContactsManager.GetContactByUri(session._Uri);
                if (cont == null)
                    return true;
                else
                    return false;
            }
            else return false;
        }

        private void SetSmsModelChatMenuItemsDisable(ChattingSession session, bool isDisableAllItem)
        {
            // With isDisableAllItem true, every item touched here is disabled except the
            // miChatVoice parent, which stays enabled with both children off. With false, face,
            // call and non-empty quick-input lists stay usable.
            if (isDisableAllItem)
                miChatInsertFace.Enabled = false;
            else
                miChatInsertFace.Enabled = true;
            miChatVoice.Enabled = true;
            miChatVoiceInvite.Enabled = false;
            if (isDisableAllItem)
                miChatVoicePhone.Enabled = false;
            else if (session._MobileNumber != null && session._MobileNumber.Length > 0)
                miChatVoicePhone.Enabled = true;
            else
                miChatVoicePhone.Enabled = false;
            // Applied after the number check, so a Stranger never gets the call item, even when a
            // mobile number is present.
            if (session._FriendType == FriendsType.Stranger)
                miChatVoicePhone.Enabled = false;
            if (isDisableAllItem)
                miChatInputLastMsg.Enabled = false;
            else if (miChatInputLastMsg.MenuItems.Count == 0)
                miChatInputLastMsg.Enabled = false;
            else
                miChatInputLastMsg.Enabled = true;

            if (isDisableAllItem)
                miChatInputPhrase.Enabled = false;
            else if (miChatInputPhrase.MenuItems.Count == 0)
                miChatInputPhrase.Enabled = false;
            else
                miChatInputPhrase.Enabled = true;

            // These items are off in both modes. History, the quick-input parent and Return are
            // not touched here and keep their current state.
            miChatOptionSms.Enabled = false;
            miChatInviteMultiChat.Enabled = false;
            miChatInputSetPhrase.Enabled = false;
            miChatShareFile.Enabled = false;
            miChatShareCamera.Enabled = false;
            miVoiceClipMessage.Enabled = false;
        }

        //点击选中的快捷输入菜单项的事件
        public new void FastInputMenuItem_Click(object sender, EventArgs e)
        {
            // Inserts the clicked item's Text at the caret as is, without the && unescaping of the
            // base version, and keeps any selected text rather than replacing it. Example: with
            // text "abcd", caret 2 and item "hi", the result is "abhicd" with the caret at 4.
            MenuItem fastMenu = sender as MenuItem;
            if (fastMenu == null)
                return;
            // Returns quietly when the chat form has no output panel.
            Controls.OutputPanel.OutputPanel outputPanel = ChatFrmManager.GetChatFrmManagerInstance()._outputPanel;
            if (outputPanel == null)
                return;
            string tbInputText = outputPanel.tbInput.Text;
            int selectionStart = outputPanel.tbInput.SelectionStart;
            outputPanel.tbInput.Text = tbInputText.Insert(selectionStart, fastMenu.Text);
            outputPanel.tbInput.SelectionStart = selectionStart + fastMenu.Text.Length;
        }

        #endregion
    }
}
