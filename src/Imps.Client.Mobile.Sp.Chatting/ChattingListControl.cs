using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Utility.StringTable;
using TabPage = TabControlEx.TabPage;

namespace Imps.Client.Mobile.Sp.Chatting
{
    /// <summary>
    /// 会话页上的会话列表：每个打开的会话一行，选中一行打开它的会话窗口
    /// </summary>
    public class ChattingListControl
    {
        private ChatList _chatList;

        public ChattingListControl()
        {
        }

        /// <summary>
        /// 创建铺满会话页的会话列表
        /// </summary>
        public ChatList GetChatListControl(TabPage page)
        {
            this._chatList = new ChatList();
            this._chatList.Font = StringTable.CommonClass.systemFont;
            this._chatList.Location = new System.Drawing.Point(0, 0);
            if (page != null)
            {
                this._chatList.Size = page.ClientSize;
            }
            this._chatList.Dock = DockStyle.Fill;
            this._chatList.SelectedIndexChanged += new EventHandler(this.ChatList_SelectedIndexChanged);
            return this._chatList;
        }

        /// <summary>
        /// 确定键或点击选中的会话：打开会话窗口
        /// </summary>
        private void ChatList_SelectedIndexChanged(object sender, EventArgs e)
        {
            ChatListItem item = this._chatList.SelectedItem as ChatListItem;
            if (item != null && item.Contact != null)
            {
                ChattingManager.StartChattingSession(item);
            }
        }
    }
}
