/*
 * Builds the soft-key menu for three news-information screens. The screen is chosen by a
 * NewsInfoMenuType argument; the TabPageTag override ignores its argument. Catalog screens get
 * only a left "Open" key. Title screens also get a right "Options" popup for paging and returning,
 * and content screens get only a left "Return" key. Each click is forwarded to a static
 * NewsInfoItemManager method, so this class keeps no navigation state. GetMainMenu adds nothing,
 * so the menu holds only what an earlier CreateMainMenu(NewsInfoMenuType) call put there.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Util;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    public class NewsInfoMenu : MenuBase
    {
        public NewsInfoMenu()
            : base()
        {
        }

        /// <summary>
        /// Leaves the menu unchanged; callers build this menu through the NewsInfoMenuType
        /// overload.
        /// </summary>
        public override void CreateMainMenu(TabPageTag tag)
        {

        }
        public void CreateMainMenu(NewsInfoMenuType menuType)
        {
            // Example: NewsInfoTitle first runs CreateLeftMenu_Open, which clears the main menu
            // and adds the left key, then CreateRightMenu_Option appends the right key, giving
            // left then right; any unlisted value leaves the menu as it was.
            switch (menuType)
            {
                case NewsInfoMenuType.NewsInfoCatalog:
                    CreateLeftMenu_Open();
                    break;
                case NewsInfoMenuType.NewsInfoTitle:
                    CreateLeftMenu_Open();
                    CreateRightMenu_Option();
                    break;
                case NewsInfoMenuType.NewsInfoContent:
                    CreateLeftMenu_Return();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the base menu as it stands, without building anything.
        /// </summary>
        public override MainMenu GetMainMenu()
        {
            return base.GetMainMenu();
        }

        /// ////////////////////////////
        /// 创建左键菜单项
        /// ////////////////////////////

        /// <summary>
        /// 创建左键的“打开”菜单项
        /// </summary>
        private void CreateLeftMenu_Open()
        {
            _myLeftMenuItem.Text = "打开";
            _myLeftMenuItem.Click += new EventHandler(_myOpenMenu_Click);

            // Clearing removes any right key added earlier, so switching to the catalog or content
            // screen leaves only the left key.
            _myMainMenu.MenuItems.Clear();
            _myMainMenu.MenuItems.Add(_myLeftMenuItem);
        }
        /// <summary>
        /// 左键的“打开”菜单的处理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _myOpenMenu_Click(object sender, EventArgs e)
        {
            NewsInfoItemManager.OnOpen_Click();
        }


        /// <summary>
        /// 创建左键的“返回”菜单项
        /// </summary>
        private void CreateLeftMenu_Return() 
        {
            // The same _myLeftMenuItem object is reused and only its text changes between "Open"
            // and "Return".
            _myLeftMenuItem.Text = "返回";
            _myLeftMenuItem.Click += new EventHandler(_myReturnFromContentMenu_Click);

            // The clear also drops the title screen's right key, so the content screen shows the
            // left key alone.
            _myMainMenu.MenuItems.Clear();
            _myMainMenu.MenuItems.Add(_myLeftMenuItem);
        }
        /// <summary>
        /// 左键的“返回”菜单的处理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _myReturnFromContentMenu_Click(object sender, EventArgs e)
        {
            // Leaving the content screen goes to NewsInfoItemManager.OnReturnFromContent_Click,
            // which is separate from the Options popup's return item.
            NewsInfoItemManager.OnReturnFromContent_Click();
        }

        /// <summary>
        /// “返回”菜单的处理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _myReturnMenu_Click(object sender, EventArgs e)
        {
            NewsInfoItemManager.OnReturn_Click();
        }

        /// <summary>
        /// “返回首页”菜单的处理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _myReturnIndexMenu_Click(object sender, EventArgs e)
        {
            NewsInfoItemManager.OnReturnIndex_Click();
        }
        /// <summary>
        /// “下一页”菜单的处理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _myNextMenu_Click(object sender, EventArgs e)
        {
            NewsInfoItemManager.OnNext_Click();
        }
        /// <summary>
        /// “上一页”菜单的处理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _myPrevMenu_Click(object sender, EventArgs e)
        {
            NewsInfoItemManager.OnPrev_Click();
        }


        //////////////////////////////////
        ///创建右键菜单
        //////////////////////////////////

        private void CreateRightMenu_Option()
        {
            // The sub-items are created fresh on each call and appended after any already in
            // _myRightMenuItem; they appear in the order added below, not the order they are
            // created.
            _myRightMenuItem.Text = "选项";
            MenuItem miPrev = new MenuItem();
            miPrev.Text = "上一页";
            miPrev.Click += new EventHandler(_myPrevMenu_Click);
            MenuItem miNext = new MenuItem();
            miNext.Text = "下一页";
            miNext.Click += new EventHandler(_myNextMenu_Click);
            MenuItem miReturn = new MenuItem();
            miReturn.Text = "返回";
            miReturn.Click += new EventHandler(_myReturnMenu_Click);
            MenuItem miReturnIndex = new MenuItem();
            miReturnIndex.Text = "返回首页";
            miReturnIndex.Click += new EventHandler(_myReturnIndexMenu_Click);
            _myRightMenuItem.MenuItems.Add(miReturnIndex);
            _myRightMenuItem.MenuItems.Add(miPrev);
            _myRightMenuItem.MenuItems.Add(miNext);
            _myRightMenuItem.MenuItems.Add(miReturn);
            // Appended after the left key that CreateLeftMenu_Open has just added.
            _myMainMenu.MenuItems.Add(_myRightMenuItem);
        }
    }
}
