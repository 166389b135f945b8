/*
 * Provides the chat menu that other chat menus derive from: a left Send key and a right Options
 * menu holding face insertion, a quick-input submenu (last sent messages, phrases, phrase setup)
 * and Return. GetMainMenu wires the keys and builds the menu through virtual steps.
 * CreateRightMenuItems runs InitializeRightMenuItems and then AddRightMenuToBaseRM, so subclasses
 * can add items at either stage. A second path drives the same actions from a Win32 popup:
 * RightMenu_Click refreshes gray states, shows _myRightPopupMenu and maps the returned command id
 * in menuSelect. Quick-input content comes from AccountsManager's last-message list and phrase
 * configuration.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Controls.OutputPanel;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.UI.Utility.History;
using Imps.Client.IMCore;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    /// <summary>
    /// 新添加类型请继承该类(GroupChatMenu)
    /// </summary>
    public class GroupChatMenu : MenuBase
    {
        #region 属性

        protected MenuItem miChatInsertFace;

        #endregion

        #region 右键聊天菜单栏属性

        /// <summary>
        /// miChatInput is the quick-input parent. Its children are created in InitializeInput and
        /// their lists are refreshed on each Options popup.
        /// </summary>
        protected MenuItemEx miChatInput;
        protected MenuItemEx miChatInputLastMsg;
        protected MenuItem miChatInputPhrase;
        protected MenuItem miChatInputSetPhrase;
        protected MenuItem miChatClosePage;
        /// <summary>
        /// Used only by Check_FastInputMenu to gray popup items. While it is null, that check is
        /// skipped.
        /// </summary>
        protected Imps.Client.Mobile.Controls.Win32PopupMenu imChat_Input;

        #endregion

        #region 构造方法

        public GroupChatMenu() { }

        #endregion

        #region 主菜单创建 & 初始化 & 事件

        protected virtual void RegisterBaseMenuItemEvent()
        {
            _myLeftMenuItem.Text = StringTable.CommonClass.MenuItem_Send_Text;
            _myLeftMenuItem.Click += _myLeftMenuItem_Click;
            _myRightMenuItem.Text = StringTable.MainForm.miChatOptions;
            _myRightMenuItem.Popup += _myRightMenuItem_Popup;
            MainFormControlManager.GetChatMenuInstance = this;
        }

        /// <summary>
        /// Events are wired before the menu is built, and the returned menu comes from
        /// MenuBase.GetMainMenu.
        /// </summary>
        public override MainMenu GetMainMenu()
        {
            RegisterBaseMenuItemEvent();
            CreateMainMenu(null);
            return base.GetMainMenu();
        }

        //创建主菜单
        public override void CreateMainMenu(TabPageTag tag)
        {
            CreateRightMenuItems();
            _myMainMenu.MenuItems.Add(_myLeftMenuItem);
            _myMainMenu.MenuItems.Add(_myRightMenuItem);
        }

        //创建右键菜单
        protected virtual void CreateRightMenuItems()
        {
            InitializeRightMenuItems();
            AddRightMenuToBaseRM();
        }

        protected virtual void AddRightMenuToBaseRM()
        {
            // Adds items in display order: face, quick input, a separator (a MenuItem with Text
            // "-"), then Return. The fields must already have been created by
            // InitializeRightMenuItems.
            _myRightMenuItem.MenuItems.Add(miChatInsertFace);
            _myRightMenuItem.MenuItems.Add(miChatInput);
            MenuItem miChatOptionsSpace = new MenuItem { Text = "-" };
            _myRightMenuItem.MenuItems.Add(miChatOptionsSpace);
            _myRightMenuItem.MenuItems.Add(miChatClosePage);
        }

        protected virtual void InitializeRightMenuItems()
        {
            InitializeInsertFace();
            InitializeInput();
            InitializeClosePage();
        }

        protected virtual void InitializeClosePage()
        {
            miChatClosePage = new MenuItem
            {
                Text = StringTable.DialogButton.Return
            };
            miChatClosePage.Click += miChatClosePage_Click;
        }

        /// <summary>
        /// These four are empty hooks that this class's InitializeRightMenuItems never calls. A
        /// subclass must call them from its own InitializeRightMenuItems, as ContactsChatMenu does.
        /// </summary>
        protected virtual void InitializeOption() { }

        protected virtual void InitializeInviteMultiChat() { }

        protected virtual void InitializeVoice() { }

        protected virtual void InitializemiShare() { }

        protected virtual void InitializeInput()
        {
            // The two lists start empty and are filled by InitFastInput when the Options menu pops
            // up.
            miChatInput = new MenuItemEx { Id = 301, Text = StringTable.MainForm.miChatInput };
            miChatInputLastMsg = new MenuItemEx { Id = 300, Text = "过去的话" };
            miChatInputPhrase = new MenuItem
            {
                Text = StringTable.MainForm.miChatInputPhrase
            };
            miChatInputSetPhrase = new MenuItem
            {
                Text = StringTable.MainForm.miChatInputSetPhrase
            };
            miChatInputSetPhrase.Click += miChatInputSetPhrase_Click;
            miChatInput.MenuItems.Add(miChatInputLastMsg);
            miChatInput.MenuItems.Add(miChatInputPhrase);
            MenuItem miChatOptionsSpace = new MenuItem { Text = "-" };
            miChatInput.MenuItems.Add(miChatOptionsSpace);
            miChatInput.MenuItems.Add(miChatInputSetPhrase);
        }

        protected virtual void InitializeInsertFace()
        {
            miChatInsertFace = new MenuItem { Text = StringTable.MainForm.miChatInsertFace };
            miChatInsertFace.Click += miChatInsertFace_Click;
        }

        protected void miChatInsertFace_Click(object sender, EventArgs e)
        {
            ChatCommonMethod.InsertFace();
        }

        protected void miChatInputSetPhrase_Click(object sender, EventArgs e)
        {
            SetPhraseFrm phraseFrm = new SetPhraseFrm();
            ShowFormManager.AddShowedForm(phraseFrm);
            // Phrases are applied to the phrase submenu only when the dialog returns OK. The form
            // is unregistered and disposed in every case.
            if (phraseFrm.ShowDialog() == DialogResult.OK)
                MenuManager.AddPhraseMenuItemes(phraseFrm._Phrases, miChatInputPhrase);
            ShowFormManager.CloseShowedForm(phraseFrm);
            CommonLogicLayerMethod.DisposeForm(phraseFrm, false);
        }

        protected void miChatClosePage_Click(Object sender, EventArgs e)
        {
            // Closes the page only when ChatCommonMethod.CheckupAllowCloseFrm allows it.
            if (ChatCommonMethod.CheckupAllowCloseFrm())
                ChatCommonMethod.CloseChatPage();
        }

        //用户按下发送或者取消
        protected void _myLeftMenuItem_Click(object sender, EventArgs e)
        {
            // Decides by the key's current text. The Send text sends; any other text cancels a
            // voice invite and restores the Send text, so the next press sends.
            if (_myLeftMenuItem.Text == StringTable.CommonClass.MenuItem_Send_Text)
            {
                ChatCommonMethod.SendMessage();
            }
            else
            {
                ChatCommonMethod.CancelVoiceInvite();
                _myLeftMenuItem.Text = StringTable.CommonClass.MenuItem_Send_Text;
            }
        }

        //点击聊天菜单事件，获得当前选中tab对应聊天对象
        private void _myRightMenuItem_Popup(object sender, EventArgs e)
        {
            // The quick-input lists are rebuilt first. When temporarily offline, the method stops
            // there, and face and phrase setup keep their previous state.
            InitFastInput();
            ChattingSession session = ChatFrmManager.GetChatFrmManagerInstance()._ChatTabControl.Tag as ChattingSession;
            if (session == null)
                return;
            if (Common._loginStatu == LoginModel.StateTemporaryOffline)
                return;

            // The phrase list follows SetLastSentMsg, while the last-message list keeps the state
            // InitFastInput gave it.
            SetInsertFaceEnable(session);
            miChatInputSetPhrase.Enabled = true;
            SetLastSentMsg(session, miChatInputPhrase);
        }

        private void SetChatMenuItemsDisable()
        {
            miChatInsertFace.Enabled = false;
        }

        //点击选中的快捷输入菜单项的事件
        public void FastInputMenuItem_Click(object sender, EventArgs e)
        {
            MenuItem fastMenu = sender as MenuItem;
            if (fastMenu == null)
                return;
            OutputPanel outputPanel = ChatFrmManager.GetChatFrmManagerInstance()._outputPanel;
            if (outputPanel == null)
                return;
            // Menu captions show && as a single ampersand, so it is turned back into & before
            // insertion. Example: caption "A&&B" inserts "A&B", and the caret moves 3 places past
            // its old position.
            string text = fastMenu.Text.Replace("&&", "&");
            string tbInputText = outputPanel.tbInput.Text;
            int selectionStart = outputPanel.tbInput.SelectionStart;
            outputPanel.tbInput.Text = tbInputText.Insert(selectionStart, text);
            outputPanel.tbInput.SelectionStart = selectionStart + text.Length;
        }

        //初始化快捷输入信息
        protected void InitFastInput()
        {
            // Each list's submenu is rebuilt from account data and enabled only when the list has
            // entries. An empty list leaves its submenu disabled.
            if (AccountsManager._fastInputMessage.LastMsgList.Count != 0)
            {
                MenuManager.PhraseMenuManager(AccountsManager._fastInputMessage.LastMsgList, miChatInputLastMsg);
                miChatInputLastMsg.Enabled = true;
            }
            else
                miChatInputLastMsg.Enabled = false;

            if (AccountsManager._MyUserInfoConfig.phrases.Count != 0)
            {
                MenuManager.AddPhraseMenuItemes(AccountsManager._MyUserInfoConfig.phrases, miChatInputPhrase);
                miChatInputPhrase.Enabled = true;
            }
            else
                miChatInputPhrase.Enabled = false;
        }

        protected void SetLastSentMsg(ChattingSession tag, MenuItem miChatInputSend)
        {
            // Face-insertion permission is also the gate for inserting quick-input text. When it
            // is allowed, the item still needs at least one submenu entry.
            if (!ChatControlsControler.IsAllowInsertFace(tag))
                miChatInputSend.Enabled = false;
            else if (miChatInputSend.MenuItems.Count == 0)
                miChatInputSend.Enabled = false;
            else
                miChatInputSend.Enabled = true;
        }

        protected void SetInsertFaceEnable(ChattingSession session)
        {
            miChatInsertFace.Enabled = ChatControlsControler.IsAllowInsertFace(session);
        }

        #endregion

        #region 右键弹出菜单(Win32PopupMenu)

        //右键菜单按下：弹出_myRightPopupMenu并执行选中的命令
        protected void RightMenu_Click(object sender, EventArgs e)
        {
            // Gray states are refreshed before the popup is shown. A returned 0 is treated as no
            // selection, and nothing runs.
            EnableMenu();
            int iCmd = _myRightPopupMenu.ShowRight();
            if (iCmd != 0)
                menuSelect(iCmd);
        }

        protected virtual void menuSelect(int nCmdID)
        {
            // Command ids map to the same actions as the menu items, and unknown ids are ignored.
            // Ids 0x3ea and 0x3eb are also the ones Check_FastInputMenu grays, so both must match
            // the ids used when the popup is built.
            switch (nCmdID)
            {
                case 0x3e8:
                    imInsertFace_Click();
                    return;
                case 0x3ed:
                    imCloseChat_Click();
                    return;
                case 0x3ee:
                    imCloseChatPage_Click();
                    return;
                case 0x3eb:
                    imInputPhrase_Click();
                    return;
                case 0x3ec:
                    imInputSetPhrase_Click();
                    return;
                case 0x3ea:
                    imInputLastMsg_Click();
                    return;
            }
        }

        protected virtual void EnableMenu()
        {
            Check_FastInputMenu();
        }

        //没有过去的话或常用语时置灰
        protected void Check_FastInputMenu()
        {
            // Grays the last-message and phrase popup items when their lists are empty, and
            // enables them otherwise.
            if (imChat_Input == null)
                return;
            if (AccountsManager._fastInputMessage.LastMsgList.Count != 0)
                imChat_Input.EnableItem(0x3ea);
            else
                imChat_Input.GrayedItem(0x3ea);
            if (AccountsManager._MyUserInfoConfig.phrases.Count != 0)
                imChat_Input.EnableItem(0x3eb);
            else
                imChat_Input.GrayedItem(0x3eb);
        }

        protected void imInsertFace_Click()
        {
            ChatCommonMethod.InsertFace();
        }

        //结束会话：关闭聊天窗口并从会话列表删除
        protected virtual void imCloseChat_Click()
        {
            if (ChatCommonMethod.CheckupAllowCloseFrm())
            {
                // The session is read before CloseChatPage runs and then removed from the session
                // list. The removal therefore targets the chat that was open when the command
                // came.
                ChattingSession session = ChatFrmManager.GetChatFrmManagerInstance()._chattingContact;
                ChatCommonMethod.CloseChatPage();
                Imps.Client.Mobile.Sp.Chatting.ChattingManager.CloseChattingSession(session);
            }
        }

        protected void imCloseChatPage_Click()
        {
            // Reuses the menu-item handler, so both menu paths follow the same close rule.
            miChatClosePage_Click(this, EventArgs.Empty);
        }

        protected void imInputPhrase_Click()
        {
            InsertTextFromPopup(AccountsManager._MyUserInfoConfig.phrases);
        }

        protected void imInputSetPhrase_Click()
        {
            // Reuses the menu-item handler, so phrase setup behaves the same from either menu
            // path.
            miChatInputSetPhrase_Click(this, EventArgs.Empty);
        }

        protected void imInputLastMsg_Click()
        {
            InsertTextFromPopup(AccountsManager._fastInputMessage.LastMsgList);
        }

        //弹出文字列表，把选中的一条插入输入框
        private void InsertTextFromPopup(System.Collections.ArrayList texts)
        {
            OutputPanel outputPanel = ChatFrmManager.GetChatFrmManagerInstance()._outputPanel;
            // Nothing happens for a null or empty list, or when there is no output panel.
            if (texts == null || texts.Count == 0 || outputPanel == null)
                return;
            Imps.Client.Mobile.Controls.Win32PopupMenu popup = new Imps.Client.Mobile.Controls.Win32PopupMenu();
            // Popup ids are index plus one, so 0 can mean no selection, and the range check
            // rejects anything outside 1..Count. Example: with three texts, choosing the second
            // returns 2, which selects texts[1].
            for (int i = 0; i < texts.Count; i++)
                popup.Append(i + 1, texts[i].ToString());
            int iCmd = popup.ShowRight();
            if (iCmd <= 0 || iCmd > texts.Count)
                return;
            string text = texts[iCmd - 1].ToString();
            // The text is inserted at the caret without the && handling of
            // FastInputMenuItem_Click, since it comes from the list rather than a caption. The
            // caret then lands right after it.
            int selectionStart = outputPanel.tbInput.SelectionStart;
            outputPanel.tbInput.Text = outputPanel.tbInput.Text.Insert(selectionStart, text);
            outputPanel.tbInput.SelectionStart = selectionStart + text.Length;
        }

        #endregion
    }
}
