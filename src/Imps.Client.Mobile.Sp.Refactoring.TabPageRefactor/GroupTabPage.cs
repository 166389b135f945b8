/*
 * Builds the group tab: base.CreateTabPage runs first and its return value is not used, then
 * _tabPageEx gets its tip text, the GroupPage type and the tree view from
 * TreeViewManager.GetGroupTreeView, and is returned.
 */
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using System.Windows.Forms;
using TabControlEx;



namespace Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor
{
  public class GroupTabPage : TabPageBase
  {
    public GroupTabPage() { }

    public override TabControlEx.TabPage CreateTabPage(CreateTabPageFlag flag)
    {
      base.CreateTabPage(flag);
      _tabPageEx.TipText = "群组的TabPage";
      _tabPageEx.TabPageType = TabControlEx.TabPageType.GroupPage;
      _tabPageEx.Controls.Add(TreeViewManager.GetGroupTreeView);
      return _tabPageEx;
    }
  }
}
