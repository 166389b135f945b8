/*
 * Covers the main menu's options: own status, system settings, own profile and portrait, the
 * services that can be closed and reopened, help, and engineer mode. Each test starts with Ready,
 * then reaches menu items by their text paths. Items that open modal forms or message boxes are
 * clicked through BeginInvoke; the test waits for the form, reads or sets its private fields by
 * reflection and presses its soft keys on the UI thread. Effects are checked in program state, the
 * config file, the server's accounts.txt, the device log and pushes to a PeerClient logged in as a
 * buddy. Most tests put the changed setting back in a finally block.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Imps.Client.Mobile.Sp;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Utility;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Sp.ChatManage;
using Xunit;

namespace Fetion.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ChangingMyStatusTellsMyBuddiesSavesItAndMovesTheCheckMark()
        {
            FetionFixture app = Ready();
            // A buddy account, which receives PRESENCE pushes about the account under test.
            using (PeerClient li = new PeerClient("13800000002", "222222"))
            {
                try
                {
                    app.OnUi(delegate() { Item("选项", "我的状态", "忙碌").PerformClick(); });
                    // The tab-joined push must hold the own URI followed by 600 after picking
                    // busy.
                    li.WaitForPush("PRESENCE", "sip:600000001@fetion.com.cn\t600");
                    Assert.Contains("StatuType=600", File.ReadAllText(ConfigureFile()));
                    // Both start opposite to the expected values, so an OnUi delegate that never
                    // ran fails the assert.
                    bool busyChecked = false, onlineChecked = true;
                    app.OnUi(delegate()
                    {
                        // Popup on the options menu is raised first so the status items update
                        // their check marks.
                        Popup(Item("选项"));
                        busyChecked = Item("选项", "我的状态", "忙碌").Checked;
                        onlineChecked = Item("选项", "我的状态", "在线").Checked;
                    });
                    Assert.True(busyChecked && !onlineChecked, "check mark on 忙碌");
                }
                finally
                {
                    // Runs even when an assert failed; the push with 400 below waits until the
                    // buddy has seen the change back.
                    app.OnUi(delegate() { Item("选项", "我的状态", "在线").PerformClick(); });
                }
                li.WaitForPush("PRESENCE", "sip:600000001@fetion.com.cn\t400");
            }
        }

        [Fact]
        public void SystemSettingsOkSavesCancelDropsAndTheSmsOptionReachesTheServer()
        {
            FetionFixture app = Ready();
            // The original values, put back in finally.
            bool sendTime = ToolsUtility._Configure.SendTime;
            bool reject = ToolsUtility._Configure.IsRejectSmsAfterOffline;
            using (PeerClient li = new PeerClient("13800000002", "222222"))
            {
                try
                {
                    ConfigureInfoForm frm = OpenSystemSettings();
                    FetionFixture.Instance.OnUi(delegate()
                    {
                        // Both boxes are flipped from their current values, so the test works from
                        // either starting state.
                        CheckBoxWithText(frm, "不接收飞信短信").Checked = !reject;
                        CheckBoxWithText(frm, StringTableText.ShowTime).Checked = !sendTime;
                        frm.Menu.MenuItems[0].PerformClick();
                    });
                    FetionFixture.WaitUntil(delegate() { return !frm.Visible; }, "settings closed");
                    Assert.Equal(!sendTime, ToolsUtility._Configure.SendTime);
                    // The config file stores SendTime as 1 or 0; starting from false, OK must have
                    // written SendTime=1.
                    Assert.Contains("SendTime=" + (sendTime ? "0" : "1"), File.ReadAllText(ConfigureFile()));
                    // accept_sms is the opposite of the new reject value, so starting from reject
                    // false (box now ticked) the server must see accept_sms=0.
                    li.WaitForPush("INFO_CHANGED", "accept_sms=" + (reject ? "1" : "0"));

                    frm = OpenSystemSettings();
                    FetionFixture.Instance.OnUi(delegate()
                    {
                        CheckBoxWithText(frm, StringTableText.ShowTime).Checked = sendTime;
                        // The second soft key is Cancel; the box change must not be applied.
                        frm.Menu.MenuItems[1].PerformClick();
                    });
                    FetionFixture.WaitUntil(delegate() { return !frm.Visible; }, "settings cancelled");
                    // Still the value OK saved above, not the one set before Cancel.
                    Assert.Equal(!sendTime, ToolsUtility._Configure.SendTime);
                }
                finally
                {
                    app.OnUi(delegate()
                    {
                        ToolsUtility._Configure.SendTime = sendTime;
                        ToolsUtility._Configure.IsRejectSmsAfterOffline = reject;
                        ToolsUtility.ioManager.SaveConfigure(ToolsUtility._Configure);
                        // SetSMSPresence takes the accept value, hence the negation of the
                        // original reject.
                        Common.GetAccountsManagerInstance().SetSMSPresence(!reject);
                    });
                }
                // E.g. an original reject of false sends accept_sms=1 again.
                li.WaitForPush("INFO_CHANGED", "accept_sms=" + (reject ? "0" : "1"));
            }
        }

        [Fact]
        public void SystemSettingsCheckBoxesAreTallEnoughToDrawTheirTexts()
        {
            Ready();
            ConfigureInfoForm frm = OpenSystemSettings();
            string tooLow = null;
            FetionFixture.Instance.OnUi(delegate()
            {
                foreach (string text in new string[] { "消息到来时声音提示", "消息到来时震动提示", "单人聊天时显示昵称", "聊天时显示发送时间", "好友上线声音提示", "不接收飞信短信", "保存消息历史" })
                {
                    CheckBox box = CheckBoxWithText(frm, text);
                    // The box must be at least as tall as TextRenderer measures its text in its
                    // own font; the last short box is reported. The form is cancelled before the
                    // assert so a failure does not leave it open.
                    if (box.Height < TextRenderer.MeasureText(text, box.Font).Height)
                        tooLow = text + ": " + box.Height + " px high";
                }
                frm.Menu.MenuItems[1].PerformClick();
            });
            FetionFixture.WaitUntil(delegate() { return !frm.Visible; }, "settings cancelled");
            Assert.Null(tooLow);
        }

        [Fact]
        public void MyProfileShowsMyDataAndConfirmSendsTheChangedMood()
        {
            FetionFixture app = Ready();
            string oldMood = AccountsManager._MyUserInfoConfig.userInfo.contact._presence;
            // The tick remainder makes the mood differ between runs, so the push wait cannot match
            // an earlier run's push.
            string newMood = "测试心情" + DateTime.Now.Ticks % 1000;
            using (PeerClient li = new PeerClient("13800000002", "222222"))
            {
                Form frm = OpenProfile();
                FetionFixture.Instance.OnUi(delegate()
                {
                    Assert.Equal("张三", Field<TextBox>(frm, "txtNickName").Text);
                    Assert.Equal("600000001", Field<Label>(frm, "label1").Text);
                    Assert.Equal(oldMood, Field<TextBox>(frm, "txtImpresa").Text);
                    Field<TextBox>(frm, "txtImpresa").Text = newMood;
                    // A different default mail is chosen here and checked on the server's record
                    // and on reopening.
                    Field<ComboBox>(frm, "cmbDefaultMail").SelectedItem = "工作邮件";
                    SoftKey(frm, "选项", "确认").PerformClick();
                });
                FetionFixture.WaitUntil(delegate() { return !frm.Visible; }, "profile closed");
                // The buddy sees the new mood as an impresa field, then the program's own copy of
                // the mood is polled until it matches.
                li.WaitForPush("INFO_CHANGED", "impresa=" + newMood);
                FetionFixture.WaitUntil(delegate() { return AccountsManager._MyUserInfoConfig.userInfo.contact._presence == newMood; }, "own mood updated");
                Assert.Contains("email=13800000001@139.com;", AccountLine("600000001"));

                // The reopened profile must show the saved values; it then puts back the old mood
                // and the other mail choice.
                frm = OpenProfile();
                FetionFixture.Instance.OnUi(delegate()
                {
                    Assert.Equal(newMood, Field<TextBox>(frm, "txtImpresa").Text);
                    Assert.Equal("工作邮件", Field<ComboBox>(frm, "cmbDefaultMail").SelectedItem);
                    Field<TextBox>(frm, "txtImpresa").Text = oldMood;
                    Field<ComboBox>(frm, "cmbDefaultMail").SelectedItem = "个人邮件";
                    SoftKey(frm, "选项", "确认").PerformClick();
                });
                FetionFixture.WaitUntil(delegate() { return !frm.Visible; }, "profile closed again");
                li.WaitForPush("INFO_CHANGED", "impresa=" + oldMood);
            }
        }

        [Fact]
        public void TheBirthdayEnteredInMyProfileIsSavedAsValid()
        {
            Ready();
            try
            {
                // Month and day are passed unpadded; both the server record and the form fields
                // come back zero-padded.
                SaveBirthday("1990", "6", "7");
                Assert.Contains("birthday=1990-06-07;", AccountLine("600000001"));
                Form frm = OpenProfile();
                FetionFixture.Instance.OnUi(delegate()
                {
                    Assert.Equal("1990/06/07", Field<TextBox>(frm, "txtYear").Text + "/" + Field<TextBox>(frm, "txtMonth").Text + "/" + Field<TextBox>(frm, "txtDay").Text);
                    // The first soft key closes the profile without saving.
                    frm.Menu.MenuItems[0].PerformClick();
                });
                FetionFixture.WaitUntil(delegate() { return !frm.Visible; }, "profile closed again");
            }
            finally
            {
                // Sets a fixed birthday afterwards so later tests see the same value.
                SaveBirthday("1985", "03", "12");
            }
        }

        [Fact]
        public void ChoosingAPortraitInMyProfileUploadsIt()
        {
            FetionFixture app = Ready();
            using (PeerClient li = new PeerClient("13800000002", "222222"))
            {
                Form profile = OpenProfile();
                MenuItem change = null;
                // Looked up on the UI thread and clicked later, since it opens a modal dialog.
                app.OnUi(delegate() { change = SoftKey(profile, "选项", "修改头像"); });
                ClickLater(change);
                UserFaceSelectNewFrom uf = (UserFaceSelectNewFrom)WaitForForm(typeof(UserFaceSelectNewFrom));
                Button browse = Field<Button>(uf, "btSelect");
                // Waits for the browse button to be enabled before selecting anything.
                FetionFixture.WaitUntil(delegate() { return browse.Enabled; }, "portraits loaded");
                string chosen = "";
                FetionFixture.Instance.OnUi(delegate()
                {
                    PortraitSelectNew ps = Field<PortraitSelectNew>(uf, "ps");
                    ps.SelectedIndex = 0;
                    // OnKeyDown is protected; a Right key from the first image moves the selection
                    // to the second, whose path must then be the dialog's chosen path.
                    typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ps, new object[] { new KeyEventArgs(Keys.Right) });
                    chosen = ((ImageItem)ps.ImageSystem[1]).ImagePath;
                    Assert.Equal(chosen, uf.SelectPortraitPath);
                    uf.Menu.MenuItems[0].PerformClick();
                });
                // The buddy gets an INFO_CHANGED push naming the own URI once the portrait is
                // sent.
                li.WaitForPush("INFO_CHANGED", "sip:600000001@");
                FetionFixture.WaitUntil(delegate() { return !uf.Visible; }, "portrait dialog closed");
                FetionFixture.Instance.OnUi(delegate()
                {
                    Assert.Equal(chosen, AccountsManager._MyUserInfoConfig.userInfo.Photo_Path);
                    SoftKey(profile, "返回").PerformClick();
                });
                FetionFixture.WaitUntil(delegate() { return !profile.Visible; }, "profile closed");
                // The server's account record now holds portrait data.
                Assert.Contains("portrait_data=", AccountLine("600000001"));
            }
        }

        [Fact]
        public void CloseFetionServiceNamesTheOpenServicesAndCancelKeepsTheAccount()
        {
            FetionFixture app = Ready();
            // Popup refreshes the services submenu before the item is looked up.
            app.OnUi(delegate() { Popup(Item("选项")); });
            ClickLater("选项", "我的服务", "关闭飞信服务");
            Form frm = WaitForForm(typeof(CloseImpsServiceFrm));
            FetionFixture.Instance.OnUi(delegate()
            {
                Assert.Equal(Imps.Client.Mobile.Utility.StringTable.StringTable.Register.ConfirmCloseServicesInfo, Field<Label>(frm, "lMsg").Text);
                // The second soft key cancels; the account record must still hold its sid
                // afterwards.
                frm.Menu.MenuItems[1].PerformClick();
            });
            FetionFixture.WaitUntil(delegate() { return !frm.Visible; }, "dialog closed");
            Assert.Contains("sid=600000001", AccountLine("600000001"));
        }

        [Fact]
        public void FriendMatchingCanBeClosedAndOpenedAgainWithItsClauseAndFee()
        {
            ServiceRoundTrip("关闭好友搜索", "开通好友搜索", "friend_matching", "好友匹配服务条款", "好友匹配服务免费");
        }

        [Fact]
        public void AddressBookServiceCanBeClosedAndOpenedAgainWithItsClauseAndFee()
        {
            ServiceRoundTrip("退订同步通讯录", "开通同步通讯录", "address_book", "通讯录备份服务条款", "通讯录备份服务免费");
        }

        /// <summary>
        /// closeText and openText are menu texts, key is the account-record field that must go to 0
        /// and back to 1, and clause and fee are texts the confirm form must show.
        /// </summary>
        private void ServiceRoundTrip(string closeText, string openText, string key, string clause, string fee)
        {
            FetionFixture app = Ready();
            try
            {
                app.OnUi(delegate() { Popup(Item("选项")); });
                ClickLater("选项", "我的服务", closeText);
                Form close = WaitForForm(typeof(CloseImpsServiceFrm));
                FetionFixture.Instance.OnUi(delegate() { close.Menu.MenuItems[0].PerformClick(); });
                // AnswerMessageBox returns the box's text, which must be the string-table success
                // message.
                Assert.Equal(Imps.Client.Mobile.Utility.StringTable.StringTable.System_Send_Service_Success_Msg, AnswerMessageBox());
                Assert.Contains(key + "=0", AccountLine("600000001"));

                app.OnUi(delegate()
                {
                    // Both show flags are set before Popup, so the open item that ClickLater looks
                    // up is in the menu.
                    AccountsManager.FriendMatchingMenuShow = true;
                    AccountsManager.AddressBookMenuShow = true;
                    Popup(Item("选项"));
                });
                ClickLater("选项", "我的服务", openText);
                Form confirm = WaitForForm(typeof(ConfirmFeeInfoFrm));
                TextBox info = Field<TextBox>(confirm, "txtInfo");
                // The text may fill in after the form opens, so it is polled; the label is built
                // before the wait, so it holds the text as it was then.
                FetionFixture.WaitUntil(delegate() { return info.Text.Contains(clause) && info.Text.Contains(fee); }, "clause and fee: " + info.Text);
                FetionFixture.Instance.OnUi(delegate() { confirm.Menu.MenuItems[0].PerformClick(); });
                Assert.Equal(Imps.Client.Mobile.Utility.StringTable.StringTable.System_Send_Service_Success_Msg, AnswerMessageBox());
                Assert.Contains(key + "=1", AccountLine("600000001"));
            }
            finally
            {
                app.OnUi(delegate()
                {
                    // If the reopen did not happen, the service is subscribed directly, with 7 for
                    // the address book and FriendMatching otherwise, and both menus are shown
                    // again.
                    if (!AccountLine("600000001").Contains(key + "=1"))
                        Common.GetAccountsManagerInstance().SubscribeService(key == "address_book" ? "7" : "FriendMatching");
                    AccountsManager.FriendMatchingMenuShow = true;
                    AccountsManager.AddressBookMenuShow = true;
                });
            }
        }

        [Fact]
        public void HelpShowsTheFeeTextOpensTheHelpPageAndTheAboutBox()
        {
            FetionFixture app = Ready();
            ClickLater("选项", "帮助", "资费说明");
            Form fee = WaitForForm(typeof(HelpFeeInfoFrm));
            TextBox text = Field<TextBox>(fee, "txtFeeInfo");
            // Polled, since the fee text may fill in after the form appears.
            FetionFixture.WaitUntil(delegate() { return text.Text.Contains("飞信客户端免费使用"); }, "fee text: " + text.Text);
            FetionFixture.Instance.OnUi(delegate() { fee.Menu.MenuItems[0].PerformClick(); });
            FetionFixture.WaitUntil(delegate() { return !fee.Visible; }, "fee closed");

            // Clicked directly: this item opens no dialog, and the device log must then record a
            // shell call naming the help page under the application path.
            app.OnUi(delegate() { Item("选项", "帮助", "操作提示").PerformClick(); });
            Assert.Contains("shell\t", DeviceLog());
            Assert.Contains(ToolsUtility.ApplicationPath2 + "Fetion-Help.htm", DeviceLog());

            ClickLater("选项", "帮助", "关于飞信");
            Form about = WaitForForm(typeof(HelpAboutFrm));
            FetionFixture.Instance.OnUi(delegate()
            {
                Assert.Contains("版本", Field<Label>(about, "lAbout").Text);
                about.Menu.MenuItems[0].PerformClick();
            });
            FetionFixture.WaitUntil(delegate() { return !about.Visible; }, "about closed");
        }

        [Fact]
        public void TypingTheEngineerCodeTogglesEngineerModeAndItsMarkerFile()
        {
            FetionFixture app = Ready();
            ClickLater("选项", "帮助", "资费说明");
            Form fee = WaitForForm(typeof(HelpFeeInfoFrm));
            TextBox text = Field<TextBox>(fee, "txtFeeInfo");
            // The marker file's path, checked while engineer mode is on and off.
            string marker = ToolsUtility.engineer_mode_FolderPath;
            try
            {
                // Typing the code into the fee text box turns engineer mode on, creates the marker
                // file and retitles the form; typing it again undoes all three.
                FetionFixture.Instance.OnUi(delegate() { TypeKeys(text, "22884466"); });
                Assert.True(ToolsUtility._AppConfig.IsEngineerMode);
                Assert.True(File.Exists(marker), marker);
                Assert.Equal("工程模式", fee.Text);
                FetionFixture.Instance.OnUi(delegate() { TypeKeys(text, "22884466"); });
                Assert.False(ToolsUtility._AppConfig.IsEngineerMode);
                Assert.False(File.Exists(marker));
                Assert.Equal("飞信", fee.Text);
            }
            finally
            {
                FetionFixture.Instance.OnUi(delegate()
                {
                    // Turns the mode off whatever happened and closes the fee form.
                    ToolsUtility._AppConfig.IsEngineerMode = false;
                    fee.Menu.MenuItems[0].PerformClick();
                });
            }
        }

        #region helpers

        private static Form OpenProfile()
        {
            ClickLater("选项", "设置", "个人资料");
            return WaitForForm(typeof(NewOwnerDetailInfo));
        }

        private static void SaveBirthday(string year, string month, string day)
        {
            Form frm = OpenProfile();
            FetionFixture.Instance.OnUi(delegate()
            {
                Field<TextBox>(frm, "txtYear").Text = year;
                Field<TextBox>(frm, "txtMonth").Text = month;
                Field<TextBox>(frm, "txtDay").Text = day;
                SoftKey(frm, "选项", "确认").PerformClick();
            });
            // Waits for the form to close and the stored date to match year-MM-DD; 1990, 6, 7 must
            // become 1990-06-07.
            FetionFixture.WaitUntil(delegate() { return !frm.Visible && AccountsManager._MyUserInfoConfig.userInfo.BirthDate == year + "-" + month.PadLeft(2, '0') + "-" + day.PadLeft(2, '0'); }, "birthday saved");
        }

        internal static T Field<T>(object owner, string name)
        {
            // Walks up the base types because GetField with NonPublic does not return private
            // fields declared on a base class.
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                    return (T)f.GetValue(owner);
            }
            throw new Exception("no field " + name);
        }

        /// <summary>A form's soft-key menu item at the path of texts.</summary>
        internal static MenuItem SoftKey(Form form, params string[] path)
        {
            Menu m = form.Menu;
            foreach (string text in path)
            {
                MenuItem found = null;
                // When several items at one level share a text, the last one wins.
                foreach (MenuItem mi in m.MenuItems)
                    if (mi.Text == text)
                        found = mi;
                if (found == null)
                    throw new Exception("no menu item " + text);
                m = found;
            }
            return (MenuItem)m;
        }

        /// <summary>Key presses (WM_CHAR) as the focused control receives them.</summary>
        internal static void TypeKeys(Control focused, string keys)
        {
            // ProcessKeyMessage is protected; each character is passed as WM_CHAR (0x0102) with
            // its code as wParam. Reading Handle creates the window handle if needed, so this must
            // run on the UI thread.
            MethodInfo process = typeof(Control).GetMethod("ProcessKeyMessage", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (char c in keys)
                process.Invoke(focused, new object[] { Message.Create(focused.Handle, 0x0102, (IntPtr)c, IntPtr.Zero) });
        }

        /// <summary>Waits for a message box, answers OK and returns its text.</summary>
        internal static string AnswerMessageBox()
        {
            Form box = null;
            FetionFixture.WaitUntil(delegate()
            {
                // Matched by type name; the last visible box found is used.
                foreach (Form f in Application.OpenForms)
                    if (f.GetType().Name == "MessageBoxForm" && f.Visible)
                        box = f;
                return box != null;
            }, "message box");
            string text = "";
            FetionFixture.Instance.OnUi(delegate()
            {
                // The text comes from the private msgbox_text field, and stays empty if there is
                // no such field. Setting DialogResult closes the modal box, letting the queued
                // click that opened it return.
                FieldInfo field = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                    text = (string)field.GetValue(box);
                box.DialogResult = DialogResult.OK;
            });
            return text;
        }

        /// <summary>The server's stored account record of a sid.</summary>
        internal static string AccountLine(string sid)
        {
            // Fields end in semicolons, so sid=600000001; cannot match a longer sid with the same
            // start; an empty string means no record.
            foreach (string line in File.ReadAllLines(Path.Combine(FetionFixture.Instance.DataFolder, "accounts.txt")))
                if (line.Contains("sid=" + sid + ";"))
                    return line;
            return "";
        }

        internal static string DeviceLog()
        {
            string path = Path.Combine(Path.Combine(FetionFixture.Instance.DataFolder, "phone"), "device.log");
            // An empty string when the log has not been written yet.
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        private class StringTableText
        {
            public const string ShowTime = Imps.Client.Mobile.Utility.StringTable.StringTable.Configuration.ShowMessageTime;
        }

        private static ConfigureInfoForm OpenSystemSettings()
        {
            ClickLater("选项", "设置", "系统设置");
            return (ConfigureInfoForm)WaitForForm(typeof(ConfigureInfoForm));
        }

        /// <summary>Logged in and the main form's soft-key menu in place (call off the UI thread).</summary>
        internal static FetionFixture Ready()
        {
            FetionFixture app = FetionFixture.Instance;
            app.OnUi(delegate()
            {
                // Switches tabs only when the contacts tab is not already selected.
                if (MainFormControlManager.TabPageContainer.SelectedTabPage != MainFormControlManager.GetContactPage)
                    MainFormControlManager.TabPageContainer.SetSelectTabPage(MainFormControlManager.GetContactPage);
            });
            // The options menu with its status item shows the contacts menu is in place.
            FetionFixture.WaitUntil(delegate() { return HasItem(FetionFixture.MainForm.Menu, "选项", "我的状态"); }, "contacts menu");
            return app;
        }

        /// <summary>
        /// Unlike Item, gives false instead of throwing, so it can be polled while the menu is
        /// still being built.
        /// </summary>
        private static bool HasItem(Menu m, params string[] path)
        {
            foreach (string text in path)
            {
                if (m == null)
                    return false;
                MenuItem found = null;
                foreach (MenuItem mi in m.MenuItems)
                    if (mi.Text == text)
                        found = mi;
                m = found;
            }
            return m != null;
        }

        /// <summary>Presses a menu item later (it opens a modal dialog); the item is looked up now.</summary>
        internal static void ClickLater(MenuItem item)
        {
            // Queued on the main form's message loop, so the modal dialog runs there while the
            // test thread goes on to wait for it.
            FetionFixture.MainForm.BeginInvoke(new MethodInvoker(delegate() { item.PerformClick(); }));
        }

        /// <summary>Presses the main form's menu item at the path later.</summary>
        internal static void ClickLater(params string[] path)
        {
            MenuItem item = null;
            FetionFixture.Instance.OnUi(delegate() { item = Item(path); });
            ClickLater(item);
        }

        /// <summary>The main form's soft-key menu item at the path of texts.</summary>
        internal static MenuItem Item(params string[] path)
        {
            Menu m = FetionFixture.MainForm.Menu;
            foreach (string text in path)
            {
                MenuItem found = null;
                foreach (MenuItem mi in m.MenuItems)
                    if (mi.Text == text)
                        found = mi;
                // The exception names the missing text and the menu it was sought in.
                if (found == null)
                    throw new Exception("no menu item " + text + " in " + m);
                m = found;
            }
            return (MenuItem)m;
        }

        internal static void Popup(MenuItem item)
        {
            typeof(MenuItem).GetMethod("OnPopup", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(item, new object[] { EventArgs.Empty });
        }

        /// <summary>Waits until a shown form of the type is open and returns it.</summary>
        internal static Form WaitForForm(Type type)
        {
            Form found = null;
            FetionFixture.WaitUntil(delegate()
            {
                foreach (Form f in Application.OpenForms)
                    if (f.GetType() == type && f.Visible && f.IsHandleCreated)
                        found = f;
                return found != null;
            }, type.Name + " shown");
            return found;
        }

        internal static CheckBox CheckBoxWithText(Control parent, string text)
        {
            // Depth first; the first match in control order is returned, or null when none
            // matches.
            foreach (Control c in parent.Controls)
            {
                if (c is CheckBox && c.Text == text)
                    return (CheckBox)c;
                CheckBox inner = CheckBoxWithText(c, text);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        private static string ConfigureFile()
        {
            // The flags cover static and instance, public and non-public, so the property is found
            // however it is declared; for a static property the ioManager argument is ignored.
            return (string)typeof(IOManager).GetProperty("ConfigureFile", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(ToolsUtility.ioManager, null);
        }

        #endregion
    }
}
