/*
 * Builds the soft-key menu for the chat list. The left key closes the selected chat session after
 * a Yes/No prompt. The right key opens a submenu with two items: one starts the selected session
 * and the other closes all sessions. The constructor sets up the left and right items inherited
 * from MenuBase, and GetMainMenu calls CreateMainMenu to attach the submenu and both keys to
 * _myMainMenu. Every action reads the current item from MainFormControlManager.GetChattingList.
 */
using System;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Controls.MyControl;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Controls.TreeViewEx;
using System.Windows.Forms;


namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    public class ChattingMenu : MenuBase
    {
        public ChattingMenu()
        {
            // The left item's handler is attached once here in the constructor, not in
            // CreateMainMenu.
            _myLeftMenuItem.Text = "关闭";
            _myLeftMenuItem.Click += new EventHandler(_myLeftMenuItem_Click);

            _myRightMenuItem.Text = StringTable.MainForm.miContactsOptions;
        }

        #region 菜单点击事件处理

        #region 关闭

        private void _myLeftMenuItem_Click(object sender, EventArgs e)
        {
            // With nothing selected, the user gets a prompt. If the selected item is not a
            // ChatListItem holding a ChattingSession, the handler just returns focus.
            if (MainFormControlManager.GetChattingList.SelectedItem == null)
            {
                MessageBox.Show("请选择一个正在会话的联系人！", StringTable.MessageBox.InfoCaption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
            }
            else
            {
                ChatListItem selectedChatListItem = MainFormControlManager.GetChattingList.SelectedItem as ChatListItem;
                if (selectedChatListItem == null || !(selectedChatListItem.Contact is ChattingSession))
                {
                    MainFormControlManager.TabPageContainer.tbKeyDeal.Focus();
                    return;
                }
                // No is the default button. Answering No returns without restoring focus, unlike
                // the other exits from this handler.
                if (MessageBox.Show("是否关闭该会话?", StringTable.MessageBox.InfoCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    return;
                }
                ChattingManager.CloseChattingSession(selectedChatListItem.Contact as ChattingSession);
                MainFormControlManager.TabPageContainer.tbKeyDeal.Focus();
            }
        }
        #endregion
        #endregion

        #region 主菜单
        public override MainMenu GetMainMenu()
        {
            // CreateMainMenu does not use its tag, so null is passed.
            CreateMainMenu(null);
            return _myMainMenu;
        }

        public override void CreateMainMenu(TabPageTag tag)
        {
            MenuItem miOpen = new MenuItem();
            miOpen.Text = "打开";
            // The open item is wired to miClose_Click, which starts the selected chat session. The
            // close-all item is wired to miAllClose_Click.
            miOpen.Click += new EventHandler(miClose_Click);

            MenuItem miAllOpen = new MenuItem();
            miAllOpen.Text = "全部关闭";
            miAllOpen.Click += new EventHandler(miAllClose_Click);

            _myRightMenuItem.MenuItems.Add(miOpen);
            _myRightMenuItem.MenuItems.Add(miAllOpen);
            _myMainMenu.MenuItems.Add(_myLeftMenuItem);
            _myMainMenu.MenuItems.Add(_myRightMenuItem);
        }
        #endregion

        #region 右菜单项点击处理

        private void miAllClose_Click(object sender, EventArgs e)
        {
            // Yes is the default button here. On Yes, every session is closed and all new-message
            // tips are cleared.
            if (MessageBox.Show("是否关闭所有会话?", StringTable.MessageBox.InfoCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                ChattingManager.CloseAllChattingSession();
                NewMessageTipManager.ClearAllNewMessagesTip();
            }
        }

        private void miClose_Click(object sender, EventArgs e)
        {
            // If nothing is selected, or the selection is not a ChatListItem, the click does
            // nothing.
            ChatListItem selectedChatListItem = MainFormControlManager.GetChattingList.SelectedItem as ChatListItem;
            if (selectedChatListItem == null)
            {
                return;
            }
            ChattingManager.StartChattingSession(selectedChatListItem);
        }
        #endregion
    }
}
