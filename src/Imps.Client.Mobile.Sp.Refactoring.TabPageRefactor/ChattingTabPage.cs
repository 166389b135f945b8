/*
 * Builds the tab page that lists chats: the base class makes the page, this class types it
 * ChattingPage, and a chat list from ChattingListControl is parented to the page and added to its
 * controls.
 */
using Imps.Client.Mobile.Util;
using TabControlEx;
using Imps.Client.Mobile.Sp.Chatting;

namespace Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor
{
    public class ChattingTabPage : TabPageBase
    {
        public ChattingTabPage() { }

        public override TabPage CreateTabPage(CreateTabPageFlag flag)
        {
            base.CreateTabPage(flag);

            _tabPageEx.TabPageType = TabPageType.ChattingPage;

            ChattingListControl chattingControl = new ChattingListControl();

            Imps.Client.Mobile.Controls.ListControl.ChatList cl = chattingControl.GetChatListControl(_tabPageEx);
            cl.Parent = _tabPageEx;

            _tabPageEx.Controls.Add(cl);

            return _tabPageEx;
        }
    }
}
