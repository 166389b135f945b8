/*
 * Integration tests that drive the one running client program through the shared FetionFixture.
 * PeerClient objects log in other accounts and send server commands on their behalf. Each command
 * returns a string array whose first element is the status code ("200" on success) and whose
 * second element, where used, carries a session id, URL or similar value. Each test then polls UI
 * or in-memory state with FetionFixture.WaitUntil until the expected change shows. The helpers
 * read the contacts tree, group tree, chat lists, the device log and private OutputPanel fields
 * through reflection. UI calls go through OnUi or BeginInvoke, and tests put back what they change
 * in finally blocks, because later tests see the same program.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Api;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Controls.OutputPanel;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.Sp;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.Mobile.Sp.Login;
using Imps.Client.Mobile.Sp.Managers;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Sp.Refactoring.NetCallBackRefactor;
using Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor;
using Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Xunit;

namespace Fetion.Tests
{
    /// <summary>
    /// Area J: what other users and the phone do reaches the screen (presence, messages, notices, SMS, reconnect ...).
    /// </summary>
    public class EventsTests
    {
        /// <summary>
        /// Contact URIs that the helpers match against Contact._Uri. ZhangSan is the app's own
        /// account: peers open sessions to it, and its mobile number logs in again in the
        /// second-login test.
        /// </summary>
        private const string LiSi = "sip:600000002@fetion.com.cn";
        private const string WangWu = "sip:600000003@fetion.com.cn";
        private const string ZhangSan = "sip:600000001@fetion.com.cn";

        /// <summary>A buddy comes online, changes status and leaves; the tree's node and group count follow, the
        /// online sound plays, and the open chat with him shows his new status.</summary>
        [Fact]
        public void BuddyPresenceChangesReachTheTreeAndTheOpenChat()
        {
            // Every test first takes the shared fixture, so it acts on the one program already
            // running.
            FetionFixture app = FetionFixture.Instance;
            // Starts at -1, the value GroupOnlineCount returns when the buddy is not in the tree,
            // so the first wait only ends once his node exists.
            int offlineCount = -1;
            // Records his group's online count while he is offline. For example, if it is 2 here,
            // it must reach 3 after the login and drop back to 2 after the peer is disposed.
            FetionFixture.WaitUntil(delegate() { offlineCount = GroupOnlineCount(LiSi); return offlineCount >= 0 && !BuddyNode(LiSi).Contact.IsOnline; }, "李四 offline in the tree");
            // The log snapshot lets the test check only what was appended afterwards, via
            // Substring(logBefore.Length). This works only while the log file grows and is not
            // rewritten.
            string logBefore = DeviceLog();
            // Leaving this using block disposes the peer, and the final wait after the block
            // expects that to take the buddy offline again.
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                FetionFixture.WaitUntil(delegate() { return GroupOnlineCount(LiSi) == offlineCount + 1 && BuddyNode(LiSi).Contact.IsOnline; }, "李四 online in the tree");
                // The online sound is checked by a "Sound" entry appended to the device log since
                // the snapshot.
                Assert.Contains("Sound", DeviceLog().Substring(logBefore.Length));

                // A session and a message are needed only so that a chat item exists to open.
                // Element 1 of the reply is the session id used by MSG_SEND.
                string session = lisi.Send("SESSION_OPEN", "1", ZhangSan)[1];
                Assert.Equal("200", lisi.Send("MSG_SEND", session, "J10 我要忙了", "0")[0]);
                ChatListItem item = null;
                FetionFixture.WaitUntil(delegate() { item = ChattingListControlItems.CheckupExistChatListControlItemByUri(LiSi); return item != null; }, "chat with 李四");
                // The finally block closes the window even when the wait fails, because WaitChat
                // and CloseChat look for a single chat window by its key.
                ChatFrm chat = OpenChat(item);
                try
                {
                    lisi.Send("SET_PRESENCE", "600", "0");
                    FetionFixture.WaitUntil(delegate()
                    {
                        // The status must change in both places: the tree node's status and the
                        // private status tip of the shared output panel, compared with the string
                        // that GetStatusString gives for Busy.
                        return BuddyNode(LiSi).Contact._statuType == StatusType.Busy
                            && StatusTip(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel) == OutputPanelManager.GetStatusString(StatusType.Busy);
                    }, "李四 busy in the tree and the open chat");
                }
                finally
                {
                    // Presence is sent again before the chat closes and before the peer is
                    // disposed, so the presence set above does not stay on the shared account.
                    lisi.Send("SET_PRESENCE", "400", "0");
                    CloseChat(chat);
                }
            }
            // Back to the baseline count taken at the start, which shows the logout was counted
            // once.
            FetionFixture.WaitUntil(delegate() { return GroupOnlineCount(LiSi) == offlineCount && !BuddyNode(LiSi).Contact.IsOnline; }, "李四 offline again");
        }

        /// <summary>With the tree grouped by device: a buddy moves to "PC online" when he logs in from a PC and to
        /// "SMS online" when he leaves.</summary>
        [Fact]
        public void PresenceMovesTheBuddyBetweenDeviceGroups()
        {
            FetionFixture app = FetionFixture.Instance;
            // Default only; the real setting is read on the UI thread before it is changed.
            GroupType before = GroupType.TypeGroup;
            // The old grouping is saved and the tree regrouped in one UI call, so no tree rebuild
            // can run between the two.
            app.OnUi(delegate() { before = ToolsUtility._Configure._groupType; GroupTreeBy(GroupType.TypeDevice); });
            try
            {
                using (PeerClient lisi = new PeerClient("13800000002", "222222"))
                {
                    // Compares the text of the group node that holds the buddy with the string
                    // table's PC-online group name.
                    FetionFixture.WaitUntil(delegate() { return GroupNameOf(LiSi) == StringTable.CommonClass.TreeView_Group_Node_Pc_Text; }, "李四 under PC online");
                }
                // After disposal the same buddy must appear under the SMS-online group instead.
                FetionFixture.WaitUntil(delegate() { return GroupNameOf(LiSi) == StringTable.CommonClass.TreeView_Group_Node_Sms_Text; }, "李四 under SMS online");
            }
            finally
            {
                // Restores the saved grouping even if a wait failed, because the other tests
                // search the tree by its group nodes.
                app.OnUi(delegate() { GroupTreeBy(before); });
            }
        }

        /// <summary>What the display-mode menu does (ContactMenuBase.miDisplayBy..._Click), without saving the choice.</summary>
        private static void GroupTreeBy(GroupType type)
        {
            // Only the in-memory setting changes; nothing is written back to the saved
            // configuration.
            ToolsUtility._Configure._groupType = type;
            // Rebuilds the contacts tree, with groups made according to the given type.
            ContactTreeViewManager.InitTreeView(MainFormControlManager.GetContactsTreeView, type);
        }

        /// <summary>
        /// Walks only two levels, group nodes and their buddy nodes, and returns the nickname of
        /// the group whose child has the given URI. Returns null when no node matches, so a
        /// WaitUntil comparison stays false until he appears.
        /// </summary>
        private static string GroupNameOf(string uri)
        {
            foreach (TreeNodeEx group in MainFormControlManager.GetContactsTreeView.TreeNodes)
                foreach (TreeNodeEx buddy in group.TreeNodes)
                    if (buddy.Contact != null && buddy.Contact._Uri == uri)
                        return group.Contact.GetNickName;
            return null;
        }

        private static string StatusTip(OutputPanel panel)
        {
            // Reads the private _statusText field by reflection. If the field is renamed, GetField
            // returns null and this line throws instead of returning a string.
            return (string)typeof(OutputPanel).GetField("_statusText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel);
        }

        /// <summary>A buddy's message opens a chat item with an unread mark and is kept; once the chat window is
        /// open his next message is shown in it at once.</summary>
        [Fact]
        public void IncomingMessageOpensAChatAndShowsInTheOpenWindow()
        {
            FetionFixture app = FetionFixture.Instance;
            using (PeerClient wangwu = new PeerClient("13800000003", "333333"))
            {
                // Element 1 of the SESSION_OPEN reply is the session id that the later MSG_SEND
                // calls use.
                string session = wangwu.Send("SESSION_OPEN", "1", ZhangSan)[1];
                Assert.Equal("200", wangwu.Send("MSG_SEND", session, "J3 你好", "0")[0]);
                ChatListItem item = null;
                FetionFixture.WaitUntil(delegate()
                {
                    item = ChattingListControlItems.CheckupExistChatListControlItemByUri(WangWu);
                    // Before any window opens, the chat item must count the message as unread and
                    // keep its text in the session's message list, checked by MemoryText.
                    return item != null && ((ChattingSession)item.Contact)._UnReadMessageCount > 0
                        && MemoryText((ChattingSession)item.Contact).Contains("J3 你好");
                }, "chat with 王五 with an unread message");
                ChatFrm chat = OpenChat(item);
                try
                {
                    // Sent while the window is open, so this one must reach the panel's rows
                    // (PanelText), not only the stored list.
                    Assert.Equal("200", wangwu.Send("MSG_SEND", session, "J3 第二句", "0")[0]);
                    FetionFixture.WaitUntil(delegate() { return PanelText(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel).Contains("J3 第二句"); }, "second message in the open chat");
                }
                finally
                {
                    // Closing in finally keeps the single chat window free for the next test that
                    // opens one.
                    CloseChat(chat);
                }
            }
        }

        /// <summary>A system notice is appended to the system-message file in the user's data folder.</summary>
        [Fact]
        public void SystemNoticeIsWrittenToTheSystemMessageFile()
        {
            FetionFixture app = FetionFixture.Instance;
            // The Guid makes the text unique, so notices left in the file by earlier runs cannot
            // satisfy the wait.
            string text = "J5 notice " + Guid.NewGuid().ToString("N");
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                // The invitation targets the app's own number (the one that logs in again in the
                // second-login test), which leads the server to send it the notice this test looks
                // for.
                Assert.Equal("200", lisi.Send("INVITE_REGISTER", "tel:13800000001", text)[0]);
            }
            FetionFixture.WaitUntil(delegate()
            {
                // File.Exists is checked first because File.ReadAllText throws when the file is
                // missing.
                return File.Exists(HistoryFile) && File.ReadAllText(HistoryFile).Contains(text);
            }, "notice in systemmessage.txt");
        }

        /// <summary>Someone asks to add me: the confirm dialog comes up; accepted he is in the tree; when he
        /// deletes me he leaves the tree.</summary>
        [Fact]
        public void AddRequestIsConfirmedAndTheNewBuddyComesAndGoes()
        {
            FetionFixture app = FetionFixture.Instance;
            // Register creates a fresh account with the given nickname, so the app sees a stranger
            // who is not yet in its tree.
            using (PeerClient stranger = PeerClient.Register("13900007001", "777001", "J13甲"))
            {
                // The tree is searched by URI, so the new account's URI is looked up from its
                // mobile number.
                string uri = UriOf(stranger, "13900007001");
                Assert.Equal("200", stranger.Send("BUDDY_ADD", ZhangSan, "", "", "我是甲", "0")[0]);
                Form confirm = null;
                FetionFixture.WaitUntil(delegate()
                {
                    // The dialog is found by its key in ShowFormManager; "as Form" gives null if
                    // nothing is registered under that key.
                    confirm = ShowFormManager.CheckUpShowedForm(ConfirmAddBuddyFrm.GetKeyToString()) as Form;
                    return confirm != null && confirm.Visible;
                }, "ConfirmAddBuddyFrm shown");
                // Clicks the dialog's first menu item on the dialog's own thread. The wait below
                // shows the test relies on that item accepting the request.
                FetionFixture.OnUi(confirm, delegate() { confirm.Menu.MenuItems[0].PerformClick(); });
                FetionFixture.WaitUntil(delegate() { return BuddyNode(uri) != null; }, "the new buddy in the tree");
                // His deleting the app's account must take his node out of the tree without any
                // action by the app.
                Assert.Equal("200", stranger.Send("BUDDY_DEL", ZhangSan)[0]);
                FetionFixture.WaitUntil(delegate() { return BuddyNode(uri) == null; }, "the buddy gone from the tree");
            }
        }

        /// <summary>Someone I asked to add accepts later: his pending node in the tree becomes an approved buddy.</summary>
        [Fact]
        public void MyAddRequestAcceptedLaterApprovesTheBuddyInTheTree()
        {
            FetionFixture app = FetionFixture.Instance;
            using (PeerClient other = PeerClient.Register("13900007004", "777004", "J13丁"))
            {
                string uri = UriOf(other, "13900007004");
                // Starts the add request as the app's own add-buddy code does, on the UI thread,
                // with group id "1" and a greeting.
                app.OnUi(delegate() { WorkThread.GetFunctionWorkInstance().AddContact("13900007004", Imps.Client.Mobile.Util.AddBuddyType.Mobile, new string[] { "1" }, "我是张三"); });
                // Waits until the other account has received the request, so the server knows
                // about it before the tree is checked.
                other.WaitForPush("CONTACT_NOTIFY", "AddBuddyApplication");
                FetionFixture.WaitUntil(delegate() { return BuddyNode(uri) != null; }, "the asked one in the tree");
                // Before his answer the node exists but must not yet have the Approved relation.
                Assert.NotEqual(RelationStatus.Approved, BuddyNode(uri).Contact._relation_status);
                // The answer the test expects to turn the pending node into an approved buddy.
                Assert.Equal("200", other.Send("BUDDY_ANSWER", ZhangSan, "1", "", "")[0]);
                // The node is fetched again on every poll because the tree may replace it when the
                // relation changes.
                FetionFixture.WaitUntil(delegate() { TreeNodeEx node = BuddyNode(uri); return node != null && node.Contact._relation_status == RelationStatus.Approved; }, "approved buddy in the tree");
                // Reply not asserted: this only cleans up, and the wait below confirms the result.
                other.Send("BUDDY_DEL", ZhangSan);
                FetionFixture.WaitUntil(delegate() { return BuddyNode(uri) == null; }, "the buddy gone from the tree");
            }
        }

        /// <summary>
        /// Cuts the URI out of the CONTACT_INFO reply: the text after the first "uri=" up to the
        /// next ';'. For example "x;uri=ABC;y" gives "ABC". The value must be followed by ';',
        /// since IndexOf returns -1 otherwise and Substring(0, -1) throws.
        /// </summary>
        private static string UriOf(PeerClient peer, string mobile)
        {
            string uri = peer.Send("CONTACT_INFO", mobile)[1];
            uri = uri.Substring(uri.IndexOf("uri=") + 4);
            return uri.Substring(0, uri.IndexOf(';'));
        }

        /// <summary>An SMS arriving on the phone while I am on the Today screen opens an SMS chat with an unread
        /// mark, is listed on the Today item and in a bubble; tapping the Today item opens that chat.</summary>
        [Fact]
        public void SmsOnThePhoneOpensAnSmsChatThatTheTodayItemOpens()
        {
            FetionFixture app = FetionFixture.Instance;
            // The SMS listener has to be running before an SMS is delivered, or nothing would pick
            // it up.
            WaitLoginFinished();
            bool wasActive = FetionApiCallBackManager._IsFetionActive;
            app.OnUi(delegate()
            {
                // Closing every chat leaves the SMS chat as the only one, so WaitChat finds its
                // window. Clearing _IsFetionActive puts the app in the state the summary calls the
                // Today screen.
                ChattingManager.CloseAllChattingSession();
                FetionApiCallBackManager._IsFetionActive = false;
            });
            string logBefore = DeviceLog();
            // Simulates an SMS arriving on the phone from the given number, with a sender name and
            // text.
            PhoneStore.DeliverSms("13900007100", "短信朋友", "J17 短信来了");
            ChattingSession sms = null;
            FetionFixture.WaitUntil(delegate()
            {
                ChatListItem item = ChattingListControlItems.CheckupExistChatListControlItemByMobileNo("13900007100");
                // The chat item is found by mobile number, because an SMS sender has no URI.
                sms = item == null ? null : (ChattingSession)item.Contact;
                return sms != null && sms._UnReadMessageCount > 0;
            }, "SMS chat with an unread mark");
            string log = DeviceLog().Substring(logBefore.Length);
            // The device log must show the bubble entry (sender name and text joined by '|') and a
            // tab-separated notify line for this number.
            Assert.Contains("短信朋友|J17 短信来了", log);
            Assert.Contains("notify\tsingle\t13900007100", log);

            // The tap runs on its own thread so this thread stays free to wait for the chat
            // window. It is joined, with a limit of 15 seconds, only after the window is closed.
            Thread tap = new Thread(delegate() { PhoneStore.ClickTodayItem("13900007100"); });
            tap.Start();
            ChatFrm chat = WaitChat();
            try
            {
                // Assert.Same requires the window to show the very session object created for the
                // SMS, not just an equal one.
                Assert.Same(sms, ChatFrmManager.GetChatFrmManagerInstance()._chattingContact);
            }
            finally
            {
                CloseChat(chat);
                tap.Join(15000);
                app.OnUi(delegate()
                {
                    // Restores the active flag and removes the SMS chat so later tests do not find
                    // an extra item or unread mark.
                    FetionApiCallBackManager._IsFetionActive = wasActive;
                    ChattingManager.DeleteChattingNode(sms);
                });
            }
        }

        /// <summary>The connection is dropped and re-made: the tabs say "reconnecting", then show my nickname again;
        /// a message sent to me while I was away arrives after the reconnect.</summary>
        [Fact]
        public void ReconnectingShowsOnTheTabsAndTheMessageSentWhileAwayArrives()
        {
            FetionFixture app = FetionFixture.Instance;
            // Registration stages are ignored until the login dialog is gone, so the reconnect
            // must not start earlier.
            WaitLoginFinished();
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                // He has to be online before the drop for the message later to be sent while the
                // app is away.
                FetionFixture.WaitUntil(delegate() { return BuddyNode(LiSi).Contact.IsOnline; }, "李四 online");
                // Starts the reconnect the same way the program does, on the UI thread.
                app.OnUi(delegate() { NetConnectAndRegisterHandler.GetInstanceNetConnectAndRegisterHandler().AMSReConnectStart(); });
                FetionFixture.WaitUntil(delegate()
                {
                    // Both the connecting flag and the contact tab's tip text are checked while
                    // the reconnect is under way.
                    return MainFormControlManager.IsConnecting && MainFormControlManager.GetContactPage.TipText == StringTable.MainForm.Reconnecting;
                }, "tabs say reconnecting");
                // The message is sent only after the peer has been pushed this PRESENCE change for
                // ZhangSan, so it falls inside the reconnect window.
                lisi.WaitForPush("PRESENCE", ZhangSan + "\t0");
                string session = lisi.Send("SESSION_OPEN", "1", ZhangSan)[1];
                Assert.Equal("200", lisi.Send("MSG_SEND", session, "J2 离线留言", "0")[0]);
                FetionFixture.WaitUntil(delegate()
                {
                    // The tab shows the account's nickname again only after the connecting flag is
                    // cleared.
                    return !MainFormControlManager.IsConnecting && MainFormControlManager.GetContactPage.TipText == "张三";
                }, "reconnected: my nickname on the tab");
                FetionFixture.WaitUntil(delegate()
                {
                    // The chat is looked up on each poll because it only exists once the stored
                    // message has been delivered after the reconnect.
                    ChattingSession chat = ChattingListControlItems.CheckupExistChattingItemByUri(LiSi);
                    return chat != null && MemoryText(chat).Contains("J2 离线留言");
                }, "the message sent while away in the chat with 李四");
            }
        }

        /// <summary>
        /// A second login of my account pushes me out: IMCore raises Error with the server's reason, whose branch
        /// shows it and ends the program (checked by hand). Here the UI's handler is held off and the program logs in again.
        /// </summary>
        [Fact]
        public void ASecondLoginOfMyAccountRaisesTheServersReasonAsError()
        {
            FetionFixture app = FetionFixture.Instance;
            WaitLoginFinished();
            // The registration manager that raises the stage events this test listens to.
            RegistrationManager core = Imps.Client.Mobile.Sp.Common.GetRegistrationManagerInstance();
            // Builds a delegate to the main form's own handler by method name. Because delegates
            // with the same target and method compare equal, removing this one unhooks the handler
            // that MainForm added.
            RegistrationStageEventHandler ui = (RegistrationStageEventHandler)Delegate.CreateDelegate(typeof(RegistrationStageEventHandler),
                ((MainForm)FetionFixture.MainForm).NetEventRegisterManager, "RegistrationManager_OnRegstrationStageChanged");
            // Synchronized because the stage events may be raised on another thread than the one
            // checking Count and Contains.
            ArrayList stages = ArrayList.Synchronized(new ArrayList());
            // Records each stage as "RegEvent EventCode". An empty code leaves a trailing space,
            // which is why the finally block waits for "Connected ".
            RegistrationStageEventHandler seen = delegate(object sender, RegistrationStageEventArgs e) { stages.Add(e.RegEvent + " " + e.EventCode); };
            // With the UI handler removed, the Error branch that shows the reason and ends the
            // program does not run here.
            core.OnRegstrationStageChanged -= ui;
            core.OnRegstrationStageChanged += seen;
            try
            {
                // A second login with the app's own number and password is what pushes the app
                // out. The peer is disposed as soon as the first stage arrives.
                using (PeerClient again = new PeerClient("13800000001", "111111"))
                    FetionFixture.WaitUntil(delegate() { return stages.Count > 0; }, "pushed out");
                // The short sleep lets any later stages arrive, so the exact-array check below
                // also fails on extra events.
                Thread.Sleep(500);
                // Exactly one stage must have been raised: Error carrying the server's reason
                // text.
                Assert.Equal(new object[] { "Error 您的帐号已在其他地方登录" }, stages.ToArray());
            }
            finally
            {
                // The UI handler is hooked back before the login, so the normal login path runs
                // again for the later tests.
                core.OnRegstrationStageChanged += ui;
                core.Login("13800000001", "111111");
                // The recording handler is kept until Connected is seen, and only then removed.
                FetionFixture.WaitUntil(delegate() { return stages.Contains("Connected "); }, "logged in again");
                core.OnRegstrationStageChanged -= seen;
            }
        }

        /// <summary>A buddy invites a third person into our chat: the chat becomes multi-party with his name; when
        /// the third leaves it is a one-to-one chat again. Both notices name him.</summary>
        [Fact]
        public void SomeoneJoinsAndLeavesAChat()
        {
            FetionFixture app = FetionFixture.Instance;
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            using (PeerClient wangwu = new PeerClient("13800000003", "333333"))
            {
                string session = lisi.Send("SESSION_OPEN", "1", ZhangSan)[1];
                Assert.Equal("200", lisi.Send("MSG_SEND", session, "J6 先聊两句", "0")[0]);
                ChattingSession chat = null;
                FetionFixture.WaitUntil(delegate()
                {
                    chat = ChattingListControlItems.CheckupExistChattingItemByUri(LiSi);
                    return chat != null;
                }, "chat with 李四");
                int unread = 0;
                // The unread count is read on the UI thread to get a baseline that the join notice
                // must raise.
                app.OnUi(delegate() { unread = chat._UnReadMessageCount; });
                // The peer adds WangWu to his session with the app's account.
                Assert.Equal("200", lisi.Send("SESSION_ADD", session, "1", WangWu)[0]);
                FetionFixture.WaitUntil(delegate()
                {
                    // The same session object must become multi-party, show the newcomer in its
                    // nickname and gain unread messages.
                    return chat._ChatType == ChatType.MULTI && chat._NickName.Contains("王五") && chat._UnReadMessageCount > unread;
                }, "王五 joined the chat");
                Assert.Contains("王五加入了对话", MemoryText(chat));
                // WangWu can only leave the session after his client has been pushed its
                // invitation.
                wangwu.WaitForPush("SESSION_INVITED", session);
                Assert.Equal("200", wangwu.Send("SESSION_BYE", session)[0]);
                FetionFixture.WaitUntil(delegate()
                {
                    // Leaving turns the chat back into a one-to-one chat whose URI is the original
                    // buddy's again.
                    return chat._ChatType == ChatType.SINGLE && chat._Uri == LiSi && MemoryText(chat).Contains("王五离开了对话");
                }, "back to a one-to-one chat, told who left");
            }
        }

        /// <summary>A buddy offers a file while the chat is closed: a file row waits in the chat; when he cancels,
        /// the row is marked cancelled.</summary>
        [Fact]
        public void OfferedFileIsKeptInTheChatAndItsCancelArrives()
        {
            FetionFixture app = FetionFixture.Instance;
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                string session = lisi.Send("SESSION_OPEN", "1", ZhangSan)[1];
                Assert.Equal("200", lisi.Send("MSG_SEND", session, "J9 给你个文件", "0")[0]);
                // Offers a five-byte file as Base64. Element 1 of the reply is the URL that
                // FILE_CANCEL needs.
                string url = lisi.Send("FILE_SEND", session, "", "j9.txt", "5", "0", Convert.ToBase64String(new byte[] { 1, 2, 3, 4, 5 }))[1];
                FileMessageItem row = null;
                FetionFixture.WaitUntil(delegate()
                {
                    ChattingSession chat = ChattingListControlItems.CheckupExistChattingItemByUri(LiSi);
                    row = chat == null ? null : FileRow(chat, "j9.txt");
                    // The row must exist and be Processing, which means the offer is waiting while
                    // no chat window is open.
                    return row != null && row._transferStatus == TransmissionStatus.Processing;
                }, "file row in the chat");
                Assert.Equal("200", lisi.Send("FILE_CANCEL", url)[0]);
                // The same row object is polled, so the cancel must update the stored item itself.
                FetionFixture.WaitUntil(delegate() { return row._transferStatus == TransmissionStatus.Cancelled; }, "file row cancelled");
            }
        }

        /// <summary>
        /// Returns the first file row whose content contains the file name. Other message kinds are
        /// skipped by the "as" cast; null when none matches.
        /// </summary>
        private static FileMessageItem FileRow(ChattingSession chat, string fileName)
        {
            foreach (object item in chat._MessageInstance._MessageList)
            {
                FileMessageItem file = item as FileMessageItem;
                if (file != null && file._MessageContent.Contains(fileName))
                    return file;
            }
            return null;
        }

        /// <summary>Someone joins my Fetion group and quits it: the group node's member count follows.</summary>
        [Fact]
        public void MemberJoiningAndQuittingMyGroupChangesItsCount()
        {
            FetionFixture app = FetionFixture.Instance;
            // The group's URI for server commands; the groups tree identifies the same group by
            // the sid "700000001".
            const string group = "sip:PG700000001@fetion.com.cn";
            int before = -1;
            // The baseline must be positive, which also means the group node has been loaded.
            FetionFixture.WaitUntil(delegate() { before = GroupMemberCount("700000001"); return before > 0; }, "飞信测试群 in the groups tree");
            using (PeerClient member = PeerClient.Register("13900007002", "777002", "J15乙"))
            {
                Assert.Equal("200", member.Send("PG_APPLY", group, "J15乙", "")[0]);
                // One join must raise the count by exactly one, and the quit must bring it back to
                // the baseline.
                FetionFixture.WaitUntil(delegate() { return GroupMemberCount("700000001") == before + 1; }, "count up after the join");
                Assert.Equal("200", member.Send("PG_QUIT", group)[0]);
                FetionFixture.WaitUntil(delegate() { return GroupMemberCount("700000001") == before; }, "count back after the quit");
            }
        }

        /// <summary>
        /// Returns the member count of the group node with the given sid, or -1 when it is not in
        /// the groups tree. The node's Contact is cast to FetionGroupContact, so a node of another
        /// type throws.
        /// </summary>
        private static int GroupMemberCount(string sid)
        {
            foreach (TreeNodeEx node in MainFormControlManager.GetPGGroupTreeView.TreeNodes)
                if (node.Sid == sid)
                    return ((FetionGroupContact)node.Contact).MemberCount;
            return -1;
        }

        /// <summary>My reply to someone who has blocked me fails: the open chat shows the error line.</summary>
        [Fact]
        public void SendErrorIsShownInTheOpenChat()
        {
            FetionFixture app = FetionFixture.Instance;
            using (PeerClient stranger = PeerClient.Register("13900007003", "777003", "J4丙"))
            {
                string session = stranger.Send("SESSION_OPEN", "1", ZhangSan)[1];
                Assert.Equal("200", stranger.Send("MSG_SEND", session, "J4 在吗", "0")[0]);
                string uri = UriOf(stranger, "13900007003");
                ChatListItem item = null;
                // The stranger is not a buddy, so his URI comes from UriOf and the chat item is
                // found by it.
                FetionFixture.WaitUntil(delegate() { item = ChattingListControlItems.CheckupExistChatListControlItemByUri(uri); return item != null; }, "chat with 丙");
                // The block happens after his message arrives, so the chat item exists but the
                // app's reply will fail.
                Assert.Equal("200", stranger.Send("BLOCK", "1", ZhangSan)[0]);
                ChatFrm chat = OpenChat(item);
                try
                {
                    app.OnUi(delegate()
                    {
                        // Types the reply into the panel's input box and sends it, as the send
                        // button would.
                        ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.tbInput.Text = "J4 回复";
                        ChatCommonMethod.SendMessage();
                    });
                    // Formatting Error4334 with an empty argument gives the error line without the
                    // part that would be filled in, which is what the panel row must contain.
                    FetionFixture.WaitUntil(delegate() { return PanelText(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel).Contains(string.Format(StringTable.ErrorCode.Error4334, "")); }, "error line in the chat");
                }
                finally
                {
                    CloseChat(chat);
                }
            }
        }

        /// <summary>Opens the chat window of a chat item as the user does (it is modal: started with BeginInvoke).</summary>
        private static ChatFrm OpenChat(ChatListItem item)
        {
            // StartChattingSession shows the window modally, so it is queued with BeginInvoke and
            // this call returns at once; WaitChat then polls for the window.
            FetionFixture.MainForm.BeginInvoke(new MethodInvoker(delegate() { ChattingManager.StartChattingSession(item); }));
            return WaitChat();
        }

        /// <summary>
        /// Finds the chat window by its ShowFormManager key, so only one chat window can be told
        /// apart at a time.
        /// </summary>
        private static ChatFrm WaitChat()
        {
            ChatFrm chat = null;
            FetionFixture.WaitUntil(delegate()
            {
                chat = ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) as ChatFrm;
                return chat != null && chat.Visible;
            }, "chat window shown");
            return chat;
        }

        private static void CloseChat(ChatFrm chat)
        {
            // Closing runs on the window's own thread; the wait ends once ShowFormManager no
            // longer lists the window.
            FetionFixture.OnUi(chat, delegate() { chat.Close(); });
            FetionFixture.WaitUntil(delegate() { return ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) == null; }, "chat window closed");
        }

        /// <summary>The texts of the rows the output panel shows.</summary>
        private static string PanelText(OutputPanel panel)
        {
            string text = "";
            // Reads the private _items list by reflection and joins each row's Text, one per line,
            // so callers can search it with Contains.
            foreach (MessageItems row in (System.Collections.ArrayList)typeof(OutputPanel).GetField("_items", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel))
                text += row.Text + "\n";
            return text;
        }

        /// <summary>I invite a buddy to a voice chat and he declines: the chat gets the status line and an unread mark,
        /// and the call is over (I may invite again).</summary>
        [Fact]
        public void DeclinedVoiceInviteIsToldInTheChat()
        {
            FetionFixture app = FetionFixture.Instance;
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                string session = lisi.Send("SESSION_OPEN", "1", ZhangSan)[1];
                Assert.Equal("200", lisi.Send("MSG_SEND", session, "J7 打电话吧", "0")[0]);
                ChattingSession chat = null;
                FetionFixture.WaitUntil(delegate() { chat = ChattingListControlItems.CheckupExistChattingItemByUri(LiSi); return chat != null; }, "chat with 李四");
                int unread = 0;
                app.OnUi(delegate()
                {
                    unread = chat._UnReadMessageCount;
                    // Starts the voice invite on the UI thread after reading the unread baseline,
                    // so the decline notice is counted against it.
                    Imps.Client.Mobile.Sp.Refactoring.IVRManager.GetIVRSession(new string[] { LiSi }, chat);
                });
                // Element 1 of the pushed invite is the id that the peer's answer must name.
                string ivrId = lisi.WaitForPush("IVR_INVITED", ZhangSan)[1];
                // The answer the test expects the app to show as a decline.
                Assert.Equal("200", lisi.Send("IVR_ANSWER", ivrId, "0")[0]);
                FetionFixture.WaitUntil(delegate()
                {
                    return chat._UnReadMessageCount > unread && MemoryText(chat).Contains("拒绝了手机语聊邀请");
                }, "decline told in the chat");
                // The flag that allows a new invite must be set again once the call is over.
                FetionFixture.WaitUntil(delegate() { return Imps.Client.Mobile.Sp.Common._IsIVREndInvited; }, "the call over: a new invite is allowed");
            }
        }

        /// <summary>
        /// Joins the stored contents of all message items in the session. Unlike PanelText, it
        /// needs no open window and also sees messages that were never shown.
        /// </summary>
        private static string MemoryText(ChattingSession chat)
        {
            string text = "";
            foreach (MessageItemBase item in chat._MessageInstance._MessageList)
                text += item._MessageContent + "\n";
            return text;
        }

        /// <summary>The session of my Fetion group is answered by the server: the group is marked joined.</summary>
        [Fact]
        public void GroupSessionAnsweredMarksTheGroupJoined()
        {
            FetionFixture app = FetionFixture.Instance;
            FetionFixture.WaitUntil(delegate()
            {
                // _PGGroup may still be null early after login, so the lookup is skipped until it
                // exists.
                PGGroup group = PGGroupManager._PGGroup == null ? null : PGGroupManager._PGGroup.GetPGGroup("sip:PG700000001@fetion.com.cn");
                // Joined means both an answered group session (IsStatusCode200) and the invite
                // status recorded by the groups manager.
                return group != null && group.IsStatusCode200 && PGGroupsManager.GetGroupInviteStatus(group.Uri);
            }, "飞信测试群 marked joined");
        }

        /// <summary>My changed profile is confirmed by the server: the tabs show my new nickname (then the old one again).</summary>
        [Fact]
        public void MyChangedNicknameReachesTheTabs()
        {
            FetionFixture app = FetionFixture.Instance;
            try
            {
                ChangeMyNickname("张三J11");
                FetionFixture.WaitUntil(delegate() { return MainFormControlManager.GetContactPage.TipText == "张三J11"; }, "new nickname on the tab");
            }
            finally
            {
                // Puts back the original nickname even if the first wait failed. The final wait
                // sits outside finally so it does not hide the first failure.
                ChangeMyNickname("张三");
            }
            FetionFixture.WaitUntil(delegate() { return MainFormControlManager.GetContactPage.TipText == "张三"; }, "old nickname on the tab");
        }

        /// <summary>Sends my profile with another nickname, as the profile form does (WorkThread.ChangeOwnerDetailInfo).</summary>
        private static void ChangeMyNickname(string nick)
        {
            FetionFixture.Instance.OnUi(delegate()
            {
                UserInfoConfig cfg = new UserInfoConfig();
                // Takes the current user info, changes only its nickname and sends it as the
                // profile form's call does.
                cfg.userInfo = AccountsManager._MyUserInfoConfig.userInfo;
                cfg.userInfo.contact._nickName = nick;
                WorkThread.ChangeOwnerDetailInfo(cfg);
            });
        }

        /// <summary>A buddy changes his mood phrase: his node in the tree shows the new one.</summary>
        [Fact]
        public void BuddyInfoChangeReachesTheTree()
        {
            FetionFixture app = FetionFixture.Instance;
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                // The current mood phrase is kept so the finally block can send it back.
                string old = BuddyNode(LiSi).Contact._presence;
                try
                {
                    // SET_INFO takes a key=value pair; impresa is the field that shows as
                    // _presence on his tree node.
                    Assert.Equal("200", lisi.Send("SET_INFO", "impresa=J12 新心情")[0]);
                    FetionFixture.WaitUntil(delegate() { return BuddyNode(LiSi).Contact._presence == "J12 新心情"; }, "new mood in the tree");
                }
                finally
                {
                    lisi.Send("SET_INFO", "impresa=" + old);
                }
                // The wait for the old mood runs after finally, still inside the using block, so
                // the peer is online while it runs.
                FetionFixture.WaitUntil(delegate() { return BuddyNode(LiSi).Contact._presence == old; }, "old mood back");
            }
        }

        /// <summary>In the data folder that closing the Fetion service deletes.</summary>
        private static readonly string HistoryFile = Path.Combine(Path.Combine(fg.GdiHelper.GetMyDocumentFetionPath(), "SystemMsg"), "systemmessage.txt");

        /// <summary>
        /// The fixture may go on before MainForm's LoadMainForm is past the login: until then the login dialog is still
        /// registered (registration stages are ignored) and the SMS listener is not started.
        /// </summary>
        private static void WaitLoginFinished()
        {
            FetionFixture.WaitUntil(delegate()
            {
                // Both conditions are needed: the login dialog gone from ShowFormManager, and the
                // "sms\tlisten" entry in the device log.
                return ShowFormManager.CheckUpShowedForm(NewLoginfrm.GetKeyToString()) == null && DeviceLog().Contains("sms\tlisten");
            }, "the login finished (dialog gone, SMS listener started)");
        }

        /// <summary>
        /// Two-level walk of group and buddy nodes. Returns the first buddy node with the URI, or
        /// null, so waits can test for presence and absence.
        /// </summary>
        private static TreeNodeEx BuddyNode(string uri)
        {
            foreach (TreeNodeEx group in MainFormControlManager.GetContactsTreeView.TreeNodes)
                foreach (TreeNodeEx buddy in group.TreeNodes)
                    if (buddy.Contact != null && buddy.Contact._Uri == uri)
                        return buddy;
            return null;
        }

        /// <summary>The online count of the group node that holds the buddy; -1 when he is not in the tree.</summary>
        private static int GroupOnlineCount(string uri)
        {
            // Same walk as BuddyNode, but returns the holding group's _onlineCount.
            foreach (TreeNodeEx group in MainFormControlManager.GetContactsTreeView.TreeNodes)
                foreach (TreeNodeEx buddy in group.TreeNodes)
                    if (buddy.Contact != null && buddy.Contact._Uri == uri)
                        return group.Contact._onlineCount;
            return -1;
        }

        private static string DeviceLog()
        {
            // An empty string when the log does not exist yet, so Contains checks and snapshot
            // lengths still work.
            string path = PhoneStore.GetPath("device.log");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
    }
}
