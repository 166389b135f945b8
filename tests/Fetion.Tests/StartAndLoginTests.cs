/*
 * Tests drive the running program's main window through a shared fixture, checking start-up, the
 * login tabs, SMS mode, logging in again from the offline menu and the exit confirmation. Clicks
 * that open a modal box are posted with Start, so the test thread stays free to answer the box
 * with AnswerMessageBox. Wait polls a condition and also stops when a posted action threw, which
 * Start records in the shared _started field. A test therefore calls Start first and then Wait or
 * AnswerMessageBox for what the click should produce.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Api;
using Imps.Client.Mobile.Sp;
using Imps.Client.Mobile.Sp.Login;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Xunit;
using TabPage = TabControlEx.TabPage;

namespace Fetion.Tests
{
    /// <summary>
    /// Start, login, failed login, login from the offline menu, log out and exit, SMS mode.
    /// Logging out and exiting ends the process (PInvokeLib.ExitApplication): checked by hand in the real program;
    /// here only the parts that keep it running.
    /// </summary>
    public class StartAndLoginTests
    {
        /// <summary>
        /// Account address the peer client expects in presence pushes, followed by a tab and a
        /// value.
        /// </summary>
        private const string ZhangSan = "sip:600000001@fetion.com.cn";
        /// <summary>
        /// Exception thrown by the last action posted with Start; Start resets it, and Wait checks
        /// it so a failure on the UI thread ends the wait at once instead of running out the
        /// timeout.
        /// </summary>
        private static Exception _started;

        /// <summary>The start read the configuration, cleaned the logs and the temp graphics and showed the main window.</summary>
        [Fact]
        public void StartShowsTheMainWindowWithFreshLogs()
        {
            FetionFixture app = MainWindowTests.Ready();
            string log = File.ReadAllText(Path.Combine(ToolsUtility.ApplicationPath, "Imps_Log.txt"));
            // Only the first 200 characters are searched (Math.Min covers a shorter log), so the
            // start line has to sit at the top of the log.
            Assert.Contains("Start Fetion Wm V3.0", log.Substring(0, Math.Min(200, log.Length)));
            Assert.True(Directory.Exists(fg.GdiHelper.GetMyDocumentFetionPath() + "Temp\\"), "temp graphics folder");
            // The assertions run through OnUi because Windows Forms controls belong to the thread
            // that made them.
            app.OnUi(delegate()
            {
                Assert.Equal(StringTable.Windows_MainfForm_Title, FetionFixture.MainForm.Text);
                Assert.True(FetionFixture.MainForm.Visible);
                Assert.True(MainFormControlManager.GetContactPage.Controls.Contains(MainFormControlManager.GetContactsTreeView));
            });

            // A start whose documents folder can't be made ends in the start's own log line, not in a crash.
            string folder = Path.Combine(Path.GetTempPath(), "FetionNoDocuments-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string exe = Path.Combine(folder, "Fetion.exe");
            string home = Path.Combine(folder, "home");
            File.Copy(typeof(FetionDllProgram).Assembly.Location, exe);
            // HOME is set to this plain file rather than a folder, so no folder can be made
            // beneath it.
            File.WriteAllText(home, "a file where the home folder should be");
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\"");
            // UseShellExecute must be false for EnvironmentVariables to reach the child process;
            // the copy runs under mono as its own process, apart from the fixture's program.
            start.UseShellExecute = false;
            start.EnvironmentVariables["HOME"] = home;
            using (Process fetion = Process.Start(start))
            {
                Assert.True(fetion.WaitForExit(30000), "the start ended");
                // An exit code of 0, together with the log line checked next, shows the start
                // failed through its own handling within the 30 second limit.
                Assert.Equal(0, fetion.ExitCode);
            }
            // The copy writes its log beside its own executable, in the temporary folder.
            Assert.Contains("Application.Run.IOException", File.ReadAllText(Path.Combine(folder, "Imps_Log.txt")));
            Directory.Delete(folder, true);
        }

        /// <summary>A custom background (CustomBg.png, set at the start) is drawn behind the contacts tree.</summary>
        [Fact]
        public void TheCustomBackgroundIsDrawnBehindTheContactsTree()
        {
            FetionFixture app = MainWindowTests.Ready();
            string file = Path.Combine(Path.GetTempPath(), "CustomBg-" + Guid.NewGuid().ToString("N") + ".png");
            // A solid colour means whichever pixel the background shows is red.
            using (Bitmap red = new Bitmap(1200, 1200))
            {
                using (Graphics g = Graphics.FromImage(red))
                    g.Clear(Color.Red);
                red.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            }
            try
            {
                app.OnUi(delegate()
                {
                    fg.GdiGraphics.SetBackGroundImage(file);
                    Control tree = MainFormControlManager.GetContactsTreeView;
                    using (Bitmap shot = new Bitmap(tree.Width, tree.Height))
                    {
                        tree.DrawToBitmap(shot, new Rectangle(0, 0, tree.Width, tree.Height));
                        // One pixel is sampled, at the middle column two rows above the bottom
                        // edge, and it must be red.
                        Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(tree.Width / 2, tree.Height - 2).ToArgb());
                    }
                });
            }
            finally
            {
                // Restored in finally so later tests on the shared fixture get the default
                // background even when the assertion fails.
                app.OnUi(delegate() { fg.GdiGraphics.SetDefaultBackGroundImage(); });
                File.Delete(file);
            }
        }

        /// <summary>After the login at start the Groups and News tabs follow the Contacts tab, the header shows me online; the login told the server the program's own version.</summary>
        [Fact]
        public void LoginAtStartAddsTheTabsAndShowsMeOnline()
        {
            FetionFixture app = MainWindowTests.Ready();
            app.OnUi(delegate()
            {
                TabControlEx.TabControl tabs = MainFormControlManager.TabPageContainer;
                // Positions are taken relative to Contacts, so the test doesn't depend on which
                // tabs come before it.
                int contacts = tabs.TabPages.IndexOf(MainFormControlManager.GetContactPage);
                Assert.True(contacts >= 0);
                Assert.Equal(contacts + 1, tabs.TabPages.IndexOf(MainFormControlManager.GetGroupTabPage));
                Assert.Equal(contacts + 2, tabs.TabPages.IndexOf(MainFormControlManager.GetNewsInfoTabPage));
                Assert.Equal("张三", TabControlEx.TabControl.GetTipString(MainFormControlManager.GetContactPage));
                Assert.True(MainFormControlManager.GetContactPage.contact.IsOnline);
            });
            // The device log in the phone store folder must hold a tab-separated sms/listen entry.
            Assert.Contains("sms\tlisten", File.ReadAllText(Path.Combine(PhoneStore.Folder, "device.log")));
            Assert.Contains("client_version=3.0.0.0;", SettingsTests.AccountLine("600000001"));
        }

        /// <summary>
        /// SMS mode logs out and leaves the Contacts tab with the offline menu; a failed login from the
        /// offline menu keeps SMS mode (CheckLoginStatus after an SMS login); a good one brings the tabs back.
        /// </summary>
        [Fact]
        public void SmsModeThenFailedAndGoodLoginFromTheOfflineMenu()
        {
            FetionFixture app = MainWindowTests.Ready();
            // A second account that receives presence pushes; it is disposed when the test ends.
            using (PeerClient lisi = new PeerClient("13800000002", "222222"))
            {
                MainWindowTests.ShowContactsTab();
                try
                {
                    // Posted with Start, not OnUi, because the click opens a modal message box
                    // that blocks the UI call until answered.
                    Start(delegate() { FindItem(FetionFixture.MainForm.Menu, StringTable.MainForm.miLogoutSms).PerformClick(); });
                    Assert.Contains("短信模式", AnswerMessageBox(DialogResult.OK));
                    Wait(delegate() { return IsInSmsMode(); }, "SMS mode with the offline menu");
                    // The push for ZhangSan must end in 0 after SMS mode; after the good login
                    // below it must end in 400.
                    lisi.WaitForPush("PRESENCE", ZhangSan + "\t0");
                    app.OnUi(delegate()
                    {
                        Assert.Equal("张三(短信)", TabControlEx.TabControl.GetTipString(MainFormControlManager.GetContactPage));
                        Assert.Equal(-1, MainFormControlManager.TabPageContainer.TabPages.IndexOf(MainFormControlManager.GetGroupTabPage));
                        Assert.Equal(-1, MainFormControlManager.TabPageContainer.TabPages.IndexOf(MainFormControlManager.GetNewsInfoTabPage));
                    });

                    NewLoginfrm login = OpenLoginFromOfflineMenu();
                    FetionFixture.OnUi(login, delegate()
                    {
                        // Controls[3] is the field whose text the remembered password later
                        // reappears in; a wrong value here must give an error box.
                        login.Controls[3].Text = "999999";
                        login.Menu.MenuItems[0].PerformClick();
                    });
                    Assert.Equal("密码错误", AnswerMessageBox(DialogResult.OK));
                    // This submenu item closes the dialog without logging in; the Wait then needs
                    // the dialog gone and SMS mode kept.
                    FetionFixture.OnUi(login, delegate() { login.Menu.MenuItems[1].MenuItems[1].PerformClick(); });
                    Wait(delegate() { return ShowFormManager.CheckUpShowedForm(NewLoginfrm.GetKeyToString()) == null && IsInSmsMode(); }, "back in SMS mode");
                }
                finally
                {
                    // Runs even when the steps above fail, so later tests start online: an open
                    // login dialog is reused, otherwise one is opened from the offline menu.
                    if (Common._loginStatu != LoginModel.Online)
                    {
                        NewLoginfrm login = ShowFormManager.CheckUpShowedForm(NewLoginfrm.GetKeyToString()) as NewLoginfrm;
                        if (login == null)
                            login = OpenLoginFromOfflineMenu();
                        FetionFixture.OnUi(login, delegate()
                        {
                            login.Controls[3].Text = "111111";
                            ((CheckBox)login.Controls[4]).Checked = true;
                            login.Menu.MenuItems[0].PerformClick();
                        });
                    }
                    // Online status alone isn't enough: connecting must have finished and the News
                    // tab must be back.
                    Wait(delegate()
                    {
                        return Common._loginStatu == LoginModel.Online && !MainFormControlManager.IsConnecting
                            && MainFormControlManager.TabPageContainer.TabPages.Contains(MainFormControlManager.GetNewsInfoTabPage);
                    }, "online again");
                }
                // The remembered password is filled in again, but the file doesn't show it.
                Assert.DoesNotContain("111111", File.ReadAllText(fg.GdiHelper.GetMyDocumentFetionPath() + "LastLogin.txt"));
                app.OnUi(delegate()
                {
                    // A fresh dialog fills in the remembered password; it is disposed right after
                    // the read.
                    using (NewLoginfrm again = new NewLoginfrm())
                        Assert.Equal("111111", again.Controls[3].Text);
                });
                lisi.WaitForPush("PRESENCE", ZhangSan + "\t400");
                app.OnUi(delegate()
                {
                    Assert.Equal("张三", TabControlEx.TabControl.GetTipString(MainFormControlManager.GetContactPage));
                    Assert.Same(MainFormControlManager.GetContactPage, MainFormControlManager.TabPageContainer.SelectedTabPage);
                    // Back online, the Contacts tab is selected and its own menu replaces the
                    // offline menu.
                    Assert.Same(MainFormControlManager.GetContactsMainMenu, FetionFixture.MainForm.Menu);
                });
            }
        }

        /// <summary>Log out and exit up to the confirmation: "exit" asks first; cancel keeps the program running and online.</summary>
        [Fact]
        public void ExitAsksFirstAndCancelKeepsMeOnline()
        {
            FetionFixture app = MainWindowTests.Ready();
            MainWindowTests.ShowContactsTab();
            // Posted with Start because the logout item opens a modal confirmation.
            Start(delegate() { FindItem(FetionFixture.MainForm.Menu, StringTable.MainForm.miLogout).PerformClick(); });
            Assert.Equal(StringTable.CommonClass.Logout_Sms_Confirm_Text, AnswerMessageBox(DialogResult.Cancel));
            // Cancelling only sets the result; the state is read once the box has closed.
            Wait(delegate() { return !MessageBoxShown(); }, "confirmation closed");
            app.OnUi(delegate()
            {
                Assert.True(FetionFixture.MainForm.Visible);
                Assert.Equal(LoginModel.Online, Common._loginStatu);
            });
        }

        private static bool MessageBoxShown()
        {
            // Forms are matched by type name, so any visible form named MessageBoxForm counts.
            foreach (Form f in Application.OpenForms)
                if (f.GetType().Name == "MessageBoxForm" && f.Visible)
                    return true;
            return false;
        }

        private static bool IsInSmsMode()
        {
            // All three must hold together: SMS status, the offline menu on the main form and the
            // Contacts tab selected.
            return Common._loginStatu == LoginModel.SmsModle
                && FetionFixture.MainForm.Menu == MainFormControlManager.GetOfflineMainMenu
                && MainFormControlManager.TabPageContainer.SelectedTabPage == MainFormControlManager.GetContactPage;
        }

        /// <summary>Presses the offline menu's left key (login) and waits for the login dialog.</summary>
        private static NewLoginfrm OpenLoginFromOfflineMenu()
        {
            // The first item of the offline menu is its left key, which opens the login dialog.
            Start(delegate() { FetionFixture.MainForm.Menu.MenuItems[0].PerformClick(); });
            NewLoginfrm login = null;
            Wait(delegate()
            {
                // Each poll looks the dialog up again, so the one returned is the last found, and
                // it must be visible.
                login = ShowFormManager.CheckUpShowedForm(NewLoginfrm.GetKeyToString()) as NewLoginfrm;
                return login != null && login.Visible;
            }, "login dialog");
            return login;
        }

        private static void Start(MethodInvoker action)
        {
            _started = null;
            // BeginInvoke returns at once; an exception from the action is caught on the UI thread
            // and left in _started for Wait.
            FetionFixture.MainForm.BeginInvoke(new MethodInvoker(delegate()
            {
                try { action(); }
                catch (Exception ex) { _started = ex; }
            }));
        }

        private static void Wait(FetionFixture.Condition condition, string what)
        {
            // The wait ends as soon as either the condition holds or a posted action has thrown.
            FetionFixture.WaitUntil(delegate() { return _started != null || condition(); }, what);
            if (_started != null)
                throw new Exception(what + ": " + _started);
        }

        private static MenuItem FindItem(Menu menu, string text)
        {
            // Depth-first over the items and their submenus: the first exact text match wins, and
            // null means no item has that text.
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

        private static string AnswerMessageBox(DialogResult answer)
        {
            Form box = null;
            Wait(delegate()
            {
                // When more than one box is visible, the last one in OpenForms is answered.
                foreach (Form f in Application.OpenForms)
                    if (f.GetType().Name == "MessageBoxForm" && f.Visible)
                        box = f;
                return box != null;
            }, "message box");
            string text = "";
            FetionFixture.OnUi(box, delegate()
            {
                // The box's text is read from the private field msgbox_text; if that field is
                // missing the empty string is returned and the text checks in the tests fail.
                FieldInfo field = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                    text = (string)field.GetValue(box);
                // Setting DialogResult on a modal form closes it, which lets the posted action
                // that showed it carry on.
                box.DialogResult = answer;
            });
            return text;
        }
    }
}
