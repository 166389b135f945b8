/*
 * Drives the phone-book group of the contacts tree end to end. Each test writes the phone's
 * contacts as tab-separated lines to a file under PhoneStore.Folder and forces the program to
 * reload them. It then selects a node and presses menu items on the UI thread, and checks the tree
 * text, message boxes, opened forms and the files the phone and server write. Clicks that open
 * modal forms or message boxes are queued with BeginInvoke, so the test thread stays free to wait
 * for and answer them. The helpers lean on HistoryTests and are internal for other test classes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Imps.Client.Mobile.Api;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.Sp;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor;
using Imps.Client.Mobile.Utility;
using Xunit;

namespace Fetion.Tests
{
    /// <summary>The phone book (address list) in the contacts tree, its menu, backup and restore.</summary>
    public class PhoneBookTests
    {
        [Fact]
        public void PhoneBookGroupListsThePhoneContactsAndShowsItsMenu()
        {
            FetionFixture app = FetionFixture.Instance;
            // The second contact has no number in any field, which is what leaves the SMS item
            // disabled for it below.
            WriteContacts("701\t甲H1\t13911117001\t\t\t\t\t", "702\t乙H1\t\t\t\t\t\t");
            ReloadPhoneBook();
            // Both names appear, each followed by a semicolon, in the order the file lists them.
            Assert.Contains("甲H1;乙H1;", HistoryTests.AddressListNodeText());
            app.OnUi(delegate()
            {
                Assert.Same(MainFormControlManager.GetAddressListMainMenu, FetionFixture.MainForm.Menu);
                MenuItem left = FetionFixture.MainForm.Menu.MenuItems[0];
                // Popup is raised before every check, as opening the menu would, so the items
                // reflect the current selection; with nothing selected yet the delete item is off.
                Popup(left);
                Assert.False(HistoryTests.Item(left, "通讯录管理", "删除好友").Enabled);
                SelectContact("甲H1");
                Popup(left);
                Assert.True(HistoryTests.Item(left, "发送短信").Enabled);
                Assert.True(HistoryTests.Item(left, "通讯录管理", "删除好友").Enabled);
                SelectContact("乙H1");
                Popup(left);
                Assert.False(HistoryTests.Item(left, "发送短信").Enabled);
            });
        }

        [Fact]
        public void SmsToAPhoneBookContactGoesToThePickedNumber()
        {
            FetionFixture app = FetionFixture.Instance;
            // The first contact has a mobile and a Business number, so SMS needs a number picked;
            // the second has none.
            WriteContacts("711\t甲H2\t13911117011\t\t\t01088887777\t\t", "712\t乙H2\t\t\t\t\t\t");
            ReloadPhoneBook();
            app.OnUi(delegate() { SelectContact("乙H2"); });
            // Enter on a contact without a number raises a message box, so the key press is queued
            // and the box is answered from this thread.
            FetionFixture.MainForm.BeginInvoke(new MethodInvoker(delegate() { MainFormControlManager.GetContactsTreeView.TreeViewKeyDown(new KeyEventArgs(Keys.Enter)); }));
            Assert.Contains("没有电话号码", HistoryTests.AnswerMessageBox(DialogResult.OK));

            app.OnUi(delegate() { SelectContact("甲H2"); });
            PressLeftItem("发送短信");
            Form select = WaitForPhoneSelect();
            // The picker's first soft key takes the highlighted number, which the wait below
            // expects to be the mobile.
            app.OnUi(delegate() { select.Menu.MenuItems[0].PerformClick(); });
            // Waits for both the SMS session in the chatting list and the shown chat window before
            // typing into the window.
            FetionFixture.WaitUntil(delegate() { return ChatWith("13911117011") && ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) != null; }, "SMS chat with the mobile number");
            app.OnUi(delegate()
            {
                ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.tbInput.Text = "短信 H2";
                ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()).Menu.MenuItems[0].PerformClick();
            });
            // sms_sent.txt holds the number, a gsm field and the text, tab separated.
            FetionFixture.WaitUntil(delegate() { return HistoryTests.PhoneFile("sms_sent.txt").Contains("\t13911117011\tgsm\t短信 H2"); }, "SMS sent to the number");
            HistoryTests.CloseChatWindow();
        }

        [Fact]
        public void CallingAPhoneBookContactDialsThePickedNumber()
        {
            FetionFixture app = FetionFixture.Instance;
            // Only a Business number is set, yet the number picker still opens.
            WriteContacts("721\t甲H3\t\t\t\t01066667721\t\t");
            ReloadPhoneBook();
            app.OnUi(delegate() { SelectContact("甲H3"); });
            // Remembers the log length so only what is written after this point is searched.
            int logStart = HistoryTests.PhoneFile("device.log").Length;
            PressLeftItem("拨打电话");
            Form select = WaitForPhoneSelect();
            app.OnUi(delegate() { select.Menu.MenuItems[0].PerformClick(); });
            FetionFixture.WaitUntil(delegate() { return HistoryTests.PhoneFile("device.log").Substring(logStart).Contains("01066667721"); }, "number dialled");
        }

        [Fact]
        public void TheOfflineCallDialsABuddysMobile()
        {
            FetionFixture app = FetionFixture.Instance;
            MenuItem call = null;
            app.OnUi(delegate()
            {
                TreeViewEx tree = MainFormControlManager.GetContactsTreeView;
                // Selects the buddy with that URI in whichever group holds it; the offline main
                // menu is then searched for the call item.
                foreach (TreeNodeEx group in tree.TreeNodes)
                    foreach (TreeNodeEx node in group.TreeNodes)
                        if (node.Contact != null && node.Contact._Uri == "sip:600000002@fetion.com.cn")
                            HistoryTests.SelectNode(tree, node);
                call = HistoryTests.Item(MainFormControlManager.GetOfflineMainMenu, "拨打电话");
            });
            int logStart = HistoryTests.PhoneFile("device.log").Length;
            // The click is queued, not run inside OnUi, so the test thread can go on polling the
            // device log.
            FetionFixture.MainForm.BeginInvoke(new MethodInvoker(delegate() { call.PerformClick(); }));
            FetionFixture.WaitUntil(delegate() { return HistoryTests.PhoneFile("device.log").Substring(logStart).Contains("13800000002"); }, "buddy's mobile dialled");
        }

        [Fact]
        public void NewEditAndDeleteAPhoneBookContact()
        {
            FetionFixture app = FetionFixture.Instance;
            WriteContacts("731\t甲H4\t13911117031\t\t\t\t\t");
            ReloadPhoneBook();

            // card.txt answers the phone's contact-card dialog ahead of time, so the new-contact
            // item adds exactly this card.
            WriteCard("新H6\t13911117036\t\t\t\t\t");
            app.OnUi(delegate() { SelectContact("甲H4"); });
            PressLeftItem("通讯录管理", "新建联系人");
            FetionFixture.WaitUntil(delegate() { return HistoryTests.AddressListNodeText().Contains("新H6;"); }, "new contact's node");
            Assert.Contains("13911117036", HistoryTests.PhoneFile("contacts.txt"));

            // A second card answers the edit dialog, renaming the selected contact and changing
            // its mobile, as the assert on contacts.txt shows.
            WriteCard("乙H4\t13911117032\t\t\t\t\t");
            app.OnUi(delegate() { SelectContact("甲H4"); });
            PressLeftItem("编辑联系人");
            FetionFixture.WaitUntil(delegate() { return HistoryTests.AddressListNodeText().Contains("乙H4;"); }, "node renamed");
            Assert.Contains("乙H4\t13911117032", HistoryTests.PhoneFile("contacts.txt"));

            app.OnUi(delegate() { SelectContact("乙H4"); });
            PressLeftItem("通讯录管理", "删除好友");
            // Deleting asks for confirmation naming the contact; OK is answered and its text
            // checked.
            Assert.Contains("您确认删除乙H4", HistoryTests.AnswerMessageBox(DialogResult.OK));
            FetionFixture.WaitUntil(delegate() { return !HistoryTests.AddressListNodeText().Contains("乙H4;"); }, "node removed");
            Assert.DoesNotContain("乙H4", HistoryTests.PhoneFile("contacts.txt"));
        }

        [Fact]
        public void RefreshReloadsThePhoneBook()
        {
            FetionFixture app = FetionFixture.Instance;
            WriteContacts("741\t甲H8\t13911117041\t\t\t\t\t");
            ReloadPhoneBook();
            // The file changes only after the load, so the second contact can appear only through
            // the refresh item.
            WriteContacts("741\t甲H8\t13911117041\t\t\t\t\t", "742\t乙H8\t13911117042\t\t\t\t\t");
            app.OnUi(delegate() { SelectContact("甲H8"); });
            PressLeftItem("通讯录管理", "刷新通讯录");
            // Refresh brings up two message boxes: the first is answered unchecked, the second
            // reports success.
            HistoryTests.AnswerMessageBox(DialogResult.OK);
            Assert.Contains("刷新成功", HistoryTests.AnswerMessageBox(DialogResult.OK));
            FetionFixture.WaitUntil(delegate() { return HistoryTests.AddressListNodeText().Contains("乙H8;"); }, "new contact listed");
        }

        [Fact]
        public void AddingAPhoneBookContactAsBuddyFillsTheAddBuddyForm()
        {
            FetionFixture app = FetionFixture.Instance;
            // The second contact has a mobile and a Business2 number, so adding it as a buddy
            // opens the number picker instead of the add-buddy form.
            WriteContacts("761\t甲H5\t13911117061\t\t\t\t\t", "762\t乙H5\t13911117062\t\t\t\t13911117063\t");
            ReloadPhoneBook();
            app.OnUi(delegate() { SelectContact("甲H5"); });
            PressLeftItem("加为飞信好友");
            Form add = WaitForForm(typeof(Imps.Client.Mobile.Sp.AddContactBuddyFrm));
            app.OnUi(delegate()
            {
                Assert.True(HasText(add, "13911117061"));
                // The second soft key leaves the form; the wait below checks it closed.
                add.Menu.MenuItems[1].PerformClick();
            });
            FetionFixture.WaitUntil(delegate() { return HistoryTests.OpenForm(typeof(Imps.Client.Mobile.Sp.AddContactBuddyFrm)) == null; }, "add-buddy form closed");

            app.OnUi(delegate() { SelectContact("乙H5"); });
            PressLeftItem("加为飞信好友");
            Form select = WaitForPhoneSelect();
            // The picker's second soft key closes it without a pick; only its closing is checked.
            app.OnUi(delegate() { select.Menu.MenuItems[1].PerformClick(); });
            FetionFixture.WaitUntil(delegate() { return HistoryTests.OpenForm(typeof(Imps.Client.Mobile.Sp.AddressList.frmPhoneSelect)) == null; }, "number picker closed");
        }

        [Fact]
        public void BackupUploadsThePhoneBookAndRestoreBringsItBack()
        {
            FetionFixture app = FetionFixture.Instance;
            // The second contact has a Business landline, so the check below shows the backup
            // carries more than mobiles.
            WriteContacts("771\t甲H9\t13911117071\t\t\t\t\t", "772\t乙H9\t13911117072\t\t\t01012345678\t\t");
            ReloadPhoneBook();
            app.OnUi(delegate() { SelectContact("甲H9"); });
            PressLeftItem("通讯录管理", "备份通讯录");
            Assert.Contains("备份到服务器", HistoryTests.AnswerMessageBox(DialogResult.Yes));
            Assert.Equal("通讯录备份成功。", HistoryTests.AnswerMessageBox(DialogResult.OK));
            // addressbooks.txt in the server's data folder holds what the backup uploaded.
            string stored = File.ReadAllText(Path.Combine(app.DataFolder, "addressbooks.txt"));
            Assert.True(stored.Contains("13911117072") && stored.Contains("01012345678"), stored);

            // Replaces the phone book with an unrelated contact, so the restore has something to
            // overwrite.
            WriteContacts("773\t丙H10\t13911117073\t\t\t\t\t");
            ReloadPhoneBook();
            // Equality, not Contains: before the restore the group must list only the replacement
            // contact.
            FetionFixture.WaitUntil(delegate() { return HistoryTests.AddressListNodeText() == "丙H10;"; }, "changed phone book listed");
            app.OnUi(delegate() { SelectContact("丙H10"); });
            PressLeftItem("通讯录管理", "恢复通讯录");
            Assert.Contains("恢复手机通讯录", HistoryTests.AnswerMessageBox(DialogResult.Yes));
            Assert.Equal("通讯录恢复成功。", HistoryTests.AnswerMessageBox(DialogResult.OK));
            // The restore replaces the phone book: a backed-up contact is back and the replacement
            // is gone, in the tree and in contacts.txt.
            FetionFixture.WaitUntil(delegate() { string text = HistoryTests.AddressListNodeText(); return text.Contains("乙H9;") && !text.Contains("丙H10;"); }, "restored contacts listed");
            string phone = HistoryTests.PhoneFile("contacts.txt");
            Assert.True(phone.Contains("01012345678") && !phone.Contains("丙H10"), phone);
        }

        #region helpers

        /// <summary>Writes the phone's contacts (id, FullName, Mobile, Home, Home2, Business, Business2, Company).</summary>
        internal static void WriteContacts(params string[] lines)
        {
            // Lines are joined with LF, with a final LF, and written without a BOM; an empty field
            // is just nothing between two tabs.
            File.WriteAllText(Path.Combine(PhoneStore.Folder, "contacts.txt"), string.Join("\n", lines) + "\n", new UTF8Encoding(false));
        }

        /// <summary>
        /// Makes the program read the phone book again the next time the group opens (as after SMS mode), then
        /// shows the contacts tab, selects the phone-book group and presses OK on it, as the user does.
        /// </summary>
        internal static void ReloadPhoneBook()
        {
            // The group node exists only once the tree is built, so the reload waits for it first.
            FetionFixture.WaitUntil(delegate() { return TreeNodesManager.GetAddressListGroupNode() != null; }, "phone-book group in the tree");
            FetionFixture.Instance.OnUi(delegate()
            {
                MainFormControlManager.TabPageContainer.SetSelectTabPage(MainFormControlManager.GetContactPage);
                TreeNodesManager._IsReInitAddressList = true;
                TreeViewEx tree = MainFormControlManager.GetContactsTreeView;
                TreeNodeEx group = TreeNodesManager.GetAddressListGroupNode();
                // Marked collapsed so the Enter below opens it, which is when the flag takes
                // effect.
                group.IsExpand = false;
                HistoryTests.SelectNode(tree, group);
                tree.TreeViewKeyDown(new KeyEventArgs(Keys.Enter));
            });
        }

        /// <summary>Moves the contacts tree's selection to the phone-book contact of that name.</summary>
        internal static void SelectContact(string name)
        {
            // Must run on the UI thread, as callers do through OnUi; the first node whose nick
            // name equals the text is taken.
            TreeNodeEx group = TreeNodesManager.GetAddressListGroupNode();
            foreach (TreeNodeEx node in group.TreeNodes)
                if (node.Contact.GetNickName == name)
                {
                    HistoryTests.SelectNode(MainFormControlManager.GetContactsTreeView, node);
                    return;
                }
            throw new Exception("no phone-book node " + name);
        }

        /// <summary>Writes the answer of the phone's next contact card (FullName, Mobile, Home, ...; or cancel).</summary>
        internal static void WriteCard(string line)
        {
            File.WriteAllText(Path.Combine(PhoneStore.Folder, "card.txt"), line + "\n", new UTF8Encoding(false));
        }

        /// <summary>Presses an item of the phone-book menu's left soft key (its popups raised first).</summary>
        internal static void PressLeftItem(params string[] path)
        {
            // The item is found and its Enabled state asserted inside OnUi after Popup has
            // refreshed it; the click itself is queued so a dialog it opens does not block the
            // test thread.
            MenuItem item = null;
            FetionFixture.Instance.OnUi(delegate()
            {
                MenuItem left = FetionFixture.MainForm.Menu.MenuItems[0];
                Popup(left);
                item = HistoryTests.Item(left, path);
                Assert.True(item.Enabled, path[path.Length - 1] + " enabled");
            });
            FetionFixture.MainForm.BeginInvoke(new MethodInvoker(delegate() { item.PerformClick(); }));
        }

        /// <summary>
        /// Polls HistoryTests.OpenForm until it gives a form of the type; the type name labels the
        /// wait.
        /// </summary>
        internal static Form WaitForForm(Type type)
        {
            Form form = null;
            FetionFixture.WaitUntil(delegate()
            {
                form = HistoryTests.OpenForm(type);
                return form != null;
            }, type.Name);
            return form;
        }

        /// <summary>Whether a control or one inside it shows that text.</summary>
        internal static bool HasText(Control control, string text)
        {
            // Depth first over the whole control tree; only an exact text match counts.
            if (control.Text == text)
                return true;
            foreach (Control c in control.Controls)
                if (HasText(c, text))
                    return true;
            return false;
        }

        internal static Form WaitForPhoneSelect()
        {
            Form select = null;
            FetionFixture.WaitUntil(delegate()
            {
                // The number picker form, polled until it is open.
                select = HistoryTests.OpenForm(typeof(Imps.Client.Mobile.Sp.AddressList.frmPhoneSelect));
                return select != null;
            }, "number picker");
            return select;
        }

        /// <summary>Whether the chatting list holds an SMS chat with that number.</summary>
        internal static bool ChatWith(string number)
        {
            // Entries that are not chat list items, or whose contact is not a ChattingSession, are
            // skipped; either the mobile or the SMS number may match.
            foreach (object o in MainFormControlManager.GetChattingList.ListControlItems)
            {
                Imps.Client.Mobile.Controls.ListControl.ChatListItem item = o as Imps.Client.Mobile.Controls.ListControl.ChatListItem;
                ChattingSession cs = item == null ? null : item.Contact as ChattingSession;
                if (cs != null && (cs._MobileNumber == number || cs._SmsNumber == number))
                    return true;
            }
            return false;
        }

        /// <summary>Raises a menu item's Popup, as opening it does.</summary>
        internal static void Popup(MenuItem item)
        {
            // OnPopup is protected, so reflection calls it to run the Popup handlers without
            // showing the menu.
            typeof(MenuItem).GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, new object[] { EventArgs.Empty });
        }

        #endregion
    }
}
