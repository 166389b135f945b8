/*
 * Browses the News tab through its three levels: the category index, a category's title list and
 * an article, then back up. Each step selects a row and clicks a menu item on the UI thread
 * through Press or Option. It then polls Titles() or the content list until the server's reply has
 * filled the view. Titles() joins the visible title list's texts with ';', so each expected string
 * names every row in order. An empty result means the list is hidden.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Utility;
using Xunit;

namespace Fetion.Tests
{
    /// <summary>The News tab and browsing the news.</summary>
    public class NewsTests
    {
        [Fact]
        public void NewsTabShowsTheIndexAndOpensCategoriesAndArticles()
        {
            FetionFixture app = FetionFixture.Instance;
            ShowNewsTab();
            // The index must list exactly the three categories in this order before the tab tip,
            // page counter and menu are checked.
            FetionFixture.WaitUntil(delegate() { return Titles() == "新闻;天气;体育;"; }, "the news index");
            app.OnUi(delegate()
            {
                Assert.Equal("飞信资讯", MainFormControlManager.GetNewsInfoTabPage.TipText);
                Assert.Equal("(1/1)", MainFormControlManager.GetNewsInfoTabPage.TipText2);
                Assert.Same(MainFormControlManager.GetNewsInfoMainMenu_Open, FetionFixture.MainForm.Menu);
            });
            // The category icon is polled on its own, because it can arrive after the titles.
            FetionFixture.WaitUntil(delegate() { return Item(0).PrefixImage != null && Item(0).PrefixImage.Width == 16; }, "category icon");

            // "打开" on 新闻: its article titles
            Press(0, MainFormControlManager.GetNewsInfoMainMenu_Open.MenuItems[0]);
            FetionFixture.WaitUntil(delegate() { return Titles() == "飞信新版本发布;冬季出行提示;"; }, "the titles of 新闻");
            app.OnUi(delegate()
            {
                Assert.Equal("新闻", MainFormControlManager.GetNewsInfoTabPage.TipText);
                Assert.Equal("2026-12-01 10:00", Item(0).DateTime);
                Assert.Same(MainFormControlManager.GetNewsInfoMainMenu, FetionFixture.MainForm.Menu);
            });

            // "打开" on the first title: the article's text and picture
            Press(0, MainFormControlManager.GetNewsInfoMainMenu.MenuItems[0]);
            // The article view holds three content items: item 0 carries the text and item 2 the
            // picture. The picture loads later, so it has its own wait.
            FetionFixture.WaitUntil(delegate() { return NewsInfoItemManager.GetNewsInfoContent.ListControlItems.Count == 3; }, "the article");
            FetionFixture.WaitUntil(delegate() { return ContentItem(2).Image != null; }, "the article's picture");
            app.OnUi(delegate()
            {
                Assert.True(NewsInfoItemManager.GetNewsInfoContent.Visible);
                Assert.False(NewsInfoItemManager.GetNewsInfoListDetail.Visible);
                Assert.Equal("飞信新版本发布", MainFormControlManager.GetNewsInfoTabPage.TipText);
                Assert.Contains("飞信智能手机版推出新版本。", ContentItem(0).Text);
                Assert.Equal(120, ContentItem(2).Image.Width);
                Assert.Same(MainFormControlManager.GetNewsInfoMainMenu_Return, FetionFixture.MainForm.Menu);
            });

            // "返回" from the article: the titles again; "选项" › "返回": the index
            app.OnUi(delegate() { MainFormControlManager.GetNewsInfoMainMenu_Return.MenuItems[0].PerformClick(); });
            // Returning from an article needs both the titles and the title list visible again.
            // Titles() alone reads "" while the list is hidden.
            FetionFixture.WaitUntil(delegate() { return Titles() == "飞信新版本发布;冬季出行提示;" && NewsInfoItemManager.GetNewsInfoListDetail.Visible; }, "back to the titles");
            // From the title list, Return in the Options submenu goes up to the category index.
            app.OnUi(delegate() { Option("返回").PerformClick(); });
            FetionFixture.WaitUntil(delegate() { return Titles() == "新闻;天气;体育;"; }, "back to the index");
        }

        [Fact]
        public void LongTitleListsArePagedByTen()
        {
            FetionFixture app = FetionFixture.Instance;
            ShowNewsTab();
            FetionFixture.WaitUntil(delegate() { return Titles() == "新闻;天气;体育;"; }, "the news index");
            Press(2, MainFormControlManager.GetNewsInfoMainMenu_Open.MenuItems[0]);
            // A page shows ten titles. Ten entries each ending in ';' split into eleven parts, the
            // last one empty. The twelve sports titles therefore page as ten plus two, and the
            // counter shows (1/2).
            FetionFixture.WaitUntil(delegate() { return Titles().StartsWith("体育快讯1;") && Titles().Split(';').Length == 11; }, "first page of 体育");
            app.OnUi(delegate()
            {
                Assert.Equal("(1/2)", MainFormControlManager.GetNewsInfoTabPage.TipText2);
                Assert.False(Option("上一页").Enabled);
                Assert.True(Option("下一页").Enabled);
                // Next page is clicked inside the same UI call that checked its Enabled state.
                Option("下一页").PerformClick();
            });
            FetionFixture.WaitUntil(delegate() { return Titles() == "体育快讯11;体育快讯12;"; }, "second page");
            app.OnUi(delegate()
            {
                Assert.Equal("(2/2)", MainFormControlManager.GetNewsInfoTabPage.TipText2);
                Assert.True(Option("上一页").Enabled);
                Assert.False(Option("下一页").Enabled);
                Option("上一页").PerformClick();
            });
            FetionFixture.WaitUntil(delegate() { return Titles().StartsWith("体育快讯1;") && Titles().Split(';').Length == 11; }, "first page again");
            // "返回首页" goes straight from the title pages to the index.
            app.OnUi(delegate() { Option("返回首页").PerformClick(); });
            FetionFixture.WaitUntil(delegate() { return Titles() == "新闻;天气;体育;"; }, "the index");
        }

        #region helpers

        /// <summary>Selects the News tab once the main window has finished loading (the tab is added at login).</summary>
        private static void ShowNewsTab()
        {
            // The tab is selected only once ToolsUtility.TreeView is set, which this wait takes as
            // the sign that the main window has loaded.
            FetionFixture.WaitUntil(delegate() { return ToolsUtility.TreeView != null; }, "main window loaded");
            FetionFixture.Instance.OnUi(delegate()
            {
                MainFormControlManager.TabPageContainer.SetSelectTabPage(MainFormControlManager.GetNewsInfoTabPage);
            });
        }

        /// <summary>The titles shown in the list, each followed by ';'.</summary>
        private static string Titles()
        {
            InfoList list = NewsInfoItemManager.GetNewsInfoListDetail;
            string s = "";
            // A hidden list gives "", so a wait for titles cannot pass while the article view is
            // showing.
            if (!list.Visible)
                return s;
            foreach (object o in list.ListControlItems)
                s += ((InfoListItem)o).Text + ";";
            return s;
        }

        private static InfoListItem Item(int index)
        {
            // Items are cast to InfoListItem, and an index past the end throws.
            return (InfoListItem)NewsInfoItemManager.GetNewsInfoListDetail.ListControlItems[index];
        }

        private static InfoContentItem ContentItem(int index)
        {
            return (InfoContentItem)NewsInfoItemManager.GetNewsInfoContent.ListControlItems[index];
        }

        /// <summary>Selects a row of the list and presses the menu item.</summary>
        private static void Press(int row, MenuItem item)
        {
            FetionFixture.Instance.OnUi(delegate()
            {
                // Asserting Enabled first makes a menu that is disabled for this row fail at once,
                // instead of the later wait timing out.
                Assert.True(item.Enabled);
                NewsInfoItemManager.GetNewsInfoListDetail.SelectedIndex = row;
                item.PerformClick();
            });
        }

        /// <summary>An item of the title list's "选项" menu.</summary>
        private static MenuItem Option(string text)
        {
            // Item 1 of the title-list menu is the Options submenu. A missing entry throws with
            // its text.
            foreach (MenuItem mi in MainFormControlManager.GetNewsInfoMainMenu.MenuItems[1].MenuItems)
                if (mi.Text == text)
                    return mi;
            throw new Exception("no menu item " + text);
        }

        #endregion
    }
}
