// Stand-in for the phone: the project's wrapper over the phone's shell (ShellExecuteEx / CreateProcess).
// Opening a file or starting a program is recorded in device.log; nothing is run on the desktop.
using System;
using System.IO;

namespace Imps.Client.Mobile.Api.Proc
{
    /// <summary>
    /// The phone's shell.
    /// </summary>
    public static class ProcApi
    {
        /// <summary>
        /// Opens a file with the program the phone associates with it ("shell open"). A missing file is recorded as
        /// "shell missing" (the phone's shell shows its own error).
        /// </summary>
        public static void ShellOpenFile(string path)
        {
            if (path != null && File.Exists(path))
                PhoneStore.Record("shell", "open", path);
            else
                PhoneStore.Record("shell", "missing", path);
        }

        /// <summary>
        /// Starts a program (or opens an address) with arguments ("shell start").
        /// </summary>
        public static void StartProcess(string file, string args)
        {
            PhoneStore.Record("shell", "start", (file + " " + args).Trim());
        }
    }
}
