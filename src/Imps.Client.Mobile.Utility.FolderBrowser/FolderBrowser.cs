/*
 * A file picker for phones without a system open-file dialog. It shows one folder at a time,
 * starting at the Personal folder, and the user moves down into subfolders or up through a ".."
 * entry. ShowFolder fills the list and updates _currentFolder. OpenSelected reads the chosen entry
 * and either lists another folder or records the file and sets DialogResult to OK. Enter,
 * double-click and the OK menu go through OpenSelected; Back, Escape and the Cancel menu clear the
 * result.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Utility.FolderBrowser
{
    /// <summary>
    /// 选择文件的窗口（给没有系统文件对话框的手机用）：从“文档”文件夹开始，列出文件夹和文件
    /// （FilterImage 时只列图片），在文件上按“确定”即选中。SelectFile = 一个标记字符 + 完整路径。
    /// </summary>
    public class FolderBrowser : Form
    {
        #region 字段

        /// <summary>SelectFile 开头的标记字符</summary>
        private const char FileMark = '*';
        /// <summary>
        /// Added as the first entry whenever the folder has a parent; OpenSelected checks for it
        /// before anything else.
        /// </summary>
        private const string ParentItem = "..";
        /// <summary>
        /// Uppercase, so IsImage can compare after uppercasing the extension; when FilterImage is
        /// set, files with any other extension are hidden.
        /// </summary>
        private static readonly string[] _imageExtensions = new string[] { ".BMP", ".JPG", ".JPEG", ".GIF", ".PNG" };

        private ListBox _lstItems;
        private Label _lblPath;
        private MainMenu _mainMenu;
        private MenuItem _miOK;
        private MenuItem _miCancel;
        /// <summary>
        /// Replaced only after a folder has been read successfully, so a failed navigation leaves
        /// the previous folder current.
        /// </summary>
        private string _currentFolder;
        private bool _filterImage;
        /// <summary>
        /// Starts empty and is emptied again on cancel, so callers read an empty string unless a
        /// file was chosen.
        /// </summary>
        private string _selectFile = string.Empty;

        #endregion

        public FolderBrowser()
        {
            InitializeComponent();
            _currentFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Listing waits for Load, so a FilterImage value set between construction and showing
            // still takes effect.
            this.Load += new EventHandler(FolderBrowser_Load);
        }

        #region 属性

        /// <summary>
        /// 只列出图片文件。
        /// </summary>
        public bool FilterImage
        {
            get { return _filterImage; }
            set { _filterImage = value; }
        }

        /// <summary>
        /// 选中的文件：一个标记字符，后面是完整路径。
        /// </summary>
        public string SelectFile
        {
            get { return _selectFile; }
        }

        #endregion

        #region 界面

        /// <summary>
        /// The Fill list is added to Controls before the Top label, so docking gives the label its
        /// 20-pixel strip first and the list fills what remains.
        /// </summary>
        private void InitializeComponent()
        {
            _lblPath = new Label();
            _lstItems = new ListBox();
            _mainMenu = new MainMenu();
            _miOK = new MenuItem();
            _miCancel = new MenuItem();

            _lblPath.Dock = DockStyle.Top;
            _lblPath.Height = 20;

            _lstItems.Dock = DockStyle.Fill;
            _lstItems.KeyDown += new KeyEventHandler(lstItems_KeyDown);
            _lstItems.DoubleClick += new EventHandler(lstItems_DoubleClick);

            _miOK.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.DialogButton.OK;
            _miOK.Click += new EventHandler(miOK_Click);
            _miCancel.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.DialogButton.Cancel;
            _miCancel.Click += new EventHandler(miCancel_Click);
            _mainMenu.MenuItems.Add(_miOK);
            _mainMenu.MenuItems.Add(_miCancel);

            this.Controls.Add(_lstItems);
            this.Controls.Add(_lblPath);
            this.Menu = _mainMenu;
            this.Text = "选择文件";
            this.ClientSize = new Size(240, 268);
        }

        private void FolderBrowser_Load(object sender, EventArgs e)
        {
            ShowFolder(_currentFolder);
        }

        /// <summary>
        /// 列出文件夹的内容：上一级、子文件夹（以分隔符结尾）、文件。
        /// </summary>
        private void ShowFolder(string folder)
        {
            string[] folders;
            string[] files;
            try
            {
                // Both reads must succeed before anything changes; on UnauthorizedAccessException
                // or IOException the method returns and the old listing stays.
                folders = Directory.GetDirectories(folder);
                files = Directory.GetFiles(folder);
            }
            catch (UnauthorizedAccessException)
            {
                return;
            }
            catch (IOException)
            {
                return;
            }
            // Sorting full paths orders the entries by name, since every entry shares the same
            // folder prefix.
            Array.Sort(folders);
            Array.Sort(files);
            _currentFolder = folder;
            _lblPath.Text = folder;
            _lstItems.BeginUpdate();
            _lstItems.Items.Clear();
            // GetParent returns null at a root, so no ".." entry is offered there.
            if (Directory.GetParent(folder) != null)
            {
                _lstItems.Items.Add(ParentItem);
            }
            foreach (string sub in folders)
            {
                // The trailing separator marks a folder: OpenSelected treats any entry ending with
                // it as a folder, so "Photos" plus the separator opens Combine(current, "Photos").
                _lstItems.Items.Add(Path.GetFileName(sub) + Path.DirectorySeparatorChar);
            }
            foreach (string file in files)
            {
                if (!_filterImage || IsImage(file))
                {
                    _lstItems.Items.Add(Path.GetFileName(file));
                }
            }
            _lstItems.EndUpdate();
            if (_lstItems.Items.Count > 0)
            {
                // Preselecting the first entry lets Enter or OK act at once.
                _lstItems.SelectedIndex = 0;
            }
        }

        private static bool IsImage(string file)
        {
            // For "a.jpg" the extension becomes ".JPG" and matches; a name without an extension
            // yields an empty string and returns false.
            string ext = Path.GetExtension(file).ToUpper();
            foreach (string imageExt in _imageExtensions)
            {
                if (ext == imageExt)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 打开选中的文件夹，或选中文件并关闭窗口。
        /// </summary>
        private void OpenSelected()
        {
            // SelectedItem is null when nothing is selected, and the method then does nothing.
            string item = _lstItems.SelectedItem as string;
            if (item == null)
            {
                return;
            }
            if (item == ParentItem)
            {
                DirectoryInfo parent = Directory.GetParent(_currentFolder);
                if (parent != null)
                {
                    ShowFolder(parent.FullName);
                }
                return;
            }
            if (item.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                ShowFolder(Path.Combine(_currentFolder, item.TrimEnd(Path.DirectorySeparatorChar)));
                return;
            }
            // With current folder F and item a.jpg, the result is '*' followed by Combine(F,
            // "a.jpg"); callers drop the first character to get the path. Setting DialogResult
            // ends a ShowDialog call.
            _selectFile = FileMark + Path.Combine(_currentFolder, item);
            this.DialogResult = DialogResult.OK;
        }

        private void lstItems_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                OpenSelected();
                // Marking the key handled stops the list from processing Enter itself.
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Escape)
            {
                // Back and Escape cancel the whole dialog rather than moving up a level; the user
                // goes up only through the ".." entry.
                miCancel_Click(sender, EventArgs.Empty);
                e.Handled = true;
            }
        }

        private void lstItems_DoubleClick(object sender, EventArgs e)
        {
            OpenSelected();
        }

        private void miOK_Click(object sender, EventArgs e)
        {
            OpenSelected();
        }

        private void miCancel_Click(object sender, EventArgs e)
        {
            _selectFile = string.Empty;
            this.DialogResult = DialogResult.Cancel;
        }

        #endregion
    }
}
