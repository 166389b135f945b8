/*
 * Holds two forms. HistoryFrm pages through stored chat history for one session id and shows it in
 * an output panel, while FormBase gives derived forms soft-key menu setup, modal child display and
 * title handling around reconnection. HistoryFrm loads the first page when it loads, appends each
 * further page from its menu, and can delete the stored history for its id. FormBase previews key
 * presses, so a fixed run of digit keys typed on the form toggles engineer mode, which also
 * creates or deletes a marker file and changes titles.
 */
using System.Collections.Generic;
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Controls.OutputPanel;
using Imps.Client.Mobile.Utility.History;
using Imps.Client.Mobile.Controls;
using System.Collections.Specialized;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Sp.ChatManage;

namespace Imps.Client.Mobile.Sp
{
    public class HistoryFrm : FormEx
    {
        /// <summary>
        /// Passed as the count argument of every ReadHistoryInfo call.
        /// </summary>
        private const int count = 10;
        /// <summary>
        /// Page index passed to ReadHistoryInfo; it starts at 0 and only increases.
        /// </summary>
        private int index = 0;
        private MenuItem miOK;
        private MenuItem miNextPage;
        private Label lblNickName;
        private OutputPanel historyPanel;
        private string _sid;
        private MenuItem menuItem1;
        private MenuItem miDeleteHistory;
        private MainMenu mainMenuHistory;
        protected bool _isReConnecting;
        protected string _default_Title_Text = string.Empty;
        /// <summary>
        /// Maps MenuItem keys to status strings read by ReActivateMenuItem; when null, nothing is
        /// changed.
        /// </summary>
        protected HybridDictionary _menuitemColl = null;
        public HistoryFrm(string sid)
        {
            _sid = sid;
            InitializeComponent();
            this.InitControlLocation();
        }
        /// <summary>
        /// Overrides the designer layout with the form's actual size: the label is 20 high across
        /// the full width, and the panel starts at y=24 and fills the remaining height.
        /// </summary>
        private void InitControlLocation()
        {
            this.lblNickName.Size = new Size(base.Size.Width, 20);
            this.historyPanel.Location = new Point(0, 24);
            this.historyPanel.Size = new Size(base.Size.Width, base.Size.Height - 24);
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenuHistory = new System.Windows.Forms.MainMenu();
            this.miOK = new System.Windows.Forms.MenuItem();
            this.miNextPage = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.miDeleteHistory = new System.Windows.Forms.MenuItem();
            this.lblNickName = new System.Windows.Forms.Label();
            this.historyPanel = new Imps.Client.Mobile.Controls.OutputPanel.OutputPanel();
            // 
            // mainMenuHistory
            // 
            this.mainMenuHistory.MenuItems.Add(this.miOK);
            this.mainMenuHistory.MenuItems.Add(this.miNextPage);
            // 
            // miOK
            // 
            this.miOK.Text = "返回";
            this.miOK.Click += new System.EventHandler(this.miOK_Click);
            // 
            // miNextPage
            // 
            this.miNextPage.MenuItems.Add(this.menuItem1);
            this.miNextPage.MenuItems.Add(this.miDeleteHistory);
            this.miNextPage.Text = "操作";
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "下一页";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // miDeleteHistory
            // 
            this.miDeleteHistory.Text = "删除消息历史";
            this.miDeleteHistory.Click += new System.EventHandler(this.miDeleteHistory_Click);
            // 
            // lblNickName
            // 
            this.lblNickName.Location = new System.Drawing.Point(0, 0);
            this.lblNickName.Size = new System.Drawing.Size(183, 20);
            this.lblNickName.Text = "聊天对象:";
            // 
            // historyPanel
            // 
            this.historyPanel.Location = new System.Drawing.Point(0, 24);
            this.historyPanel.Size = new System.Drawing.Size(240, 244);
            this.historyPanel.Text = "outputPanel1";
            // 
            // HistoryFrm
            // 
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.historyPanel);
            this.Controls.Add(this.lblNickName);
            this.Menu = this.mainMenuHistory;
            this.Text = "消息历史";
            this.Load += new System.EventHandler(this.HistoryFrm_Load);
        }
        #endregion
        /// <summary>
        /// A null or empty page adds nothing; each record is appended with its sender name and
        /// text, no timestamp, as a Local message.
        /// </summary>
        private void AddMessage(ArrayList recordHistoryList)
        {
            if (recordHistoryList == null || recordHistoryList.Count == 0)
                return;
            foreach (HistoryData historyData in recordHistoryList)
                historyPanel.AddMessage(historyData.FromName, historyData.Message, string.Empty, MessageType.Local);
        }
        private void HistoryFrm_Load(object sender, System.EventArgs e)
        {
            ArrayList recordHistoryList = HistoryManager.ReadHistoryInfo(index, count, _sid);
            AddMessage(recordHistoryList);
        }
        private void miOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }
        /// <summary>
        /// Advances the page index and appends that page below what is already shown, so the panel
        /// accumulates every page read so far.
        /// </summary>
        private void menuItem1_Click(object sender, EventArgs e)
        {
            index++;
            ArrayList recordHistoryList = HistoryManager.ReadHistoryInfo(index, count, _sid);
            AddMessage(recordHistoryList);
        }
        /// <summary>
        /// Removes the stored history for this session id through HistoryManager.
        /// </summary>
        private void miDeleteHistory_Click(object sender, EventArgs e)
        {
            HistoryManager.DeleteHistoryInfo(_sid);
        }
        /// <summary>
        /// An item is enabled only when its value is exactly the string "1"; any other value,
        /// including a non-string one, disables it, and keys that are not MenuItems are skipped.
        /// </summary>
        protected void ReActivateMenuItem()
        {
            if (_menuitemColl != null && _menuitemColl.Count != 0)
            {
                IDictionaryEnumerator itemEnumerator = _menuitemColl.GetEnumerator();
                while (itemEnumerator.MoveNext())
                {
                    MenuItem currentMenuItem = (itemEnumerator.Key) as MenuItem;
                    if (currentMenuItem != null)
                    {
                        string status = itemEnumerator.Value as string;
                        if (status == "1")
                            currentMenuItem.Enabled = true;
                        else
                            currentMenuItem.Enabled = false;
                    }
                }
            }
        }
        /// <summary>
        /// Restores the title kept in _default_Title_Text and reapplies the recorded menu states.
        /// </summary>
        public void SetReConnectSuccessControls()
        {
            _isReConnecting = false;
            this.Text = _default_Title_Text;
            ReActivateMenuItem();
        }
        /// <summary>
        /// Shows the reconnecting title without touching any menu items.
        /// </summary>
        public void SetReConnecttingControls()
        {
            _isReConnecting = true;
            this.Text = StringTable.ReConnecting_Form_Title;
        }
    }

    public class FormBase : Form
    {

        /// <summary>
        /// Digit sequence that toggles engineer mode when typed in order.
        /// </summary>
        const string sKeyString = "22884466";
        string _FolderPath = ToolsUtility.engineer_mode_FolderPath;
        /// <summary>
        /// Rolling buffer of recently typed digits, which the key handler trims to eight
        /// characters.
        /// </summary>
        StringBuilder sKeyBuild = new StringBuilder(14);
        public FormBase()
        {
            // KeyPreview lets the form see key presses before the focused child control does, so
            // the digit sequence works wherever focus is.
            KeyPreview = true;
            KeyPress += new KeyPressEventHandler(FormEx_KeyPress);
            // OnLoadBegin runs on Load, which captures the title after construction code has set
            // it.
            Load += delegate(object sender, EventArgs e) { OnLoadBegin(); };
        }

        #region 派生窗体使用的成员
        protected MenuItem menuItemLeft;
        protected MenuItem menuItemRight;
        protected string _default_Title_Text = string.Empty;

        /// <summary>
        /// 窗体客户区
        /// </summary>
        public fg.GdiRect ClientGdiRect
        {
            get { return new fg.GdiRect(0, 0, this.ClientSize.Width, this.ClientSize.Height); }
        }

        /// <summary>
        /// 创建左右两个软键菜单
        /// </summary>
        protected void CreateDefaultMenu(string left, string right)
        {
            menuItemLeft = new MenuItem();
            menuItemLeft.Text = left;
            menuItemRight = new MenuItem();
            menuItemRight.Text = right;
            MainMenu mainMenu = new MainMenu();
            mainMenu.MenuItems.Add(menuItemLeft);
            mainMenu.MenuItems.Add(menuItemRight);
            this.Menu = mainMenu;
        }

        /// <summary>
        /// 以模式对话框打开子窗口，打开期间登记到 ShowFormManager
        /// </summary>
        protected void ShowForm(Form child)
        {
            ShowFormManager.AddShowedForm(child);
            child.ShowDialog();
            ShowFormManager.CloseShowedForm(child);
        }

        /// <summary>
        /// 窗体加载时调用，记下标题以便重连后恢复
        /// </summary>
        protected virtual void OnLoadBegin()
        {
            _default_Title_Text = this.Text;
        }

        /// <summary>
        /// 重连中或重连成功时调用
        /// </summary>
        public virtual void OnReConnectProcess(bool isReConnectedSucceed)
        {
            // Success restores the title captured by OnLoadBegin; otherwise the shared
            // reconnecting title is shown.
            this.Text = isReConnectedSucceed ? _default_Title_Text : StringTable.ReConnecting_Form_Title;
        }
        #endregion
        private void FormEx_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Only the digits 1 to 8 are buffered because the comparisons exclude '0' and '9'; all
            // other keys leave the buffer unchanged. Example: typing 1,2,2,8,8,4,4,6,6 buffers
            // nine digits, the first is dropped, and the buffer then equals sKeyString.
            if (e.KeyChar > '0' && e.KeyChar < '9') {
                sKeyBuild.Append(e.KeyChar);
                // Keeps only the last eight digits, which is the length of sKeyString.
                if (sKeyBuild.Length > 8)
                    sKeyBuild.Remove(0, 1);
                if (sKeyString == sKeyBuild.ToString())
                {


                    // Each full match flips the setting. The buffer is not cleared, so another
                    // eight matching digits are needed for the next toggle.
                    ToolsUtility._AppConfig.IsEngineerMode = !ToolsUtility._AppConfig.IsEngineerMode;
                    if (ToolsUtility._AppConfig.IsEngineerMode)
                    {
                        ToolsUtility.CreateLogGprsWrite("Wm","V2.2");
                        this.Text = "工程模式";
                        try
                        {
                            // Creates an empty marker file at the engineer-mode path and closes
                            // the stream at once; IO errors are ignored.
                            System.IO.File.Create(_FolderPath).Close();
                        }
                        catch (System.IO.IOException)
                        {
                        }
                    }
                    else
                    {
                        this.Text = "飞信";
                        // When engineer mode is turned off, the marker file is deleted only if it
                        // exists, and IO errors on delete are ignored.
                        if (!System.IO.File.Exists(_FolderPath))
                            return;
                        try
                        {
                            System.IO.File.Delete(_FolderPath);
                        }
                        catch (System.IO.IOException)
                        {
                        }
                    }
                    // Resets the main form's title to the standard StringTable title after either
                    // toggle.
                    Imps.Client.Mobile.Sp.Refactoring.MainFormControlManager.MyMainForm.Text = StringTable.Windows_MainfForm_Title;                  
                }
            }
        }
    }
}
