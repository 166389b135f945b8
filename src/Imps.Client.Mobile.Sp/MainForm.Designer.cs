using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using TabControlEx;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Api;
using Imps.Client.Mobile.Api.Today;
using Imps.Client.Mobile.Api.shnotify;
using Imps.Client.Mobile.Utility;
using Imps.Client.IMCore;
using Imps.Client.Mobile.AutoUpdater.Common;
using Imps.Client.UI.Utility;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;
using Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp
{
	/// <summary>
	/// 飞信主界面Class
	/// </summary>
	public partial class MainForm : FormEx
	{
		#region control variable
        private TabControlEx.TabControl tabControl2;
        public TabControlEx.TabPage ContactsPage;
		private Imps.Client.Mobile.Controls.TreeViewEx.TreeViewEx tvExContactInfo;
        private NetEvnetManager _netEventRegisterManager;
		#endregion control variable

        #region Initialization Definition
		/// <summary>
		/// Initializes a new instance of the <see cref="MainForm"/> class.
		/// </summary>
		public MainForm()
		{
			//Load the controls from designer file
			InitializeComponent();

            this._netEventRegisterManager = new NetEvnetManager();

            LoadUIString();

            #region 界面相关操作
            MainFormControlManager.MyMainForm = this;

            //Set ContactPage
            this.ContactsPage = MainFormControlManager.GetContactPage;
            this.tabControl2.Controls.Add(this.ContactsPage);

            this.tvExContactInfo = TreeViewManager.GetContactTreeView;
            this.ContactsPage.Controls.Add(this.tvExContactInfo);

            #region 重写TabedList方法
            MainFormControlManager.TabPageContainer = this.tabControl2;
            #endregion

            #region 注册事件
            tvExContactInfo.DrawCompleted += new EventHandler(tvExContactInfo_DrawCompleted);

            //注册右键菜单
            this.tvExContactInfo.customcm = MenuFactory.GetContextMenu(null);
            #endregion

            #endregion

            #region init variable
            MainFormControlManager.GetMainformMainMenu = this.Menu;

			ToolsUtility.ipanel = new InputPanel();
            #endregion

            //注册按键事件
            this.tabControl2.tbKeyDeal.KeyDown +=
                new KeyEventHandler(tbKeyDeal_KeyDown);
            tvExContactInfo.FilterKeyDown += new KeyEventHandler(tvExContactInfo_FilterKeyDown);
            TreeViewManager.GetGroupTreeView.FilterKeyDown += new KeyEventHandler(tvExContactInfo_FilterKeyDown);
		}
        #endregion

        #region MainForm事件
        private void tbKeyDeal_KeyDown(object sender, KeyEventArgs e)
        {
            #region 业务处理
            switch (e.KeyCode)
            {
                case Keys.Right://right key
                case Keys.Left://left key
                    this.tabControl2.TabControl_KeyDown(sender, e);
                    break;
                case Keys.Up://Up key
                case Keys.Down://Down key
                default:
                    switch (this.tabControl2.SelectedTabPage.TabPageType)
                    {
                        case TabPageType.ContactsPage:
                            MainFormControlManager.GetContactsTreeView.TreeViewKeyDown(e);
                            break;
                        case TabPageType.GroupsPage:
                            MainFormControlManager.GetPGGroupTreeView.TreeViewKeyDown(e);
                            break;
                        case TabPageType.ChattingPage:
                            ((OwnerDrawListBox)MainFormControlManager.GetChattingList).BaseKeyDown(e);
                            break;
                        case TabPageType.InfoPage:
                            Control c = NewsInfoItemManager.GetNewsInfoControl;
                            if (c is InfoContent)
                            {
                                InfoContent ic = c as InfoContent;
                                if (ic != null)
                                {
                                    ic.BaseKeyDown(e);
                                }
                            }
                            else if (c is InfoList)
                            {
                                InfoList il = c as InfoList;
                                if (il != null)
                                {
                                    il.BaseKeyDown(e);
                                }
                            }
                            break;
                    }
                    break;
            }
            #endregion
        }

        private void LoadUIString()
        {
            this.Text = StringTable.Windows_MainfForm_Title;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region 初始化Control属性
        private void InitFont()
        {
            //基本Control设置
            this.tabControl2.TipFont = StringTable.CommonClass.systemFont;
        }
        #endregion
        #region 同步用MainMenu更新
        /// <summary>
        /// 更换MainMenu
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void MenuExchangeSet()
        {
            #region 同步MainMenu更新，修正由于列表刷新同MainMenu部分不同步问题
            lock (MainFormManager._SyncLookMenuExchange)
            {
                if (this._selectedTabPage != null && !(this._selectedTabPage.Tag is String))
                {
                    TabPageTag tag = this._selectedTabPage.Tag as TabPageTag;
                    tag._IsInputEnabled = ToolsUtility.ipanel.Enabled;
                }

                this._selectedTabPage = this.tabControl2.SelectedTabPage;

                #region MainMenu设置

                if (this._selectedTabPage != null)
                {
                    //如果已登录，则显示联系人面板，菜单，并刷新
                    if (Common._loginStatu == LoginModel.Login)
                    {
                        if ((this._selectedTabPage.Tag as TabPageTag)._tabpageTypes == TabPageType.ContactsPage)
                        {
                            if (ToolsUtility.ipanel != null)
                                ToolsUtility.ipanel.Enabled = false;

                            this.SetContactPageMainMenuByNode(
                                MainFormControlManager.SelectedTreeNode,
                                true);
                        }
                        else if ((this._selectedTabPage.Tag as TabPageTag)._tabpageTypes == TabPageType.GroupsPage)
                        {
                            if (GroupCategoryUtility.GroupCategoryInfo == null)
                                Common.GetHttpManagerInstance().GetGroupCategory();
                            this.Menu = MainFormControlManager.GetGroupsMainMenu;
                        }
                        else if (this._selectedTabPage.TabPageType == TabPageType.InfoPage)
                        {
                            switch (NewsInfoItemManager.eNewsInfoMenuType)
                            {
                                case NewsInfoMenuType.Open:
                                    this.Menu = MainFormControlManager.GetNewsInfoMainMenu_Open;
                                    NewsInfoItemManager.OnReturnIndex_Click();
                                    break;
                                case NewsInfoMenuType.NewsInfoCatalog:
                                    this.Menu = MainFormControlManager.GetNewsInfoMainMenu_Open;
                                    break;
                                case NewsInfoMenuType.NewsInfoTitle:
                                    this.Menu = MainFormControlManager.GetNewsInfoMainMenu;
                                    break;
                                default:
                                    this.Menu = MainFormControlManager.GetNewsInfoMainMenu_Return;
                                    break;
                            }
                            
                        }
                        else if (this._selectedTabPage.TabPageType == TabPageType.ChattingPage)
                        {
                            ChattingManager.SetChattingListDefaultSelected(0, false);
                            this.Menu = MainFormControlManager.GetChattingMainMenu;
                        }
                    }
                    else//如果未登录状态下，显示出错信息
                    {
                        if ((this._selectedTabPage.Tag as TabPageTag)._tabpageTypes == TabPageType.ContactsPage)
                        {

                            if (ToolsUtility.ipanel != null)
                                ToolsUtility.ipanel.Enabled = false;

                            this.SetContactPageDefaultMainMenu(false);
                        }
                        else if (this._selectedTabPage.TabPageType == TabPageType.ChattingPage)
                        {
                            ChattingManager.SetChattingListDefaultSelected(0, false);
                            this.Menu = MainFormControlManager.GetChattingMainMenu;
                        } 
                    }
                }
                #endregion
            }
            #endregion

        }

        private void SetContactPageMainMenuByNode(TreeNodeEx node, bool isOnlineContactMenu)
        {
            if (node == null)
                SetContactPageDefaultMainMenu(isOnlineContactMenu);
            else
            {
                if (node.Contact._friendsType == FriendsType.DynamicGroup ||
                node.Contact._friendsType == FriendsType.StaticGroup)
                {
                    this.Menu = MainFormControlManager.GetAddressListMainMenu;
                }
                else
                {
                    this.SetContactPageDefaultMainMenu(isOnlineContactMenu);
                }
            }
        }

        private void SetContactPageDefaultMainMenu(bool isOnlineContactMenu)
        {
            if (isOnlineContactMenu)
            {
                this.Menu = MainFormControlManager.GetContactsMainMenu;
            }
            else
            {
                this.Menu = MainFormControlManager.GetOfflineMainMenu;
            }
        }

        #endregion

        #region
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            //// tabControl2
            ////
            this.tabControl2 = new TabControlEx.TabControl();
            this.tabControl2.Location = new System.Drawing.Point(0, 0);
            this.tabControl2.Size = new System.Drawing.Size(176, 180);
            this.tabControl2.TabPageChange += new EventHandler(tabControl2_TabPageChange);
            this.tabControl2.NewMessageClick += new EventHandler(tabControl2_NewMessageClick);
            // 
            // MainForm
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Controls.Add(this.tabControl2);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.Deactivate += new System.EventHandler(this.MainForm_Deactivate);
            this.GotFocus += new System.EventHandler(this.MainForm_GotFocus);

        }
        #endregion

        private void MainForm_GotFocus(object sender, EventArgs e)
        {
            this.tabControl2.tbKeyDeal.Focus();
        }

        #region Form Events
        void MainForm_Deactivate(object sender, EventArgs e)
        {
            FetionApiCallBackManager._IsFetionActive = false;

            FetionApiCallBackManager.GetTodayManagerInstance().UpdateMsgToToday(TodayApi.enumUpdateReason.IdleTimeChanged);
        }

        void MainForm_Activated(object sender, EventArgs e)
        {
            FetionApiCallBackManager._IsFetionActive = true;
            this.tabControl2.tbKeyDeal.Focus();
        }

        void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
        #endregion

        public void ShowMessageBox(string sTitle, string sMsg)
        {
            MessageBox.Show(sMsg, sTitle);
        }

        #region 业务方法
        void tvExContactInfo_DrawCompleted(object sender, EventArgs e)
        {
            if (Common._loginStatu == LoginModel.Login)
            {
                MenuExchangeSet();
                tvExContactInfo.DrawCompleted -= tvExContactInfo_DrawCompleted;
            }
        }
        #endregion

        void tabControl2_TabPageChange(object sender, EventArgs arg)
        {
            MenuExchangeSet();
        }

        void tabControl2_NewMessageClick(object sender, EventArgs e)
        {
        }

        private void LoadMainForm()
        {
            InitFont();

            //初始化网络线程Client
            //此处修改Net模块加入后的初始化代码
            this._netEventRegisterManager.InitializeNetClient();

            //初始化Api
            FetionApiCallBackManager.GetTodayManagerInstance().InitFetionTodayTool();
            FetionApiCallBackManager.GetTodayManagerInstance().InitShellNotifyHwnd();

            //判断是否是首次使用
            CommonManager.CheckUpConfigure();

            if (ProgramManager.Login())
            {
                ShNotifyApi.SetDefaultNotify();

                SmsModel.SmsListenerStart();
                
                MainFormControlManager.IsConnecting = false;
                ProgramManager.LoginSuccessAndReLoadMainForm();
            }
            else
            {
                ProgramManager.CheckLoginStatus();
            }
            this.tabControl2.SetSelectTabPage(this.ContactsPage);

            this.tabControl2.tbKeyDeal.Focus();
        }
        #region working
        private void MainForm_Load(object sender, EventArgs e)
        {
            this.tabControl2.tbKeyDeal.Focus();
            ShowFormManager.AddShowedForm(this);
            if (PInvokeLib.ScreenExpulpate.Qvga == PInvokeLib.GetScreenExpulpate())
            {
                ToolsUtility._IsQvgaModel = true;
            }
            else
            {
                ToolsUtility._IsQvgaModel = false;
            }
            //要先设置大小，再加载其他东西
            this.InitControlSize();
            this.ContactsPage.TabPageType = TabPageType.ContactsPage;
            LoadMainForm();
            this.tabControl2.tbKeyDeal.Focus();
            ToolsUtility.TreeView = this.tvExContactInfo;
            this.tabControl2.tbKeyDeal.Focus();
        }
        #endregion

        private void InitControlSize()
        {
            this.ContactsPage.Location = new System.Drawing.Point(0, ToolsUtility.TabControlHeight_MainForm);
            this.tabControl2.Size = this.Size;
            this.ContactsPage.Size = new System.Drawing.Size(this.Size.Width, this.Size.Height - ToolsUtility.TabControlHeight_MainForm);
        }
        #endregion methods
    }    
}
