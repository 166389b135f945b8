/*
 * Builds the call history tab: after the base setup it sets the tab type and tip text, then
 * creates a CallHistoryList parented to _tabPageEx, placed at the top-left corner and sized to the
 * page.
 */
using System.Windows.Forms;
using TabControlEx;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Controls.OutputPanel;

namespace Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor
{
	public class PhoneHistoryPage : TabPageBase
	{
		public PhoneHistoryPage()
		{ 
		}
		#region 通话记录Tab
		public override TabControlEx.TabPage CreateTabPage(CreateTabPageFlag flag)
		{
			base.CreateTabPage(flag);
			_tabPageEx.TabPageType = TabPageType.PhoneHistory;
			_tabPageEx.TipText = "通话记录";
			
			CreateCallHistoryControl();
			return _tabPageEx;
		}

		private void CreateCallHistoryControl()
		{
			Controls.ListControl.CallHistoryList chl = new Imps.Client.Mobile.Controls.ListControl.CallHistoryList();
			chl.Parent = _tabPageEx;
			chl.Location = new System.Drawing.Point(0, 0);
            // The size is copied once from the page's current width and height, so the list keeps
            // that size if the page is later resized.
            chl.Size = new System.Drawing.Size(_tabPageEx.Width, _tabPageEx.Height);
		}
		#endregion
	}
}
