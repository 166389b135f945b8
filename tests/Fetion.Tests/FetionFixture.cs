/*
 * Builds one running copy of the program that all tests share. The constructor copies the server
 * data into a fresh temp folder and picks a free loopback port. It then starts FetionServer on a
 * background thread, clears the test account's files left by earlier runs and writes
 * Fetion.config. Finally it starts the UI on an STA thread and drives the login dialog until the
 * main window has loaded. OnUi and WaitUntil pass work to the program's UI thread once MainForm
 * has a handle; before that, WaitUntil checks its condition on the calling thread.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Imps.Client.Mobile.Sp;
using Imps.Client.Mobile.Sp.Login;
using Imps.Client.Mobile.Sp.Refactoring;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fetion.Tests
{
    /// <summary>
    /// Starts the server stand-in on a free port of 127.0.0.1 with a copy of its data, points Fetion.config at it
    /// (and the phone stand-in at a fresh folder),
    /// then starts the program as Program.Main does (FetionDllProgram.FetionUIMain on its own UI thread) and logs in
    /// through the login dialog as 13800000001. One program per test run: its managers are static.
    /// </summary>
    public class FetionFixture
    {
        private static FetionFixture _instance;
        private static readonly object _lock = new object();

        /// <summary>
        /// The fixture is created on first access under _lock, so only one is ever built. Its
        /// constructor waits for the login while holding the lock, so other first callers block
        /// until the login is done.
        /// </summary>
        public static FetionFixture Instance
        {
            get
            {
                lock (_lock)
                {
                    if (_instance == null)
                        _instance = new FetionFixture();
                }
                return _instance;
            }
        }

        public int Port;
        public string DataFolder;
        private Thread _uiThread;
        /// <summary>
        /// Static and set only once the UI thread has started; WaitUntil reads it to decide whether
        /// to run conditions through MainForm.
        /// </summary>
        private static bool _uiStarted;

        private FetionFixture()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "fetion-test-" + Guid.NewGuid().ToString("N"));
            CopyFolder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "serverdata"), DataFolder);
            // Binding to port 0 lets the OS pick a free port. The probe stops at once so the
            // server can bind that number.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Thread server = new Thread(delegate()
            {
                // An exception from the server is caught and written to fetion-server-error.txt in
                // the temp folder so it does not escape the thread; the wait below then times out.
                try { FetionServer.Program.Main(new string[] { Port.ToString(), DataFolder }); }
                catch (Exception ex) { File.WriteAllText(Path.Combine(Path.GetTempPath(), "fetion-server-error.txt"), ex.ToString()); }
            });
            server.IsBackground = true;
            server.Start();
            WaitUntil(delegate() { return CanConnect(); }, "server listening");

            // What earlier runs left of the test account: its history and settings, the block list of group messages
            // and the system messages.
            string documents = fg.GdiHelper.GetMyDocumentFetionPath();
            if (Directory.Exists(documents + "13800000001"))
                Directory.Delete(documents + "13800000001", true);
            File.Delete(documents + "Configure.txt");
            File.Delete(Path.Combine(Path.Combine(documents, "CaCheFile"), "GroupMessages_Confing.txt"));
            File.Delete(Path.Combine(Path.Combine(documents, "SystemMsg"), "systemmessage.txt"));
            // Written before the UI thread starts, so the program reads the test server's host and
            // port and a phone folder inside the copied data.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Fetion.config"),
                "ServerHost=127.0.0.1\nServerPort=" + Port + "\nPhoneFolder=" + Path.Combine(DataFolder, "phone") + "\n");

            _uiThread = new Thread(delegate() { FetionDllProgram.FetionUIMain(); });
            // Windows Forms needs a single-threaded apartment on the thread that runs its message
            // loop.
            _uiThread.SetApartmentState(ApartmentState.STA);
            _uiThread.IsBackground = true;
            _uiThread.Start();
            _uiStarted = true;

            NewLoginfrm login = null;
            // The login dialog is looked up by its key through ShowFormManager. Its handle must
            // exist before OnUi can Invoke on it.
            WaitUntil(delegate() { login = ShowFormManager.CheckUpShowedForm(NewLoginfrm.GetKeyToString()) as NewLoginfrm; return login != null && login.IsHandleCreated; }, "login dialog");
            OnUi(login, delegate()
            {
                // Controls 1 and 3 are chosen by their position in the dialog's Controls
                // collection. A change in that order would send the number and password to other
                // controls.
                login.Controls[1].Text = "13800000001";
                login.Controls[3].Text = "111111";
                login.Menu.MenuItems[0].PerformClick();
            });
            // After this wait MainForm has a handle, so from here on WaitUntil runs its conditions
            // on the UI thread.
            WaitUntil(delegate() { return MainFormControlManager.IsConnecting == false && Common._loginStatu == Imps.Client.Mobile.Util.LoginModel.TcpLogin && MainForm.IsHandleCreated; }, "logged in");
            // The login dialog must be gone, the contact tree built and the news tab added before
            // any test starts.
            WaitUntil(delegate()
            {
                return ShowFormManager.CheckUpShowedForm(NewLoginfrm.GetKeyToString()) == null && Imps.Client.Mobile.Utility.ToolsUtility.TreeView != null
                    && MainFormControlManager.TabPageContainer.TabPages.Contains(MainFormControlManager.GetNewsInfoTabPage);
            }, "the main window loaded after the login");
        }

        public static Form MainForm
        {
            get { return MainFormControlManager.MyMainForm; }
        }

        /// <summary>Runs an action on the program's UI thread and waits for it.</summary>
        public void OnUi(MethodInvoker action)
        {
            OnUi(MainForm, action);
        }

        /// <summary>
        /// Invoke blocks until the delegate has run. A failure inside it is caught there and
        /// rethrown on the calling thread, with the original exception kept as the inner exception.
        /// </summary>
        public static void OnUi(Control target, MethodInvoker action)
        {
            Exception error = null;
            target.Invoke(new MethodInvoker(delegate()
            {
                try { action(); }
                catch (Exception ex) { error = ex; }
            }));
            if (error != null)
                throw new Exception("on the UI thread: " + error.Message, error);
        }

        public delegate bool Condition();

        /// <summary>Polls a condition on the program's UI thread (or here before it runs) for up to 15 s.</summary>
        public static void WaitUntil(Condition condition, string what)
        {
            // Polls every 100 ms, so up to about 150 checks. A condition that throws, for example
            // by touching a form not yet built, counts as false and is tried again.
            DateTime end = DateTime.Now.AddSeconds(15);
            while (DateTime.Now < end)
            {
                bool ok = false;
                try
                {
                    if (_uiStarted && MainForm != null && MainForm.IsHandleCreated)
                        MainForm.Invoke(new MethodInvoker(delegate() { ok = condition(); }));
                    else
                        ok = condition();
                }
                catch (Exception) { ok = false; }
                if (ok) return;
                Thread.Sleep(100);
            }
            throw new TimeoutException("waited in vain for: " + what);
        }

        private bool CanConnect()
        {
            try
            {
                // The connection succeeds once the server is listening, and the client is disposed
                // at once.
                using (TcpClient c = new TcpClient("127.0.0.1", Port)) { return true; }
            }
            catch (SocketException) { return false; }
        }

        /// <summary>
        /// Copies the folder recursively. File.Copy does not overwrite, which is fine because the
        /// target is a new folder named by a GUID.
        /// </summary>
        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (string sub in Directory.GetDirectories(from))
                CopyFolder(sub, Path.Combine(to, Path.GetFileName(sub)));
        }
    }
}
