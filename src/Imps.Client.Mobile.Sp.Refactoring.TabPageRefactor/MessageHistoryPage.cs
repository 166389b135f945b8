/*
 * Builds the message-history tab: base.CreateTabPage runs first, then _tabPageEx gets the
 * MessageHistoryPage type, its tip text and the tree view returned by
 * TreeViewManager.CreateHistoryMessageTreeView.
 */
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Util;

namespace Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor
{
  public class MessageHistoryPage : TabPageBase
  {
    public MessageHistoryPage() { }

    public override TabControlEx.TabPage CreateTabPage(CreateTabPageFlag flag)
    {
      base.CreateTabPage(flag);
      _tabPageEx.TabPageType = TabControlEx.TabPageType.MessageHistoryPage;
      _tabPageEx.TipText = "历史消息";
      _tabPageEx.Controls.Add(TreeViewManager.CreateHistoryMessageTreeView());
      return _tabPageEx;
    }
  }
}
