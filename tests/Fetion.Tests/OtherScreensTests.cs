/*
 * Opens forms built directly here, showing each one as a dialog registered with ShowFormManager.
 * Each test then drives the form through its menu items, soft keys and keys, and closes it again.
 * ShowModal posts creation and ShowDialog to the main form's thread and returns once the form is
 * visible, while the modal loop keeps running there. Field lookups, soft keys, posted clicks and
 * waits for new forms come from SettingsTests' helpers. Each test closes what it opened and waits
 * for it to hide or end, so the next test starts with only the main window.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Imps.Client.Mobile.Sp;
using Imps.Client.Mobile.Sp.Help;
using Imps.Client.Mobile.Sp.Refactoring;
using Xunit;

namespace Fetion.Tests
{
    /// <summary>
    /// Screens of other versions that nothing in the program opens, opened here the way their own code
    /// expects.
    /// </summary>
    public class OtherScreensTests
    {
        [Fact]
        public void HelpTopicsShowTheChosenTopicAndTheServersFeeNote()
        {
            FetionFixture app = SettingsTests.Ready();
            HelpListForm list = (HelpListForm)ShowModal(delegate() { return new HelpListForm(); });
            // The static feeDeclareInfo field is read by reflection and is non-empty once the
            // server's fee note has arrived. The second topic opened below is expected to contain
            // that note.
            FetionFixture.WaitUntil(delegate() { return ((string)typeof(HelpListForm).GetField("feeDeclareInfo", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Length > 0; }, "fee note from the server");
            Control box = SettingsTests.Field<Control>(list, "helpList");

            // Keys go straight to the list control's OnKeyDown. One Down selects the topic whose
            // text is asserted below.
            app.OnUi(delegate() { Key(box, Keys.Down); });
            SettingsTests.ClickLater(SettingsTests.SoftKey(list, "查看"));
            // Clicking 查看 opens the detail form, which the test waits for by its type.
            HelpDetialForm detail = (HelpDetialForm)SettingsTests.WaitForForm(typeof(HelpDetialForm));
            app.OnUi(delegate()
            {
                Assert.StartsWith("1、在好友列表界面", SettingsTests.Field<Control>(detail, "helpContextListDetail").Text);
                SettingsTests.SoftKey(detail, "返回").PerformClick();
            });
            FetionFixture.WaitUntil(delegate() { return !detail.Visible; }, "topic closed");

            // Twenty-five Downs are sent to reach the topic that carries the fee note.
            app.OnUi(delegate() { for (int i = 0; i < 25; i++) Key(box, Keys.Down); });
            SettingsTests.ClickLater(SettingsTests.SoftKey(list, "查看"));
            detail = (HelpDetialForm)SettingsTests.WaitForForm(typeof(HelpDetialForm));
            app.OnUi(delegate()
            {
                Assert.Contains("飞信客户端免费使用", SettingsTests.Field<Control>(detail, "helpContextListDetail").Text);
                SettingsTests.SoftKey(detail, "返回").PerformClick();
                SettingsTests.SoftKey(list, "返回").PerformClick();
            });
            FetionFixture.WaitUntil(delegate() { return !list.Visible; }, "help closed");
        }

        [Fact]
        public void ExactGroupSearchShowsTheGroupOfTheNumber()
        {
            FetionFixture app = SettingsTests.Ready();
            GroupSearchingExactitude popup = (GroupSearchingExactitude)ShowModal(delegate() { return new GroupSearchingExactitude(); });
            // The group number is typed into the search box. Menu item 0 runs the search and opens
            // the results form.
            app.OnUi(delegate() { SettingsTests.Field<Control>(popup, "txtSearchByIDKey").Text = "700000001"; });
            SettingsTests.ClickLater(popup.Menu.MenuItems[0]);
            FormGroupSearchResult result = (FormGroupSearchResult)SettingsTests.WaitForForm(typeof(FormGroupSearchResult));
            ListView found = SettingsTests.Field<ListView>(result, "lvSearchResult");
            // Exactly one row must come back, with the group name in sub-item 1.
            FetionFixture.WaitUntil(delegate() { return found.Items.Count == 1 && found.Items[0].SubItems[1].Text == "飞信测试群"; }, "the group in the results");
            app.OnUi(delegate()
            {
                // Setting DialogResult on a modal form closes it.
                result.DialogResult = DialogResult.OK;
            });
            FetionFixture.WaitUntil(delegate() { return !result.Visible; }, "results closed");
            // Menu item 1 closes the search popup.
            app.OnUi(delegate() { popup.Menu.MenuItems[1].PerformClick(); });
            FetionFixture.WaitUntil(delegate() { return !popup.Visible; }, "search closed");
        }

        [Fact]
        public void SettingsPageOpensTheSystemSettings()
        {
            FetionFixture app = SettingsTests.Ready();
            SettingMainFrm page = (SettingMainFrm)ShowModal(delegate() { return new SettingMainFrm(); });
            Control system = SettingsTests.Field<Control>(page, "btnSystemSet");
            app.OnUi(delegate()
            {
                // Both buttons must be enabled while logged in before the system button is
                // clicked.
                Assert.True(SettingsTests.Field<Control>(page, "btnOwnerSet").Enabled, "profile button on while online");
                Assert.True(system.Enabled, "system button on");
            });
            // The button's protected OnClick is invoked by reflection inside BeginInvoke, so the
            // modal settings form it opens runs on the UI thread and the test can go on to wait
            // for it.
            FetionFixture.MainForm.BeginInvoke(new MethodInvoker(delegate() { typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(system, new object[] { EventArgs.Empty }); }));
            Form settings = SettingsTests.WaitForForm(typeof(ConfigureInfoForm));
            // Menu item 1 closes the system settings, and item 0 closes the settings page.
            app.OnUi(delegate() { settings.Menu.MenuItems[1].PerformClick(); });
            FetionFixture.WaitUntil(delegate() { return !settings.Visible; }, "system settings closed");
            app.OnUi(delegate() { page.Menu.MenuItems[0].PerformClick(); });
            FetionFixture.WaitUntil(delegate() { return !page.Visible; }, "settings page closed");
        }


        [Fact]
        public void PagedHistoryShowsTenMessagesAPageAndDeletesTheHistory()
        {
            FetionFixture app = SettingsTests.Ready();
            // The history for this sid is deleted first, so leftovers from an earlier run cannot
            // change the counts.
            string sid = "600006001";
            Imps.Client.UI.Utility.History.HistoryManager history = Imps.Client.UI.Utility.History.HistoryManager.GetHistoryManagerInstance();
            System.Collections.ArrayList messages = new System.Collections.ArrayList();
            // Message i is stamped i-20 minutes from now, so i=1 is 19 minutes old and i=12 is 8
            // minutes old, the newest.
            for (int i = 1; i <= 12; i++)
            {
                Imps.Client.Mobile.Utility.MessageItemBase m = new Imps.Client.Mobile.Utility.MessageItemBase();
                m._FromNickName = "赵六";
                m._MessageContent = "第" + i + "条";
                m._Uri = "sip:" + sid + "@fetion.com.cn";
                m._Time = DateTime.Now.AddMinutes(i - 20);
                messages.Add(m);
            }
            history.DeleteHistoryTargetSid(sid);
            history.WriteHistoryMessageInfos(messages, sid, 0, Imps.Client.UI.Utility.History.SaveMessageType.FetionMessage);

            HistoryFrm frm = (HistoryFrm)ShowModal(delegate() { return new HistoryFrm(sid); });
            // _items of the private historyPanel is the live list the form shows, so it is read
            // again after each step.
            System.Collections.ArrayList shown = SettingsTests.Field<System.Collections.ArrayList>(SettingsTests.Field<object>(frm, "historyPanel"), "_items");
            string texts = "";
            app.OnUi(delegate() { texts = Texts(shown); });
            // The first page holds the ten newest messages, so 第12条 is shown and 第2条 is not.
            Assert.Equal(10, shown.Count);
            Assert.Contains("第12条", texts);
            Assert.DoesNotContain("第2条;", texts);
            // Next page adds the older messages to the shown list, so it grows to all 12 and 第1条
            // appears.
            app.OnUi(delegate()
            {
                SettingsTests.SoftKey(frm, "操作", "下一页").PerformClick();
                texts = Texts(shown);
            });
            Assert.Equal(12, shown.Count);
            Assert.Contains("第1条;", texts);
            app.OnUi(delegate()
            {
                SettingsTests.SoftKey(frm, "操作", "删除消息历史").PerformClick();
                // Deleting the history must remove the sid's history file at once, which is
                // checked before the form closes.
                Assert.False(history.ValidateIsHaveMessagesHistoryFile(sid));
                SettingsTests.SoftKey(frm, "返回").PerformClick();
            });
            FetionFixture.WaitUntil(delegate() { return !frm.Visible; }, "history closed");
        }

        [Fact]
        public void RecordingPopupRecordsWithProgressAndSendEndsIt()
        {
            FetionFixture app = SettingsTests.Ready();
            FormPopupRecording popup = null;
            DialogResult result = DialogResult.None;
            // The popup is built on the UI thread, and ShowDialog is posted so the test can poll
            // while recording runs. The result comes back through the captured local.
            app.OnUi(delegate() { popup = new FormPopupRecording(); });
            FetionFixture.MainForm.BeginInvoke(new MethodInvoker(delegate() { result = popup.ShowDialog(); }));
            // Progress above zero shows that recording has started.
            FetionFixture.WaitUntil(delegate() { return popup.Visible && popup.ProgressBarInc.Value > 0; }, "recording progress");
            string label = "";
            app.OnUi(delegate()
            {
                // The label is read on the UI thread before menu item 0 ends the recording.
                label = popup.Label2.Text;
                popup.Menu.MenuItems[0].PerformClick();
            });
            Assert.StartsWith("您可以录音15秒", label);
            FetionFixture.WaitUntil(delegate() { return result != DialogResult.None; }, "popup closed");
            // Ending the recording through menu item 0 returns OK and leaves the recorded file
            // behind, which must be larger than 44 bytes.
            Assert.Equal(DialogResult.OK, result);
            Assert.True(File.Exists(popup.m_filename) && new FileInfo(popup.m_filename).Length > 44, popup.m_filename);
            app.OnUi(delegate() { popup.Dispose(); });
        }

        [Fact]
        public void RecentMessagesListTheSentTextAndReturnTheChosenOne()
        {
            FetionFixture app = SettingsTests.Ready();
            // The tick-based suffix makes the text unlikely to match an entry already in the
            // shared recent-message list.
            string text = "最近发过的话" + DateTime.Now.Ticks % 1000;
            // The shared list is captured so the finally can remove the added text under its
            // SyncRoot lock.
            System.Collections.ArrayList sent = Imps.Client.IMCore.AccountsManager._fastInputMessage.LastMsgList;
            LastMessageFrm frm = null;
            DialogResult result = DialogResult.None;
            try
            {
                app.OnUi(delegate()
                {
                    // LastMessage adds the text to the recent list before the form is built, so
                    // the form can show it.
                    FastInputManager.LastMessage(text);
                    frm = new LastMessageFrm();
                });
                FetionFixture.MainForm.BeginInvoke(new MethodInvoker(delegate() { result = frm.ShowDialog(); }));
                FetionFixture.WaitUntil(delegate() { return frm.Visible; }, "recent messages shown");
                Imps.Client.Mobile.Controls.LastWordsListBox list = SettingsTests.Field<Imps.Client.Mobile.Controls.LastWordsListBox>(frm, "lastWordsListBox1");
                app.OnUi(delegate()
                {
                    // Down is pressed at most 30 times until the new text is selected.
                    for (int i = 0; i < 30 && list.SelectedText != text; i++)
                        Key(list, Keys.Down);
                    Assert.Equal(text, list.SelectedText);
                    frm.Menu.MenuItems[0].PerformClick();
                });
                FetionFixture.WaitUntil(delegate() { return result != DialogResult.None; }, "recent messages closed");
                Assert.Equal(DialogResult.OK, result);
                // After OK, the chosen text is returned in m_sSelectedText.
                Assert.Equal(text, frm.m_sSelectedText);
            }
            finally
            {
                app.OnUi(delegate()
                {
                    lock (sent.SyncRoot) { sent.Remove(text); }
                    if (frm != null) frm.Dispose();
                });
            }
        }

        #region helpers

        private static string Texts(System.Collections.ArrayList items)
        {
            string s = "";
            foreach (Imps.Client.Mobile.Controls.OutputPanel.MessageItems item in items)
                s += item.Text + ";";
            return s;
        }

        private delegate Form Maker();

        /// <summary>Makes a form and shows it as a dialog registered with ShowFormManager, as the program opens its dialogs.</summary>
        private static Form ShowModal(Maker make)
        {
            // An exception from the maker is stored on the UI thread and rethrown here, so a
            // failing constructor fails the test at once instead of timing out.
            Form form = null;
            Exception error = null;
            FetionFixture.MainForm.BeginInvoke(new MethodInvoker(delegate()
            {
                try
                {
                    form = make();
                }
                catch (Exception ex)
                {
                    error = ex;
                    return;
                }
                ShowFormManager.AddShowedForm(form);
                // ShowDialog blocks this posted call until the form closes. Only then is the form
                // taken off ShowFormManager's stack and disposed, so tests only need to close it.
                form.ShowDialog();
                ShowFormManager.CloseShowedForm(form);
                form.Dispose();
            }));
            FetionFixture.WaitUntil(delegate() { return error != null || (form != null && form.Visible); }, "form shown");
            if (error != null)
                throw new Exception("making the form: " + error.Message, error);
            return form;
        }

        private static void Key(Control control, Keys key)
        {
            // This calls the protected Control.OnKeyDown on the control directly, not through the
            // form's key routing.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { new KeyEventArgs(key) });
        }

        #endregion
    }
}
