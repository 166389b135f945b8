/*
 * Drives the news browser tab. Two lazily created controls, a title list and a content view, share
 * one screen and are swapped by visibility. Menu handlers and the list's selection event send
 * requests through the news info manager. OnUpdateNewsInfo receives the replies and redraws the
 * list one page of ten at a time, renders an article, or fills in icons as they arrive. All state
 * is static, including the current parent id, page number and page count, so a request and its
 * reply meet through these fields. The list and content getters must run before any handler,
 * because the handlers use the fields directly.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Utility;


namespace Imps.Client.Mobile.Sp.Refactoring
{
    /// <summary>
    /// 咨询信息对象管理
    /// </summary>
    public class NewsInfoItemManager
    {
        #region ==== Variable ======================================
        /// <summary>
        /// Holds the control currently on display, either the list or the content view. It is set
        /// after each list or content refresh.
        /// </summary>
        private static System.Windows.Forms.Control  _control = null;
        /// <summary>
        /// 每页显示的信息条数
        /// </summary>
        private const int _nPageItemCount = 10;

        /// <summary>
        /// One-based page within the current catalog. It is reset to one when a different catalog
        /// arrives, on return from the list and on the home command.
        /// </summary>
        private static int _nPageNo = 1;
        private static NewsInfoMenuType _newsInfoMenuType;
        private static InfoList _infoListDetail;
        private static InfoContent _infoContent;
        /// <summary>
        /// Id of the catalog being shown, or of the parent catalog when an article is shown. Paging
        /// and return requests fetch this id again.
        /// </summary>
        private static string _sPid;
        /// <summary>
        /// Number of pages in the current catalog, rounded up by SetNPMenuStatus.
        /// </summary>
        private static int _nPageCount;
        /// <summary>
        /// These two flags mirror the enabled state of the next-page and previous-page menu items,
        /// for GetNextMenuStatus and GetPrevMenuStatus.
        /// </summary>
        private static bool _bShowNext;
        private static bool _bShowPrev;
        /// <summary>
        /// Tip text saved while the disconnect message is shown; it is put back on reconnect.
        /// </summary>
        private static string _sTipText = null;
        private static string _sTipText2 = null;	//用于存储上一个显示条
        #endregion ==== Variable =================================================

        #region ==== Constructor ==============
        public NewsInfoItemManager()
        {
        }
        #endregion ==== Constructor =================================================

        #region ==== Property ==============
        public static Control GetNewsInfoControl
        {
            get { return _control; }
        }
        #endregion ==== Property =================================================


        #region ==== Method ==============
        /// <summary>
        /// 刷新UI，收到咨询返回值时调用
        /// </summary>
        /// <param name="sender">NewsInfoEntry 实例对象</param>
        /// <param name="e">NewsInfoEventArgs</param>
        public static void OnUpdateNewsInfo(object sender, EventArgs e)
        {
			// Any exception here is swallowed silently. This includes the one thrown when e is not
			// a NewsInfoEventArgs and the cast yields null.
			try
			{
				NewsInfoEventArgs newsEventArgs = e as NewsInfoEventArgs;
				NewsInfoEntryBase newsInfoEntry = newsEventArgs.Details;

				switch (newsEventArgs.httpEventType)
				{
					// Catalog and title replies both redraw the list, then the menu set is swapped
					// for the new view.
					case HttpEventType.NewsEntryType_Title:
					case HttpEventType.NewsEntryType_SubCatalog:
						OnChangeTitle(newsEventArgs);
						MainFormControlManager.MyMainForm.MenuExchangeSet();
						break;
					case HttpEventType.NewsEntryType_Content:
						_newsInfoMenuType = NewsInfoMenuType.NewsInfoContent;
						OnChangeContent(newsEventArgs);
						MainFormControlManager.MyMainForm.MenuExchangeSet();
						break;
					// Icon replies only patch images; they leave the loading state and the menus
					// untouched.
					case HttpEventType.NewsEntryType_Icon:
						OnChangeIcon(newsEventArgs);
						break;
					// On failure, or on any unknown reply, the loading state is cleared and both
					// open items are re-enabled so the user can retry. Only the failure case shows
					// a message.
					case HttpEventType.Failed_HttpEventHandle:
						_infoListDetail.Loading = false;
						((Menu)MainFormControlManager.GetNewsInfoMainMenu).MenuItems[0].Enabled = true;
						((Menu)MainFormControlManager.GetNewsInfoMainMenu_Open).MenuItems[0].Enabled = true;

						MessageBox.Show("获取咨询内容失败", "");
						break;
					default:
						_infoListDetail.Loading = false;
						((Menu)MainFormControlManager.GetNewsInfoMainMenu).MenuItems[0].Enabled = true;
						((Menu)MainFormControlManager.GetNewsInfoMainMenu_Open).MenuItems[0].Enabled = true;
						break;
				}
			}
			catch
			{
			}
        }
        private static void ShotTipText(string sTitle, string sPageNum, string sPageCount)
        {
            //显示时更新显示条

            MainFormControlManager.GetNewsInfoTabPage.TipText = sTitle;
            // TipText2 shows the position as (page/count), for example (3/3) on the last of three
            // pages.
            MainFormControlManager.GetNewsInfoTabPage.TipText2 = string.Format("({0}/{1})", sPageNum, sPageCount);

        }
        /// <summary>
        /// 刷新UI+显示
        /// </summary>
        /// <param name="e"></param>
        private static void OnChangeTitle(NewsInfoEventArgs e)
        {
            //更新页签
            _infoListDetail.Loading = false;
            ((Menu)MainFormControlManager.GetNewsInfoMainMenu).MenuItems[0].Enabled = true;
            ((Menu)MainFormControlManager.GetNewsInfoMainMenu_Open).MenuItems[0].Enabled = true;
            // The list replaces the content view, and its items are rebuilt from scratch for the
            // page chosen below.
            _infoListDetail.Visible = true;
            _infoContent.Visible = false;
            _infoListDetail.ListControlItems.Clear();

            // An entry whose parent id equals its own id is treated as a top-level catalog; any
            // other entry is a title list. GetImage reads this type to pick default icons.
            if (e.Details.sPid == e.Details.sID)
                _newsInfoMenuType = NewsInfoMenuType.NewsInfoCatalog;
            else
                _newsInfoMenuType = NewsInfoMenuType.NewsInfoTitle;
            NewsInfoCatalogEntry newsInfoCatalogEntry = new NewsInfoCatalogEntry();
          	newsInfoCatalogEntry = e.Details as NewsInfoCatalogEntry;
            // A different catalog starts at page one. A reply for the same catalog keeps the page
            // number set by OnNext_Click or OnPrev_Click.
            if (_sPid != newsInfoCatalogEntry.sID)
                _nPageNo = 1;
            _sPid = newsInfoCatalogEntry.sID;
            int nArrCount = newsInfoCatalogEntry.oSubCatalogsArr.Count;
            SetNPMenuStatus(nArrCount); //根据数据列表总数量计算出是否显示上下页标识
            NewsInfoEntryBase newInfoItem;
            // Works out the slice for the current page. With 23 items on page 3, nIndex is 20, the
            // remaining count of 3 stays under ten, and the loop runs from 20 to 22. A full page
            // is capped at ten items.
            int nIndex = (_nPageNo - 1) * _nPageItemCount;
            nArrCount -= ((_nPageNo - 1) * _nPageItemCount);
            if (nArrCount > _nPageItemCount)
                nArrCount = _nPageItemCount;
            nArrCount += nIndex;
            ShotTipText(newsInfoCatalogEntry.sTitle, _nPageNo.ToString(), _nPageCount.ToString());
            for (; nIndex < nArrCount; nIndex++)
            {
                newInfoItem = newsInfoCatalogEntry.oSubCatalogsArr[nIndex] as NewsInfoEntryBase;
                InfoListItem infoItem = new InfoListItem();
                infoItem.Text = newInfoItem.sTitle;
                infoItem.Pid = newsInfoCatalogEntry.sID;
                infoItem.PagePid = newsInfoCatalogEntry.sPid;
                infoItem.Sid = newInfoItem.sID;
                infoItem.ImgUrl = newInfoItem.sIconUrl;
                // Only entries of type 1 that have a timestamp show a date, formatted as
                // year-month-day hours:minutes.
                if (newInfoItem.sTimeStamp != "" && newInfoItem.nType == 1)
                    infoItem.DateTime = Convert.ToDateTime(newInfoItem.sTimeStamp).ToString("yyyy-MM-dd HH:mm");
                if (newInfoItem.sIconUrl == "")//没有图标返回时按类型显示默认图标
                    infoItem.PrefixImage = GetImage(newInfoItem.nType);
                else
                    infoItem.PrefixImage = newInfoItem.LogoImg;

                _infoListDetail.ListControlItems.Add(infoItem);
            }
            // The selection and scroll offset are taken from the reply entry rather than kept from
            // the previous list.
            _infoListDetail.SelectedIndex = newsInfoCatalogEntry.m_nSelectIndex;
            _infoListDetail.StartY = newsInfoCatalogEntry.m_nStartY;
            _infoListDetail.Invalidate();
            _control = _infoListDetail;
            _infoListDetail.Refresh();
        }
        /// <summary>
        /// 根据条目数量计算出哪些需要显示了。
        /// </summary>
        /// <param name="nCatalogCount">条目数量</param>
        private static void SetNPMenuStatus(int nCatalogCount)
        {
            // Rounds up: 23 items give 2 full pages plus a remainder, so 3 pages. Zero items give
            // zero pages; both flags are cleared and the menus are left as they were.
            _nPageCount = nCatalogCount / _nPageItemCount;//  每10条算一页
            if ((nCatalogCount % _nPageItemCount) > 0)
                _nPageCount++;
            if (_nPageCount == 0)
            {
                _bShowPrev = false;
                _bShowNext = false;
            }
            else
            {
                // Next is disabled on the last page and previous on the first, so a single page
                // disables both. Menu item 1 holds the paging submenu, where index 2 is next and
                // index 1 is previous.
                if (_nPageNo == _nPageCount)    //下一页标识处理
                {
                    _bShowNext = false;
                    ((Menu)((Menu)MainFormControlManager.GetNewsInfoMainMenu).MenuItems[1]).MenuItems[2].Enabled = false;

                }
                else
                {
                    _bShowNext = true;
                    ((Menu)((Menu)MainFormControlManager.GetNewsInfoMainMenu).MenuItems[1]).MenuItems[2].Enabled = true;
                }
                if (_nPageNo == 1)				//上一页标识处理
                {
                    _bShowPrev = false;
                    ((Menu)((Menu)MainFormControlManager.GetNewsInfoMainMenu).MenuItems[1]).MenuItems[1].Enabled = false;
                }
                else
                {
                    _bShowPrev = true;
                    ((Menu)((Menu)MainFormControlManager.GetNewsInfoMainMenu).MenuItems[1]).MenuItems[1].Enabled = true;
                }

            }
        }
        /// <summary>
        /// 根据类型返回图像
        /// </summary>
        /// <param name="nType"></param>
        /// <returns></returns>
        private static Image GetImage(int nType)
        {
            // The catalog view uses the channel icon. The title view uses the column icon for type
            // 0 and the focus-news icon otherwise. Any other view uses the title icon.
            if (_newsInfoMenuType == NewsInfoMenuType.NewsInfoCatalog)
                return ToolsUtility.GetResourceImage("News_Channel");
            if (_newsInfoMenuType == NewsInfoMenuType.NewsInfoTitle)
                return nType == 0 ? ToolsUtility.GetResourceImage("News_Column") : ToolsUtility.GetResourceImage("News_FocusNews");
            else
                return ToolsUtility.GetResourceImage("News_Title");
        }
        /// <summary>
        /// 咨询内容显示刷新
        /// </summary>
        /// <param name="e"></param>
        private static void OnChangeContent(NewsInfoEventArgs e)
        {
            // The content view replaces the list, and the loading wait begun when an item was
            // opened ends here.
            _infoListDetail.Visible = false;
            _infoContent.Visible = true;
            _infoListDetail.Loading = false;
            ((Menu)MainFormControlManager.GetNewsInfoMainMenu).MenuItems[0].Enabled = true;
            ((Menu)MainFormControlManager.GetNewsInfoMainMenu_Open).MenuItems[0].Enabled = true;

            NewsInfoContentEntry newsInfoContentEntry = new NewsInfoContentEntry();
            newsInfoContentEntry = e.Details as NewsInfoContentEntry;
            // Keeps the article's parent so return requests can reload the list it came from.
            _sPid = newsInfoContentEntry.sPid;
            NewsInfoImageEntry newsInfoImageEntry = new NewsInfoImageEntry();

            _infoContent.ListControlItems.Clear();

            int nCount = newsInfoContentEntry.BodyArr.Count;
            MainFormControlManager.GetNewsInfoTabPage.TipText = newsInfoContentEntry.sTitle;
            MainFormControlManager.GetNewsInfoTabPage.TipText2 = string.Empty;
            for (int nIndex = 0; nIndex < nCount; nIndex++)
            {
                InfoContentItem infoContentItem = new InfoContentItem();
                // Each body part is either a string or an image entry. A string is shown as an
                // indented paragraph without an image. An image entry has its url, size and image
                // copied, so OnChangeIcon can later match the url.
                if (newsInfoContentEntry.BodyArr[nIndex].GetType().ToString().ToLower() == "system.string")
                {

                    infoContentItem.Text = "    " + newsInfoContentEntry.BodyArr[nIndex].ToString();
                    infoContentItem.Image = null;
                }
                else
                {
                    newsInfoImageEntry = newsInfoContentEntry.BodyArr[nIndex] as NewsInfoImageEntry;
                    infoContentItem.ImageUrl = newsInfoImageEntry.sIconUrl;
                    infoContentItem.ImageSize = new Size(newsInfoImageEntry.nWidth, newsInfoImageEntry.nHeight);
                    infoContentItem.Image = newsInfoImageEntry.LogoImg;
                }
                _infoContent.ListControlItems.Add(infoContentItem);
            }
            // Forces a relayout for the new items and scrolls back to the top.
            _infoContent.bNeedReLayout = true;
            _infoContent.VScrollBar.Value = 0;
            _infoContent.Invalidate();
            _control = _infoContent;
        }
        /// <summary>
        /// 刷新图片,两个地方就得刷新图片：1.标题中带图片  2.内容中带图片
        /// </summary>
        private static void OnChangeIcon(NewsInfoEventArgs e)
        {
            NewsInfoEntryBase newsContent = new NewsInfoEntryBase();
            newsContent = e.Details;

            int nCount = _infoListDetail.ListControlItems.Count;
            // Icons are matched by url. In the list, every item with that url is updated. In the
            // content view, only the first match is updated and the loop stops.
            if (_infoListDetail.Visible)
            {
                for (int nIndex = 0; nIndex < nCount; nIndex++)
                {
                    InfoListItem infoItem = _infoListDetail.ListControlItems[nIndex] as InfoListItem;
                    if (infoItem.ImgUrl == newsContent.sIconUrl)
                        infoItem.PrefixImage = newsContent.LogoImg;
                }
                _infoListDetail.Invalidate();
                _infoListDetail.Refresh();
            }
            else
                if (_infoContent.Visible)
                {
                    nCount = _infoContent.ListControlItems.Count;
                    for (int nIndex = 0; nIndex < nCount; nIndex++)
                    {
                        InfoContentItem item = _infoContent.ListControlItems[nIndex] as InfoContentItem;
                        if (item.ImageUrl == newsContent.sIconUrl)
                        {
                            item.Image = newsContent.LogoImg;
                            _infoContent.Invalidate();
                            break;
                        }
                    }
                }
        }
        /// <summary>
        /// 菜单[打开]事件
        /// </summary>
        public static void OnOpen_Click()
        {
            //记录当前位置，给返回用+isLoading判断，因为可以查询很多次
            if (_infoListDetail.Visible == true)
            {
                // Does nothing when the list is empty, when nothing is selected, or when the
                // content view is showing.
                if ((_infoListDetail.ListControlItems.Count == 0) || (_infoListDetail.SelectedIndex < 0))
                    return;
                int nIndex = _infoListDetail.SelectedIndex;
                int nStartY = _infoListDetail.StartY;
                InfoListItem itemInfo = _infoListDetail.ListControlItems[nIndex] as InfoListItem;
                // Sends the chosen item's id and parent along with its index and scroll offset. It
                // then shows loading and disables both open items until a reply handler re-enables
                // them.
                Common.GetNewsInfoManager().GetDetails(itemInfo.Sid, itemInfo.Pid, nIndex, nStartY);
                _infoListDetail.Loading = true;
                ((Menu)MainFormControlManager.GetNewsInfoMainMenu_Open).MenuItems[0].Enabled = false;
                ((Menu)MainFormControlManager.GetNewsInfoMainMenu).MenuItems[0].Enabled = false;
            }
        }
        /// <summary>
        /// 菜单[返回]事件
        /// </summary>
        public static void OnReturn_Click()
        {
            if (_infoListDetail.Visible == true)
            {
                if (_infoListDetail.ListControlItems.Count < 1)
                    return;
                // Uses the first item's PagePid, the parent of the catalog on screen, to go up one
                // level and back to page one.
                InfoListItem itemInfo = _infoListDetail.ListControlItems[0] as InfoListItem;
                Common.GetNewsInfoManager().GetDetails(itemInfo.PagePid, null, 0, 0);
                _nPageNo = 1;
            }
            else
                if (_infoContent.Visible == true)
                {
                    if (_infoContent.ListControlItems.Count < 1)
                        return;
                    // From an article, reloads the parent stored by OnChangeContent.
                    Common.GetNewsInfoManager().GetDetails(_sPid, null, 0, 0);
                }
        }
        /// <summary>
        /// 菜单[返回]事件 from content
        /// </summary>
        public static void OnReturnFromContent_Click()
        {
            // _sPid is null until a title or content reply has arrived.
            if (null == _sPid)
                return;

            Common.GetNewsInfoManager().GetDetails(_sPid, null, 0, 0);
        }
        /// <summary>
        /// 菜单[首页]事件
        /// </summary>
        public static void OnReturnIndex_Click()
        {
            // Switches to the list view before the reply arrives, and disables both open items
            // until a reply handler re-enables them.
            _nPageNo = 1;
            _infoListDetail.Visible = true;
            _infoContent.Visible = false;
            _infoListDetail.Loading = true;
            ((Menu)MainFormControlManager.GetNewsInfoMainMenu_Open).MenuItems[0].Enabled = false;
            ((Menu)MainFormControlManager.GetNewsInfoMainMenu).MenuItems[0].Enabled = false;
            Common.GetNewsInfoManager().GetDetails("0", null, 0, 0);
        }

        /// <summary>
        /// 菜单[下页]事件
        /// </summary>
        public static int OnNext_Click()
        {
            _infoContent.VScrollBar.Value = 0;//内容页面进行新的请求时，将文本滚动的进度条恢复到零
            // Requests the same catalog again. When the reply reaches OnChangeTitle, the id
            // matches, so the incremented page number is kept and selects the next slice of ten.
            Common.GetNewsInfoManager().GetDetails(_sPid, null, 0, 0);
            _nPageNo++;
            return 0;
        }
        /// <summary>
        /// 菜单[上页]事件
        /// </summary>
        public static int OnPrev_Click()
        {
            _infoContent.VScrollBar.Value = 0;//内容页面进行新的请求时，将文本滚动的进度条恢复到零
            // Works like OnNext_Click but steps back one page. SetNPMenuStatus disables the
            // previous item while on page one.
            Common.GetNewsInfoManager().GetDetails(_sPid, null, 0, 0);
            _nPageNo--;
            return 0;
        }
        /// <summary>
        /// UI界面当前显示的是/新闻资讯列表/新闻标题/新闻内容
        /// </summary>
        public static NewsInfoMenuType eNewsInfoMenuType
        {
            get
            {
                return _newsInfoMenuType;
            }
        }
        /// <summary>
        /// 资讯标题
        /// </summary>
        public static InfoList GetNewsInfoListDetail
        {
            get
            {
                // Created on first access; this getter must be read before any handler touches the
                // list.
                if (_infoListDetail == null)
                    CreateNewsInfoTitleList();
                return _infoListDetail;
            }
        }
        /// <summary>
        /// 资讯内容
        /// </summary>
        public static InfoContent GetNewsInfoContent
        {
            get
            {
                // Created on first access, like the list getter; handlers use _infoContent
                // directly.
                if (_infoContent == null)
                    CreateNewsInfoContent();
                return _infoContent;
            }
        }
        /// <summary>
        /// 拿到“下页”菜单的显示状态
        /// </summary>
        /// <returns></returns>
        public static bool GetNextMenuStatus()
        {
            return _bShowNext;
        }
        /// <summary>
        /// 拿到“上页”菜单的显示状态
        /// </summary>
        /// <returns></returns>
        public static bool GetPrevMenuStatus()
        {
            return _bShowPrev;
        }
        /// <summary>
        /// 创建新闻条目
        /// </summary>
        private static void CreateNewsInfoTitleList()
        {
            // The list starts hidden at 240 by 209 pixels, and a selection change opens the
            // selected item.
            _infoListDetail = new InfoList();
            _infoListDetail.Location = new System.Drawing.Point(0, 0);
            _infoListDetail.Size = new System.Drawing.Size(240, 209);
            _infoListDetail.Visible = false;
            _infoListDetail.SelectedIndexChanged += new EventHandler(_infoListControl_SelectedIndexChanged);
        }

        /// <summary>
        /// Shared by both controls. OnOpen_Click acts only while the list is visible, so selections
        /// in the content view do nothing.
        /// </summary>
        private static void _infoListControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnOpen_Click();
        }
        /// <summary>
        /// 创建新闻内容
        /// </summary>
        private static void CreateNewsInfoContent()
        {
            _infoContent = new InfoContent();
            _infoContent.Location = new System.Drawing.Point(0, 0);
            _infoContent.Size = new System.Drawing.Size(240, 209);
            _infoContent.Visible = false;
            _infoContent.SelectedIndexChanged += new EventHandler(_infoListControl_SelectedIndexChanged);
        }
        /// <summary>
        /// 无间状态时更改显示条信息
        /// </summary>
        /// <param name="sReconnecting"></param>
        public static void ChangeStatusWithDisconnect(string sReconnecting)
        {
            // Saves the current tips only when the reconnect text is not already shown. Repeated
            // calls therefore do not overwrite the saved text with the reconnect text.
            if (MainFormControlManager.GetNewsInfoTabPage.TipText != sReconnecting)
            {
                _sTipText = MainFormControlManager.GetNewsInfoTabPage.TipText;
                _sTipText2 = MainFormControlManager.GetNewsInfoTabPage.TipText2;
            }
            MainFormControlManager.GetNewsInfoTabPage.TipText = sReconnecting;
            MainFormControlManager.GetNewsInfoTabPage.TipText2 = "";
        }
        /// <summary>
        /// 有间状态时更改显示条信息
        /// </summary>
        /// <param name="sReconnecting"></param>
        public static void ChangeStatusWithReConnect(string sReconnecting)
        {
            // Restores the saved tips when the reconnect text is still shown, or when called with
            // an empty string and saved text exists.
            if (MainFormControlManager.GetNewsInfoTabPage.TipText == sReconnecting)
            {
                MainFormControlManager.GetNewsInfoTabPage.TipText = _sTipText;
                MainFormControlManager.GetNewsInfoTabPage.TipText2 = _sTipText2;
            }
            else
                if (sReconnecting == string.Empty && _sTipText != string.Empty)
                {
                    MainFormControlManager.GetNewsInfoTabPage.TipText = _sTipText;
                    MainFormControlManager.GetNewsInfoTabPage.TipText2 = _sTipText2;
                }
        }
        #endregion ==== Method =================================================
    }
}
