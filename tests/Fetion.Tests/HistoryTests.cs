/*
 * UI tests for the history window, driving its two tabs (phone call log and message history) and
 * the phone history window through their real menus. Each test seeds data first, either by writing
 * the phone store's calllog.txt or by having a peer client send messages and then closing the chat
 * so its history is written. It then opens the window from the main contacts menu and acts on the
 * UI thread through the fixture. It checks the visible rows or panel text, and the files or tree
 * nodes the action should change. Clicks that raise a confirmation box are posted with BeginInvoke
 * so the test thread can find and answer the box, and every test closes its windows in a finally
 * block so later tests start from the main form.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Imps.Client.Mobile.Api;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Controls.OutputPanel;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.Mobile.Utility;
using Imps.Client.UI.Utility.History;
using Imps.Client.Mobile.Sp;
using Imps.Client.Mobile.Sp.History;
using Imps.Client.Mobile.Sp.PhoneHistory;
using Imps.Client.Mobile.Sp.Refactoring;
using Xunit;

namespace Fetion.Tests
{
    /// <summary>The history manager window, message history and the phone's call log.</summary>
    public class HistoryTests
    {
        /// <summary>
        /// Message-history file name of the peer used by ReceiveAndCloseChat; MessageNode looks up
        /// its tree node by this name and ValidateIsHaveMessagesHistoryFile checks its file.
        /// </summary>
        private const string LiSiSid = "600000002";

        /// <summary>
        /// With three seeded calls, the filter menu narrows the list to one row and then restores
        /// it, and the reconnect state swaps the window title and back.
        /// </summary>
        [Fact]
        public void HistoryWindowShowsTheCallLogAndFiltersIt()
        {
            FetionFixture app = FetionFixture.Instance;
            // Fields are tab separated; the second row has the O letter, and it is the only row
            // the "已拨电话" filter keeps below.
            WriteCallLog(
                "1\t13911110001\t赵一\tI\t2026-01-02 10:00:00\t2026-01-02 10:01:30\t1",
                "2\t13911110002\t\tO\t2026-01-02 11:00:00\t2026-01-02 11:00:10\t1",
                "3\t13911110003\t\tU\t2026-01-02 12:00:00\t2026-01-02 12:00:00\t0");
            frmHistory history = OpenHistory();
            try
            {
                // Rows whose name field is empty show the number and the named row shows its name;
                // the order is the reverse of the file, which is also newest first.
                Assert.Equal("13911110003;13911110002;赵一;", CallRows());
                app.OnUi(delegate() { Item(history.Menu, "筛选", "已拨电话").PerformClick(); });
                Assert.Equal("13911110002;", CallRows());
                app.OnUi(delegate() { Item(history.Menu, "筛选", "全部通话").PerformClick(); });
                Assert.Equal("13911110003;13911110002;赵一;", CallRows());
                // The title follows ShowFormManager.ReConnectProcess: false shows the reconnecting
                // title and true restores the history title.
                app.OnUi(delegate()
                {
                    ShowFormManager.ReConnectProcess(false);
                    Assert.Equal("飞信 - 正在重新连接...", history.Text);
                    ShowFormManager.ReConnectProcess(true);
                    Assert.Equal("飞信 - 消息记录", history.Text);
                });
            }
            finally
            {
                CloseHistory(history);
            }
        }

        /// <summary>
        /// The peer's chat history appears as a node on the message tab and can be deleted there,
        /// which removes both the node and the history file.
        /// </summary>
        [Fact]
        public void AClosedChatIsListedAndDeletedFromTheMessageTab()
        {
            FetionFixture app = FetionFixture.Instance;
            // Ticks make the text unique, so the wait in CloseChatWhenListed matches only this
            // run's message and not history left by earlier tests.
            string text = "G2 历史 " + DateTime.Now.Ticks;
            ReceiveAndCloseChat(text);
            frmHistory history = OpenHistory();
            try
            {
                // Right switches the tab control to the message tab, which the next assertion
                // confirms by checking that the window menu is the message-history menu.
                PressKey(history, Keys.Right);
                app.OnUi(delegate()
                {
                    Assert.Same(UIHistoryManager.GetHistoryManagerInstance()._messageHistoryMenu, history.Menu);
                    SelectNode(UIHistoryManager.GetHistoryManagerInstance()._messageHistoryTreeView, MessageNode(LiSiSid));
                    // Pops up the second top-level item so its enabled states are computed for the
                    // node just selected before they are asserted.
                    PhoneBookTests.Popup(history.Menu.MenuItems[1]);
                    Assert.True(Item(history.Menu, "打开").Enabled && Item(history.Menu, "删除").Enabled);
                });
                MenuItem delete = null;
                app.OnUi(delegate() { delete = Item(history.Menu, "删除"); });
                // Posted rather than clicked inside OnUi, because the click waits on a
                // confirmation box that AnswerMessageBox must close from this thread.
                history.BeginInvoke(new MethodInvoker(delegate() { delete.PerformClick(); }));
                AnswerMessageBox(DialogResult.OK);
                // The node is gone only after the confirmed delete has run, so this waits rather
                // than asserting at once.
                FetionFixture.WaitUntil(delegate() { return MessageNode(LiSiSid) == null; }, "node removed");
                Assert.False(HistoryManager.GetHistoryManagerInstance().ValidateIsHaveMessagesHistoryFile(LiSiSid));
                // Left goes back to the phone tab, whose menu must come back as well.
                PressKey(history, Keys.Left);
                app.OnUi(delegate() { Assert.Same(UIHistoryManager.GetHistoryManagerInstance()._phoneHistoryMenu, history.Menu); });
            }
            finally
            {
                CloseHistory(history);
            }
        }

        /// <summary>
        /// Twelve messages are written so that the view's ten-a-page paging gives a full first page
        /// and a second page of two.
        /// </summary>
        [Fact]
        public void AConversationsHistoryShowsTenMessagesAPageAndClears()
        {
            FetionFixture app = FetionFixture.Instance;
            string mark = "G3-" + DateTime.Now.Ticks + "-";
            string[] texts = new string[12];
            // Texts are numbered from 1, so texts[i] holds the (i+1)th message sent and texts[11]
            // is the newest.
            for (int i = 0; i < 12; i++)
                texts[i] = mark + (i + 1) + "号";
            ReceiveAndCloseChat(texts);
            frmHistory history = OpenHistory();
            try
            {
                PressKey(history, Keys.Right);
                app.OnUi(delegate() { SelectNode(UIHistoryManager.GetHistoryManagerInstance()._messageHistoryTreeView, MessageNode(LiSiSid)); });
                MenuItem open = null;
                app.OnUi(delegate() { open = Item(history.Menu, "打开"); });
                history.BeginInvoke(new MethodInvoker(delegate() { open.PerformClick(); }));
                Form view = PhoneBookTests.WaitForForm(typeof(frmViewHistoryInfo));
                app.OnUi(delegate()
                {
                    string page = PanelText(view);
                    // Page one is the ten newest: texts[11] down to texts[2] are present and
                    // texts[1] is not.
                    Assert.True(page.Contains(texts[11]) && page.Contains(texts[2]) && !page.Contains(texts[1]), page);
                    Item(view.Menu, "选项", "下一页").PerformClick();
                    page = PanelText(view);
                    // Page two holds the remaining two, texts[1] and texts[0], and no longer the
                    // newest.
                    Assert.True(page.Contains(texts[1]) && page.Contains(texts[0]) && !page.Contains(texts[11]), page);
                    Item(view.Menu, "选项", "上一页").PerformClick();
                    page = PanelText(view);
                    Assert.True(page.Contains(texts[11]) && !page.Contains(texts[1]), page);
                });
                MenuItem clear = null;
                app.OnUi(delegate() { clear = Item(view.Menu, "选项", "清空"); });
                view.BeginInvoke(new MethodInvoker(delegate() { clear.PerformClick(); }));
                AnswerMessageBox(DialogResult.OK);
                // Clearing closes or hides the view, then the tree node and history file must go
                // too.
                FetionFixture.WaitUntil(delegate() { return view.IsDisposed || !view.Visible; }, "history view closed");
                FetionFixture.WaitUntil(delegate() { return MessageNode(LiSiSid) == null; }, "node removed");
                Assert.False(HistoryManager.GetHistoryManagerInstance().ValidateIsHaveMessagesHistoryFile(LiSiSid));
            }
            finally
            {
                CloseHistory(history);
            }
        }

        /// <summary>
        /// A system notice sent by a freshly registered peer is saved to the file named by
        /// frmViewHistoryInfo._strFile and can be opened from the system-messages node.
        /// </summary>
        [Fact]
        public void TheSystemMessagesNodeOpensTheSystemNotices()
        {
            FetionFixture app = FetionFixture.Instance;
            string text = "G3 系统 " + DateTime.Now.Ticks;
            using (PeerClient peer = PeerClient.Register("13900005003", "555003", "历史丙"))
                Assert.Equal("200", peer.Send("INVITE_REGISTER", "13800000001", text)[0]);
            // The notice is delivered on its own, so the test polls the file until it holds this
            // run's text before opening the window.
            FetionFixture.WaitUntil(delegate()
            {
                return File.Exists(frmViewHistoryInfo._strFile) && File.ReadAllText(frmViewHistoryInfo._strFile).Contains(text);
            }, "system notice saved");
            frmHistory history = OpenHistory();
            try
            {
                PressKey(history, Keys.Right);
                app.OnUi(delegate()
                {
                    TreeViewEx tree = UIHistoryManager.GetHistoryManagerInstance()._messageHistoryTreeView;
                    // Only the first group's children are searched; if several are SYSTEM nodes
                    // the last one checked ends up selected.
                    foreach (TreeNodeEx node in tree.TreeNodes[0].TreeNodes)
                        if (((HistoryTreeViewData)node.Tag)._saveMessageType == SaveMessageType.SYSTEM)
                            SelectNode(tree, node);
                    Assert.Equal(SaveMessageType.SYSTEM, ((HistoryTreeViewData)tree.SelectedNode.Tag)._saveMessageType);
                });
                MenuItem open = null;
                app.OnUi(delegate() { open = Item(history.Menu, "打开"); });
                history.BeginInvoke(new MethodInvoker(delegate() { open.PerformClick(); }));
                Form view = PhoneBookTests.WaitForForm(typeof(frmViewHistoryInfo));
                app.OnUi(delegate()
                {
                    Assert.Contains(text, PanelText(view));
                    Item(view.Menu, "选项", "返回").PerformClick();
                });
                FetionFixture.WaitUntil(delegate() { return view.IsDisposed || !view.Visible; }, "history view closed");
            }
            finally
            {
                CloseHistory(history);
            }
        }

        /// <summary>
        /// Reply from the tree's context menu opens a chat with the node's contact, and once that
        /// chat closes the history window is gone as well.
        /// </summary>
        [Fact]
        public void ReplyFromHistoryOpensTheChatAndClosesTheHistory()
        {
            FetionFixture app = FetionFixture.Instance;
            ReceiveAndCloseChat("G4 回复 " + DateTime.Now.Ticks);
            frmHistory history = OpenHistory();
            try
            {
                MenuItem reply = null;
                app.OnUi(delegate()
                {
                    TreeViewEx tree = UIHistoryManager.GetHistoryManagerInstance()._messageHistoryTreeView;
                    SelectNode(tree, MessageNode(LiSiSid));
                    // Calls the protected OnPopup of ContextMenu, which raises its Popup event as
                    // showing the menu would, before "回复" is taken from it.
                    typeof(Menu).Assembly.GetType("System.Windows.Forms.ContextMenu").GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(tree.customcm, new object[] { EventArgs.Empty });
                    reply = Item(tree.customcm, "回复");
                });
                history.BeginInvoke(new MethodInvoker(delegate() { reply.PerformClick(); }));
                ChatFrm chat = null;
                FetionFixture.WaitUntil(delegate()
                {
                    chat = ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) as ChatFrm;
                    return chat != null && chat.Visible;
                }, "chat window");
                // The chatting contact's URI must be the one built from LiSiSid, proving the chat
                // was opened for the selected node.
                app.OnUi(delegate() { Assert.Equal("sip:600000002@fetion.com.cn", ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._Uri); });
                app.OnUi(delegate() { chat.Close(); });
                // This wait is the check that the history window no longer exists after the chat
                // closes; the finally CloseHistory then finds nothing to click.
                FetionFixture.WaitUntil(delegate() { return ShowFormManager.CheckUpShowedForm(frmHistory.GetKeyToString()) == null; }, "history window closed");
            }
            finally
            {
                CloseHistory(history);
            }
        }

        /// <summary>
        /// Walks the call log tab's item menu: save a number, delete one row, dial, clear all, then
        /// reopen and send an SMS.
        /// </summary>
        [Fact]
        public void CallLogItemsSaveToPhoneBookDeleteCallAndSms()
        {
            FetionFixture app = FetionFixture.Instance;
            WriteCallLog(
                "11\t13911110011\t\tU\t2026-01-03 12:00:00\t2026-01-03 12:00:00\t0",
                "12\t13911110012\t\tI\t2026-01-03 11:00:00\t2026-01-03 11:02:00\t1");
            PhoneBookTests.WriteContacts("751\t甲G5\t13911117051\t\t\t\t\t");
            PhoneBookTests.ReloadPhoneBook();
            frmHistory history = OpenHistory();
            try
            {
                // Index 0 is the first row shown, which with these two rows is the missed call's
                // number checked below.
                app.OnUi(delegate() { UIHistoryManager.GetHistoryManagerInstance()._callHistory.SelectedIndex = 0; });
                MenuItem save = null;
                app.OnUi(delegate() { save = Item(history.Menu, "保存到通讯录"); });
                // Saving asks for confirmation, then the number must reach both contacts.txt and
                // the phone-book group in the contacts tree.
                history.BeginInvoke(new MethodInvoker(delegate() { save.PerformClick(); }));
                AnswerMessageBox(DialogResult.OK);
                FetionFixture.WaitUntil(delegate() { return PhoneFile("contacts.txt").Contains("13911110011"); }, "number saved in the phone book");
                FetionFixture.WaitUntil(delegate() { return AddressListNodeText().Contains("13911110011"); }, "phone-book node added");

                MenuItem delete = null;
                app.OnUi(delegate() { delete = Item(history.Menu, "删除记录"); });
                history.BeginInvoke(new MethodInvoker(delegate() { delete.PerformClick(); }));
                AnswerMessageBox(DialogResult.OK);
                // After deleting the first row, only the other call remains, and the deleted
                // number is gone from the file too.
                FetionFixture.WaitUntil(delegate() { return CallRows() == "13911110012;"; }, "row removed");
                Assert.DoesNotContain("13911110011", PhoneFile("calllog.txt"));

                MenuItem call = null;
                app.OnUi(delegate() { call = Item(history.Menu, "拨打电话"); });
                // The log length before dialling is noted so only lines written after the click
                // are searched for the number.
                int logStart = PhoneFile("device.log").Length;
                history.BeginInvoke(new MethodInvoker(delegate() { call.PerformClick(); }));
                AnswerMessageBox(DialogResult.OK);
                FetionFixture.WaitUntil(delegate() { return PhoneFile("device.log").Substring(logStart).Contains("13911110012"); }, "number dialled");

                MenuItem clearAll = null;
                app.OnUi(delegate() { clearAll = Item(history.Menu, "清空记录"); });
                history.BeginInvoke(new MethodInvoker(delegate() { clearAll.PerformClick(); }));
                AnswerMessageBox(DialogResult.OK);
                // An emptied log shows a single "没有通话记录" row instead of no rows.
                FetionFixture.WaitUntil(delegate() { return CallRows() == "没有通话记录;"; }, "no-calls row");
                Assert.DoesNotContain("13911110012", PhoneFile("calllog.txt"));
                // Closed and reopened so the list is read again from the freshly written one-row
                // call log.
                CloseHistory(history);

                WriteCallLog("13\t13911110012\t\tI\t2026-01-03 11:00:00\t2026-01-03 11:02:00\t1");
                history = OpenHistory();

                MenuItem sms = null;
                app.OnUi(delegate() { sms = Item(history.Menu, "发送短信"); });
                history.BeginInvoke(new MethodInvoker(delegate() { sms.PerformClick(); }));
                // The SMS item opens a chat with the selected number; no confirmation box is
                // involved here.
                FetionFixture.WaitUntil(delegate() { return PhoneBookTests.ChatWith("13911110012") && ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) != null; }, "SMS chat window");
                CloseChatWindow();
                // As with reply, closing the chat leaves the history window closed.
                FetionFixture.WaitUntil(delegate() { return ShowFormManager.CheckUpShowedForm(frmHistory.GetKeyToString()) == null; }, "history window closed after the SMS chat");
            }
            finally
            {
                // Both helpers do nothing beyond waiting when their window is already gone, so
                // they are safe to call whichever step failed.
                CloseHistory(history);
                CloseChatWindow();
            }
        }

        /// <summary>
        /// The separate phone history window offers the same save action through a popup list
        /// instead of a menu.
        /// </summary>
        [Fact]
        public void PhoneHistorySavesAMissedCallToThePhoneBook()
        {
            FetionFixture app = FetionFixture.Instance;
            WriteCallLog("21\t13911110021\t\tU\t2026-01-03 12:00:00\t2026-01-03 12:00:00\t0");
            // AmsRefersPhone is called on the main form's thread; the test then polls for the
            // window it shows.
            FetionFixture.MainForm.BeginInvoke(new MethodInvoker(delegate() { PhoneUIHistoryManager.GetHistoryManagerInstance().AmsRefersPhone(); }));
            Form phoneHistory = null;
            FetionFixture.WaitUntil(delegate() { return (phoneHistory = OpenForm(typeof(frmPhoneHistory))) != null; }, "call history window");
            try
            {
                // The second top-level item opens a popup form whose first control is a list of
                // actions.
                phoneHistory.BeginInvoke(new MethodInvoker(delegate() { phoneHistory.Menu.MenuItems[1].PerformClick(); }));
                Form popup = null;
                FetionFixture.WaitUntil(delegate()
                {
                    foreach (Form f in Application.OpenForms)
                        if (f.GetType().Name == "PopupForm" && f.Visible)
                            popup = f;
                    return popup != null;
                }, "options popup");
                // The matching list entry is selected and Enter is sent to the popup; if several
                // entries match, the last one stays selected.
                FetionFixture.OnUi(popup, delegate()
                {
                    ListBox list = (ListBox)popup.Controls[0];
                    for (int i = 0; i < list.Items.Count; i++)
                        if (list.Items[i].GetType().GetField("Text").GetValue(list.Items[i]).Equals("保存到通讯录"))
                            list.SelectedIndex = i;
                    typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(popup, new object[] { new KeyEventArgs(Keys.Enter) });
                });
                AnswerMessageBox(DialogResult.OK);
                FetionFixture.WaitUntil(delegate() { return PhoneFile("contacts.txt").Contains("13911110021"); }, "number saved in the phone book");
                // The new contact is expected as the last item of the address list.
                app.OnUi(delegate() { Assert.Contains("13911110021", MainFormControlManager.GetAddressListTabPage.AddressList.GetItem(MainFormControlManager.GetAddressListTabPage.AddressList.Count - 1).ToString()); });
            }
            finally
            {
                FetionFixture.OnUi(phoneHistory, delegate() { phoneHistory.Close(); });
            }
        }

        #region helpers

        /// <summary>李四 sends the texts in a new session; the chat is then closed, which writes its history.</summary>
        internal static void ReceiveAndCloseChat(params string[] texts)
        {
            // One session is opened and all texts go through it; each send must answer "200" in
            // its first field, and the open's second field is the session id.
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                string session = lisi.Send("SESSION_OPEN", "1", "sip:600000001@fetion.com.cn")[1];
                foreach (string text in texts)
                    Assert.Equal("200", lisi.Send("MSG_SEND", session, text, "0")[0]);
                // Only the last text is waited for; an empty texts array would fail on this index,
                // so at least one text is needed.
                CloseChatWhenListed(texts[texts.Length - 1]);
            }
        }

        /// <summary>A key pressed in the history window (its tab control's key receiver gets it).</summary>
        internal static void PressKey(frmHistory history, Keys key)
        {
            FetionFixture.Instance.OnUi(delegate()
            {
                // Keys go to the tab control's tbKeyDeal control, whose protected OnKeyDown is
                // invoked by reflection.
                Control keys = ((TabControlEx.TabControl)history.Controls[0]).tbKeyDeal;
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(keys, new object[] { new KeyEventArgs(key) });
            });
        }

        /// <summary>Waits for the chat holding that text in the chatting list and closes it as its "关闭" item does.</summary>
        internal static void CloseChatWhenListed(string text)
        {
            ChattingSession found = null;
            FetionFixture.WaitUntil(delegate()
            {
                // Scans every chat list item whose contact is a session for a message whose
                // content equals the text; the last such session found is the one closed.
                foreach (object o in MainFormControlManager.GetChattingList.ListControlItems)
                {
                    ChatListItem item = o as ChatListItem;
                    ChattingSession cs = item == null ? null : item.Contact as ChattingSession;
                    if (cs != null)
                        foreach (MessageItemBase m in cs._MessageInstance._MessageList)
                            if (m._MessageContent == text)
                                found = cs;
                }
                return found != null;
            }, "chat with " + text + " listed");
            FetionFixture.Instance.OnUi(delegate() { ChattingManager.CloseChattingSession(found); });
        }

        /// <summary>The node of the message-history tree whose history file is that name, or null.</summary>
        internal static TreeNodeEx MessageNode(string fileName)
        {
            // Only nodes one level below each group are searched, and the first match wins.
            foreach (TreeNodeEx group in UIHistoryManager.GetHistoryManagerInstance()._messageHistoryTreeView.TreeNodes)
                foreach (TreeNodeEx node in group.TreeNodes)
                    if (((HistoryTreeViewData)node.Tag)._historyFileName == fileName)
                        return node;
            return null;
        }

        /// <summary>Moves a tree's selection to the node with the arrow keys, expanding its group.</summary>
        internal static void SelectNode(TreeViewEx tree, TreeNodeEx node)
        {
            // The node's group is expanded first so the arrow keys can reach the node.
            foreach (TreeNodeEx group in tree.TreeNodes)
                if (group.TreeNodes.Contains(node))
                    group.IsExpand = true;
            // Up then Down, each at most 60 presses, reaches the node from either side; if it is
            // farther away the selection is left elsewhere and the caller's later checks fail.
            for (int i = 0; i < 60 && tree.SelectedNode != node; i++)
                tree.TreeViewKeyDown(new KeyEventArgs(Keys.Up));
            for (int i = 0; i < 60 && tree.SelectedNode != node; i++)
                tree.TreeViewKeyDown(new KeyEventArgs(Keys.Down));
        }

        /// <summary>The texts of the rows of a form's output panel.</summary>
        internal static string PanelText(Form form)
        {
            string s = "";
            foreach (Control c in form.Controls)
            {
                OutputPanel op = c as OutputPanel;
                if (op == null)
                    continue;
                // Items are read from the private _items list of each OutputPanel placed directly
                // on the form; each row adds its text and a newline.
                IList items = (IList)typeof(OutputPanel).GetField("_items", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(op);
                foreach (MessageItems item in items)
                    s += item.Text + "\n";
            }
            return s;
        }

        /// <summary>
        /// Replaces the whole call log, one entry per line with a trailing newline, written as
        /// UTF-8 without a byte order mark.
        /// </summary>
        internal static void WriteCallLog(params string[] lines)
        {
            File.WriteAllText(Path.Combine(PhoneStore.Folder, "calllog.txt"), string.Join("\n", lines) + "\n", new UTF8Encoding(false));
        }

        /// <summary>Closes the chat window if one is open.</summary>
        internal static void CloseChatWindow()
        {
            FetionFixture.Instance.OnUi(delegate()
            {
                Form chat = ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString());
                if (chat != null)
                    chat.Close();
            });
            // Returns at once when no chat window was open.
            FetionFixture.WaitUntil(delegate() { return ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) == null; }, "chat window closed");
        }

        internal static string PhoneFile(string name)
        {
            string path = Path.Combine(PhoneStore.Folder, name);
            // A missing file reads as an empty string, so Contains checks simply fail until the
            // file appears.
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        /// <summary>The names of the phone-book group's contacts in the contacts tree.</summary>
        internal static string AddressListNodeText()
        {
            string s = "";
            // Only groups whose contact is of the Addresslist type are read; each child's nickname
            // is followed by ';'.
            foreach (TreeNodeEx group in MainFormControlManager.GetContactsTreeView.TreeNodes)
                if (group.Contact != null && group.Contact._friendsType == FriendsType.Addresslist)
                    foreach (TreeNodeEx node in group.TreeNodes)
                        s += node.Contact.GetNickName + ";";
            return s;
        }

        internal static frmHistory OpenHistory()
        {
            FetionFixture app = FetionFixture.Instance;
            MenuItem open = null;
            // The item is looked up on the UI thread but clicked through BeginInvoke on the main
            // form, then the window is polled until shown and visible.
            app.OnUi(delegate() { open = Item(MainFormControlManager.GetContactsMainMenu, "消息记录"); });
            FetionFixture.MainForm.BeginInvoke(new MethodInvoker(delegate() { open.PerformClick(); }));
            frmHistory history = null;
            FetionFixture.WaitUntil(delegate()
            {
                history = ShowFormManager.CheckUpShowedForm(frmHistory.GetKeyToString()) as frmHistory;
                return history != null && history.Visible;
            }, "history window");
            return history;
        }

        internal static void CloseHistory(frmHistory history)
        {
            FetionFixture.Instance.OnUi(delegate()
            {
                // Any open history view is closed first, then the window's first top-level item is
                // clicked, which the wait below expects to close it.
                Form view = OpenForm(typeof(frmViewHistoryInfo));
                if (view != null)
                    view.Close();
                // Skips the click when the window is already disposed or hidden, so a test that
                // closed it itself does not fail here.
                if (!history.IsDisposed && history.Visible && history.Menu.MenuItems.Count > 0)
                    history.Menu.MenuItems[0].PerformClick();
            });
            FetionFixture.WaitUntil(delegate() { return ShowFormManager.CheckUpShowedForm(frmHistory.GetKeyToString()) == null; }, "history window closed");
        }

        internal static string CallRows()
        {
            string rows = "";
            FetionFixture.Instance.OnUi(delegate()
            {
                // Each row's text is followed by ';', so one row reads "x;" and an empty list
                // reads "".
                foreach (CallHistoryListItem item in UIHistoryManager.GetHistoryManagerInstance()._callHistory.ListControlItems)
                    rows += item.Text + ";";
            });
            return rows;
        }

        /// <summary>The menu item reached through the given texts (depth first where the path starts).</summary>
        internal static MenuItem Item(Menu menu, params string[] path)
        {
            // Only the first step is searched depth first through the whole menu; each later step
            // must be a direct child, and any step not found throws naming that text.
            MenuItem found = Find(menu, path[0]);
            if (found == null)
                throw new Exception("no menu item " + path[0]);
            for (int i = 1; i < path.Length; i++)
            {
                MenuItem next = null;
                // If several children share the text, the last one is taken.
                foreach (MenuItem child in found.MenuItems)
                    if (child.Text == path[i])
                        next = child;
                if (next == null)
                    throw new Exception("no menu item " + path[i]);
                found = next;
            }
            return found;
        }

        private static MenuItem Find(Menu menu, string text)
        {
            // Checks each item before its children, so the first match in depth-first order is
            // returned.
            foreach (MenuItem item in menu.MenuItems)
            {
                if (item.Text == text)
                    return item;
                MenuItem inner = Find(item, text);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        /// <summary>The visible open form of that type, or null.</summary>
        internal static Form OpenForm(Type type)
        {
            // Only visible forms count, so a hidden form of that type gives null.
            foreach (Form f in Application.OpenForms)
                if (f.GetType() == type && f.Visible)
                    return f;
            return null;
        }

        /// <summary>Waits for a message box, returns its text and answers it.</summary>
        internal static string AnswerMessageBox(DialogResult answer)
        {
            Form box = null;
            FetionFixture.WaitUntil(delegate()
            {
                // If more than one message box is visible, the last in Application.OpenForms is
                // answered.
                foreach (Form f in Application.OpenForms)
                    if (f.GetType().Name == "MessageBoxForm" && f.Visible)
                        box = f;
                return box != null;
            }, "message box");
            string text = "";
            FetionFixture.OnUi(box, delegate()
            {
                // The text comes from the private msgbox_text field; if the box type has no such
                // field an empty string is returned.
                FieldInfo field = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                    text = (string)field.GetValue(box);
                // Setting DialogResult ends the box's modal display with this answer, letting the
                // posted click continue.
                box.DialogResult = answer;
            });
            return text;
        }

        #endregion
    }
}
