/*
 * Builds the news tab page: after the base setup it sets the tab's tip text and type, then
 * attaches the news list and news content controls supplied by NewsInfoItemManager to _tabPageEx
 * and returns that page.
 */
using System.Windows.Forms;
using TabControlEx;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Controls.OutputPanel;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Controls.ListBoxEx;
using Imps.Client.Mobile.Sp;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Controls.ComboxEx;
using Imps.Client.Mobile.AutoUpdater.Common;

namespace Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor
{
	public class NewsInfoTabPage : TabPageBase
	{
		public NewsInfoTabPage()
		{
		}
		#region 新闻列表tab
		public override TabControlEx.TabPage CreateTabPage(CreateTabPageFlag flag)
		{
			// The base call's return value is ignored; this method returns _tabPageEx, which every
			// following line configures.
			base.CreateTabPage(flag);	
			_tabPageEx.TipText = "资讯";
			_tabPageEx.TabPageType = TabPageType.NewsInfo;
			//创建新闻头条；
			InfoList il = NewsInfoItemManager.GetNewsInfoListDetail;
            // Both controls come from NewsInfoItemManager properties rather than being created
            // here, and each is given a parent and added to the page's Controls.
            il.Parent	 = _tabPageEx;
			_tabPageEx.Controls.Add(il);
			//新闻详细信息
			InfoContent info = NewsInfoItemManager.GetNewsInfoContent;
			info.Parent	 = _tabPageEx;
			_tabPageEx.Controls.Add(info);
			return _tabPageEx;
		}
		#endregion
	}
}
