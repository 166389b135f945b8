/*
 * Drives the running client's main window through the shared fixture. Tests wait for startup with
 * Ready, act on the UI thread through OnUi or BeginInvoke, and poll with WaitUntil, because the
 * window reacts to server traffic on its own schedule. A PeerClient logged in as a second account
 * opens sessions and sends messages that the client under test must show. Private fields and
 * protected event methods are reached by the reflection helpers Field and Raise, and menu items by
 * FindItem. Sounds, vibration and Today entries are checked by reading device.log in the
 * PhoneStore folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Imps.Client.Mobile.Api;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.Sp;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Xunit;

namespace Fetion.Tests
{
    /// <summary>Main window tabs, keys, soft-key menus, dialog stack, scrolling dialogs, Today screen, sounds.</summary>
    public class MainWindowTests
    {
        /// <summary>
        /// The peer sends to the first URI, and the client's chat list is looked up by the second.
        /// </summary>
        private const string ZhangSan = "sip:600000001@fetion.com.cn";
        private const string LiSi = "sip:600000002@fetion.com.cn";

        /// <summary>A chat puts the Chatting tab first with my name in the header; closing the last chat removes it.</summary>
        [Fact]
        public void ChattingTabComesFirstWithAChatAndGoesWithTheLast()
        {
            FetionFixture app = Ready();
            // All sessions are closed first, so the Chatting tab can only come from the message
            // sent below.
            app.OnUi(delegate() { ChattingManager.CloseAllChattingSession(); });
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                // Element 1 of the SESSION_OPEN reply is the session id that MSG_SEND needs.
                // Element 0 of the send reply is the status, expected to be "200".
                string session = lisi.Send("SESSION_OPEN", "1", ZhangSan)[1];
                Assert.Equal("200", lisi.Send("MSG_SEND", session, "B1 你好", "0")[0]);
                // The chat item and the tab position are polled together, because the message is
                // handled after the send returns.
                FetionFixture.WaitUntil(delegate()
                {
                    return ChattingListControlItems.CheckupExistChattingItemByUri(LiSi) != null
                        && MainFormControlManager.TabPageContainer.TabPages.IndexOf(MainFormControlManager.GetChattingTabPage) == 0;
                }, "Chatting tab first");
                app.OnUi(delegate()
                {
                    // The tip string expected for this single chat.
                    Assert.Equal("张三(1)", TabControlEx.TabControl.GetTipString(MainFormControlManager.GetChattingTabPage));
                    ChattingManager.DeleteChattingNode(ChattingListControlItems.CheckupExistChattingItemByUri(LiSi));
                    // Removal is asserted only when the list is empty, since chats left open by
                    // other tests keep the tab.
                    if (MainFormControlManager.GetChattingList.ListControlItems.Count == 0)
                    {
                        Assert.False(MainFormControlManager.TabPageContainer.TabPages.Contains(MainFormControlManager.GetChattingTabPage));
                        Assert.Same(MainFormControlManager.GetContactPage, MainFormControlManager.TabPageContainer.SelectedTabPage);
                    }
                });
            }
        }

        /// <summary>
        /// Right/Left switch tabs and the soft-key menu follows (contacts, groups, news); Down moves the contacts
        /// tree, and on the phone-book node the phone-book menu shows.
        /// </summary>
        [Fact]
        public void KeysSwitchTabsAndTheMenuFollowsTabAndSelection()
        {
            FetionFixture app = Ready();
            Form main = FetionFixture.MainForm;
            ShowContactsTab();

            // Each key is followed by a wait for both the tab and its menu before the next key is
            // sent.
            Key(Keys.Right);
            FetionFixture.WaitUntil(delegate() { return Selected() == MainFormControlManager.GetGroupTabPage && main.Menu == MainFormControlManager.GetGroupsMainMenu; }, "Groups tab and menu");
            Key(Keys.Right);
            FetionFixture.WaitUntil(delegate()
            {
                // The News tab may show any of its three menus depending on the level being
                // browsed, so all three are accepted.
                return Selected() == MainFormControlManager.GetNewsInfoTabPage
                    && (main.Menu == MainFormControlManager.GetNewsInfoMainMenu || main.Menu == MainFormControlManager.GetNewsInfoMainMenu_Open
                        || main.Menu == MainFormControlManager.GetNewsInfoMainMenu_Return);
            }, "News tab and menu");
            // Two Left presses step back from News through Groups to Contacts.
            Key(Keys.Left);
            Key(Keys.Left);
            FetionFixture.WaitUntil(delegate() { return Selected() == MainFormControlManager.GetContactPage && main.Menu == MainFormControlManager.GetContactsMainMenu; }, "Contacts tab and menu");

            TreeViewEx tree = MainFormControlManager.GetContactsTreeView;
            app.OnUi(delegate()
            {
                // Up is pressed at most 50 times until the first root node is selected, so the
                // Down that follows must move the selection off it.
                for (int i = 0; i < 50 && !(tree.SelectedNode != null && tree.SelectedNode == tree.TreeNodes[0]); i++)
                    Key(Keys.Up);
                TreeNodeEx first = tree.SelectedNode;
                Key(Keys.Down);
                Assert.NotSame(first, tree.SelectedNode);
                // Down walks at most 50 nodes to the phone-book node. Landing there swaps in the
                // address-list menu, and one Up restores the contacts menu.
                for (int i = 0; i < 50 && tree.SelectedNode.Contact._friendsType != FriendsType.Addresslist; i++)
                    Key(Keys.Down);
                Assert.Equal(FriendsType.Addresslist, tree.SelectedNode.Contact._friendsType);
                Assert.Same(MainFormControlManager.GetAddressListMainMenu, main.Menu);
                Key(Keys.Up);
                Assert.Same(MainFormControlManager.GetContactsMainMenu, main.Menu);
            });
        }

        /// <summary>An open dialog is known by its key, so the server's reply fills it; closing it takes it off the stack.</summary>
        [Fact]
        public void OpenDialogIsFoundByKeyAndLeavesTheStackWhenClosed()
        {
            FetionFixture app = Ready();
            ShowContactsTab();
            // The click is posted with BeginInvoke so that a dialog it opens cannot block this
            // thread.
            FetionFixture.MainForm.BeginInvoke(new MethodInvoker(delegate() { FindItem(FetionFixture.MainForm.Menu, "资费说明").PerformClick(); }));
            HelpFeeInfoFrm fee = null;
            FetionFixture.WaitUntil(delegate()
            {
                // Finding the dialog by its GetKeyToString key shows that it was registered on
                // ShowFormManager's stack.
                fee = ShowFormManager.CheckUpShowedForm(HelpFeeInfoFrm.GetKeyToString()) as HelpFeeInfoFrm;
                return fee != null && fee.Visible;
            }, "fee dialog on the stack");
            // The text box starts with the loading text "读取中...". Any other text means the reply
            // reached the dialog that was already open.
            TextBox text = Field<TextBox>(fee, "txtFeeInfo");
            FetionFixture.WaitUntil(delegate() { return text.Text != "读取中..."; }, "reply shown in the open dialog");
            // Menu item 0 closes the dialog. It must then be hidden and also gone from the stack.
            FetionFixture.OnUi(fee, delegate() { fee.Menu.MenuItems[0].PerformClick(); });
            FetionFixture.WaitUntil(delegate() { return !fee.Visible && ShowFormManager.CheckUpShowedForm(HelpFeeInfoFrm.GetKeyToString()) == null; }, "dialog off the stack");
        }

        /// <summary>A tall dialog scrolls: scroll bar, focused control scrolled into view, shorter while the input panel shows.</summary>
        [Fact]
        public void TallDialogScrollsToTheFocusedControlAndMakesRoomForTheInputPanel()
        {
            FetionFixture app = Ready();
            ShowContactsTab();
            FetionFixture.MainForm.BeginInvoke(new MethodInvoker(delegate() { FindItem(FetionFixture.MainForm.Menu, "个人资料").PerformClick(); }));
            Form profile = null;
            FetionFixture.WaitUntil(delegate()
            {
                // The profile form is found by scanning the open forms. Only a visible form with a
                // created handle can take OnUi calls.
                foreach (Form f in Application.OpenForms)
                    if (f is NewOwnerDetailInfo && f.Visible && f.IsHandleCreated)
                        profile = f;
                return profile != null;
            }, "profile dialog");
            try
            {
                FetionFixture.OnUi(profile, delegate()
                {
                    // Field names are used exactly as the form declares them, spelling included.
                    // If the form renames them, Field throws "no field".
                    Panel container = Field<Panel>(profile, "pnlContainerPanel");
                    Panel scrolling = Field<Panel>(profile, "pnlScollingPanel");
                    Assert.True(scrolling.Height > container.Height, "content taller than the dialog");
                    Assert.NotNull(Field<VScrollBar>(profile, "vsbScollBar"));

                    Control last = null;
                    // The enabled text box lowest in the scrolling panel is focused. Focusing must
                    // move the panel up so the box's bottom fits inside the container. For
                    // example, with a container 200 high, a Top of -150 and a Bottom of 320, the
                    // sum is 170, which is within 200.
                    foreach (Control c in scrolling.Controls)
                        if (c is TextBox && c.Enabled && (last == null || c.Bottom > last.Bottom))
                            last = c;
                    last.Focus();
                    Assert.True(last.Bottom + scrolling.Top <= container.Height, "focused control scrolled into view");

                    // The full height is saved so the last assert can confirm it comes back once
                    // the input panel is off.
                    int full = container.Height;
                    // While the input panel is on, the container must equal the client height
                    // minus the panel height. The finally turns the panel off even when an assert
                    // fails.
                    ToolsUtility.ipanel.Enabled = true;
                    try
                    {
                        Assert.Equal(profile.ClientSize.Height - ToolsUtility.ipanel.Bounds.Height, container.Height);
                        Assert.True(container.Height < full);
                    }
                    finally
                    {
                        ToolsUtility.ipanel.Enabled = false;
                    }
                    Assert.Equal(full, container.Height);
                });
            }
            finally
            {
                // Closing in finally keeps a failed assertion from leaving the profile over the
                // main window for later tests.
                FetionFixture.OnUi(profile, delegate() { profile.Menu.MenuItems[0].PerformClick(); });
                FetionFixture.WaitUntil(delegate() { return !profile.Visible; }, "profile closed");
            }
        }

        /// <summary>While Fetion is in the background a message goes to the Today item; tapping it opens that chat; the bubble opens the Chatting tab.</summary>
        [Fact]
        public void TodayItemOpensTheChatAndTheBubbleTheChattingTab()
        {
            FetionFixture app = Ready();
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                // Calling OnDeactivate by reflection puts the client into its background state
                // without moving real focus.
                app.OnUi(delegate() { Raise(FetionFixture.MainForm, "OnDeactivate"); });
                // The line count marks where this test's log starts. The scan below begins at the
                // last element Split gave, because that element may be a line still being written.
                int lines = DeviceLog().Split('\n').Length;
                string session = lisi.Send("SESSION_OPEN", "1", ZhangSan)[1];
                Assert.Equal("200", lisi.Send("MSG_SEND", session, "B6 在吗", "0")[0]);
                string key = null;
                FetionFixture.WaitUntil(delegate()
                {
                    string[] log = DeviceLog().Split('\n');
                    for (int i = lines - 1; i < log.Length; i++)
                        if (log[i].Contains("today\tline") && log[i].Contains("B6 在吗"))
                            key = log[i];
                    return key != null;
                }, "message on the Today item");
                // The peer's session is fetched once the Today line exists. Its call id, as a
                // string, identifies the item ClickTodayItem taps.
                ChattingSession chat = ChattingListControlItems.CheckupExistChattingItemByUri(LiSi);
                try
                {
                    // Posted with BeginInvoke because the tap opens the chat window.
                    FetionFixture.MainForm.BeginInvoke(new MethodInvoker(delegate() { PhoneStore.ClickTodayItem(chat._CallId.ToString()); }));
                    FetionFixture.WaitUntil(delegate()
                    {
                        ChatFrm frm = ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) as ChatFrm;
                        // The open chat window must be showing this very session, which is checked
                        // through the ChatFrmManager instance.
                        return frm != null && frm.Visible && ChatFrmManager.GetChatFrmManagerInstance()._chattingContact == chat;
                    }, "chat with 李四 opened from the Today item");
                    ChatFrm open = (ChatFrm)ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString());
                    // Menu item 1 is a submenu whose Return entry closes the chat window.
                    FetionFixture.OnUi(open, delegate() { FindItem(open.Menu.MenuItems[1], StringTable.DialogButton.Return).PerformClick(); });
                    FetionFixture.WaitUntil(delegate() { return ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) == null; }, "chat window closed");

                    app.OnUi(delegate()
                    {
                        // Contacts is selected first, so a switch to Chatting can only come from
                        // the bubble click, which must return true.
                        MainFormControlManager.TabPageContainer.SetSelectTabPage(MainFormControlManager.GetContactPage);
                        Assert.True(PhoneStore.ClickNotification());
                    });
                    FetionFixture.WaitUntil(delegate() { return Selected() == MainFormControlManager.GetChattingTabPage; }, "Chatting tab from the bubble");
                }
                finally
                {
                    // The window is reactivated and the chat deleted in finally, so later tests
                    // start in the foreground with no session.
                    app.OnUi(delegate()
                    {
                        Raise(FetionFixture.MainForm, "OnActivated");
                        ChattingManager.DeleteChattingNode(chat);
                    });
                }
            }
        }

        /// <summary>A buddy coming online sounds; a new message plays Sounds\NewMessage.wav beside the program and
        /// vibrates (settings on, as by default).</summary>
        [Fact]
        public void BuddyOnlineSoundsAndANewMessageSoundsAndVibrates()
        {
            FetionFixture app = Ready();
            // Only text appended after this length counts, so sound lines from earlier tests
            // cannot satisfy the wait.
            int mark = DeviceLog().Length;
            // The sound path is built beside the program under Sounds, and the log line must name
            // this exact path.
            string wav = Path.Combine(Path.Combine(ToolsUtility.ApplicationPath, "Sounds"), "NewMessage.wav");
            Directory.CreateDirectory(Path.GetDirectoryName(wav));
            File.WriteAllBytes(wav, new byte[44]);
            // Logging in the peer brings the buddy online, which must write a Sound line.
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                // The length is taken again so the message wait ignores the online sound.
                FetionFixture.WaitUntil(delegate() { return DeviceLog().Substring(mark).Contains("\tSound\t"); }, "online sound");
                mark = DeviceLog().Length;
                string session = lisi.Send("SESSION_OPEN", "1", ZhangSan)[1];
                Assert.Equal("200", lisi.Send("MSG_SEND", session, "B7 叮", "0")[0]);
                FetionFixture.WaitUntil(delegate()
                {
                    string log = DeviceLog().Substring(mark);
                    return log.Contains("\tSound\tPlay\t" + wav) && log.Contains("\tVibrate\tShake");
                }, "message sound and vibration");
                app.OnUi(delegate() { ChattingManager.DeleteChattingNode(ChattingListControlItems.CheckupExistChattingItemByUri(LiSi)); });
            }
            File.Delete(wav);
        }

        /// <summary>
        /// The start finished: the fixture's "logged in" can come while the login dialog is still closing, before
        /// LoadMainForm added the Groups and News tabs.
        /// </summary>
        internal static FetionFixture Ready()
        {
            FetionFixture app = FetionFixture.Instance;
            // Both conditions are polled together, because either can be true while the other is
            // not yet.
            FetionFixture.WaitUntil(delegate()
            {
                return ShowFormManager.CheckUpShowedForm(NewLoginfrm.GetKeyToString()) == null
                    && MainFormControlManager.TabPageContainer.TabPages.Contains(MainFormControlManager.GetNewsInfoTabPage);
            }, "start finished");
            return app;
        }

        /// <summary>The Contacts tab selected with its first group node, as after Left/Up keys: the contacts menu shows.</summary>
        internal static void ShowContactsTab()
        {
            // Up goes straight to the tree's key handler, at most 100 times, until the first root
            // node is selected. An empty tree skips the loop, and the wait then needs the contacts
            // menu.
            FetionFixture.OnUi(FetionFixture.MainForm, delegate()
            {
                MainFormControlManager.TabPageContainer.SetSelectTabPage(MainFormControlManager.GetContactPage);
                Imps.Client.Mobile.Controls.TreeViewEx.TreeViewEx tree = MainFormControlManager.GetContactsTreeView;
                for (int i = 0; i < 100 && tree.TreeNodes.Count > 0 && tree.SelectedNode != tree.TreeNodes[0]; i++)
                    tree.TreeViewKeyDown(new KeyEventArgs(Keys.Up));
            });
            FetionFixture.WaitUntil(delegate() { return FetionFixture.MainForm.Menu == MainFormControlManager.GetContactsMainMenu; }, "contacts menu");
        }

        private static TabControlEx.TabPage Selected()
        {
            return MainFormControlManager.TabPageContainer.SelectedTabPage;
        }

        /// <summary>A key pressed on the main window: it lands on the tab control's hidden key box.</summary>
        private static void Key(Keys key)
        {
            // The key goes to tbKeyDeal's protected OnKeyDown by reflection, the same path a real
            // key press on the main window takes.
            FetionFixture.OnUi(FetionFixture.MainForm, delegate() { Raise(MainFormControlManager.TabPageContainer.tbKeyDeal, "OnKeyDown", new KeyEventArgs(key)); });
        }

        private static void Raise(Control target, string method, params object[] args)
        {
            // With no arguments the method receives EventArgs.Empty; for example, Raise(form,
            // "OnActivated") calls OnActivated(EventArgs).
            if (args.Length == 0)
                args = new object[] { EventArgs.Empty };
            MethodInfo m = null;
            // The search climbs from the runtime type through the base types, matching one
            // parameter of the first argument's exact type. If nothing matches, m stays null and
            // Invoke throws.
            for (Type t = target.GetType(); m == null && t != null; t = t.BaseType)
                m = t.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { args[0].GetType() }, null);
            m.Invoke(target, args);
        }

        private static string DeviceLog()
        {
            // A missing log reads as "", so a length mark starts at 0 and a line mark at 1,
            // because Split of "" gives one element.
            string file = Path.Combine(PhoneStore.Folder, "device.log");
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        private static T Field<T>(object owner, string name)
        {
            // Public and non-public instance fields are searched up the type chain, so fields
            // declared on a base form are found. If no type has the field, an exception naming it
            // is thrown.
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                    return (T)f.GetValue(owner);
            }
            throw new Exception("no field " + name);
        }

        /// <summary>
        /// A depth-first search by exact text through nested submenus returns the first match, or
        /// null when none is found.
        /// </summary>
        private static MenuItem FindItem(Menu menu, string text)
        {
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
    }
}
