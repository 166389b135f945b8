// Stand-in for the phone: the project's P/Invoke library over coredll.dll, aygshell.dll and the camera API of
// Windows Mobile. Disk space, folders and screen come from the desktop; the camera writes a picture made in
// code (PhoneStore.TakePicture); the open-file dialog is the desktop's (or the first line of pick.txt).
using System;
using System.IO;
using System.Windows.Forms;

using Imps.Client.Mobile.Api;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// Device functions of the phone.
    /// </summary>
    public static class PInvokeLib
    {
        #region Types

        /// <summary>
        /// Free space of a disk.
        /// </summary>
        public struct ULARGE_INTEGER
        {
            /// <summary>Bytes free for the user.</summary>
            public long FreeBytesAvailable;
        }

        /// <summary>
        /// Screen resolution class of the phone.
        /// </summary>
        public enum ScreenExpulpate
        {
            Qvga,
            Vga
        }

        public enum CAMERACAPTURE_STILLQUALITY
        {
            CAMERACAPTURE_STILLQUALITY_DEFAULT = 0,
            Default = CAMERACAPTURE_STILLQUALITY_DEFAULT,
            CAMERACAPTURE_STILLQUALITY_LOW = 1,
            CAMERACAPTURE_STILLQUALITY_NORMAL = 2,
            CAMERACAPTURE_STILLQUALITY_HIGH = 3
        }

        public enum CAMERACAPTURE_VIDEOTYPES
        {
            CAMERACAPTURE_VIDEOTYPE_ALL = 0xFFFF,
            All = CAMERACAPTURE_VIDEOTYPE_ALL
        }

        public enum CAMERACAPTURE_MODE
        {
            CAMERACAPTURE_MODE_STILL = 0,
            StillQuality = CAMERACAPTURE_MODE_STILL
        }

        /// <summary>
        /// What the camera dialog is asked for; the picture taken comes back in szFile.
        /// </summary>
        public class SHCAMERACAPTURE
        {
            public IntPtr hwndOwner;
            public CAMERACAPTURE_STILLQUALITY StillQuality;
            public string pszInitialDir;
            public string pszDefaultFileName;
            public string pszTitle;
            public CAMERACAPTURE_VIDEOTYPES VideoTypes;
            public int nResolutionWidth;
            public int nResolutionHeight;
            public int nVideoTimeLimit;
            public CAMERACAPTURE_MODE Mode;
            public string szFile;
        }

        /// <summary>
        /// The phone's file picker. The stand-in returns the first line of pick.txt of the phone's folder when that
        /// file exists (and deletes it), else shows the desktop's open-file dialog.
        /// </summary>
        public class OpenFileDialogEx
        {
            private Form _owner;
            private bool _imagesOnly;
            private string _fileName = string.Empty;

            public OpenFileDialogEx(Form owner, bool imagesOnly)
            {
                _owner = owner;
                _imagesOnly = imagesOnly;
            }

            /// <summary>
            /// The file picked.
            /// </summary>
            public string FileName
            {
                get { return _fileName; }
            }

            public DialogResult ShowDialog()
            {
                string pick = PhoneStore.GetPath("pick.txt");
                if (File.Exists(pick))
                {
                    string[] lines = File.ReadAllLines(pick);
                    File.Delete(pick);
                    if (lines.Length == 0 || lines[0].Trim().Length == 0)
                        return DialogResult.Cancel;
                    _fileName = lines[0].Trim();
                    return DialogResult.OK;
                }
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    if (_imagesOnly)
                        dialog.Filter = "Images|*.jpg;*.jpeg;*.gif;*.png;*.bmp";
                    else
                        dialog.Filter = "*.*|*.*";
                    DialogResult result = _owner != null ? dialog.ShowDialog(_owner) : dialog.ShowDialog();
                    if (result == DialogResult.OK)
                        _fileName = dialog.FileName;
                    return result;
                }
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Free space of the disk that holds path (a file or folder, which need not exist yet).
        /// </summary>
        public static ULARGE_INTEGER GetDiskFreeSpace(string path)
        {
            ULARGE_INTEGER result = new ULARGE_INTEGER();
            string full = Path.GetFullPath(path);
            while (full != null && !Directory.Exists(full))
                full = Path.GetDirectoryName(full);
            if (full == null)
                full = Path.GetPathRoot(Path.GetFullPath(path));
            DriveInfo best = null;
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                string root = drive.RootDirectory.FullName;
                if (full.StartsWith(root) && drive.IsReady
                    && (best == null || root.Length > best.RootDirectory.FullName.Length))
                    best = drive;
            }
            if (best != null)
                result.FreeBytesAvailable = best.AvailableFreeSpace;
            return result;
        }

        /// <summary>
        /// Model name of the phone.
        /// </summary>
        public static string GetDeviceType()
        {
            return "Fetion Stand-in Smartphone";
        }

        /// <summary>
        /// A folder of the phone.
        /// </summary>
        public static string GetFolderPath(FolderTypes folder)
        {
            switch (folder)
            {
                case FolderTypes.MyDocuments:
                    return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                default:
                    throw new ArgumentOutOfRangeException("folder");
            }
        }

        /// <summary>
        /// Resolution class of the phone's screen (the stand-in phone's is 240 x 320: QVGA).
        /// </summary>
        public static ScreenExpulpate GetScreenExpulpate()
        {
            if (PhoneStore.ScreenWidth >= 480 && PhoneStore.ScreenHeight >= 640)
                return ScreenExpulpate.Vga;
            return ScreenExpulpate.Qvga;
        }

        /// <summary>
        /// Ends the program.
        /// </summary>
        public static void ExitApplication()
        {
            PhoneStore.Record("app", "exit", "");
            Application.Exit();
            // On the phone this ends the process. Application.Exit ends only the innermost message loop: a modal
            // dialog lower on the stack (a MessageBox whose loop ran the exiting handler) would keep the program
            // running with no window. So Fetion.exe itself (not a test host) ends the process after a grace period.
            System.Reflection.Assembly entry = System.Reflection.Assembly.GetEntryAssembly();
            if (entry != null && entry.GetName().Name == "Fetion")
            {
                System.Threading.Thread ender = new System.Threading.Thread(delegate()
                {
                    System.Threading.Thread.Sleep(3000);
                    Environment.Exit(0);
                });
                ender.IsBackground = true;
                ender.Start();
            }
        }

        /// <summary>
        /// The phone's camera dialog: takes a picture of nResolutionWidth x nResolutionHeight named
        /// pszDefaultFileName in pszInitialDir and puts its path in szFile.
        /// </summary>
        public static DialogResult ShowCameraDialog(Form owner, SHCAMERACAPTURE c)
        {
            string name = c.pszDefaultFileName;
            if (name == null || name.Length == 0)
                name = "IMG_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";
            string file = name;
            if (!Path.IsPathRooted(name))
            {
                string folder = c.pszInitialDir;
                if (folder == null || folder.Length == 0)
                    folder = PhoneStore.GetPath("camera");
                file = Path.Combine(folder, name);
            }
            c.szFile = PhoneStore.TakePicture(file, c.nResolutionWidth, c.nResolutionHeight);
            return DialogResult.OK;
        }

        #endregion
    }
}
