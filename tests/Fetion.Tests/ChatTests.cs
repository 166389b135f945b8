/*
 * Drives the running client's chat features end to end. Most tests open a chat window, act on its
 * soft-key menus and input box, and check two things: what the window shows, and what a peer
 * client receives from or sends through the test server. The helpers at the end share one pattern.
 * Start queues an action onto the main form's thread and records any exception in _started. Wait
 * polls a condition until it holds or that exception appears, so a failing UI action ends the wait
 * at once with its own error instead of a timeout. OpenChatBy and CloseChat bracket most tests,
 * and CloseChat runs in finally so a failed test leaves no chat window open for the next one.
 * Non-public parts of the client are reached by reflection through Field, RowMenu, Popup and
 * OutputText.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Api;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;
using Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Controls.OutputPanel;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.Sp;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Xunit;
using MF = Imps.Client.Mobile.Utility.StringTable.StringTable.MainForm;

namespace Fetion.Tests
{
    /// <summary>The chat window, messages, SMS, multi-party chat, files, voice, IVR, chatting list.</summary>
    public class ChatTests
    {
        /// <summary>
        /// Uri of the buddy most tests chat with; WangWu is the second peer, used for the
        /// multi-party chats and the offline case.
        /// </summary>
        private const string LiSi = "sip:600000002@fetion.com.cn";
        private const string WangWu = "sip:600000003@fetion.com.cn";

        [Fact]
        public void OkOnABuddyOpensTheChatWindowAndListsTheChat()
        {
            FetionFixture app = FetionFixture.Instance;
            // Enter on the contacts tree acts on the selected node, so the buddy's node must be
            // selected first.
            SelectBuddy(LiSi);
            // Opens the chat as a user's Enter key would; OpenChatBy waits until the window is
            // visible and is the manager's current frame.
            OpenChatBy(delegate() { MainFormControlManager.GetContactsTreeView.TreeViewKeyDown(new KeyEventArgs(Keys.Enter)); });
            try
            {
                ChatFrmManager m = ChatFrmManager.GetChatFrmManagerInstance();
                Assert.Equal(LiSi, m._chattingContact._Uri);
                Assert.Equal("小李", m._ChatTabControl.NickName);
                Assert.True(m._outputPanel.tbInput.Enabled);
            }
            finally
            {
                CloseChat();
            }
            // Checked after the window is closed: the chat must stay in the chatting list once its
            // window is gone.
            FetionFixture.WaitUntil(delegate() { return ChatListText().Contains(LiSi); }, "chat listed");
        }

        [Fact]
        public void SendingATextShowsItAndTheBuddyReceivesIt()
        {
            FetionFixture app = FetionFixture.Instance;
            // Peer connection used as LiSi, so pushes the client sends to that buddy can be
            // awaited; the using block disposes it even when an assertion fails.
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                OpenChatWith(LiSi);
                try
                {
                    // Ticks make the text unique per run, so WaitForPush cannot match a message
                    // left over from an earlier test.
                    string text = "你好 D3 " + DateTime.Now.Ticks;
                    app.OnUi(delegate()
                    {
                        // Filling the box and clicking the left soft key (menu item 0) sends as
                        // the user does; both steps run in one call on the UI thread.
                        ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.tbInput.Text = text;
                        OpenChatFrm().Menu.MenuItems[0].PerformClick();
                    });
                    // Field 2 of the pushed MSG must be the logged-in client's uri; field 1 is
                    // passed back below as the session to reply into.
                    string[] msg = lisi.WaitForPush("MSG", text);
                    Assert.Equal("sip:600000001@fetion.com.cn", msg[2]);
                    app.OnUi(delegate()
                    {
                        Assert.Contains(text, OutputText());
                        // A sent text must leave the input box empty.
                        Assert.Equal("", ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.tbInput.Text);
                    });

                    string reply = "收到 " + DateTime.Now.Ticks;
                    // The peer replies through the same session and must get "200" as the first
                    // field; the reply then has to appear among the chat window's rows.
                    Assert.Equal("200", lisi.Send("MSG_SEND", msg[1], reply, "0")[0]);
                    FetionFixture.WaitUntil(delegate() { return OutputText().Contains(reply); }, "reply shown in the chat window");
                }
                finally
                {
                    CloseChat();
                }
            }
        }


        [Fact]
        public void ASecondChatWindowSendsThroughItsOwnMenu()
        {
            FetionFixture app = FetionFixture.Instance;
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                // Opening and closing once first means the window returned next is a new ChatFrm
                // for the same buddy; the test checks that this second window's own menu sends.
                OpenChatWith(LiSi);
                CloseChat();
                ChatFrm frm = OpenChatWith(LiSi);
                try
                {
                    string text = "第二个窗口 " + DateTime.Now.Ticks;
                    app.OnUi(delegate()
                    {
                        // the mouse moving over the soft keys: Mono's menu tracker looks at the window it belongs to
                        Message move = Message.Create(frm.Handle, 0xA0, IntPtr.Zero, IntPtr.Zero);
                        typeof(Form).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(frm, new object[] { move });
                        ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.tbInput.Text = text;
                        // Uses the frm returned by OpenChatWith directly, the window the
                        // mouse-move message was sent to.
                        frm.Menu.MenuItems[0].PerformClick();
                    });
                    lisi.WaitForPush("MSG", text);
                }
                finally
                {
                    CloseChat();
                }
            }
        }

        [Fact]
        public void TheChatPageFillsTheClientAreaWithTheInputBoxInside()
        {
            FetionFixture app = FetionFixture.Instance;
            ChatFrm frm = OpenChatWith(LiSi);
            try
            {
                app.OnUi(delegate()
                {
                    ChatFrmManager m = ChatFrmManager.GetChatFrmManagerInstance();
                    // The chat tab control must have exactly the form's client size.
                    Assert.Equal(frm.ClientSize, m._ChatTabControl.Size);
                    Control tb = m._outputPanel.tbInput;
                    // The input box's client rectangle is mapped to screen and back into the
                    // form's client coordinates so its bottom can be compared with the client
                    // height; a box ending at 300 in a client area 280 high fails the assertion.
                    System.Drawing.Rectangle box = frm.RectangleToClient(tb.RectangleToScreen(tb.ClientRectangle));
                    Assert.True(box.Bottom <= frm.ClientSize.Height, "input box " + box + " in " + frm.ClientSize);
                });
            }
            finally
            {
                CloseChat();
            }
        }

        [Fact]
        public void OfflineBuddyShowsTheTipLineAndStoredMessagesShowWhenTheChatOpens()
        {
            FetionFixture app = FetionFixture.Instance;
            using (PeerClient peer = new PeerClient("13800000003", "333333"))
            {
                string uri = WangWu;
                // The peer opens a session to the client's account; session[1] is what MSG_SEND
                // takes to address that session.
                string[] session = peer.Send("SESSION_OPEN", "1", "sip:600000001@fetion.com.cn");
                string text = "等你上线 " + DateTime.Now.Ticks;
                Assert.Equal("200", peer.Send("MSG_SEND", session[1], text, "0")[0]);
                // Waiting for the chat to be listed proves the message reached the client before
                // the peer logs out.
                FetionFixture.WaitUntil(delegate() { return ChatListText().Contains(uri); }, "the message's chat in the chatting list");
                peer.Send("LOGOUT");
                // The buddy must read Offline before the chat opens, because the tip line checked
                // below belongs to an offline buddy.
                FetionFixture.WaitUntil(delegate() { return ContactsManager.GetContactByUri(uri)._statuType == StatusType.Offline; }, "buddy offline");

                OpenChatWith(uri);
                try
                {
                    app.OnUi(delegate()
                    {
                        ChatFrmManager m = ChatFrmManager.GetChatFrmManagerInstance();
                        Assert.Contains(text, OutputText());
                        // The tip shown for an offline buddy is expected to mention the SMS
                        // status.
                        Assert.True(m.lblTip.Visible);
                        Assert.Contains("短信状态", m.lblTip.Text);
                        // Opening the chat must have marked every stored message as read; an
                        // unread one names its content in the failure.
                        foreach (object o in m._chattingContact._MessageInstance._MessageList)
                            Assert.True(((MessageItemBase)o)._IsReadedMessage, "unread: " + ((MessageItemBase)o)._MessageContent);
                    });
                }
                finally
                {
                    CloseChat();
                }
            }
        }

        [Fact]
        public void SmsOptionLimitsTheInputAndSendsTheMessageAsSms()
        {
            FetionFixture app = FetionFixture.Instance;
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                OpenChatWith(LiSi);
                try
                {
                    ChatFrmManager m = ChatFrmManager.GetChatFrmManagerInstance();
                    app.OnUi(delegate()
                    {
                        // Turning the SMS option on checks the item, caps the input at 180
                        // characters and shows the SMS tip; turning it off again below restores
                        // 1000.
                        Item(MF.miChatOptionSms).PerformClick();
                        Assert.True(Item(MF.miChatOptionSms).Checked);
                        Assert.Equal(180, m._outputPanel.tbInput.MaxLength);
                        Assert.Equal(StringTable.Send_Sms_To_Buddy_Text, m.lblTip.Text);
                        m._outputPanel.tbInput.Text = "短信 D4";
                        OpenChatFrm().Menu.MenuItems[0].PerformClick();
                    });
                    string[] msg = lisi.WaitForPush("MSG", "短信 D4");
                    // Field 8 of the pushed MSG is "1" when the message went out as SMS.
                    Assert.Equal("1", msg[8]);
                    app.OnUi(delegate()
                    {
                        Item(MF.miChatOptionSms).PerformClick();
                        Assert.False(Item(MF.miChatOptionSms).Checked);
                        Assert.Equal(1000, m._outputPanel.tbInput.MaxLength);
                    });
                }
                finally
                {
                    CloseChat();
                }
            }
        }

        [Fact]
        public void PickingSeveralBuddiesOpensAMultiPartyChat()
        {
            FetionFixture app = FetionFixture.Instance;
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            using (PeerClient wangwu = new PeerClient("13800000003", "333333"))
            {
                // SendMsgByMulti with two uris opens one chat whose nickname names both buddies.
                ArrayList picked = new ArrayList();
                picked.Add(LiSi);
                picked.Add("sip:600000003@fetion.com.cn");
                OpenChatBy(delegate() { ChatManager.SendMsgByMulti(SendType.Multi, picked); });
                try
                {
                    ChatFrmManager m = ChatFrmManager.GetChatFrmManagerInstance();
                    string nick = "";
                    app.OnUi(delegate() { nick = m._ChatTabControl.NickName; });
                    Assert.Contains("小李", nick);
                    Assert.Contains("王五", nick);
                    app.OnUi(delegate()
                    {
                        m._outputPanel.tbInput.Text = "大家好 D5";
                        OpenChatFrm().Menu.MenuItems[0].PerformClick();
                    });
                    lisi.WaitForPush("MSG", "大家好 D5");
                    wangwu.WaitForPush("MSG", "大家好 D5");
                    // WangWu also gets a session invitation naming the client's number, awaited
                    // after both messages arrive.
                    wangwu.WaitForPush("SESSION_INVITED", "600000001");
                }
                finally
                {
                    CloseChat();
                }

                // invite 王五 into a 1-to-1 chat with 李四: the session is upgraded
                OpenChatWith(LiSi);
                // The session is kept so its type can be checked after the invite, and so it can
                // still be closed in finally once its window is gone.
                ChattingSession chat = ChatFrmManager.GetChatFrmManagerInstance()._chattingContact;
                try
                {
                    Click(MF.miChatInvite);
                    Form pick = null;
                    // Click returns at once, so the picker form is awaited by polling the open
                    // forms.
                    Wait(delegate() { pick = FindForm(typeof(MultiOperatorFrm)); return pick != null && pick.Visible; }, "buddy picker");
                    FetionFixture.OnUi(pick, delegate()
                    {
                        // Walks two levels, groups then buddies, selects WangWu's node and raises
                        // Enter through the protected OnKeyDown as a key press would.
                        TreeView tree = (TreeView)Field(pick, "tvMultiOperator");
                        foreach (TreeNode g in tree.Nodes)
                            foreach (TreeNode n in g.Nodes)
                                if (n.Tag is Contact && ((Contact)n.Tag)._Uri == WangWu)
                                    tree.SelectedNode = n;
                        typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { new KeyEventArgs(Keys.Enter) });
                    });
                    // The picker's left key confirms the choice; it is queued through Start so an
                    // exception it throws ends the Wait calls that follow.
                    Start(delegate() { pick.Menu.MenuItems[0].PerformClick(); });
                    wangwu.WaitForPush("SESSION_INVITED", "600000001");
                    // The existing 1-to-1 session must turn into a multi-party one.
                    Wait(delegate() { return chat._ChatType == ChatType.Multi; }, "chat upgraded");
                }
                finally
                {
                    CloseChat();
                    // The upgraded session is removed from the chatting list as well, so later
                    // tests with LiSi do not find it there.
                    app.OnUi(delegate() { ChattingManager.CloseChattingSession(chat); });
                }
            }
        }

        [Fact]
        public void InsertFacePutsTheChosenCodeAtTheCaret()
        {
            FetionFixture app = FetionFixture.Instance;
            OpenChatWith(LiSi);
            try
            {
                ChatFrmManager m = ChatFrmManager.GetChatFrmManagerInstance();
                app.OnUi(delegate()
                {
                    // With the caret between "a" and "b", a chosen code X must turn "ab" into
                    // "aXb".
                    m._outputPanel.tbInput.Text = "ab";
                    m._outputPanel.tbInput.SelectionStart = 1;
                });
                Click(MF.miChatInsertFace);
                SelectExpressionFrm faces = null;
                Wait(delegate() { faces = FindForm(typeof(SelectExpressionFrm)) as SelectExpressionFrm; return faces != null && faces.Visible; }, "emoticon picker");
                string code = null;
                FetionFixture.OnUi(faces, delegate()
                {
                    // The picker's left key takes the current emotion, and SelectedEmotion is read
                    // in the same UI call right after.
                    faces.Menu.MenuItems[0].PerformClick();
                    code = faces.SelectedEmotion;
                });
                Assert.False(string.IsNullOrEmpty(code));
                FetionFixture.WaitUntil(delegate() { return m._outputPanel.tbInput.Text == "a" + code + "b"; }, "face code inserted at the caret");
            }
            finally
            {
                CloseChat();
            }
        }

        [Fact]
        public void PastWordsInsertASentTextAtTheCaret()
        {
            FetionFixture app = FetionFixture.Instance;
            OpenChatWith(LiSi);
            try
            {
                ChatFrmManager m = ChatFrmManager.GetChatFrmManagerInstance();
                string text = "过去 D12 " + DateTime.Now.Ticks;
                app.OnUi(delegate()
                {
                    // Sending the text adds it to the past-words submenu; OnPopup is raised on the
                    // right soft key's menu before that submenu is searched for the text.
                    m._outputPanel.tbInput.Text = text;
                    OpenChatFrm().Menu.MenuItems[0].PerformClick();
                    Popup(OpenChatFrm().Menu.MenuItems[1]);
                    MenuItem last = Item(MF.miChatInput, "过去的话");
                    MenuItem found = null;
                    foreach (MenuItem mi in last.MenuItems)
                        if (mi.Text == text)
                            found = mi;
                    Assert.NotNull(found);
                    // With "<>" and the caret at 1, the past text must be inserted between the
                    // brackets.
                    m._outputPanel.tbInput.Text = "<>";
                    m._outputPanel.tbInput.SelectionStart = 1;
                    found.PerformClick();
                    Assert.Equal("<" + text + ">", m._outputPanel.tbInput.Text);

                    // Into an empty box, the first common phrase must give exactly its own text.
                    MenuItem phrase = Item(MF.miChatInput, MF.miChatInputPhrase);
                    Assert.True(phrase.MenuItems.Count > 0);
                    m._outputPanel.tbInput.Text = "";
                    phrase.MenuItems[0].PerformClick();
                    Assert.Equal(phrase.MenuItems[0].Text, m._outputPanel.tbInput.Text);
                });
            }
            finally
            {
                CloseChat();
            }
        }

        [Fact]
        public void ReturnClosesTheWindowKeepsTheDraftAndTheChatStaysListed()
        {
            FetionFixture app = FetionFixture.Instance;
            OpenChatWith(LiSi);
            app.OnUi(delegate()
            {
                // Closing with text still in the box must keep it as a draft; the window reopened
                // below has to show it again.
                ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.tbInput.Text = "草稿 D20";
                Item(StringTable.DialogButton.Return).PerformClick();
            });
            FetionFixture.WaitUntil(delegate() { return OpenChatFrm() == null; }, "chat window closed");
            app.OnUi(delegate()
            {
                Assert.Contains(LiSi, ChatListText());
                // After closing, the main form must be on the chatting tab.
                Assert.Same(MainFormControlManager.GetChattingTabPage, MainFormControlManager.TabPageContainer.SelectedTabPage);
            });
            OpenChatWith(LiSi);
            try
            {
                app.OnUi(delegate() { Assert.Equal("草稿 D20", ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.tbInput.Text); });
            }
            finally
            {
                // The draft is cleared before closing so it does not carry over into later tests.
                app.OnUi(delegate() { ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.tbInput.Text = ""; });
                CloseChat();
            }
        }

        [Fact]
        public void CallFromTheChatWarnsOfTheFeeAndDialsTheBuddy()
        {
            FetionFixture app = FetionFixture.Instance;
            OpenChatWith(LiSi);
            try
            {
                // Click only queues the item, leaving this thread free to answer the fee warning
                // the call raises.
                Click(MF.miChatVoice, MobileContactMenuText.MakeCallText);
                Assert.Equal(StringTable.HistoryText.Call_Phone_Fee_Tip, AnswerMessageBox(DialogResult.OK));
                // The dial is seen as the buddy's mobile number written to device.log in the phone
                // folder.
                Wait(delegate() { return DeviceLog().Contains("13800000002"); }, "the phone dials 李四's mobile");
            }
            finally
            {
                CloseChat();
            }
        }

        [Fact]
        public void SharingAFileSendsItToTheBuddy()
        {
            FetionFixture app = FetionFixture.Instance;
            // Every chat is closed first so the test starts from an empty chatting list.
            app.OnUi(delegate() { ChattingManager.CloseAllChattingSession(); });
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                OpenChatWith(LiSi);
                try
                {
                    string file = Path.Combine(Path.GetTempPath(), "d8-" + DateTime.Now.Ticks + ".txt");
                    File.WriteAllText(file, "文件内容 D8");
                    // pick.txt in the phone folder names the file to share; it is written before
                    // the share item is clicked.
                    File.WriteAllText(Path.Combine(PhoneStore.Folder, "pick.txt"), file + "\n");
                    Click(MF.miShare, MF.miChatShare);
                    // Field 5 of the offer is what FILE_GET takes, and field 2 of its answer holds
                    // the content in Base64.
                    string[] offer = lisi.WaitForPush("FILE_OFFER", Path.GetFileName(file));
                    string[] got = lisi.Send("FILE_GET", offer[5]);
                    Assert.Equal("文件内容 D8", Encoding.UTF8.GetString(Convert.FromBase64String(got[2])));
                    Wait(delegate() { return OutputText().Contains(Path.GetFileName(file)); }, "file row in the chat");
                }
                finally
                {
                    CloseChat();
                }
            }
        }

        [Fact]
        public void ARecordedVoiceClipIsSentAndCancelIsReported()
        {
            FetionFixture app = FetionFixture.Instance;
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                OpenChatWith(LiSi);
                try
                {
                    // The voice message item starts recording; the left key then stops it and
                    // sends the clip as a .wav offer.
                    app.OnUi(delegate() { Item("语音消息").PerformClick(); });
                    Assert.True(ChatManager.IsRecording);
                    app.OnUi(delegate() { OpenChatFrm().Menu.MenuItems[0].PerformClick(); });
                    string[] offer;
                    // On timeout the chat's rows are added to the error so the failure shows what
                    // the window did.
                    try { offer = lisi.WaitForPush("FILE_OFFER", ".wav"); }
                    catch (TimeoutException) { string shown = ""; app.OnUi(delegate() { shown = OutputText(); }); throw new Exception("no clip offered; chat shows: " + shown); }
                    // Field 6 of the offer is "1" for a voice clip, the same flag the
                    // received-clip test passes to FILE_SEND.
                    Assert.Equal("1", offer[6]);
                    // Field 3 of the offer is text found in the clip's row, used to look that row
                    // up.
                    Wait(delegate() { MessageItems row = Row(offer[3]); return row != null && row.TransferStatus == TransmissionStatus.Success; }, "clip row done");
                    Assert.False(ChatManager.IsRecording);

                    app.OnUi(delegate()
                    {
                        Item("语音消息").PerformClick();
                        // While recording, the right key becomes the cancel item; afterwards it
                        // must read the options text again and recording must be off.
                        Assert.Equal("取消", OpenChatFrm().Menu.MenuItems[1].Text);
                        OpenChatFrm().Menu.MenuItems[1].PerformClick();
                    });
                    Wait(delegate() { return OutputText().Contains("您取消了本次语音消息"); }, "cancel reported");
                    Wait(delegate() { return OpenChatFrm().Menu.MenuItems[1].Text == MF.miChatOptions; }, "right key back");
                    Assert.False(ChatManager.IsRecording);
                }
                finally
                {
                    CloseChat();
                }
            }
        }

        [Fact]
        public void PhrasesAddedAndDeletedAreUploaded()
        {
            FetionFixture app = FetionFixture.Instance;
            OpenChatWith(LiSi);
            try
            {
                string phrase = "常用语D13";
                Click(MF.miChatInput, MF.miChatInputSetPhrase);
                Form set = null;
                Wait(delegate() { set = FindForm(typeof(SetPhraseFrm)); return set != null && set.Visible; }, "phrase editor");
                // Item 0 of the editor's right-key submenu opens the add dialog; it is queued
                // because the dialog is awaited below.
                Start(delegate() { set.Menu.MenuItems[1].MenuItems[0].PerformClick(); });
                // the add dialog; its text box takes the phrase, its left key adds it
                Form add = null;
                Wait(delegate() { add = FindForm(typeof(AddCommonPhraseForm)); return add != null && add.Visible; }, "add phrase dialog");
                // The dialog's text box is a private field reached by reflection.
                FetionFixture.OnUi(add, delegate() { ((TextBox)Field(add, "txtPhrase")).Text = phrase; });
                Start(delegate() { add.Menu.MenuItems[0].PerformClick(); });
                Wait(delegate() { return FindForm(typeof(AddCommonPhraseForm)) == null; }, "add dialog closed");
                Wait(delegate() { return ((ListBox)Field(set, "lbPhrase")).Items.Contains(phrase); }, "phrase in the list");
                Start(delegate() { set.Menu.MenuItems[0].PerformClick(); });
                Wait(delegate() { return FindForm(typeof(SetPhraseFrm)) == null; }, "phrase editor closed");
                // The phrase must reach the server's accounts.txt line for the client's account
                // once the editor closes, and it must also appear in the phrase submenu.
                Wait(delegate() { return ServerAccount("13800000001").Contains(phrase); }, "phrase uploaded");
                Wait(delegate() { return FindItem(Item(MF.miChatInput, MF.miChatInputPhrase), phrase) != null; }, "phrase in the phrase submenu");

                Click(MF.miChatInput, MF.miChatInputSetPhrase);
                Wait(delegate() { set = FindForm(typeof(SetPhraseFrm)); return set != null && set.Visible; }, "phrase editor again");
                FetionFixture.OnUi(set, delegate()
                {
                    ListBox list = (ListBox)Field(set, "lbPhrase");
                    list.SelectedIndex = list.Items.IndexOf(phrase);
                });
                // Item 2 deletes the selected phrase after a confirmation box whose text must
                // contain it.
                Start(delegate() { set.Menu.MenuItems[1].MenuItems[2].PerformClick(); });
                Assert.Contains(phrase, AnswerMessageBox(DialogResult.OK));
                Wait(delegate() { return !((ListBox)Field(set, "lbPhrase")).Items.Contains(phrase); }, "phrase deleted from the list");
                Start(delegate() { set.Menu.MenuItems[0].PerformClick(); });
                Wait(delegate() { return !ServerAccount("13800000001").Contains(phrase); }, "phrase deletion uploaded");
            }
            finally
            {
                CloseChat();
            }
        }

        [Fact]
        public void HistoryItemShowsThisBuddysHistory()
        {
            FetionFixture app = FetionFixture.Instance;
            string text = "D19 " + DateTime.Now.Ticks;
            // Gives this buddy a history entry with the unique text before the chat is opened.
            HistoryTests.ReceiveAndCloseChat(text);
            SelectBuddy(LiSi);
            OpenChatBy(delegate() { MainFormControlManager.GetContactsTreeView.TreeViewKeyDown(new KeyEventArgs(Keys.Enter)); });
            try
            {
                Click("历史消息");
                Form history = null;
                Wait(delegate()
                {
                    // The history window is matched by type name; the last visible one in the open
                    // forms is kept.
                    foreach (Form f in Application.OpenForms)
                        if (f.GetType().Name == "frmViewHistoryInfo" && f.Visible)
                            history = f;
                    return history != null;
                }, "history window");
                string title = null, page = null;
                FetionFixture.OnUi(history, delegate()
                {
                    // Title and page text are read and the window closed in one UI call, and the
                    // assertions run only afterwards, so a failing one leaves no history window
                    // open.
                    title = history.Text;
                    page = HistoryTests.PanelText(history);
                    history.Close();
                });
                Wait(delegate() { return history.IsDisposed || !history.Visible; }, "history closed");
                Assert.Equal("历史消息", title);
                Assert.Contains(text, page);
            }
            finally
            {
                CloseChat();
            }
        }

        [Fact]
        public void ChattingTabOpensAndClosesChats()
        {
            FetionFixture app = FetionFixture.Instance;
            OpenChatWith(LiSi);
            CloseChat();
            Form main = FetionFixture.MainForm;
            app.OnUi(delegate()
            {
                // With the chatting tab and this chat's item selected, the main form's right-key
                // menu acts on the chat; its open item reopens the window.
                MainFormControlManager.TabPageContainer.SetSelectTabPage(MainFormControlManager.GetChattingTabPage);
                SelectChat(LiSi);
            });
            OpenChatBy(delegate() { FindItem(main.Menu.MenuItems[1], "打开").PerformClick(); });
            CloseChat();
            app.OnUi(delegate()
            {
                MainFormControlManager.TabPageContainer.SetSelectTabPage(MainFormControlManager.GetChattingTabPage);
                SelectChat(LiSi);
            });
            // The main form's left key closes the selected chat after a question that must mention
            // closing.
            Start(delegate() { main.Menu.MenuItems[0].PerformClick(); });
            Assert.Contains("关闭", AnswerMessageBox(DialogResult.Yes));
            Wait(delegate() { return !ChatListText().Contains(LiSi); }, "chat removed from the list");

            OpenChatWith(LiSi);
            CloseChat();
            // Close-all asks once, then must empty the list and remove the chatting tab itself.
            Start(delegate() { FindItem(main.Menu.MenuItems[1], "全部关闭").PerformClick(); });
            AnswerMessageBox(DialogResult.Yes);
            Wait(delegate() { return ChatListText() == "" && !MainFormControlManager.TabPageContainer.TabPages.Contains(MainFormControlManager.GetChattingTabPage); }, "all chats closed, tab removed");
        }

        [Fact]
        public void VoiceInviteStartsAnIvrCallAndCancelEndsIt()
        {
            FetionFixture app = FetionFixture.Instance;
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                OpenChatWith(LiSi);
                try
                {
                    // The voice invite asks for confirmation first; then the peer gets
                    // IVR_INVITED, whose field 1 identifies the call.
                    Click(MF.miChatVoice, MF.miChatVoiceInvite);
                    AnswerMessageBox(DialogResult.OK);
                    string[] invited = lisi.WaitForPush("IVR_INVITED", "600000001");
                    // While the call is pending the left key is no longer Send; pressing it
                    // cancels, which the peer sees as IVR_STATE for that call.
                    Wait(delegate() { return OpenChatFrm().Menu.MenuItems[0].Text != StringTable.CommonClass.MenuItem_Send_Text; }, "left key becomes cancel");
                    app.OnUi(delegate() { OpenChatFrm().Menu.MenuItems[0].PerformClick(); });
                    lisi.WaitForPush("IVR_STATE", invited[1]);
                    Wait(delegate() { return OpenChatFrm().Menu.MenuItems[0].Text == StringTable.CommonClass.MenuItem_Send_Text; }, "left key back to send");
                }
                finally
                {
                    CloseChat();
                }
            }
        }

        [Fact]
        public void AnIvrInvitationIsAutoAcceptedOrListedAndAnswered()
        {
            FetionFixture app = FetionFixture.Instance;
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                // 张三 lets buddies call him through (mobile_chat all): the notice of the auto-accepted call
                string[] started = lisi.Send("IVR_START", "1", "sip:600000001@fetion.com.cn");
                Form notice = null;
                Wait(delegate() { notice = FindForm(typeof(IVRAutoAcceptFrm)); return notice != null && notice.Visible; }, "IVR auto-accept notice");
                // The auto-accept notice must name the calling peer's number.
                FetionFixture.OnUi(notice, delegate() { Assert.Contains("600000002", ((Label)Field(notice, "lblInfo")).Text); });
                Start(delegate() { notice.Menu.MenuItems[0].PerformClick(); });
                Wait(delegate() { return FindForm(typeof(IVRAutoAcceptFrm)) == null; }, "notice closed");
                // The call is ended from the peer's side before the next case starts another.
                lisi.Send("IVR_CANCEL", started[1]);

                // he asks to be asked: the invitation window, accepted with its left key
                SetMobileChat(IvrRelationStatus.Checking);
                try
                {
                    started = lisi.Send("IVR_START", "1", "sip:600000001@fetion.com.cn");
                    Form ivr = null;
                    Wait(delegate() { ivr = FindForm(typeof(IVRInviteFrm)); return ivr != null && ivr.Visible; }, "IVR invitation window");
                    Start(delegate() { ivr.Menu.MenuItems[0].PerformClick(); });
                    // Accepting must report "accept" in field 2 of the peer's IVR_STATE.
                    string[] state = lisi.WaitForPush("IVR_STATE", started[1]);
                    Assert.Equal("accept", state[2]);
                    Wait(delegate() { return FindForm(typeof(IVRInviteFrm)) == null; }, "IVR invitation window closed");
                    lisi.Send("IVR_CANCEL", started[1]);
                }
                finally
                {
                    // Restored in finally so other tests keep the permission at All.
                    SetMobileChat(IvrRelationStatus.All);
                }
            }
        }

        [Fact]
        public void AnOfferedFileIsAcceptedDownloadedAndOpened()
        {
            FetionFixture app = FetionFixture.Instance;
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                OpenChatWith(LiSi);
                try
                {
                    string name = "d9-" + DateTime.Now.Ticks + ".txt";
                    byte[] data = Encoding.UTF8.GetBytes("收到的文件 D9");
                    string[] session = lisi.Send("SESSION_OPEN", "1", "sip:600000001@fetion.com.cn");
                    // The arguments are the session, an empty field, the name, the size and "0"
                    // for a plain file (the voice test passes "1"), then the Base64 content.
                    Assert.Equal("200", lisi.Send("FILE_SEND", session[1], "", name, data.Length.ToString(), "0", Convert.ToBase64String(data))[0]);
                    MessageItems row = null;
                    Wait(delegate() { row = Row(name); return row != null; }, "offered file row: " + OutputText());
                    // An offered file stays in Inform until it is accepted.
                    Assert.Equal(TransmissionStatus.Inform, row.TransferStatus);
                    // RowMenu runs the row menu's private handler as a click on that item would.
                    app.OnUi(delegate() { RowMenu("acceptMenuItem_Click", row); });
                    // The expected path is DefaultFolderPath and the name joined by plain
                    // concatenation, and the tip in the chat must show that same string.
                    string path = ToolsUtility.DefaultFolderPath + name;
                    Wait(delegate() { return row.TransferStatus == TransmissionStatus.Success && OutputText().Contains("保存在" + path); }, "file downloaded, the tip names the saved file");
                    Assert.Equal(data, File.ReadAllBytes(path));
                    app.OnUi(delegate() { RowMenu("openMenuItem_Click", row); });
                    // Opening the downloaded file must leave its content as received.
                    Assert.Equal("收到的文件 D9", File.ReadAllText(path));
                }
                finally
                {
                    CloseChat();
                }
            }
        }

        [Fact]
        public void AFileOfferedWhileTheWindowIsClosedShowsWhenTheChatOpens()
        {
            FetionFixture app = FetionFixture.Instance;
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                OpenChatWith(LiSi);
                // The window is closed before the offer arrives, so the offer can only be kept
                // with the chat session.
                CloseChat();
                string name = "d10-" + DateTime.Now.Ticks + ".txt";
                string[] session = lisi.Send("SESSION_OPEN", "1", "sip:600000001@fetion.com.cn");
                Assert.Equal("200", lisi.Send("FILE_SEND", session[1], "", name, "3", "0", Convert.ToBase64String(new byte[] { 1, 2, 3 }))[0]);
                FetionFixture.WaitUntil(delegate()
                {
                    // The session is found in the chatting list by uri, and its message list
                    // searched for a FileMessageItem naming the file.
                    ChattingSession chat = ChattingListControlItems.CheckupExistChattingItemByUri(LiSi);
                    foreach (object o in chat._MessageInstance._MessageList)
                        if (o is FileMessageItem && ((FileMessageItem)o)._MessageContent.Contains(name))
                            return true;
                    return false;
                }, "offer kept with the chat");
                OpenChatWith(LiSi);
                try
                {
                    MessageItems row = null;
                    Wait(delegate() { row = Row(name); return row != null; }, "stored file row");
                    // After reopening, the stored offer must still be waiting to be accepted.
                    Assert.Equal(TransmissionStatus.Inform, row.TransferStatus);
                }
                finally
                {
                    CloseChat();
                }
            }
        }

        [Fact]
        public void VoiceClipRowsPlayResendAndDownload()
        {
            FetionFixture app = FetionFixture.Instance;
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                OpenChatWith(LiSi);
                try
                {
                    // received: the offered clip is downloaded and played from its row's menu
                    string name = "d7-" + DateTime.Now.Ticks + ".wav";
                    string[] session = lisi.Send("SESSION_OPEN", "1", "sip:600000001@fetion.com.cn");
                    // Passing "1" marks the offer as a voice clip, so its row's type is
                    // VoiceAttachment.
                    Assert.Equal("200", lisi.Send("FILE_SEND", session[1], "", name, "4", "1", Convert.ToBase64String(new byte[] { 1, 2, 3, 4 }))[0]);
                    MessageItems row = null;
                    Wait(delegate() { row = Row(name); return row != null; }, "offered voice clip row");
                    Assert.Equal(MessageType.VoiceAttachment, row.MsgType);
                    app.OnUi(delegate() { RowMenu("downloadPlayVoiceClip_Click", row); });
                    // Playing shows up as the clip's file name in device.log; the wait message
                    // carries the row's state and path in case it never does.
                    Wait(delegate() { return DeviceLog().Contains(Path.GetFileNameWithoutExtension(name)); }, "received clip played: " + row.TransferStatus + " " + row.FilePath);
                    Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(row.FilePath));

                    // sent: resend offers it again
                    app.OnUi(delegate() { Item("语音消息").PerformClick(); });
                    app.OnUi(delegate() { OpenChatFrm().Menu.MenuItems[0].PerformClick(); });
                    string[] offer = lisi.WaitForPush("FILE_OFFER", ".wav");
                    MessageItems sent = null;
                    Wait(delegate() { sent = Row(offer[3]); return sent != null && sent.TransferStatus == TransmissionStatus.Success; }, "sent clip row done");
                    // Resend must push a fresh offer carrying the same row text.
                    app.OnUi(delegate() { RowMenu("voiceResend_Click", sent); });
                    lisi.WaitForPush("FILE_OFFER", offer[3]);
                }
                finally
                {
                    CloseChat();
                }
            }
        }

        #region helpers

        /// <summary>Opens the chat with a buddy as the contact menu's "send message" does.</summary>
        private static ChatFrm OpenChatWith(string uri)
        {
            // Uses SendMessage2 with SIPC_IMSingleUser, run through OpenChatBy so the window is
            // awaited.
            return OpenChatBy(delegate() { ChatManager.SendMessage2(ContactsManager.GetContactByUri(uri), SendType.SIPC_IMSingleUser); });
        }

        private static IList Rows()
        {
            // The output panel's rows, held in a private field.
            return (IList)Field(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel, "_items");
        }

        /// <summary>
        /// Gives the first row whose text contains the given text, or null when none does; callers
        /// poll it inside Wait.
        /// </summary>
        private static MessageItems Row(string text)
        {
            foreach (MessageItems item in Rows())
                if (item.Text != null && item.Text.Contains(text))
                    return item;
            return null;
        }

        /// <summary>The handler a transfer row's context menu item calls.</summary>
        private static void RowMenu(string handler, MessageItems row)
        {
            // A bare context item carrying the row as Tag stands in for the clicked menu item; the
            // private handler of a new ContextMenuExManager is invoked with that item as sender.
            MenuFileTransferContextItemEx mi = new MenuFileTransferContextItemEx();
            mi.Tag = row;
            typeof(ContextMenuExManager).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new ContextMenuExManager(), new object[] { mi, EventArgs.Empty });
        }

        private static string OutputText()
        {
            // Renders each row as "Name: Text", where Name is a non-public property; the result is
            // used in assertions and in failure messages.
            string s = "";
            foreach (MessageItems item in Rows())
                s += typeof(MessageItems).GetProperty("Name", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(item, null) + ": " + item.Text + "\n";
            return s;
        }

        private static ChatFrm OpenChatFrm()
        {
            // The chat form registered with ShowFormManager, or null when none is shown.
            return ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) as ChatFrm;
        }

        /// <summary>
        /// Holds the last exception from an action queued by Start; each Start resets it, so only
        /// the latest action is reported.
        /// </summary>
        private static Exception _started;

        private static void Start(MethodInvoker action)
        {
            _started = null;
            // BeginInvoke returns at once, leaving the test thread free to answer message boxes
            // the action opens; Invoke would wait until they closed.
            FetionFixture.MainForm.BeginInvoke(new MethodInvoker(delegate()
            {
                try { action(); }
                catch (Exception ex) { _started = ex; }
            }));
        }

        private static void Wait(FetionFixture.Condition condition, string what)
        {
            // Stops as soon as the queued action has failed, then rethrows its exception together
            // with the description.
            FetionFixture.WaitUntil(delegate() { return _started != null || condition(); }, what);
            if (_started != null)
                throw new Exception(what + ": " + _started);
        }

        private static ChatFrm OpenChatBy(MethodInvoker action)
        {
            Start(action);
            ChatFrm frm = null;
            Wait(delegate()
            {
                frm = OpenChatFrm();
                // The visible form must also be the manager's current chat frame before the test
                // uses it.
                return frm != null && frm.Visible && ChatFrmManager.GetChatFrmManagerInstance()._chatFrm == frm;
            }, "chat window");
            return frm;
        }

        /// <summary>Closes the chat window with its "return" key item, as the user does (a question it asks fails the test).</summary>
        private static void CloseChat()
        {
            Start(delegate()
            {
                if (OpenChatFrm() != null)
                    Item(StringTable.DialogButton.Return).PerformClick();
            });
            // Ends when the window is gone or a message box has appeared instead.
            Wait(delegate() { return OpenChatFrm() == null || MessageBoxForm() != null; }, "chat window closed");
            // A box means closing asked a question: it is answered OK so the window still closes,
            // and then the test fails with the question's text.
            if (OpenChatFrm() != null)
            {
                string text = AnswerMessageBox(DialogResult.OK);
                FetionFixture.WaitUntil(delegate() { return OpenChatFrm() == null; }, "chat window closed");
                throw new Exception("closing the chat asked: " + text);
            }
        }

        private static Form MessageBoxForm()
        {
            foreach (Form f in Application.OpenForms)
                if (f.GetType().Name == "MessageBoxForm" && f.Visible)
                    return f;
            return null;
        }

        /// <summary>The chat window's menu item reached by the texts (from the right soft key's menu).</summary>
        private static MenuItem Item(params string[] path)
        {
            // Starts from the right soft key (menu item 1); at each level the last child with the
            // given text is taken, and a missing one throws naming that text.
            Menu menu = OpenChatFrm().Menu.MenuItems[1];
            MenuItem found = null;
            foreach (string text in path)
            {
                found = null;
                foreach (MenuItem mi in menu.MenuItems)
                    if (mi.Text == text)
                        found = mi;
                if (found == null)
                    throw new Exception("no menu item " + text);
                menu = found;
            }
            return (MenuItem)menu;
        }

        private static void Popup(MenuItem item)
        {
            // OnPopup is protected; invoking it raises the Popup event without showing the menu.
            typeof(MenuItem).GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, new object[] { EventArgs.Empty });
        }

        private static void Click(params string[] path)
        {
            // Queued through Start so the caller can answer any message box the click raises.
            Start(delegate() { Item(path).PerformClick(); });
        }

        private static Form FindForm(Type type)
        {
            // Returns the first open form of exactly this type; subclasses do not match.
            foreach (Form f in Application.OpenForms)
                if (f.GetType() == type)
                    return f;
            return null;
        }

        private static MenuItem FindItem(Menu menu, string text)
        {
            // Searches depth first: an item matches before its children, and its children before
            // its later siblings.
            foreach (MenuItem mi in menu.MenuItems)
            {
                if (mi.Text == text)
                    return mi;
                MenuItem inner = FindItem(mi, text);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        /// <summary>张三's global "mobile chat" permission, set as the permission screen does.</summary>
        private static void SetMobileChat(IvrRelationStatus value)
        {
            // Only BuddyMobileChat varies between calls; the other fields are sent with the same
            // fixed values each time.
            Authorization a = new Authorization();
            a.Birthay = BuddyRelationStatus.Agreed;
            a.Business = BuddyRelationStatus.Agreed;
            a.Contact = BuddyRelationStatus.Agreed;
            a.Email = BuddyRelationStatus.Agreed;
            a.PhoneNumber = BuddyRelationStatus.Agreed;
            a.GlobalAddedMe = BuddyRelationStatus.Checking;
            a.BuddyMobileChat = value;
            bool done = false;
            FetionFixture.Instance.OnUi(delegate() { Imps.Client.Mobile.Sp.Common.GetPermissionManager().SetGlobalPermission(a); });
            // Waits until the client's global authorization compares equal to the object just
            // sent, which shows the setting was applied.
            FetionFixture.WaitUntil(delegate() { done = ToolsUtility._globalAuthorization == a; return done; }, "permission set");
        }

        private static object Field(object o, string name)
        {
            // Only private instance fields are found; for an unknown name GetField returns null
            // and the GetValue call then throws.
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        private static void SelectChat(string uri)
        {
            IList items = MainFormControlManager.GetChattingList.ListControlItems;
            // Selects the chat-session item with that uri, the last one if several match; when
            // none matches, the selection is left as it was.
            for (int i = 0; i < items.Count; i++)
                if (((ChatListItem)items[i]).Contact is ChattingSession && ((ChattingSession)((ChatListItem)items[i]).Contact)._Uri == uri)
                    MainFormControlManager.GetChattingList.SelectedIndex = i;
        }

        private static string DeviceLog()
        {
            string path = Path.Combine(PhoneStore.Folder, "device.log");
            // Gives an empty string when nothing has been logged yet, so callers can poll with
            // Contains.
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        private static string ServerAccount(string mobile)
        {
            // Reads the server's file directly. A line matches on "mobile=<number>;", which needs
            // a ';' right after the value, because records are key=value pairs joined by ';' in
            // sorted key order. Gives "" when no line matches.
            foreach (string line in File.ReadAllLines(Path.Combine(FetionFixture.Instance.DataFolder, "accounts.txt")))
                if (line.Contains("mobile=" + mobile + ";"))
                    return line;
            return "";
        }

        /// <summary>Waits for a message box, returns its text and answers it.</summary>
        private static string AnswerMessageBox(DialogResult answer)
        {
            Form box = null;
            Wait(delegate() { box = MessageBoxForm(); return box != null; }, "message box");
            string text = "";
            // Reads the private msgbox_text and sets DialogResult on the box's own thread, which
            // closes a modal form.
            FetionFixture.OnUi(box, delegate()
            {
                text = (string)Field(box, "msgbox_text");
                box.DialogResult = answer;
            });
            return text;
        }

        private static void SelectBuddy(string uri)
        {
            // Expands every group holding the buddy, then presses Down up to 50 times until the
            // buddy is selected; if it is not reached, 50 Up presses move the selection back
            // toward the top and WaitUntil retries.
            FetionFixture.WaitUntil(delegate()
            {
                TreeViewEx tree = MainFormControlManager.GetContactsTreeView;
                foreach (TreeNodeEx group in tree.TreeNodes)
                    foreach (TreeNodeEx buddy in group.TreeNodes)
                        if (buddy.Contact != null && buddy.Contact._Uri == uri)
                            group.IsExpand = true;
                for (int i = 0; i < 50; i++)
                {
                    if (tree.SelectedNode != null && tree.SelectedNode.Contact != null && tree.SelectedNode.Contact._Uri == uri)
                        return true;
                    tree.TreeViewKeyDown(new KeyEventArgs(Keys.Down));
                }
                for (int i = 0; i < 50; i++)
                    tree.TreeViewKeyDown(new KeyEventArgs(Keys.Up));
                return false;
            }, "buddy selected " + uri);
        }

        private static string ChatListText()
        {
            // Joins the uri of each chat-session item, each followed by ';'; an empty list gives
            // "", which the close-all test checks.
            string s = "";
            foreach (object o in MainFormControlManager.GetChattingList.ListControlItems)
            {
                ChatListItem item = o as ChatListItem;
                if (item != null && item.Contact is ChattingSession)
                    s += ((ChattingSession)item.Contact)._Uri + ";";
            }
            return s;
        }

        #endregion
    }
}
