/*
 * Runs a portrait-picking dialog: a list control on the left holds system and custom images, with
 * a preview picture and browse, camera and delete buttons on the right. On Load the starting path
 * is copied into SelectPortraitPath and looked up in the list. A worker thread waits 500 ms and
 * then posts DoAddPortrait back to the UI thread, which fills the list and enables browsing. List
 * clicks, browsing and the camera each update SelectPortraitPath and the preview, and browsing and
 * the camera also set PortraitType. OK shrinks images larger than 192 px into a 160x120 copy
 * before closing. A shared lock and the isDisposed flag stop the delayed loader from posting once
 * the dialog is closing.
 */
#region
#define Sp
#endregion

using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Imps.Client.Mobile.Api;
using Imps.Client.Mobile.FetionApiCSharpWrap.Camera;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Camera=Imps.Client.Mobile.Utility.Camera;
using TabControlEx;

namespace Imps.Client.Mobile.Sp.ChatManage
{
    /// <summary>
    ///     头像选择页面
    /// </summary>
    public class UserFaceSelectNewFrom : frmScollingFormBase
    {
        /// <summary>
        /// Holds the Camera created by the capture path for OS major version 4 or lower; its
        /// CaptureCompleted event feeds camera_CaptureCompleted.
        /// </summary>
        private Camera _camera = null;
        /// <summary>
        /// Static, so one lock is shared by every instance; it guards isDisposed between the UI
        /// thread and the delayed loader thread.
        /// </summary>
        private static readonly object _lockObj = new object();
        /// <summary>
        /// Set by OK and Cancel so that the Closing handler leaves their DialogResult alone.
        /// </summary>
        protected bool _isMenuClick;
        private int iButtonHeight = fg.helper.Scale(25);
        private int iButtonWidth = fg.helper.Scale(80);
        /// <summary>
        /// Side of the square preview in pixels; OnResize halves it to 32 on screens under 240 px
        /// high.
        /// </summary>
        private int iPicHeight = 64;
        private PortraitSelectNew ps;

        /// <summary>
        ///     portrait修改结果
        /// </summary>
        public bool PortraitChange = true;

        /// <summary>
        /// Set by the caller before the dialog is shown; Load copies it into SelectPortraitPath,
        /// LoadPortrait looks it up in the lists, and browsing compares against it without regard
        /// to case so that the starting file is not added again.
        /// </summary>
        public string FromPortraitPath = "";

        private Button btCamera;
        private Button btDelete;
        private Button btSelect;

        private string _filterStr;
        /// <summary>
        /// True after the constructor and whenever a list item is picked; browsing sets it false
        /// when the chosen file's folder is not DefaultPortraitPath. LoadPortrait reads it to
        /// decide between showing the file directly and searching the lists.
        /// </summary>
        public bool IsDefault;

        public PictureBox pbFace;
        /// <summary>
        /// The dialog's result path; it starts as FromPortraitPath, so confirming without a change
        /// returns the original portrait.
        /// </summary>
        public string SelectPortraitPath = "";

        /// <summary>
        /// Derived from the file extension only by browsing and camera capture; picking a list item
        /// leaves it unchanged.
        /// </summary>
        public ImageType PortraitType;

        /// <summary>
        /// Set by OK, Cancel, Closing and Dispose; LoadDefaultPortrait reads it under _lockObj
        /// before it posts to the UI thread.
        /// </summary>
        private bool isDisposed;

        #region 菜单变量定义

        private MainMenu mainMenu1;
        private MenuItem _imLeftMenu;
        private MenuItem _imRightMenu;

        #endregion 菜单变量定义

        /// <summary>
        /// Starts empty and is written back to the title by SetReConnectSuccessControls.
        /// </summary>
        protected string _default_Title_Text = string.Empty;
        protected bool _isReConnecting = false;

        /// <summary>
        /// Maps MenuItem keys to the string "1" when the item should be enabled; ReActivateMenuItem
        /// does nothing while it is null or empty.
        /// </summary>
        protected HybridDictionary _menuitemColl = null;

        public UserFaceSelectNewFrom()
        {
            _fltBasicUIWidth = 240f;
            #region 角标控件创建，mainemnu 重定义

            // Sets ClientSize to 240x294 first, because every position below is computed from
            // ClientRectangle.
            this.InitializeComponent();
            // The left soft key confirms and the right one cancels; both set _isMenuClick so that
            // Closing does not overwrite their result.
            this.mainMenu1 = new MainMenu();
            this._imLeftMenu = new MenuItem();
            this._imLeftMenu.Text = "确定";
            this._imLeftMenu.Click += new EventHandler(this.btOk_Click);
            this._imRightMenu = new MenuItem();
            this._imRightMenu.Text = "取消";

            this._imRightMenu.Click += new EventHandler(this.btCancel_Click);
            this.mainMenu1.MenuItems.Add(this._imLeftMenu);
            this.mainMenu1.MenuItems.Add(this._imRightMenu);
            this.Text = StringTable.Windows_Form_Title + StringTable.Portrait.ModifyPortrait;

            #endregion 角标控件创建，mainemnu 重定义

            this.Load += new EventHandler(this.UserFaceSelectNew_Load);

            this.ps = new PortraitSelectNew();
            // The list takes 57% of the width; at 240 px wide that is 240*57/100 = 136 px, and the
            // integer division drops the fraction.
            this.ps.Size = new System.Drawing.Size(this.ClientRectangle.Width * 57/100, this.ClientRectangle.Height);
            this.ps.Location = new Point(0, 0);
            this.ps.PortraitSelectChanged += new EventHandler(this.ps_PortraitSelectChanged);
            this.AddControl(this.ps);

            this.pbFace = new PictureBox();
            this.pbFace.SizeMode = PictureBoxSizeMode.StretchImage;
            // The preview sits 10 px to the right of the list, and its bottom edge lines up with
            // the list's bottom edge.
            this.pbFace.Location = new Point(this.ps.Location.X + this.ps.Size.Width + 10,
                                             this.ps.Location.Y + this.ps.Height - this.iPicHeight);
            this.pbFace.Size = new System.Drawing.Size(this.iPicHeight, this.iPicHeight);

            this.btSelect = new Button();
            // The three buttons stack in one column 5 px to the right of the list: at 10, at one
            // button height plus 15, and at two button heights plus 20, which leaves a 5 px gap
            // between them.
            this.btSelect.Location = new Point(this.ps.Location.X + this.ps.Size.Width + 5, this.ps.Location.Y + 10);
            this.btSelect.Size = new System.Drawing.Size(this.iButtonWidth, this.iButtonHeight);
            this.btSelect.Text = StringTable.DialogButton.BrowseFolder;
            this.btSelect.Click += new EventHandler(this.btSelect_Click);
            // Stays disabled until DoAddPortrait has filled the list on the UI thread.
            this.btSelect.Enabled = false;
            this.btCamera = new Button();
            this.btCamera.Location = new Point(this.ps.Location.X + this.ps.Size.Width + 5,
                                               this.ps.Location.Y + this.iButtonHeight + 15);
            this.btCamera.Size = new System.Drawing.Size(this.iButtonWidth, this.iButtonHeight);
            this.btCamera.Text = StringTable.DialogButton.Camera;
            this.btCamera.Click += new EventHandler(this.btCamera_Click);

            this.btDelete = new Button();
            this.btDelete.Location = new Point(this.ps.Location.X + this.ps.Size.Width + 5,
                                               this.ps.Location.Y + this.iButtonHeight * 2 + 20);
            this.btDelete.Size = new System.Drawing.Size(this.iButtonWidth, this.iButtonHeight);
            this.btDelete.Text = StringTable.DialogButton.PortraitDelete;
            this.btDelete.Click += new EventHandler(this.btDelete_Click);
            this.btDelete.Enabled = false;
            // Handed to the list control so that it can also enable and disable the delete button;
            // the button starts disabled because nothing custom is selected yet.
            this.ps.DeleteButton = this.btDelete;

            this.Closing += new CancelEventHandler(this.UserFaceSelectNew_Closing);
            this.Menu = this.mainMenu1;
            this.IsDefault = true;

            this.AddControl(this.btDelete);
            this.AddControl(this.pbFace);
            this.AddControl(this.btSelect);
            this.AddControl(this.btCamera);
        }

        /// <summary>
        /// Deletes the selected custom image file from disk, removes it from ImageCustom, scrolls
        /// to the top and selects index 0. The preview and result then fall back to the first
        /// system image. An exception ends the method quietly, so any steps after the failing one
        /// are not done.
        /// </summary>
        private void btDelete_Click(object sender, EventArgs e)
        {
            try
            {
                var fileinfo = new FileInfo(this.ps.SelectImageItem.ImagePath);
                // Clears read-only and similar attributes, because File.Delete throws on a
                // read-only file.
                fileinfo.Attributes = FileAttributes.Normal;
                File.Delete(this.ps.SelectImageItem.ImagePath);
                this.ps.ImageCustom.Remove(this.ps.SelectImageItem);
                this.ps.iStartY = 0;
                this.ps.SelectedIndex = 0;
                this.ps.vscroll.Value = 0;
                this.ps.Invalidate();
                // Requires ImageSystem to hold at least one item; index 0 matches the
                // SelectedIndex set above.
                this.pbFace.Image = ((ImageItem)this.ps.ImageSystem[0]).Image;
                this.SelectPortraitPath = ((ImageItem)this.ps.ImageSystem[0]).ImagePath;
                this.btDelete.Enabled = false;
           }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Order matters: the result path is set before anything else so that OK works right away,
        /// the loader thread is started, the starting portrait is looked up, and the camera button
        /// is disabled when no camera exists.
        /// </summary>
        private void UserFaceSelectNew_Load(object sender, EventArgs e)
        {
            this.SelectPortraitPath = this.FromPortraitPath;
            (new System.Threading.Thread(this.LoadDefaultPortrait)).Start();
            this.LoadPortrait();
            this.CheckCamera();
        }

        /// <summary>
        /// Runs on the worker thread. After 500 ms it checks isDisposed under the same lock the
        /// close paths use, so once OK, Cancel or Closing has set the flag no BeginInvoke is posted
        /// to the form.
        /// </summary>
        private void LoadDefaultPortrait()
        {
            System.Threading.Thread.Sleep(500);
            lock (_lockObj)
            {
                if (!this.isDisposed)
                {
                    this.BeginInvoke(new EventHandler(this.DoAddPortrait));
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread through BeginInvoke; it fills the list and only then allows
        /// browsing.
        /// </summary>
        private void DoAddPortrait(object sender, EventArgs e)
        {
            this.ps.DoAddPortrait(null, null);
            this.btSelect.Enabled = true;
        }

        private void CheckCamera()
        {
            if (!Camera.IsHaveCamera())
            {
                this.btCamera.Enabled = false;
            }
        }

        /// <summary>
        /// IsDefault is true from the constructor, so the early branch runs only when it is set
        /// false before Load; that branch just previews the file if it exists. Otherwise the exact
        /// path is searched first in the system list and then in the custom list. This runs before
        /// the delayed DoAddPortrait, so only items already in the lists can match, and a missing
        /// file selects nothing.
        /// </summary>
        private void LoadPortrait()
        {
            if (!this.IsDefault)
            {
                if (File.Exists(this.FromPortraitPath))
                {
                    this.pbFace.Image = new Bitmap(this.FromPortraitPath);
                }
                return;
            }
            if (File.Exists(this.FromPortraitPath))
            {
                foreach (ImageItem item in this.ps.ImageSystem)
                {
                    if (item.ImagePath == this.FromPortraitPath)
                    {
                        // Indexes count system items first and custom items after them.
                        this.ps.SelectedIndex = this.ps.ImageSystem.IndexOf(item);
                        // Calls the selection handler directly with the item as sender, so the
                        // preview, SelectPortraitPath and IsDefault are updated just as by a
                        // click.
                        this.ps_PortraitSelectChanged(item, null);
                        this.ps.Invalidate();
                        return;
                    }
                }
                foreach (ImageItem item in this.ps.ImageCustom)
                {
                    if (item.ImagePath == this.FromPortraitPath)
                    {
                        // The custom index is offset by the system count: with 10 system images,
                        // custom item 2 becomes index 12.
                        this.ps.SelectedIndex = this.ps.ImageSystem.Count + this.ps.ImageCustom.IndexOf(item);
                        this.ps_PortraitSelectChanged(item, null);
                        this.ps.Invalidate();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// A null sender is ignored. Otherwise the picked item becomes the result and the preview,
        /// and IsDefault is reset to true.
        /// </summary>
        private void ps_PortraitSelectChanged(object sender, EventArgs e)
        {
            if (sender != null)
            {
                var item = sender as ImageItem;
                this.IsDefault = true;
                this.SelectPortraitPath = item.ImagePath;
                this.pbFace.Image = item.Image;
            }
        }

        /// <summary>
        /// Every exit sets PortraitChange and DialogResult.OK, which closes the modal dialog.
        /// Images whose width or height is at most 192 px, and any failure, fall through to the
        /// common ending. There the preview image is disposed and SelectPortraitPath is left as it
        /// was.
        /// </summary>
        private void btOk_Click(object sender, EventArgs e)
        {
            this._isMenuClick = true;
            try
            {
                lock (_lockObj)
                {
                    // Stops the delayed loader from posting to the form once it is closing.
                    this.isDisposed = true;
                }

                var tmpSelectPortraitPath = this.SelectPortraitPath;
                var bp = new Bitmap(this.SelectPortraitPath);
                // Only images larger than 192 px on either side are converted; a 192x192 image is
                // kept as it is.
                if (bp.Height > 192 || bp.Width > 192)
                {
                    // Inserts "M" before the last dot: "face.jpg" becomes "faceM.jpg". A path with
                    // no dot makes LastIndexOf return -1, and Insert throws
                    // ArgumentOutOfRangeException, which the ArgumentException handler catches.
                    this.SelectPortraitPath = this.SelectPortraitPath.Insert(this.SelectPortraitPath.LastIndexOf("."), "M");
                    var b1 = new Bitmap(160, 120);
                    Graphics g1 = Graphics.FromImage(b1);
                    // Draws the whole source into 160x120 without keeping the aspect ratio; a
                    // 320x320 image is squeezed to 160x120.
                    g1.DrawImage(bp, new Rectangle(0, 0, 160, 120), new Rectangle(0, 0, bp.Width, bp.Height),
                                 GraphicsUnit.Pixel);
                    g1.Dispose();
                    g1 = null;
                    BitmapFile.SaveToFile(b1, this.SelectPortraitPath, 16);
                    bp.Dispose();
                    // Only a source file inside the custom portrait folder is deleted after
                    // conversion; system images are kept.
                    if (tmpSelectPortraitPath.StartsWith(ToolsUtility.CustPortrait))
                        File.Delete(tmpSelectPortraitPath);
                    this.PortraitChange = true;
                    this.DialogResult = DialogResult.OK;
                    return;
                }
            }
            catch (ArgumentException ex)
            {
                this.PortraitChange = true;
                if (this.pbFace.Image != null)
                    this.pbFace.Image.Dispose();
                this.pbFace.Image = null;
                this.DialogResult = DialogResult.OK;
                return;
            }
            catch (OutOfMemoryException ex)
            {
                this.PortraitChange = true;
                if (this.pbFace.Image != null)
                    this.pbFace.Image.Dispose();
                this.pbFace.Image = null;
                this.DialogResult = DialogResult.OK;
                return;
            }
            catch (Exception e1)
            {
            }
            this.PortraitChange = true;
            if (this.pbFace.Image != null)
                this.pbFace.Image.Dispose();
            this.pbFace.Image = null;
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Closing by any route other than the menu forces DialogResult.OK, so the caller treats it
        /// as accepted. The flag is set first so that the loader stops posting.
        /// </summary>
        private void UserFaceSelectNew_Closing(object sender, CancelEventArgs e)
        {
            lock (_lockObj)
            {
                this.isDisposed = true;
            }
            if (!this._isMenuClick)
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Sets Cancel to close the dialog; if setting the result throws, the form is closed
        /// directly instead.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e)
        {
            this._isMenuClick = true;
            try
            {
                lock (_lockObj)
                {
                    this.isDisposed = true;
                }
                this.DialogResult = DialogResult.Cancel;
            }
            catch (ObjectDisposedException ex)
            {
                this.Close();
            }
            catch (Exception ex)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Does nothing on the emulator device type. It makes sure the custom portrait folder
        /// exists and needs at least 0x32000 = 204,800 free bytes there. It then takes one of three
        /// capture paths: the device-specific photo API, the asynchronous Camera class on OS major
        /// version 4 or lower, or the modal shell camera dialog.
        /// </summary>
        private void btCamera_Click(object sender, EventArgs e)
        {

            if (PInvokeLib.GetDeviceType() == "Microsoft DeviceEmulator")
            {
                return;
            }
            
            string path = ToolsUtility.CustPortrait;

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            if (PInvokeLib.GetDiskFreeSpace(path).FreeBytesAvailable < 0x32000)
                MessageBox.Show(string.Format(StringTable.FileShare.FreeSpaceWarning, path),
                                StringTable.FileShare.FreeSpaceWarningCaption);
            else if (ToolsUtility.IsLenovoEt880)
            {
                // The photo API writes straight to this generated path, and the type is set to
                // JPEG whatever the file's extension is.
                string pictureName = ToolsUtility.GetCameraPicturePath(path);
                try
                {
                    if (LenovoEt880Api.GetPhoto(pictureName))
                    {
                        this.PortraitType = ImageType.JPEG;
                        this.pbFace.Image = new Bitmap(pictureName);
                        this.SelectPortraitPath = pictureName;
                    }
                }
                catch (Exception)
                {
                }
            }
            else if (Environment.OSVersion.Version.Major <= 4)
            {
                try
                {
                    // Capture is asynchronous at 160x120; the result arrives in
                    // camera_CaptureCompleted.
                    this._camera = new Camera();
                    this._camera.Resolution = Resolution.Res160x120;
                    this._camera.CaptureCompleted += new CameraEventHandler(this.camera_CaptureCompleted);
                    this._camera.Capture(path, CaptureType.Image);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // Fills the capture request for the shell camera dialog, with no owner window and
                // starting in the custom portrait folder.
                var c = new PInvokeLib.SHCAMERACAPTURE();
                c.hwndOwner = IntPtr.Zero;
                c.StillQuality = PInvokeLib.CAMERACAPTURE_STILLQUALITY.Default;
                c.pszInitialDir = path;
                c.pszDefaultFileName = ToolsUtility.GetCameraPicturePath();
                c.pszTitle = this.Text;
                //拍照与录像格式间是或操作
                c.VideoTypes = PInvokeLib.CAMERACAPTURE_VIDEOTYPES.All;
                // Asks for the same 160x120 size as the older capture path.
                c.nResolutionWidth = 160;
                c.nResolutionHeight = 120;
                c.nVideoTimeLimit = 15;
                //拍照模式
                c.Mode = PInvokeLib.CAMERACAPTURE_MODE.StillQuality;
                // Continues only when the dialog returns OK and a non-empty file name.
                if (PInvokeLib.ShowCameraDialog(this, c) == DialogResult.OK && c.szFile != null && c.szFile.Length > 0)
                {
                    try
                    {
                        // The path is taken before the file is decoded, so a decode failure leaves
                        // the new path in place while the preview and PortraitType keep their
                        // earlier values.
                        this.SelectPortraitPath = c.szFile;
                        var fi = new FileInfo(c.szFile);
                        string ext = fi.Extension.ToUpper();

                        ImageType tmpImageType = ImageType.BMP;
                        // Maps the extension to a type: .JPG and .JPEG both give JPEG, .PNG and
                        // .GIF map to their own types, and anything else counts as BMP. ToUpper
                        // lets ".jpg" match.
                        switch (ext)
                        {
                            case ".BMP":
                                tmpImageType = ImageType.BMP;
                                break;
                            case ".PNG":
                                tmpImageType = ImageType.PNG;
                                break;
                            case ".GIF":
                                tmpImageType = ImageType.GIF;
                                break;
                            case ".JPEG":
                                tmpImageType = ImageType.JPEG;
                                break;
                            case ".JPG":
                                tmpImageType = ImageType.JPEG;
                                break;
                            default:
                                tmpImageType = ImageType.BMP;
                                break;
                        }

                        this.PortraitType = tmpImageType;
                        ToolsUtility.LogWriter("pbFace.Image = new Bitmap Start", "Camera Error2");
                        this.pbFace.Image = new Bitmap(c.szFile);
                        ToolsUtility.LogWriter("pbFace.Image = new Bitmap End", "Camera Error2");

                    }
                    catch (IOException ex)
                    {
                        ToolsUtility.LogWriter(ex.Message, "Camera Error");
                    }
                    catch (OutOfMemoryException ex)
                    {
                        ToolsUtility.LogWriter(ex.Message, "Camera Error2");
                    }
                    catch (Exception ex)
                    {
                        ToolsUtility.LogWriter(ex.Message, "Camera Error2");
                    }
                }
            }
        }

        /// <summary>
        /// Both branches use the same steps with different pickers: check the file, preview it,
        /// copy it into the custom portrait folder and append it to the list. Files over 10240*5 =
        /// 51,200 bytes are rejected, so a 51,201-byte file fails and an empty file is rejected
        /// too.
        /// </summary>
        private void btSelect_Click(object sender, EventArgs e)
        {
            if (Environment.OSVersion.Version.Major <= 4)
            {
                // Stored on ToolsUtility and registered with ShowFormManager; the register is
                // cleared by CloseShowedForm after the OK branch.
                ToolsUtility.FolderBrowser = new Utility.FolderBrowser.FolderBrowser();
                ToolsUtility.FolderBrowser.FilterImage = true;
                ShowFormManager.AddShowedForm(ToolsUtility.FolderBrowser);
                if (ToolsUtility.FolderBrowser.ShowDialog() == DialogResult.OK)
                {
                    ToolsUtility.ipanel.Enabled = false;
                    // Drops the first character of the returned path before using it.
                    String filename = ToolsUtility.FolderBrowser.SelectFile.Substring(1);
                    FileInfo fileinfo = new FileInfo(filename);
                    // DefaultPortraitPath must end with a backslash to match, because the folder
                    // name is compared with one appended.
                    if (fileinfo.DirectoryName + "\\" != ToolsUtility.DefaultPortraitPath)
                        IsDefault = false;
                    int fileSize = (int)fileinfo.Length;
                    string ext = fileinfo.Extension.ToUpper();
                    if (fileSize > 10240 *5)   //头像不能超过50KB
                    {
                        MessageBox.Show(StringTable.FileShare.PictureSizeWarning, StringTable.MessageBox.InfoCaption);
                        return;
                    }
                    else if(fileSize == 0)      //头像不能为空文件
                    {
                        MessageBox.Show("您选择的是空文件，不能设置为飞信头像！", StringTable.MessageBox.InfoCaption);
                        return;
                    }
                    ImageType tmpImageType;
                    switch (ext)
                    {
                        case ".BMP":
                            tmpImageType = ImageType.BMP;
                            break;
                        case ".PNG":
                            tmpImageType = ImageType.PNG;
                            break;
                        case ".GIF":
                            tmpImageType = ImageType.GIF;
                            break;
                        case ".JPEG":
                            tmpImageType = ImageType.JPEG;
                            break;
                        case ".JPG":
                            tmpImageType = ImageType.JPEG;
                            break;
                        default:
                            tmpImageType = ImageType.BMP;
                            break;
                    }

                    // Kept so that a file that cannot be opened as a Bitmap restores the previous
                    // result.
                    string prevPortraitPath = this.SelectPortraitPath;
                    this.SelectPortraitPath = filename;
                    // Choosing the dialog's own starting file, in any letter case, skips the
                    // preview and list update but still sets PortraitType and PortraitChange.
                    if (this.SelectPortraitPath.ToUpper() != this.FromPortraitPath.ToUpper())
                    {
                        try
                        {
                            this.pbFace.Image = new Bitmap(this.SelectPortraitPath);
                        }
                        catch (Exception)
                        {
                            this.SelectPortraitPath = prevPortraitPath;
                            return;
                        }
                        if (this.SelectPortraitPath != (ToolsUtility.CustPortrait + fileinfo.Name))
                        {
                            // Overwrites any custom portrait of the same name. The list item is
                            // then built from the copy, so its path is always inside the custom
                            // folder.
                            File.Copy(this.SelectPortraitPath, (ToolsUtility.CustPortrait + fileinfo.Name), true);
                        }
                        var img = new ImageItem();

                        string imgPath = (ToolsUtility.CustPortrait + fileinfo.Name);
                        img.Image = new Bitmap(imgPath);
                        img.ImagePath = imgPath;
                        // False marks the item as custom rather than a system image.
                        img.Type = false;
                        img.Text = imgPath.Substring(imgPath.LastIndexOf("\\") + 1);
                        this.ps.ImageCustom.Add(img);
                        this.ps.Invalidate();

                        // Scrolls to the bottom, where the new item was appended.
                        this.ps.vscroll.Value = this.ps.vscroll.Maximum;
                    }
                    this.PortraitType = tmpImageType;
                    PortraitChange = true;
                }
                ShowFormManager.CloseShowedForm(ToolsUtility.FolderBrowser);
            }
            else
            {
                // On newer OS versions the platform open-file dialog replaces the folder browser.
                var ofg = new PInvokeLib.OpenFileDialogEx(this, true);

                if (ofg.ShowDialog() == DialogResult.OK)
                {
                    ToolsUtility.ipanel.Enabled = false;
                    string filename = ofg.FileName;
                    var fileinfo = new FileInfo(filename);
                    if (fileinfo.DirectoryName + "\\" != ToolsUtility.DefaultPortraitPath)
                        IsDefault = false;
                    int fileSize = (int)fileinfo.Length;
                    string ext = fileinfo.Extension.ToUpper();
                    if (fileSize > 10240 * 5)//头像不能超过50KB
                    {
                        MessageBox.Show(StringTable.FileShare.PictureSizeWarning, StringTable.MessageBox.InfoCaption);
                        return;
                    }
                    else if (fileSize == 0)      //头像不能为空文件
                    {
                        MessageBox.Show("您选择的是空文件，不能设置为飞信头像！", StringTable.MessageBox.InfoCaption);
                        return;
                    }
                    ImageType tmpImageType;
                    switch (ext)
                    {
                        case ".BMP":
                            tmpImageType = ImageType.BMP;
                            break;
                        case ".PNG":
                            tmpImageType = ImageType.PNG;
                            break;
                        case ".GIF":
                            tmpImageType = ImageType.GIF;
                            break;
                        case ".JPEG":
                            tmpImageType = ImageType.JPEG;
                            break;
                        case ".JPG":
                            tmpImageType = ImageType.JPEG;
                            break;
                        default:
                            tmpImageType = ImageType.BMP;
                            break;
                    }
                    string prevPortraitPath = this.SelectPortraitPath;
                    this.SelectPortraitPath = filename;
                    
                    if (this.SelectPortraitPath.ToUpper() != this.FromPortraitPath.ToUpper())
                    {
                        try
                        {
                            this.pbFace.Image = new Bitmap(this.SelectPortraitPath);
                        }
                        catch (Exception)
                        {
                            this.SelectPortraitPath = prevPortraitPath;
                            return;
                        }
                        if (this.SelectPortraitPath != (ToolsUtility.CustPortrait + fileinfo.Name))//如果选择的不是图片，复制就会出错
                        {
                            // Unlike the older branch, an existing file of the same name in the
                            // custom folder is kept. The new list item then shows that earlier
                            // copy, not the chosen file.
                            if (!File.Exists((ToolsUtility.CustPortrait + fileinfo.Name)))
                            File.Copy(this.SelectPortraitPath, (ToolsUtility.CustPortrait + fileinfo.Name), true);
                        }
                        var img = new ImageItem();

                        string imgPath = (ToolsUtility.CustPortrait + fileinfo.Name);
                        img.Image = new Bitmap(imgPath);
                        img.ImagePath = imgPath;
                        img.Type = false;
                        img.Text = imgPath.Substring(imgPath.LastIndexOf("\\") + 1);
                        this.ps.ImageCustom.Add(img);
                        this.ps.Invalidate();

                        this.ps.vscroll.Value = this.ps.vscroll.Maximum;
                    }
                    this.PortraitType = tmpImageType;

                    PortraitChange = true;
                }
            }
            this.Invalidate();
        }

        /// <summary>
        /// Also sets the flag, without the lock, for the case where the form is disposed without
        /// closing through OK, Cancel or Closing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.isDisposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only the base size matters here; the constructor overwrites Text.
        /// </summary>
        private void InitializeComponent()
        {
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Text = "UserFaceSelectNew";
        }

        /// <summary>
        /// An empty path means no picture was taken, and nothing changes. Either way the window is
        /// brought back to the front by looking up its current title, so the lookup depends on Text
        /// still matching the form's caption.
        /// </summary>
        private void camera_CaptureCompleted(object sender, CameraEventArgs e)
        {
            if (e.Path != string.Empty)
            {
                try
                {
                        // The preview is loaded before the path is taken, so a file that fails to
                        // decode leaves SelectPortraitPath unchanged.
                        this.pbFace.Image = new Bitmap(e.Path);
                        this.SelectPortraitPath = e.Path;
                        var fi = new FileInfo(e.Path);
                        string ext = fi.Extension.ToUpper();
                        ImageType tmpImageType = ImageType.BMP;
                        switch (ext)
                        {
                            case ".BMP":
                                tmpImageType = ImageType.BMP;
                                break;
                            case ".PNG":
                                tmpImageType = ImageType.PNG;
                                break;
                            case ".GIF":
                                tmpImageType = ImageType.GIF;
                                break;
                            case ".JPEG":
                                tmpImageType = ImageType.JPEG;
                                break;
                            case ".JPG":
                                tmpImageType = ImageType.JPEG;
                                break;
                            default:
                                tmpImageType = ImageType.BMP;
                                break;
                        }
                    this.PortraitChange = true;
                    this.PortraitType = tmpImageType;

                }
                catch (IOException ex)
                {
                }
                catch (Exception ex)
                {

                }
            }

            Win32Api.SetForegroundWindow(Win32Api.FindWindow(null, this.Text));
        }

        /// <summary>
        /// Setting ClientSize in InitializeComponent raises a resize before ps exists, so the guard
        /// returns early until the constructor has built the controls.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (this.ps == null)
            {
                return;
            }
            this.ps.Size = new System.Drawing.Size(this.ClientRectangle.Width* 57/100, this.ClientRectangle.Height);
            this.ps.Location = new Point(0, 0);
            // Below 240 px of height the preview shrinks to 32 px and sits 15 px above the bottom:
            // at 200 px high its top is 200-16-15 = 169. At 294 px high the 64 px preview starts
            // at 294-64-15 = 215.
            if (ClientRectangle.Height < 240)
            {
                this.pbFace.Location = new Point(this.ps.Location.X + this.ps.Size.Width + 1,
                                                 this.ps.Location.Y + this.ps.Height - this.iPicHeight/2 - 15);
                this.pbFace.Size = new System.Drawing.Size(this.iPicHeight/2, this.iPicHeight/2);
            }
            else
            {
                this.pbFace.Location = new Point(this.ps.Location.X + this.ps.Size.Width + 1,
                                                 this.ps.Location.Y + this.ps.Height - this.iPicHeight - 15);
                this.pbFace.Size = new System.Drawing.Size(this.iPicHeight,this.iPicHeight);
            }
            this.btSelect.Location = new Point(this.ps.Location.X + this.ps.Size.Width + 5, this.ps.Location.Y + 10);
            this.btSelect.Size = new System.Drawing.Size(this.iButtonWidth, this.iButtonHeight);
            this.btCamera.Location = new Point(this.ps.Location.X + this.ps.Size.Width + 5,
                                               this.ps.Location.Y + this.iButtonHeight + 15);
            this.btCamera.Size = new System.Drawing.Size(this.iButtonWidth, this.iButtonHeight);
            this.btDelete.Location = new Point(this.ps.Location.X + this.ps.Size.Width + 5,
                                               this.ps.Location.Y + this.iButtonHeight * 2 + 20);
            this.btDelete.Size = new System.Drawing.Size(this.iButtonWidth, this.iButtonHeight);
        }

        /// <summary>
        /// Re-enables each MenuItem key whose value is the string "1" and disables every other one;
        /// keys that are not MenuItem objects are skipped.
        /// </summary>
        protected void ReActivateMenuItem()
        {
            if ((this._menuitemColl != null) && (this._menuitemColl.Count != 0))
            {
                IDictionaryEnumerator enumerator = this._menuitemColl.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    MenuItem item = enumerator.Key as MenuItem;
                    if (item != null)
                    {
                        string obj = enumerator.Value as string;
                        if (obj == "1")
                            item.Enabled = true;
                        else
                            item.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Restores the saved title and the menu items' enabled states once the reconnection
        /// succeeds.
        /// </summary>
        public void SetReConnectSuccessControls()
        {
            this._isReConnecting = false;
            this.Text = this._default_Title_Text;
            this.ReActivateMenuItem();
        }

        /// <summary>
        /// Only the title changes while reconnecting. The menu items are restored later by
        /// SetReConnectSuccessControls.
        /// </summary>
        public void SetReConnecttingControls()
        {
            this._isReConnecting = true;
            this.Text = StringTable.ReConnecting_Form_Title;
        }
    }
}
