/*
 * Drives the Groups tab of the running program through its menus and dialogs and checks the
 * results against the test server's data. PeerClient connections log in as other members to post
 * group messages and receive pushes. Each test takes the shared FetionFixture, shows the Groups
 * tab, moves the tree selection with arrow keys and clicks menu items. Items that open a modal
 * dialog are clicked with BeginInvoke, so the test thread stays free to find the message box, read
 * its private text by reflection and answer it. The tests that block a group or apply to one undo
 * that in finally blocks, because the program and server stay up for the whole run.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.Sp;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.Mobile.Sp.Managers;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Sp.Refactoring.NetCallBackRefactor;
using Imps.Client.Mobile.Utility;
using Xunit;
using StringTable = Imps.Client.Mobile.Utility.StringTable.StringTable;

namespace Fetion.Tests
{
    /// <summary>The Groups tab, group chat, blocking, search, joining, properties, leaving.</summary>
    public class GroupTests
    {
        /// <summary>
        /// The account belongs to this group and is its super administrator. AlumniGroup can be
        /// joined freely through search, while ApproveGroup needs its owner's approval.
        /// </summary>
        private const string TestGroup = "sip:PG700000001@fetion.com.cn";
        private const string AlumniGroup = "sip:PG700000002@fetion.com.cn";
        private const string ApproveGroup = "sip:PG700000003@fetion.com.cn";

        [Fact]
        public void GroupsTabShowsTheJoinedGroupAndItsMenu()
        {
            FetionFixture app = FetionFixture.Instance;
            ShowGroupsTab();
            // Before checking the node, waits until the group's portrait has been set and is 96
            // pixels wide.
            FetionFixture.WaitUntil(delegate()
            {
                TreeNodeEx n = GroupNode(TestGroup);
                return n != null && n.Contact._userFace != null && n.Contact._userFace.Width == 96;
            }, "group portrait fetched");
            app.OnUi(delegate()
            {
                TreeNodeEx node = GroupNode(TestGroup);
                Assert.Equal("飞信测试群", node.Text);
                // A single digit over 2, such as (1/2) or (2/2); the first number depends on how
                // many members are online at that moment.
                Assert.Matches(@"^\(\d/2\)$", node.GroupFriendCountText);
                Assert.Equal("大家一起聊聊飞信", node.Contact._presence);
                Assert.Equal("欢迎新朋友！", node.Contact._extend_statuType);
                SelectGroup(TestGroup);
                MainMenu menu = MainFormControlManager.GetGroupsMainMenu;
                // Selecting a group must put the Groups menu on the main form.
                Assert.Same(menu, FetionFixture.MainForm.Menu);
                Assert.Equal(StringTable.S_OpenGroupMenuText, menu.MenuItems[0].Text);
                Assert.True(menu.MenuItems[0].Enabled);
                // The item's text is passed as the assertion message, so a failure names the
                // disabled item.
                foreach (string text in new string[] { "群聊", "屏蔽群消息", "搜索群", "查看群", "退出群" })
                    Assert.True(Item(text).Enabled, text);
            });
        }

        [Fact]
        public void OpenOnTheGroupStartsTheGroupChatAndMembersGetTheMessage()
        {
            FetionFixture app = FetionFixture.Instance;
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                // The peer opens its own session to the group first; only then is the message from
                // the chat window pushed to it.
                Assert.Equal("200", lisi.Send("SESSION_OPEN", "1", TestGroup)[0]); // his client's group session
                ShowGroupsTab();
                app.OnUi(delegate() { SelectGroup(TestGroup); });
                // Clicked asynchronously so the test thread is not held by the click; the wait
                // below then finds the chat window.
                FetionFixture.MainForm.BeginInvoke(new MethodInvoker(delegate() { MainFormControlManager.GetGroupsMainMenu.MenuItems[0].PerformClick(); }));
                FetionFixture.WaitUntil(delegate()
                {
                    ChatFrm frm = ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) as ChatFrm;
                    return frm != null && frm.Visible && ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._Uri == TestGroup;
                }, "group chat window");
                // The tick count makes the text unique, so WaitForPush matches only the message
                // from this run.
                string text = "大家好 E3 " + DateTime.Now.Ticks;
                try
                {
                    app.OnUi(delegate()
                    {
                        ChatFrmManager m = ChatFrmManager.GetChatFrmManagerInstance();
                        Assert.Equal("飞信测试群", m._chattingContact._NickName);
                        m._outputPanel.tbInput.Text = text;
                        m._chatFrm.Menu.MenuItems[0].PerformClick();
                    });
                    string[] msg = lisi.WaitForPush("MSG", text);
                    // The push must carry the test account's URI in field 2 and the group's URI in
                    // field 6.
                    Assert.Equal("sip:600000001@fetion.com.cn", msg[2]);
                    Assert.Equal(TestGroup, msg[6]);
                }
                finally
                {
                    // The chat window is closed through the Return item of its second menu even
                    // after a failed assertion, so later tests start with no ChatFrm shown.
                    app.OnUi(delegate()
                    {
                        ChatFrm frm = ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) as ChatFrm;
                        if (frm != null)
                            foreach (MenuItem mi in frm.Menu.MenuItems[1].MenuItems)
                                if (mi.Text == StringTable.DialogButton.Return)
                                    mi.PerformClick();
                    });
                    FetionFixture.WaitUntil(delegate() { return ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) == null; }, "chat window closed");
                }
            }
        }

        [Fact]
        public void BackgroundGroupSessionReceivesMembersMessagesAlsoAfterReconnecting()
        {
            FetionFixture app = FetionFixture.Instance;
            // The peer posts only after the program reports the group's session open; otherwise
            // the message could arrive before the program listens.
            FetionFixture.WaitUntil(delegate() { return PGGroupsManager.GetGroupInviteStatus(TestGroup); }, "group session open");
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                // session[1] is the session id that every MSG_SEND below passes as its first
                // argument.
                string[] session = lisi.Send("SESSION_OPEN", "1", TestGroup);
                Assert.Equal("200", session[0]);
                string text = "群里有人吗 E4 " + DateTime.Now.Ticks;
                Assert.Equal("200", lisi.Send("MSG_SEND", session[1], text, "0")[0]);
                FetionFixture.WaitUntil(delegate() { return GroupChatText().Contains(text); }, "group message in the chatting list");

                // closing the group's chat puts its session back in the background, where a reconnection joins it again
                app.OnUi(delegate()
                {
                    // Closing the chat item must keep the group session in
                    // PGGroupChatSessionManager; the reconnect is then started on the UI thread.
                    ChattingManager.CloseChattingSession(ChattingListControlItems.CheckupExistChattingItemByUri(TestGroup));
                    Assert.True(PGGroupChatSessionManager.CheckPGGroupSession(TestGroup));
                    NetConnectAndRegisterHandler.GetInstanceNetConnectAndRegisterHandler().AMSReConnectStart();
                });
                // First waits for reconnecting to begin, so the next wait cannot pass on the state
                // from before the reconnect.
                FetionFixture.WaitUntil(delegate() { return MainFormControlManager.IsConnecting; }, "reconnecting");
                FetionFixture.WaitUntil(delegate() { return !MainFormControlManager.IsConnecting && Imps.Client.Mobile.Sp.Common._loginStatu == Imps.Client.Mobile.Util.LoginModel.Online; }, "reconnected");
                bool arrived = false;
                // The rejoin after a reconnect may lag, so up to 20 distinct messages are sent 500
                // ms apart (about 10 s). The loop stops at the first one that appears in the
                // chatting list.
                for (int i = 0; i < 20 && !arrived; i++)
                {
                    string later = "重连之后 E4 " + i + " " + DateTime.Now.Ticks;
                    Assert.Equal("200", lisi.Send("MSG_SEND", session[1], later, "0")[0]);
                    Thread.Sleep(500);
                    app.OnUi(delegate() { arrived = GroupChatText().Contains(later); });
                }
                Assert.True(arrived, "group message after reconnecting");
            }
        }

        [Fact]
        public void BlockingAGroupDropsItsSessionAndUnblockingRestoresIt()
        {
            FetionFixture app = FetionFixture.Instance;
            ShowGroupsTab();
            FetionFixture.WaitUntil(delegate() { return PGGroupsManager.GetGroupInviteStatus(TestGroup); }, "group session open");
            // Holds the blocked groups. The test expects it to contain the group id while the
            // group is blocked and to be deleted after unblocking.
            string config = Path.Combine(Path.Combine(fg.GdiHelper.GetMyDocumentFetionPath(), "CaCheFile"), "GroupMessages_Confing.txt");
            try
            {
                app.OnUi(delegate()
                {
                    SelectGroup(TestGroup);
                    Item("屏蔽群消息").PerformClick();
                    PGGroup group = PGGroupsManager.GetPGGroupByUri(TestGroup);
                    // Blocking clears IsInceptOrNoIncept and drops the group session. It also
                    // swaps the first menu item and the block item to their receive and unblock
                    // texts and disables group chat.
                    Assert.False(group.IsInceptOrNoIncept);
                    Assert.False(PGGroupChatSessionManager.CheckPGGroupSession(TestGroup));
                    Assert.Equal(StringTable.S_ReceiveMessageMenuText, MainFormControlManager.GetGroupsMainMenu.MenuItems[0].Text);
                    Assert.Equal(StringTable.S_UnShieldingGroupMessageMenuText, Item(StringTable.S_UnShieldingGroupMessageMenuText).Text);
                    Assert.False(Item("群聊").Enabled);
                    Assert.Contains("700000001", File.ReadAllText(config));

                    // what login does with the saved choice
                    group.IsInceptOrNoIncept = true;
                    // The flag is forced back to true before the file is read again; reading it
                    // must clear the flag, which shows the choice was saved.
                    PGGroupsManager._ReadGroupMessageConfigFile();
                    Assert.False(group.IsInceptOrNoIncept);
                });

                using (PeerClient lisi = new PeerClient("13800000002", "222222"))
                {
                    string session = lisi.Send("SESSION_OPEN", "1", TestGroup)[1];
                    string blocked = "屏蔽中 E5 " + DateTime.Now.Ticks;
                    // Sent while the group is blocked. The final check requires that it never
                    // reaches any chat in the list.
                    Assert.Equal("200", lisi.Send("MSG_SEND", session, blocked, "0")[0]);

                    // Opening a blocked group asks for confirmation in a message box, so the click
                    // is queued and the box is answered OK below.
                    FetionFixture.MainForm.BeginInvoke(new MethodInvoker(delegate() { MainFormControlManager.GetGroupsMainMenu.MenuItems[0].PerformClick(); }));
                    Assert.Equal("该群已被屏蔽，是否解除屏蔽？", AnswerMessageBox(DialogResult.OK));
                    FetionFixture.WaitUntil(delegate()
                    {
                        return PGGroupsManager.GetPGGroupByUri(TestGroup).IsInceptOrNoIncept && PGGroupsManager.GetGroupInviteStatus(TestGroup)
                            && MainFormControlManager.GetGroupsMainMenu.MenuItems[0].Text == StringTable.S_OpenGroupMenuText;
                    }, "group received again");
                    Assert.True(PGGroupChatSessionManager.CheckPGGroupSession(TestGroup));
                    // Unblocking removes the file along with restoring the session and the menu
                    // text.
                    Assert.False(File.Exists(config));

                    string received = "解除后 E5 " + DateTime.Now.Ticks;
                    Assert.Equal("200", lisi.Send("MSG_SEND", session, received, "0")[0]);
                    FetionFixture.WaitUntil(delegate() { return GroupChatText().Contains(received); }, "group message after unblocking");
                    // null searches every chat in the list, not only the group's.
                    app.OnUi(delegate() { Assert.DoesNotContain(blocked, ChatText(null)); });
                }
            }
            finally
            {
                // the choice is kept in the working folder: never leave the shipped group blocked for the next run
                app.OnUi(delegate()
                {
                    PGGroup group = PGGroupsManager.GetPGGroupByUri(TestGroup);
                    if (!group.IsInceptOrNoIncept)
                    {
                        group.IsInceptOrNoIncept = true;
                        PGGroupChatSessionManager.AddPGGroupSession(TestGroup);
                    }
                });
                File.Delete(config);
            }
        }

        [Fact]
        public void SearchByCategoryAndNameJoinTheFreeGroupThenLeaveIt()
        {
            FetionFixture app = FetionFixture.Instance;
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                ShowGroupsTab();
                // Categories must be loaded before the search opens, since the category combo is
                // expected to hold more than one entry.
                FetionFixture.WaitUntil(delegate() { return GroupCategoryUtility.GroupCategoryInfo != null; }, "group categories");
                FormGroupSearching search = OpenSearch();
                app.OnUi(delegate()
                {
                    // "不限" categories and a name
                    ((CheckBox)Field(search, "chkSearchByType")).Checked = true;
                    Assert.True(((ComboBox)Field(search, "cboMajorType")).Items.Count > 1);
                    ((TextBox)Field(search, "txtSearchByTypeKey")).Text = "校友";
                });
                FormGroupSearchResult result = PressSearch(search);
                app.OnUi(delegate()
                {
                    ListView list = (ListView)Field(result, "lvSearchResult");
                    // Only the alumni group matches the keyword, so exactly one row is expected.
                    Assert.Single(list.Items);
                    Assert.Equal("700000002", list.Items[0].SubItems[0].Text);
                    Assert.Equal("飞信校友群", list.Items[0].SubItems[1].Text);
                });
                ClickLater(ResultItem(result, "加入群组"));
                // The reply to joining is answered No, and its text must contain the Allowed
                // result string. The search form then closes on its own.
                string answer = AnswerMessageBox(DialogResult.No);
                Assert.Contains(StringTable.PGGroup.PGGroupSearchResult_JoinPGGroupResult_Allowed, answer);
                FetionFixture.WaitUntil(delegate() { return ShowFormManager.CheckUpShowedForm(FormGroupSearching.GetKeyToString()) == null; }, "search closed");
                // As a member of that group, the peer is pushed a JoinPGGroupSuccess event.
                lisi.WaitForPush("PG_EVENT", "JoinPGGroupSuccess");
                FetionFixture.WaitUntil(delegate()
                {
                    TreeNodeEx n = GroupNode(AlumniGroup);
                    // The count ends in /2) once the account has joined, giving two members.
                    return n != null && n.Text == "飞信校友群" && n.GroupFriendCountText.EndsWith("/2)");
                }, "joined group in the tree");
                FetionFixture.WaitUntil(delegate() { return PGGroupsManager.GetGroupInviteStatus(AlumniGroup); }, "joined group's session");

                // The owner cannot leave; a member confirms and leaves
                app.OnUi(delegate() { SelectGroup(TestGroup); });
                // The account owns TestGroup, so leaving it is refused with a message box and
                // nothing else happens.
                ClickLater(Item("退出群"));
                Assert.Equal("您是该群组超级管理员,不能直接退出该群组", AnswerMessageBox(DialogResult.OK));
                app.OnUi(delegate() { SelectGroup(AlumniGroup); });
                ClickLater(Item("退出群"));
                Assert.Contains("您确认要退出吗", AnswerMessageBox(DialogResult.Yes));
                // The member's departure reaches the peer as a PresenceChanged event.
                lisi.WaitForPush("PG_EVENT", "PresenceChanged\t");
                FetionFixture.WaitUntil(delegate()
                {
                    // The node and the manager's entry must be gone while the Groups tab stays
                    // selected.
                    return GroupNode(AlumniGroup) == null && PGGroupManager._PGGroup.GetPGGroup(AlumniGroup) == null
                        && MainFormControlManager.TabPageContainer.SelectedTabPage == MainFormControlManager.GetGroupTabPage;
                }, "group left");
                Assert.False(PGGroupChatSessionManager.CheckPGGroupSession(AlumniGroup));
                // A ';' is appended so that "count=1;" matches even when the count ends the field,
                // and a value such as count=12 does not match.
                Assert.Contains("count=1;", lisi.Send("PG_SEARCH", "700000002", "", "", "", "1")[2] + ";");
            }
        }

        [Fact]
        public void ApplyingToAGroupThatNeedsApprovalShowsItWaitingWithItsMenuOffThenItsCountsOnceApproved()
        {
            FetionFixture app = FetionFixture.Instance;
            ShowGroupsTab();
            FormGroupSearching search = OpenSearch();
            app.OnUi(delegate()
            {
                ((CheckBox)Field(search, "ckbSearchByID")).Checked = true;
                ((TextBox)Field(search, "txtSearchByIDKey")).Text = "700000003";
            });
            FormGroupSearchResult result = PressSearch(search);
            app.OnUi(delegate()
            {
                ListView list = (ListView)Field(result, "lvSearchResult");
                Assert.Equal("需要验证", list.Items[0].SubItems[2].Text);
                // The result list must start inside the form and be narrower than it, so its rows
                // are visible.
                Assert.True(list.Top + list.Parent.Top >= 0 && list.Width < result.Width, "result rows on screen");
            });
            ClickLater(ResultItem(result, "加入群组"));
            // The join reply must contain the ApproveNeeded string.
            Assert.Contains(StringTable.PGGroup.PGGroupSearchResult_JoinPGGroupResult_ApproveNeeded, AnswerMessageBox(DialogResult.No));
            FetionFixture.WaitUntil(delegate()
            {
                TreeNodeEx n = GroupNode(ApproveGroup);
                // A pending group shows the WaitValidate text where member counts would be.
                return n != null && n.Text == "同城验证群" && n.GroupFriendCountText == StringTable.Contact.WaitValidate;
            }, "pending group in the tree");
            try
            {
                app.OnUi(delegate()
                {
                    SelectGroup(ApproveGroup);
                    // While it waits for approval, the group's open item, group chat and blocking
                    // are disabled and it has no session.
                    Assert.False(MainFormControlManager.GetGroupsMainMenu.MenuItems[0].Enabled);
                    Assert.False(Item("群聊").Enabled);
                    Assert.False(Item("屏蔽群消息").Enabled);
                    Assert.False(PGGroupChatSessionManager.CheckPGGroupSession(ApproveGroup));
                });
                // The owner is logged in during the approval, so both members are online and the
                // count becomes (2/2).
                using (PeerClient owner = new PeerClient("13800000003", "333333"))
                {
                    ServerApproves(ApproveGroup, "sip:600000001@fetion.com.cn");
                    FetionFixture.WaitUntil(delegate() { return GroupNode(ApproveGroup).GroupFriendCountText == "(2/2)"; }, "the approved group's counts: 2 members, 2 online");
                }
            }
            finally
            {
                // Leaves the group or withdraws the application, so it is not pending for later
                // tests in this run.
                app.OnUi(delegate() { SelectGroup(ApproveGroup); });
                ClickLater(Item("退出群"));
                AnswerMessageBox(DialogResult.Yes);
                FetionFixture.WaitUntil(delegate() { return GroupNode(ApproveGroup) == null; }, "application withdrawn");
            }
        }

        [Fact]
        public void ViewGroupShowsItsProperties()
        {
            FetionFixture app = FetionFixture.Instance;
            ShowGroupsTab();
            // Categories are awaited first because the type field is checked for a category name.
            FetionFixture.WaitUntil(delegate() { return GroupCategoryUtility.GroupCategoryInfo != null; }, "group categories");
            app.OnUi(delegate() { SelectGroup(TestGroup); });
            ClickLater(Item("查看群"));
            GroupPropertiesForm form = null;
            FetionFixture.WaitUntil(delegate()
            {
                form = ShowFormManager.CheckUpShowedForm(GroupPropertiesForm.GetKeyToString()) as GroupPropertiesForm;
                return form != null && form.Visible;
            }, "group properties");
            app.OnUi(delegate()
            {
                Assert.Equal("700000001", ((TextBox)Field(form, "txtGroupID")).Text);
                Assert.Equal("飞信测试群", ((TextBox)Field(form, "txtGroupName")).Text);
                Assert.Equal("兴趣爱好", ((TextBox)Field(form, "txtType")).Text);
                Assert.Equal("大家一起聊聊飞信", ((TextBox)Field(form, "txtIntroduction")).Text);
                Assert.Equal("欢迎新朋友！", ((TextBox)Field(form, "txtBulletin")).Text);
                Assert.NotNull(((PictureBox)Field(form, "ptbThumb")).Image);
                // The first menu item closes the form; the wait below confirms it.
                form.Menu.MenuItems[0].PerformClick();
            });
            FetionFixture.WaitUntil(delegate() { return ShowFormManager.CheckUpShowedForm(GroupPropertiesForm.GetKeyToString()) == null; }, "properties closed");
        }

        #region helpers

        /// <summary>What "pgapprove group uri 1" on the server stand-in's console does: the owner approves.</summary>
        private static void ServerApproves(string group, string uri)
        {
            // Reads the private static _server and PgApprove through reflection. The call runs
            // under server.Sync so it does not interleave with the server's handling of clients,
            // and it must return "done".
            FetionServer.Server server = (FetionServer.Server)typeof(FetionServer.Program).GetField("_server", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            MethodInfo command = typeof(FetionServer.Program).GetMethod("PgApprove", BindingFlags.NonPublic | BindingFlags.Static);
            lock (server.Sync)
                Assert.Equal("done", command.Invoke(null, new object[] { new string[] { group, uri, "1" } }));
        }

        private static void ShowGroupsTab()
        {
            FetionFixture.WaitUntil(delegate() { return ToolsUtility.TreeView != null; }, "main window loaded");
            FetionFixture.Instance.OnUi(delegate()
            {
                MainFormControlManager.TabPageContainer.SetSelectTabPage(MainFormControlManager.GetGroupTabPage);
            });
            FetionFixture.WaitUntil(delegate() { return GroupNode(TestGroup) != null; }, "group tree");
        }

        private static TreeNodeEx GroupNode(string uri)
        {
            // Scans only the tree's top-level nodes, skips nodes without a Contact and returns
            // null when no node has the URI.
            foreach (TreeNodeEx n in MainFormControlManager.GetPGGroupTreeView.TreeNodes)
                if (n.Contact != null && n.Contact._Uri == uri)
                    return n;
            return null;
        }

        /// <summary>Moves the group tree's selection to the group with the arrow keys (the tree's own handlers run).</summary>
        private static void SelectGroup(string uri)
        {
            TreeViewEx tree = MainFormControlManager.GetPGGroupTreeView;
            // Presses Down up to 20 times, then Up up to 20 times, so the target is reached
            // whether it lies below or above the current selection. The assertion fails if it was
            // never reached or nothing is selected.
            for (int i = 0; i < 20 && tree.SelectedNode != null && tree.SelectedNode.Contact._Uri != uri; i++)
                tree.TreeViewKeyDown(new KeyEventArgs(Keys.Down));
            for (int i = 0; i < 20 && tree.SelectedNode != null && tree.SelectedNode.Contact._Uri != uri; i++)
                tree.TreeViewKeyDown(new KeyEventArgs(Keys.Up));
            Assert.Equal(uri, tree.SelectedNode.Contact._Uri);
            tree.bDrawCompleted = false;
            tree.Refresh();
        }

        /// <summary>An item of the Groups tab's right soft-key menu.</summary>
        private static MenuItem Item(string text)
        {
            // Searches the submenu of the menu's second item and throws with the text when no item
            // matches.
            foreach (MenuItem mi in MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems)
                if (mi.Text == text)
                    return mi;
            throw new Exception("no menu item " + text);
        }

        private static MenuItem ResultItem(FormGroupSearchResult result, string text)
        {
            foreach (MenuItem mi in result.Menu.MenuItems[1].MenuItems)
                if (mi.Text == text)
                    return mi;
            throw new Exception("no menu item " + text);
        }

        /// <summary>Clicks a menu item later on the UI thread, so that the dialog it opens does not block the test.</summary>
        private static void ClickLater(MenuItem item)
        {
            // BeginInvoke returns at once, unlike Invoke, which would wait for the dialog to
            // close.
            FetionFixture.MainForm.BeginInvoke(new MethodInvoker(delegate() { item.PerformClick(); }));
        }

        private static FormGroupSearching OpenSearch()
        {
            ClickLater(Item("搜索群"));
            FormGroupSearching search = null;
            FetionFixture.WaitUntil(delegate()
            {
                search = ShowFormManager.CheckUpShowedForm(FormGroupSearching.GetKeyToString()) as FormGroupSearching;
                return search != null && search.Visible;
            }, "group search");
            return search;
        }

        /// <summary>Presses "搜索" and waits for the results screen filled by the reply.</summary>
        private static FormGroupSearchResult PressSearch(FormGroupSearching search)
        {
            // The wait needs at least one result row, so a search with no results times out.
            ClickLater(search.Menu.MenuItems[0]);
            FormGroupSearchResult result = null;
            FetionFixture.WaitUntil(delegate()
            {
                result = ShowFormManager.CheckUpShowedForm(FormGroupSearchResult.GetKeyToString()) as FormGroupSearchResult;
                return result != null && result.Visible && ((ListView)Field(result, "lvSearchResult")).Items.Count > 0;
            }, "search results");
            return result;
        }

        /// <summary>Waits for a message box, returns its text and answers it.</summary>
        private static string AnswerMessageBox(DialogResult answer)
        {
            Form box = null;
            FetionFixture.WaitUntil(delegate()
            {
                // Message boxes are recognised by the type name MessageBoxForm among the open
                // forms; if several are visible, the last one found is used.
                foreach (Form f in Application.OpenForms)
                    if (f.GetType().Name == "MessageBoxForm" && f.Visible)
                        box = f;
                return box != null;
            }, "message box");
            string text = "";
            FetionFixture.OnUi(box, delegate()
            {
                // The text comes from the private field msgbox_text, and setting DialogResult
                // closes the modal box with that answer.
                text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                box.DialogResult = answer;
            });
            FetionFixture.WaitUntil(delegate() { return !box.Visible; }, "message box closed");
            return text;
        }

        private static object Field(object target, string name)
        {
            // Walks up the base types, because GetField on a derived type does not return private
            // fields declared in a base class.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (f != null)
                    return f.GetValue(target);
            }
            throw new Exception("no field " + name);
        }

        /// <summary>The texts of the messages of the group's chat in the chatting list.</summary>
        private static string GroupChatText()
        {
            return ChatText(TestGroup);
        }

        /// <summary>The texts of the messages of the chats (of the one with that uri; null: all) in the chatting list.</summary>
        private static string ChatText(string uri)
        {
            // Joins each message's content with a newline; items that are not ChatListItems
            // holding a ChattingSession are skipped.
            string s = "";
            foreach (object o in MainFormControlManager.GetChattingList.ListControlItems)
            {
                ChatListItem item = o as ChatListItem;
                ChattingSession cs = item == null ? null : item.Contact as ChattingSession;
                if (cs != null && (uri == null || cs._Uri == uri))
                    foreach (MessageItemBase m in cs._MessageInstance._MessageList)
                        s += m._MessageContent + "\n";
            }
            return s;
        }

        #endregion
    }
}
