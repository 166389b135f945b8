/*
 * Drives the running client's contacts tab end to end. Each test clicks menus and fills dialogs
 * through reflection on private fields and handlers. It then checks the contacts tree, the
 * server's data files and, often, a peer account's view through PeerClient commands. Control goes
 * from ClickContactsMenu, which resolves a menu path and queues the click, to WaitForm, which
 * polls Application.OpenForms for the dialog that opened, then to OnUi blocks that fill and
 * confirm it, and last to WaitUntil polls that wait for the tree or server to settle. The tests
 * share the static _clickError and the live tree, so helpers find nodes by unique nicknames or
 * uris and most tests undo their changes in finally blocks.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.Sp;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.Refactoring;
using Xunit;
using FriendsType = Imps.Client.Mobile.Utility.FriendsType;
using Contact = Imps.Client.Mobile.Utility.Contact;

namespace Fetion.Tests
{
    /// <summary>
    /// All tests act on one running client and one data folder, so each cleans up what it adds:
    /// buddies through Forget or DeleteBuddyNode, groups through DeleteGroup, and display modes and
    /// privacy switches set back in finally blocks.
    /// </summary>
    public class ContactsTests
    {
        /// <summary>
        /// The signed-in user's own uri. ServerLine keeps only lines with owner= this value, and
        /// peer replies are searched for it to see whether the peer lists this user.
        /// </summary>
        private const string Me = "sip:600000001@fetion.com.cn";

        [Fact]
        public void AddBuddyByMobileNumberPutsHimInTheFocusedGroup()
        {
            // Read before the add so the wait below can look for exactly one more: if 同学 had 3
            // online buddies, the count must reach 4.
            int online = OnlineCount("同学");
            PeerClient peer = AddBuddy("13900002001", "赵六C5", "同学");
            try
            {
                Assert.Equal("同学", GroupOf("赵六C5"));
                FetionFixture.WaitUntil(delegate() { return FindGroup("同学").Contact._onlineCount == online + 1; }, "group counts him online");
                // The peer's CONTACTS reply is joined with tabs so one Contains call checks every
                // field for this user's uri, showing that the add took effect on his side too.
                Assert.Contains(Me, string.Join("\t", peer.Send("CONTACTS")));
            }
            finally
            {
                Forget(peer);
            }
        }

        [Fact]
        public void MoveThenCopyBuddyToAnotherGroup()
        {
            PeerClient peer = AddBuddy("13900002010", "孙七C10", "同学");
            try
            {
                // The returned text lists the target groups the dialog offered; for this move it
                // holds only 同事, which is also the group selected.
                Assert.Equal("同事;", MoveOrCopy("孙七C10", "移动到分组", "同事"));
                FetionFixture.WaitUntil(delegate() { return GroupsOf("孙七C10") == "同事;"; }, "moved to 同事");
                // The buddy's server line records group ids; after the move it holds the single id
                // 2.
                Assert.Contains("groups=2;", ServerLine("buddies.txt", "uri=" + BuddyUri("孙七C10")));
                // Copying from 同事 offers 同学 and 手机通讯录. The copy keeps the node under 同事 and adds
                // one under 同学, so GroupsOf lists both in tree order.
                Assert.Equal("同学;手机通讯录;", MoveOrCopy("孙七C10", "复制到分组", "同学"));
                FetionFixture.WaitUntil(delegate() { return GroupsOf("孙七C10") == "同事;同学;"; }, "copied to 同学");
                // The copy appends the new group's id after the existing one, turning groups=2;
                // into groups=2 1;.
                Assert.Contains("groups=2 1;", ServerLine("buddies.txt", "uri=" + BuddyUri("孙七C10")));
            }
            finally
            {
                Forget(peer);
            }
        }

        [Fact]
        public void RemoveBuddyFromTheCurrentOfHisTwoGroups()
        {
            PeerClient peer = AddBuddy("13900002011", "周八C11", "同学");
            try
            {
                // The copy gives the buddy a node in each group, so 移出分组 below has a group to
                // leave him in.
                MoveOrCopy("周八C11", "复制到分组", "同事");
                FetionFixture.WaitUntil(delegate() { return GroupsOf("周八C11") == "同事;同学;"; }, "in both groups");
                string uri = BuddyUri("周八C11");
                // The node is picked by walking 同学's children instead of FindBuddy. FindBuddy
                // returns the first node of that nickname in tree order, and GroupsOf shows 同事
                // comes first, so it would pick the wrong copy.
                FetionFixture.Instance.OnUi(delegate()
                {
                    foreach (TreeNodeEx n in FindGroup("同学").TreeNodes)
                        if (n.Contact.GetNickName == "周八C11")
                            Select(n);
                });
                ClickContactsMenu("移出分组");
                Form form = WaitForm("DeleteUserFrm");
                // The confirmation names the group of the selected node, which shows the selection
                // landed under 同学.
                Assert.Equal("确定要将该好友移出“同学”分组吗？", ((Label)Field(form, "lMsg")).Text);
                Ok(form);
                FetionFixture.WaitUntil(delegate() { return GroupsOf("周八C11") == "同事;"; }, "left only in 同事");
                // Only id 2 remains; 同学 is id 1, as the copy test's groups=2 1; shows.
                Assert.Contains("groups=2;", ServerLine("buddies.txt", "uri=" + uri));
            }
            finally
            {
                Forget(peer);
            }
        }

        [Fact]
        public void DeleteBuddyRemovesHisNodeAndTheServerEntry()
        {
            PeerClient peer = AddBuddy("13900002012", "吴九C12", "同事");
            try
            {
                // The uri is read while the node still exists; after the deletion BuddyUri would
                // find no node.
                string uri = BuddyUri("吴九C12");
                SelectBuddy("吴九C12");
                ClickContactsMenu("删除好友");
                Form form = WaitForm("DeleteUserFrm");
                Ok(form);
                FetionFixture.WaitUntil(delegate() { return FindBuddy("吴九C12") == null; }, "node removed");
                // An empty result from ServerLine means no line in buddies.txt has both this owner
                // and that uri.
                Assert.Equal("", ServerLine("buddies.txt", "uri=" + uri));
                Assert.DoesNotContain(Me, string.Join("\t", peer.Send("CONTACTS")));
            }
            finally
            {
                // Dispose alone is used here because the deletion already removed this user from
                // the peer's list, as checked above.
                peer.Dispose();
            }
        }

        [Fact]
        public void BlockThenUnblockBuddy()
        {
            PeerClient peer = AddBuddy("13900002013", "郑十C13", "同事");
            try
            {
                string uri = BuddyUri("郑十C13");
                SelectBuddy("郑十C13");
                ClickContactsMenu("加入黑名单");
                // The null check keeps the poll from throwing on a pass where the node is not in
                // the tree.
                FetionFixture.WaitUntil(delegate() { return FindBuddy("郑十C13") != null && FindBuddy("郑十C13").Contact._friendsType == FriendsType.BlackFriend; }, "buddy marked blocked");
                // blacklist.txt is matched on the uri alone, but ServerLine still requires this
                // owner in the line.
                Assert.Contains("uri=" + uri, ServerLine("blacklist.txt", uri));
                SelectBuddy("郑十C13");
                ClickContactsMenu("移出黑名单");
                FetionFixture.WaitUntil(delegate() { return FindBuddy("郑十C13") != null && FindBuddy("郑十C13").Contact._friendsType == FriendsType.BuddyFriend; }, "buddy unblocked");
                Assert.Equal("", ServerLine("blacklist.txt", uri));
            }
            finally
            {
                Forget(peer);
            }
        }

        [Fact]
        public void BlacklistManagerListsTheBlockedAndUnblocksOne()
        {
            PeerClient peer = AddBuddy("13900002014", "冯一C14", "同事");
            try
            {
                string uri = BuddyUri("冯一C14");
                SelectBuddy("冯一C14");
                ClickContactsMenu("加入黑名单");
                // Both the server entry and the node's type must change before the manager opens,
                // so it lists the blocked buddy.
                FetionFixture.WaitUntil(delegate() { return ServerLine("blacklist.txt", uri) != "" && FindBuddy("冯一C14").Contact._friendsType == FriendsType.Blocked; }, "blocked on the server and in the tree");
                ClickContactsMenu("黑名单管理");
                Form form = WaitForm("ManageBlockFrm");
                string listed = "";
                FetionFixture.OnUi(form, delegate()
                {
                    System.Windows.Forms.TreeView tv = (System.Windows.Forms.TreeView)Field(form, "tvBlock");
                    // The blocked users are the children of the tree's first root. Each name is
                    // collected for the check below, and the target's node is selected for the two
                    // soft-key clicks that follow in the same UI call.
                    foreach (System.Windows.Forms.TreeNode n in tv.Nodes[0].Nodes)
                    {
                        listed += n.Text + ";";
                        if (n.Text == "冯一C14")
                            tv.SelectedNode = n;
                    }
                    form.Menu.MenuItems[1].PerformClick();
                    form.Menu.MenuItems[0].PerformClick();
                });
                // The listing is checked after the UI call returns, since it is only filled inside
                // it.
                Assert.Contains("冯一C14;", listed);
                FetionFixture.WaitUntil(delegate() { return ServerLine("blacklist.txt", uri) == ""; }, "unblocked on the server");
                // The tree is polled separately from the server; the node must come back as
                // BuddyFriend.
                FetionFixture.WaitUntil(delegate() { return FindBuddy("冯一C14").Contact._friendsType == FriendsType.BuddyFriend; }, "node unblocked");
            }
            finally
            {
                Forget(peer);
            }
        }

        [Fact]
        public void SetDisplayNameRenamesTheNodeAndTheServerKeepsIt()
        {
            PeerClient peer = AddBuddy("13900002015", "褚二C15", "同事");
            try
            {
                string uri = BuddyUri("褚二C15");
                SelectBuddy("褚二C15");
                ClickContactsMenu("修改显示名称");
                Form form = WaitForm("BuddyNickSetFrm");
                // FillAndOk types the name and confirms in one UI call.
                FillAndOk(form, "txtNick", "老褚");
                // The node is found by the new name and matched on uri, which proves the same
                // buddy was renamed and no other node took the name.
                FetionFixture.WaitUntil(delegate() { return FindBuddy("老褚") != null && FindBuddy("老褚").Contact._Uri == uri; }, "node shows the display name");
                // The server stores the display name as local_name in the buddy's line.
                Assert.Contains("local_name=老褚;", ServerLine("buddies.txt", "uri=" + uri));
            }
            finally
            {
                Forget(peer);
            }
        }

        [Fact]
        public void BuddyProfileShowsHisDetails()
        {
            // This buddy is already in the tree, so the test adds no one and needs no buddy
            // cleanup.
            SelectBuddy("王五");
            ClickContactsMenu("查看资料");
            Form form = WaitForm("ViewBuddyInfoFrm");
            string seen = "";
            try
            {
                // The details arrive asynchronously. Each poll rebuilds the joined text and stops
                // once 广东 shows up in it.
                FetionFixture.WaitUntil(delegate()
                {
                    seen = ((TextBox)Field(form, "txtMQ")).Text + "|" + ((TextBox)Field(form, "txtGender")).Text + "|" + ((TextBox)Field(form, "txtProvince")).Text
                        + "|" + ((TextBox)Field(form, "txtEMail")).Text + "|" + ((TextBox)Field(form, "txtAge")).Text + "|" + ((TextBox)Field(form, "txtNickName")).Text;
                    return seen.Contains("广东");
                }, "details shown");
            }
            catch (TimeoutException)
            {
            }
            finally
            {
                // The dialog is closed even when the wait timed out. The timeout is swallowed so
                // the Assert after it reports the text actually seen, not a bare timeout.
                Ok(form);
            }
            // Fields in order: MQ, gender, province, e-mail, age and nickname, joined by '|'.
            Assert.Equal("600000003|男|广东|13800000003@139.com|未知/未知|王五", seen);
        }

        [Fact]
        public void InviteMobileBuddyToOpenFetion()
        {
            // A number without an account becomes a buddy with a tel: uri and no PeerClient, so
            // cleanup is DeleteBuddyNode instead of Forget.
            AddMobileBuddy("13900002017", "同事");
            try
            {
                // The node is found by the tel: uri built from the number, not by a nickname.
                FetionFixture.Instance.OnUi(delegate() { Select(FindBuddyByUri("tel:13900002017")); });
                ClickContactsMenu("邀请开通飞信");
                Form form = WaitForm("InviteRegisterImpsFrm");
                FillAndOk(form, "txtInvite", "快来C17");
                // invitations.txt is keyed by the invited number; the line must also carry this
                // owner.
                FetionFixture.WaitUntil(delegate() { return ServerLine("invitations.txt", "mobile=13900002017") != ""; }, "invitation recorded");
                Assert.Contains("text=快来C17", ServerLine("invitations.txt", "mobile=13900002017"));
            }
            finally
            {
                // The lookup reads the tree inside OnUi, as the other tree reads here do.
                DeleteBuddyNode(FindBuddyByUriOnUi("tel:13900002017"));
            }
        }

        [Fact]
        public void PersonalAuthorizationShowsAndSavesWhatTheBuddyMaySee()
        {
            PeerClient peer = AddBuddy("13900002018", "陈三C18", "同事");
            try
            {
                string uri = BuddyUri("陈三C18");
                SelectBuddy("陈三C18");
                // The path goes through the 好友管理 submenu; ClickContactsMenu searches each step
                // inside the item it found before.
                ClickContactsMenu("好友管理", "权限设置");
                Form form = WaitForm("PersonalAuthorizationFrm");
                // The title holds 读取中 while the permissions load. The birthday box must also come
                // back ticked, so unticking it below is a real change.
                FetionFixture.WaitUntil(delegate() { return !form.Text.Contains("读取中") && ((CheckBox)Field(form, "ckbBirthday")).Checked; }, "permissions read");
                FetionFixture.OnUi(form, delegate()
                {
                    ((CheckBox)Field(form, "ckbBirthday")).Checked = false;
                    // MenuItems[0] is the left soft key, as in Ok, and saves the change.
                    form.Menu.MenuItems[0].PerformClick();
                });
                // The rule is kept in auth.txt, on the line whose target is this buddy's uri.
                FetionFixture.WaitUntil(delegate() { return ServerLine("auth.txt", "target=" + uri).Contains("birthday=rejected"); }, "permission saved on the server");
                // Seen from the peer, this user's info must no longer carry the birthday.
                Assert.DoesNotContain("birthday=1985", string.Join("\t", peer.Send("CONTACT_INFO", Me)));
            }
            finally
            {
                Forget(peer);
            }
        }

        [Fact]
        public void GlobalPrivacyShowsTheServerValuesAndSavesThem()
        {
            // Only reads FetionFixture.Instance, so whatever its getter sets up happens before the
            // first tree access.
            FetionFixture.Instance.ToString();
            try
            {
                // SetGlobalEmailShown asserts the box showed the other value first, so this test
                // expects e-mail to start out shown and sets it back in finally.
                SetGlobalEmailShown(false);
                // The global rule is the auth.txt line with an empty target, hence the match on
                // target=;.
                FetionFixture.WaitUntil(delegate() { return ServerLine("auth.txt", "target=;").Contains("email=rejected"); }, "e-mail hidden on the server");
            }
            finally
            {
                SetGlobalEmailShown(true);
                FetionFixture.WaitUntil(delegate() { return ServerLine("auth.txt", "target=;").Contains("email=agreed"); }, "e-mail shown again on the server");
            }
        }

        /// <summary>Opens 设置 › 权限设置, waits for the server's values, shows the opposite of the wanted e-mail
        /// setting (so the server's value was read) and saves the wanted one.</summary>
        private static void SetGlobalEmailShown(bool shown)
        {
            // A group node is selected before the menu is opened, as the other group-level actions
            // here do.
            SelectGroup("同学");
            ClickContactsMenu("设置", "权限设置");
            Form form = WaitForm("frmGlobalAuthorization");
            FetionFixture.WaitUntil(delegate() { return !form.Text.Contains("读取中"); }, "global permissions read");
            // Overwritten inside the UI call with the box's state as loaded from the server.
            bool before = true;
            FetionFixture.OnUi(form, delegate()
            {
                CheckBox email = (CheckBox)Field(form, "ckbEmail");
                before = email.Checked;
                email.Checked = shown;
                form.Menu.MenuItems[0].PerformClick();
            });
            // Example: for shown = false the box must have read true, so the loaded value was
            // really flipped before saving.
            Assert.Equal(!shown, before);
        }

        [Fact]
        public void ConditionSearchListsTheMatchingUsers()
        {
            PeerClient peer = Matchable("13900002020", "匹配C20");
            try
            {
                Form results = SearchByNickname("匹配C20");
                string rows = "";
                FetionFixture.OnUi(results, delegate()
                {
                    // Each row gives four columns joined by '|' and closed by ';', so exactly one
                    // match yields one segment.
                    foreach (ListViewItem item in ((ListView)Field(results, "lvResult")).Items)
                        rows += item.SubItems[0].Text + "|" + item.SubItems[1].Text + "|" + item.SubItems[2].Text + "|" + item.SubItems[3].Text + ";";
                });
                // The window is closed before asserting so a failed check does not leave it open
                // for the next test.
                CloseSearch(results);
                // Nickname, age, gender and province as Matchable set them.
                Assert.Equal("匹配C20|26|男|北京;", rows);
            }
            finally
            {
                peer.Dispose();
            }
        }

        [Fact]
        public void ConditionSearchByBirthdayFindsTheUserBornThatDay()
        {
            PeerClient peer = Matchable("13900002024", "生日C20");
            // The birthday is set after registering so the month and day filters have something to
            // match.
            peer.Send("SET_INFO", "birthday=1990-02-03");
            try
            {
                // Month 2 and day 3 pick the birthday set above. SearchByNickname returns only
                // once a row is listed, so reaching CloseSearch means the search found a match.
                Form results = SearchByNickname("生日C20", 2, 3);
                CloseSearch(results);
            }
            finally
            {
                peer.Dispose();
            }
        }

        [Fact]
        public void AddBuddyFromTheSearchResults()
        {
            PeerClient peer = Matchable("13900002021", "匹配C21");
            // Lets anyone add him, the same value AddBuddy uses by default.
            peer.Send("PERM_GLOBAL_SET", "uri=;added_me=agreed");
            Form results = SearchByNickname("匹配C21");
            try
            {
                FetionFixture.OnUi(results, delegate()
                {
                    ((ListView)Field(results, "lvResult")).Items[0].Selected = true;
                    // The add click is queued rather than run inside the UI call, so the call
                    // returns before the add dialog opens and WaitForm can find it.
                    results.BeginInvoke(new MethodInvoker(delegate() { ((MenuItem)Field(results, "miAdd")).PerformClick(); }));
                });
                Form add = WaitForm("AddContactBuddyFrm");
                string preset = null;
                FetionFixture.OnUi(add, delegate()
                {
                    // The number box is read as the dialog preset it from the chosen row.
                    preset = ((TextBox)Field(add, "txtMobileNo")).Text;
                    add.Menu.MenuItems[0].PerformClick();
                });
                FetionFixture.WaitUntil(delegate() { return FindBuddy("匹配C21") != null; }, "found user added");
                // The preset is the part of the buddy's uri between the sip: prefix and the
                // domain.
                Assert.Equal(BuddyUri("匹配C21"), "sip:" + preset + "@fetion.com.cn");
            }
            finally
            {
                CloseSearch(results);
                Forget(peer);
            }
        }

        /// <summary>A fresh man of 北京 aged 26 (the search presets my gender and province), whom friend matching finds.</summary>
        private static PeerClient Matchable(string mobile, string nick)
        {
            PeerClient peer = PeerClient.Register(mobile, "pw", nick);
            // Gender 1, age 26 and province 北京 are what the search result rows are checked
            // against.
            peer.Send("SET_INFO", "nick=" + nick + ";gender=1;age=26;province=北京;city=北京");
            peer.Send("SERVICE", "FriendMatching", "1");
            return peer;
        }

        /// <summary>好友搜索 with only a nickname; returns the results window once the reply is listed.</summary>
        private static Form SearchByNickname(string nick)
        {
            // A month and day of zero leave both combo boxes at index 0.
            return SearchByNickname(nick, 0, 0);
        }

        /// <summary>好友搜索 with a nickname and (month > 0) a birthday's month and day.</summary>
        private static Form SearchByNickname(string nick, int month, int day)
        {
            SelectGroup("同学");
            ClickContactsMenu("好友搜索");
            Form search = WaitForm("ConditionSearchFrm");
            FetionFixture.OnUi(search, delegate()
            {
                ((TextBox)Field(search, "txtNickName")).Text = nick;
                ((ComboBox)Field(search, "cmbMonth")).SelectedIndex = month;
                ((ComboBox)Field(search, "cmbDay")).SelectedIndex = day > 0 ? day - 1 : 0;
                // The search click is queued so the UI call returns before the results window
                // opens.
                search.BeginInvoke(new MethodInvoker(delegate() { search.Menu.MenuItems[0].PerformClick(); }));
            });
            Form results = WaitForm("SearchResultFrm");
            // Returns only once a row is listed, so a search that finds nothing ends in a timeout.
            FetionFixture.WaitUntil(delegate() { return ((ListView)Field(results, "lvResult")).Items.Count > 0; }, "search results listed");
            return results;
        }

        private static void CloseSearch(Form results)
        {
            // miCancel closes the results window; the wait below then checks that no search window
            // is left.
            FetionFixture.OnUi(results, delegate() { ((MenuItem)Field(results, "miCancel")).PerformClick(); });
            string open = "";
            try
            {
                FetionFixture.WaitUntil(delegate()
                {
                    open = "";
                    // Each visible form adds its type name and title; the wait passes once neither
                    // contains Search.
                    foreach (Form f in Application.OpenForms)
                        if (f.Visible)
                            open += f.GetType().Name + "(" + f.Text + ") ";
                    return !open.Contains("Search");
                }, "search closed");
            }
            catch (TimeoutException)
            {
                // On timeout the error lists the forms still visible.
                throw new Exception("search not closed: " + open);
            }
        }

        [Fact]
        public void GroupMessageToTwoPickedBuddiesOpensAMultiPartyChat()
        {
            PeerClient first = AddBuddy("13900002022", "卫一C22", "同学");
            PeerClient second = AddBuddy("13900002023", "蒋二C22", "同学");
            try
            {
                // 卫一C22 gets a second node under 同事, so the pick below can show how the copies of
                // one buddy behave.
                MoveOrCopy("卫一C22", "复制到分组", "同事");
                FetionFixture.WaitUntil(delegate() { return GroupsOf("卫一C22") == "同事;同学;"; }, "in both groups");
                SelectGroup("同学");
                ClickContactsMenu("群发", "群发消息");
                Form form = WaitForm("MultiOperatorFrm");
                string listed = "";
                string copies = "";
                FetionFixture.OnUi(form, delegate()
                {
                    System.Windows.Forms.TreeView tv = (System.Windows.Forms.TreeView)Field(form, "tvMultiOperator");
                    // The private key handler is called directly with Enter, as the phone's key
                    // would send it, to tick the selected node.
                    MethodInfo keyDown = form.GetType().GetMethod("tvMultiOperator_KeyDown", BindingFlags.Instance | BindingFlags.NonPublic);
                    foreach (System.Windows.Forms.TreeNode g in tv.Nodes)
                        foreach (System.Windows.Forms.TreeNode n in g.Nodes)
                        {
                            listed += n.Text + ";";
                            // Only the C22 buddies under the 同学 root are ticked, one Enter each.
                            if (n.Text.Contains("C22") && g.Text.StartsWith("同学"))
                            {
                                tv.SelectedNode = n;
                                keyDown.Invoke(form, new object[] { tv, new KeyEventArgs(Keys.Enter) });
                            }
                        }
                    // A second pass records the checked state of every node of 卫一C22, including
                    // the copy under 同事 that was never ticked.
                    foreach (System.Windows.Forms.TreeNode g in tv.Nodes)
                        foreach (System.Windows.Forms.TreeNode n in g.Nodes)
                            if (n.Text.Contains("卫一C22"))
                                copies += n.Checked + ";";
                });
                // In this dialog a node's text is the nickname followed by device and status, as
                // in 卫一C22-PC 在线.
                Assert.Contains("卫一C22-PC 在线;", listed);
                // Both copies read True, so ticking one node of a buddy ticked his other node too.
                Assert.Equal("True;True;", copies);
                // The private list holds two uris although three nodes are checked: one entry per
                // buddy.
                Assert.Equal(2, ((System.Collections.ArrayList)Field(form, "_selectedUris")).Count);
                // Confirm is queued so the chat it opens does not hold up the test thread.
                form.BeginInvoke(new MethodInvoker(delegate() { form.Menu.MenuItems[0].PerformClick(); }));
                // Both peers must receive the session invitation.
                first.WaitForPush("SESSION_INVITED", "");
                string[] invited = second.WaitForPush("SESSION_INVITED", "");
                Assert.Equal("1", invited[3]);
            }
            finally
            {
                // Closes the chat window and every session so the next test starts with none open.
                HistoryTests.CloseChatWindow();
                FetionFixture.Instance.OnUi(delegate() { Imps.Client.Mobile.Sp.Chatting.ChattingManager.CloseAllChattingSession(); });
                Forget(first);
                Forget(second);
            }
        }

        [Fact]
        public void GroupSmsAndVoiceChatOfTheMultiPickReachTheirSessions()
        {
            // Logs in the two accounts the tree already holds as buddies; using disposes them
            // after the finally block.
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            using (PeerClient wangwu = new PeerClient("13800000003", "333333"))
            {
                try
                {
                    // the batch-SMS chat: 发送短信 ticked and greyed; an empty text goes nowhere, a text once to each as SMS
                    PickLiSiAndWangWu("群发短信");
                    // The chat window is looked up by the key it is registered under with
                    // ShowFormManager.
                    Form chat = ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString());
                    FetionFixture.OnUi(chat, delegate()
                    {
                        // MenuItem.OnPopup is protected, so it is invoked by reflection to let the
                        // second soft-key menu update its items before they are read.
                        typeof(MenuItem).GetMethod("OnPopup", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(chat.Menu.MenuItems[1], new object[] { EventArgs.Empty });
                        foreach (MenuItem mi in chat.Menu.MenuItems[1].MenuItems)
                            if (mi.Text == "发送短信")
                                Assert.True(mi.Checked && !mi.Enabled);
                        chat.Menu.MenuItems[0].PerformClick();
                        // The input box belongs to the shared chat form manager, not to the form
                        // found above.
                        ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.tbInput.Text = "群发短信 C22";
                        chat.Menu.MenuItems[0].PerformClick();
                    });
                    // lisi's push is matched on this user's uri and wangwu's on the text.
                    string[] sms = lisi.WaitForPush("MSG", Me);
                    Assert.Equal("群发短信 C22", sms[4]);
                    Assert.Equal("1", sms[8]);
                    wangwu.WaitForPush("MSG", "群发短信 C22");
                    HistoryTests.CloseChatWindow();
                    // The same pick again through 手机语聊 after the SMS chat was closed; lisi must
                    // get a voice invitation from this user.
                    PickLiSiAndWangWu("手机语聊");
                    lisi.WaitForPush("IVR_INVITED", Me);
                }
                finally
                {
                    HistoryTests.CloseChatWindow();
                    FetionFixture.Instance.OnUi(delegate() { Imps.Client.Mobile.Sp.Chatting.ChattingManager.CloseAllChattingSession(); });
                }
            }
        }

        /// <summary>Checks 李四 and 王五 in the pick of 群发 › item, presses 确定 and waits for the chat window.</summary>
        private static void PickLiSiAndWangWu(string item)
        {
            SelectGroup("同学");
            ClickContactsMenu("群发", item);
            Form form = WaitForm("MultiOperatorFrm");
            FetionFixture.OnUi(form, delegate()
            {
                System.Windows.Forms.TreeView tv = (System.Windows.Forms.TreeView)Field(form, "tvMultiOperator");
                MethodInfo keyDown = form.GetType().GetMethod("tvMultiOperator_KeyDown", BindingFlags.Instance | BindingFlags.NonPublic);
                foreach (System.Windows.Forms.TreeNode g in tv.Nodes)
                    foreach (System.Windows.Forms.TreeNode n in g.Nodes)
                        if (n.Tag is Contact && (((Contact)n.Tag)._Uri == "sip:600000002@fetion.com.cn" || ((Contact)n.Tag)._Uri == "sip:600000003@fetion.com.cn"))
                        {
                            tv.SelectedNode = n;
                            keyDown.Invoke(form, new object[] { tv, new KeyEventArgs(Keys.Enter) });
                        }
            });
            form.BeginInvoke(new MethodInvoker(delegate() { form.Menu.MenuItems[0].PerformClick(); }));
            // Waits on the chat form's registration rather than through WaitForm.
            FetionFixture.WaitUntil(delegate() { return ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) != null; }, "chat window");
        }

        [Fact]
        public void DisplayByStatusRebuildsTheTreeAndIsSaved()
        {
            SelectGroup("同学");
            try
            {
                ClickContactsMenu("按在线状态显示");
                string groups = "";
                // In status mode the group names leave the roots; 同学 missing is taken to mean the
                // rebuild is done.
                FetionFixture.WaitUntil(delegate() { groups = RootNames(); return !groups.Contains("同学;"); }, "tree rebuilt by status");
                // The chosen mode is written to Configure.txt under the path
                // fg.GdiHelper.GetMyDocumentFetionPath returns: GroupType=1 after switching to
                // status.
                Assert.Contains("GroupType=1", File.ReadAllText(Path.Combine(fg.GdiHelper.GetMyDocumentFetionPath(), "Configure.txt")));
                Assert.True(groups.Contains("在线") && groups.Contains("离线"), groups);
            }
            finally
            {
                // Switching back in finally keeps later tests, which look up groups by name,
                // working.
                ClickContactsMenu("按分组显示");
                FetionFixture.WaitUntil(delegate() { return RootNames().Contains("同学;") && FindBuddy("王五") != null; }, "tree back to the groups");
            }
            // Checked after the finally block so it reads the file as the switch back wrote it.
            Assert.Contains("GroupType=0", File.ReadAllText(Path.Combine(fg.GdiHelper.GetMyDocumentFetionPath(), "Configure.txt")));
        }

        [Fact]
        public void DisplayByStatusOrDeviceCountsTheOnlineBuddies()
        {
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                SelectGroup("同学");
                // Waits until lisi shows online so the online groups hold at least one buddy.
                FetionFixture.WaitUntil(delegate() { TreeNodeEx n = FindBuddyByUri("sip:600000002@fetion.com.cn"); return n != null && n.Contact.IsOnline; }, "李四 online");
                try
                {
                    // The backreference needs the online count to equal the node count, such as
                    // 1/1 or 3/3, so every buddy under 在线 or 电脑在线 counts as online.
                    Assert.Matches(@"^(\d+)/\1$", CountsAfter("按在线状态显示", "在线"));
                    Assert.Matches(@"^(\d+)/\1$", CountsAfter("按登录设备显示", "电脑在线"));
                }
                finally
                {
                    ClickContactsMenu("按分组显示");
                    FetionFixture.WaitUntil(delegate() { return RootNames().Contains("同学;"); }, "tree back to the groups");
                }
            }
        }

        /// <summary>Switches the display through the menu; returns "online/all" of that group node once it has buddies.</summary>
        private static string CountsAfter(string menuItem, string group)
        {
            ClickContactsMenu(menuItem);
            string counts = null;
            FetionFixture.WaitUntil(delegate()
            {
                TreeNodeEx g = FindGroup(group);
                // Example: 2 online of 2 nodes gives 2/2; a missing group gives null and the poll
                // goes on.
                counts = g == null ? null : g.Contact._onlineCount + "/" + g.TreeNodes.Count;
                return g != null && g.TreeNodes.Count > 0;
            }, group + " with buddies");
            return counts;
        }

        private static string RootNames()
        {
            string names = "";
            // Top-level node texts, each followed by ';', which the display-mode tests search for
            // group names.
            foreach (TreeNodeEx g in MainFormControlManager.GetContactsTreeView.TreeNodes)
                names += g.Text + ";";
            return names;
        }

        [Fact]
        public void TypingOnTheContactsTabSearchesTheTree()
        {
            SelectGroup("同学");
            try
            {
                // Casting the digits '0' to '9' gives Keys.D0 to Keys.D9, whose codes equal the
                // characters' codes, so each press is a keypad digit.
                foreach (char c in "600000003")
                    PressKey((Keys)c);
                string selected = null;
                bool addGroup = true, grouping = true;
                FetionFixture.Instance.OnUi(delegate()
                {
                    // Typing the number selects the matching node; its uri is read back.
                    selected = MainFormControlManager.GetContactsTreeView.SelectedNode.Contact._Uri;
                    addGroup = MenuItemEnabled("添加分组");
                    grouping = MenuItemEnabled("按分组显示");
                });
                Assert.Equal("sip:600000003@fetion.com.cn", selected);
                // Both grouping items must be off while the search is active.
                Assert.False(addGroup || grouping, "grouping items stay on while searching");
            }
            finally
            {
                // Escape ends the search even when a check above failed.
                PressKey(Keys.Escape);
            }
            bool searching = true;
            // Read after the finally block, so the test also checks that Escape left search mode.
            FetionFixture.Instance.OnUi(delegate() { searching = MainFormControlManager.GetContactsTreeView.IsSearching; });
            Assert.False(searching);
        }

        /// <summary>A key pressed on the main window (tbKeyDeal), as the phone's keypad sends it.</summary>
        private static void PressKey(Keys key)
        {
            FetionFixture.Instance.OnUi(delegate()
            {
                Form main = FetionFixture.MainForm;
                // The handler is private, so it is reached through reflection with the main form
                // as sender.
                main.GetType().GetMethod("tbKeyDeal_KeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, new object[] { main, new KeyEventArgs(key) });
            });
        }

        /// <summary>Whether a contacts-menu item is on after its menus popped up (UI thread).</summary>
        private static bool MenuItemEnabled(string text)
        {
            // Find runs Popup on the menus it walks, so Enabled matches the current selection.
            MenuItem item = Find(MainFormControlManager.GetContactsMainMenu, text);
            return item.Enabled;
        }

        [Fact]
        public void ContextMenuFollowsTheSelectedNode()
        {
            SelectGroup("同学");
            string group = ContextMenuItems();
            SelectBuddy("王五");
            string buddy = ContextMenuItems();
            // A disabled item carries [off]; on the group node only 删除分组 is off.
            Assert.Equal("添加分组;修改分组名称;删除分组[off];加为好友;", group);
            Assert.Equal("发送消息;查看资料;修改显示名称;加为好友;加入黑名单;删除好友;", buddy);
        }

        /// <summary>Pops up the contacts tree's context menu (as the menu key does) and lists its items.</summary>
        private static string ContextMenuItems()
        {
            string items = "";
            FetionFixture.Instance.OnUi(delegate()
            {
                ContextMenu cm = MainFormControlManager.GetContactsTreeView.customcm;
                // ContextMenu.OnPopup is protected; invoking it raises Popup, so any handler runs
                // before the items are read.
                typeof(ContextMenu).GetMethod("OnPopup", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cm, new object[] { EventArgs.Empty });
                foreach (MenuItem mi in cm.MenuItems)
                    items += mi.Text + (mi.Enabled ? "" : "[off]") + ";";
            });
            return items;
        }

        [Fact]
        public void ReinviteAPendingBuddy()
        {
            // With added_me=checking the peer has to approve, so the add leaves a pending buddy
            // and sends him an application.
            PeerClient peer = AddBuddy("13900002006", "韩六C6", "同事", "checking");
            string uri = BuddyUri("韩六C6");
            try
            {
                // The first application comes from AddBuddy; a second push after 重新邀请 proves the
                // reinvite sent another.
                peer.WaitForPush("CONTACT_NOTIFY", "AddBuddyApplication");
                SelectBuddy("韩六C6");
                ClickContactsMenu("好友管理", "重新邀请加为好友");
                Form add = WaitForm("AddContactBuddyFrm");
                string preset = null;
                FetionFixture.OnUi(add, delegate()
                {
                    preset = ((TextBox)Field(add, "txtMobileNo")).Text;
                    add.Menu.MenuItems[0].PerformClick();
                });
                // As with the add from search results, the dialog comes back preset with the
                // number taken from the buddy's uri.
                Assert.Equal(uri, "sip:" + preset + "@fetion.com.cn");
                peer.WaitForPush("CONTACT_NOTIFY", "AddBuddyApplication");
            }
            finally
            {
                // The pending buddy is deleted on this side by uri before the peer logs out.
                DeleteBuddyNode(FindBuddyByUriOnUi(uri));
                peer.Dispose();
            }
        }

        [Fact]
        public void AddGroupShowsTheNewGroupAndTheServerKeepsIt()
        {
            AddGroup("新组C7");
            try
            {
                // groups.txt records each group by name and owner.
                Assert.Contains("name=新组C7;owner=" + Me, ServerFile("groups.txt"));
            }
            finally
            {
                DeleteGroup("新组C7");
            }
        }

        [Fact]
        public void RenameGroupRenamesTheNodeOnTheReply()
        {
            AddGroup("旧名C8");
            try
            {
                SelectGroup("旧名C8");
                ClickContactsMenu("修改分组名称");
                Form form = WaitForm("ModifyContactsName");
                FillAndOk(form, "txtContactsName", "新名C8");
                FetionFixture.WaitUntil(delegate() { return FindGroup("新名C8") != null && FindGroup("旧名C8") == null; }, "group renamed in the tree");
                Assert.Contains("name=新名C8;owner=" + Me, ServerFile("groups.txt"));
            }
            finally
            {
                // Deletes whichever name the group has now, so a failed rename still gets cleaned
                // up.
                DeleteGroup(FindGroupOnUi("新名C8") != null ? "新名C8" : "旧名C8");
            }
        }

        [Fact]
        public void DeleteGroupRemovesOnlyAnEmptyGroup()
        {
            AddGroup("空组C9");
            DeleteGroup("空组C9");
            // The new group has no buddies, so deleting it succeeds and its name leaves
            // groups.txt.
            Assert.DoesNotContain("空组C9", ServerFile("groups.txt"));
        }

        #region helpers
        /// <summary>
        /// Holds an exception thrown by the last queued menu click. ClickContactsMenu resets it and
        /// WaitForm adds it to its timeout message, since a failure inside BeginInvoke would not
        /// reach the test otherwise.
        /// </summary>
        private static Exception _clickError;

        /// <summary>Presses the dialog's left soft key.</summary>
        private static void Ok(Form form)
        {
            FetionFixture.OnUi(form, delegate() { form.Menu.MenuItems[0].PerformClick(); });
        }

        /// <summary>Types into a text box of the dialog and presses its left soft key.</summary>
        private static void FillAndOk(Form form, string textBox, string text)
        {
            FetionFixture.OnUi(form, delegate()
            {
                ((TextBox)Field(form, textBox)).Text = text;
                form.Menu.MenuItems[0].PerformClick();
            });
        }

        /// <summary>Registers a fresh user who lets anyone add him, and adds him to my group through
        /// 加为好友 (AddContactBuddyFrm, by mobile number); waits for his node.</summary>
        private static PeerClient AddBuddy(string mobile, string nick, string group)
        {
            return AddBuddy(mobile, nick, group, "agreed");
        }

        /// <summary>
        /// addedMe is the peer's global added_me rule: agreed lets the add go through, and checking
        /// leaves it pending. The nickname must be unique in the tree, because FindBuddy returns
        /// the first node with it.
        /// </summary>
        private static PeerClient AddBuddy(string mobile, string nick, string group, string addedMe)
        {
            PeerClient peer = PeerClient.Register(mobile, "pw", nick);
            peer.Send("SET_INFO", "nick=" + nick);
            peer.Send("PERM_GLOBAL_SET", "uri=;added_me=" + addedMe);
            // The buddy lands in the group that is selected when 加为好友 is clicked.
            SelectGroup(group);
            ClickContactsMenu("加为好友");
            Form add = WaitForm("AddContactBuddyFrm");
            FillAndOk(add, "txtMobileNo", mobile);
            FetionFixture.WaitUntil(delegate() { return FindBuddy(nick) != null; }, nick + " in the tree");
            return peer;
        }

        /// <summary>Adds a mobile number that has no Fetion account as a (mobile) buddy and waits for its node.</summary>
        private static void AddMobileBuddy(string mobile, string group)
        {
            SelectGroup(group);
            ClickContactsMenu("加为好友");
            Form add = WaitForm("AddContactBuddyFrm");
            FillAndOk(add, "txtMobileNo", mobile);
            FetionFixture.WaitUntil(delegate() { return FindBuddyByUri("tel:" + mobile) != null; }, "mobile buddy in the tree");
        }

        /// <summary>Deletes the buddy of that node through 删除好友 and waits until the node is gone.</summary>
        private static void DeleteBuddyNode(TreeNodeEx node)
        {
            string uri = null;
            // The uri is captured on the UI side before the node goes away, for the wait below.
            FetionFixture.Instance.OnUi(delegate() { Select(node); uri = node.Contact._Uri; });
            ClickContactsMenu("删除好友");
            Form del = WaitForm("DeleteUserFrm");
            Ok(del);
            FetionFixture.WaitUntil(delegate() { return FindBuddyByUri(uri) == null; }, "buddy deleted");
        }

        private static TreeNodeEx FindBuddyByUriOnUi(string uri)
        {
            TreeNodeEx found = null;
            FetionFixture.Instance.OnUi(delegate() { found = FindBuddyByUri(uri); });
            return found;
        }

        /// <summary>The peer drops me from his list (and so me from mine) and logs out.</summary>
        private static void Forget(PeerClient peer)
        {
            peer.Send("BUDDY_DEL", Me);
            peer.Dispose();
        }

        private static string BuddyUri(string nick)
        {
            string uri = null;
            // Throws if no node has the nickname; callers use it only after waiting for the node.
            FetionFixture.Instance.OnUi(delegate() { uri = FindBuddy(nick).Contact._Uri; });
            return uri;
        }

        /// <summary>Moves or copies the buddy through frmCopyToGroup; returns the groups it offered.</summary>
        private static string MoveOrCopy(string nick, string item, string toGroup)
        {
            SelectBuddy(nick);
            ClickContactsMenu(item);
            Form form = WaitForm("frmCopyToGroup");
            string offered = "";
            FetionFixture.OnUi(form, delegate()
            {
                System.Windows.Forms.TreeView groups = (System.Windows.Forms.TreeView)Field(form, "tvGroups");
                // Target groups are the children of the dialog's first root. Each is recorded, and
                // the one named toGroup is selected before the first soft key confirms.
                foreach (System.Windows.Forms.TreeNode n in groups.Nodes[0].Nodes)
                {
                    offered += n.Text + ";";
                    if (n.Text == toGroup)
                        groups.SelectedNode = n;
                }
                form.Menu.MenuItems[0].PerformClick();
            });
            return offered;
        }

        private static void SelectBuddy(string nick)
        {
            // Reads FetionFixture.Instance before the first tree access, as SelectGroup does.
            FetionFixture.Instance.ToString();
            FetionFixture.WaitUntil(delegate() { return FindBuddy(nick) != null; }, nick + " in the tree");
            // The node is looked up again inside the UI call, where Select runs.
            FetionFixture.Instance.OnUi(delegate() { Select(FindBuddy(nick)); });
        }

        /// <summary>The group of the buddy's (first) node.</summary>
        private static string GroupOf(string nick)
        {
            string group = null;
            // The group is the parent of the first node FindBuddy finds, so for a buddy in two
            // groups the earlier group in tree order wins.
            FetionFixture.Instance.OnUi(delegate() { group = FindBuddy(nick).Parent.Contact.GetNickName; });
            return group;
        }

        private static int OnlineCount(string group)
        {
            SelectGroup(group);
            int count = 0;
            // SelectGroup waits for the group, so it is in the tree before its count is read.
            FetionFixture.Instance.OnUi(delegate() { count = FindGroup(group).Contact._onlineCount; });
            return count;
        }

        /// <summary>The groups holding a node of the buddy, in tree order, each followed by ';'.</summary>
        private static string GroupsOf(string nick)
        {
            string groups = "";
            // Walks only groups and their direct children, so a nickname under two groups is
            // listed twice.
            foreach (TreeNodeEx g in MainFormControlManager.GetContactsTreeView.TreeNodes)
                foreach (TreeNodeEx n in g.TreeNodes)
                    if (n.Contact != null && n.Contact.GetNickName == nick)
                        groups += g.Contact.GetNickName + ";";
            return groups;
        }

        /// <summary>The line of a server data file that holds both my uri and the text.</summary>
        private static string ServerLine(string file, string text)
        {
            // Returns the first line that holds both, or an empty string when none does, which
            // tests use to assert that an entry is gone.
            foreach (string line in ServerFile(file).Split('\n'))
                if (line.Contains("owner=" + Me) && line.Contains(text))
                    return line;
            return "";
        }

        /// <summary>Adds a buddy group through 组管理 › 添加分组 and waits for its node.</summary>
        private static void AddGroup(string name)
        {
            SelectGroup("同学");
            ClickContactsMenu("添加分组");
            Form form = WaitForm("AddContacts");
            FillAndOk(form, "txtContactsName", name);
            FetionFixture.WaitUntil(delegate() { return FindGroup(name) != null; }, "group " + name + " in the tree");
        }

        /// <summary>Deletes a buddy group through 组管理 › 删除分组 and waits until its node is gone.</summary>
        private static void DeleteGroup(string name)
        {
            SelectGroup(name);
            ClickContactsMenu("删除分组");
            Form form = WaitForm("DeleteContactsForm");
            Ok(form);
            FetionFixture.WaitUntil(delegate() { return FindGroup(name) == null; }, "group " + name + " gone from the tree");
        }

        /// <summary>
        /// Searches only top-level nodes and skips nodes without a Contact; returns null when no
        /// group has the name.
        /// </summary>
        private static TreeNodeEx FindGroup(string name)
        {
            foreach (TreeNodeEx g in MainFormControlManager.GetContactsTreeView.TreeNodes)
                if (g.Contact != null && g.Contact.GetNickName == name)
                    return g;
            return null;
        }

        private static TreeNodeEx FindGroupOnUi(string name)
        {
            TreeNodeEx found = null;
            FetionFixture.Instance.OnUi(delegate() { found = FindGroup(name); });
            return found;
        }

        /// <summary>A data file of the server stand-in (what the server now holds).</summary>
        private static string ServerFile(string name)
        {
            // Read fresh on every call, so polls see the latest write.
            return File.ReadAllText(Path.Combine(FetionFixture.Instance.DataFolder, name));
        }

        /// <summary>Selects the group node of that name in the contacts tree.</summary>
        private static void SelectGroup(string name)
        {
            FetionFixture.Instance.ToString();
            FetionFixture.WaitUntil(delegate() { return FindGroup(name) != null; }, "group " + name);
            FetionFixture.Instance.OnUi(delegate() { Select(FindGroup(name)); });
        }

        /// <summary>Selects a node (its group expanded) as the arrow keys would.</summary>
        private static void Select(TreeNodeEx node)
        {
            TreeViewEx tree = MainFormControlManager.GetContactsTreeView;
            // Expanding the parent puts the node's row among those the index walk can reach.
            if (node.Parent != null)
                node.Parent.IsExpand = true;
            // Steps the selected index from 0 until the tree's selection is this node: a node at
            // row 7 is reached on the eighth pass, and one beyond 200 rows throws.
            for (int i = 0; i < 200; i++)
            {
                tree.SelectedIndex = i;
                if (tree.SelectedNode == node)
                    return;
            }
            throw new Exception("node not reachable");
        }

        /// <summary>
        /// Looks two levels deep, groups and their direct children, and returns the first node with
        /// that uri in tree order, or null.
        /// </summary>
        private static TreeNodeEx FindBuddyByUri(string uri)
        {
            foreach (TreeNodeEx g in MainFormControlManager.GetContactsTreeView.TreeNodes)
                foreach (TreeNodeEx n in g.TreeNodes)
                    if (n.Contact != null && n.Contact._Uri == uri)
                        return n;
            return null;
        }

        /// <summary>
        /// Same two-level walk by nickname; a buddy in two groups resolves to his node in the
        /// earlier group.
        /// </summary>
        private static TreeNodeEx FindBuddy(string nick)
        {
            foreach (TreeNodeEx g in MainFormControlManager.GetContactsTreeView.TreeNodes)
                foreach (TreeNodeEx n in g.TreeNodes)
                    if (n.Contact != null && n.Contact.GetNickName == nick)
                        return n;
            return null;
        }

        /// <summary>Opens the contacts soft-key menus along the path (their Popup runs) and clicks the last item
        /// later on the UI thread, so that a dialog it opens does not block the test.</summary>
        private static void ClickContactsMenu(params string[] path)
        {
            MenuItem item = null;
            FetionFixture.Instance.OnUi(delegate()
            {
                Menu menu = MainFormControlManager.GetContactsMainMenu;
                foreach (string text in path)
                {
                    // Each step searches inside the item found before it, so a two-step path finds
                    // the second item under the first.
                    MenuItem found = Find(menu, text);
                    if (found == null)
                        throw new Exception("no menu item " + text);
                    // A disabled item fails at once with its text, instead of a click that would
                    // do nothing.
                    if (!found.Enabled)
                        throw new Exception("menu item off: " + text);
                    item = found;
                    menu = found;
                }
            });
            // Cleared before queuing so WaitForm reports only this click's failure.
            _clickError = null;
            FetionFixture.MainForm.BeginInvoke(new MethodInvoker(delegate()
            {
                // An exception from the click is kept for WaitForm's message instead of being lost
                // in the queued call.
                try { item.PerformClick(); }
                catch (Exception ex) { _clickError = ex; }
            }));
        }

        private static MenuItem Find(Menu parent, string text)
        {
            // Depth-first: an item whose text differs is popped up and searched before its next
            // sibling, so nested submenus are filled before they are scanned.
            foreach (MenuItem mi in parent.MenuItems)
            {
                if (mi.Text == text)
                    return mi;
                Popup(mi);
                MenuItem sub = Find(mi, text);
                if (sub != null)
                    return sub;
            }
            return null;
        }

        private static void Popup(MenuItem mi)
        {
            // OnPopup is protected, so it is reached by reflection; only items with children are
            // popped up.
            if (mi.MenuItems.Count > 0)
                typeof(MenuItem).GetMethod("OnPopup", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(mi, new object[] { EventArgs.Empty });
        }

        /// <summary>Waits for an open form of that type name and returns it.</summary>
        private static Form WaitForm(string typeName)
        {
            Form form = null;
            string open = "";
            try
            {
                FetionFixture.WaitUntil(delegate()
                {
                    open = "";
                    // Every form's name and title go into the timeout message. The last visible
                    // form of that type name with a created handle is the one kept.
                    foreach (Form f in Application.OpenForms)
                    {
                        open += f.GetType().Name + "(" + f.Text + ") ";
                        if (f.GetType().Name == typeName && f.IsHandleCreated && f.Visible)
                            form = f;
                    }
                    return form != null;
                }, typeName + " shown");
            }
            catch (TimeoutException)
            {
                // The message lists the open forms and any error from the queued click, to show
                // why the dialog never appeared.
                throw new Exception(typeName + " not shown; open: " + open + "; click: " + _clickError);
            }
            return form;
        }

        private static object Field(object target, string name)
        {
            Type t = target.GetType();
            // Walks up the base types because GetField does not return private fields declared on
            // a base class.
            while (t != null)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                    return f.GetValue(target);
                t = t.BaseType;
            }
            throw new Exception("no field " + name);
        }
        #endregion
    }
}
