/*
 * A modal chat window whose content is held by the ChatFrmManager singleton. The constructor picks
 * the group or normal chat menu, forces handle creation, clears ChatCommonMethod.IsCloseChatFrm,
 * registers itself with the manager, and has the manager build the tab control for the session.
 * Resize, activation and disposal touch the manager's state only while the manager's _chatFrm is
 * this instance. The reconnect methods change the manager's reconnect state, the first menu item
 * and the title together. Closing runs ChatCommonMethod.CloseChatPage unless the close already
 * went through that path.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp.ChatManage
{
    /// <summary>
    /// 会话窗口：上方是会话头（头像、状态、昵称、新消息提示），下方是输出面板和输入框。
    /// 由 ChattingManager.OpenChatFrm 以模式对话框打开，界面内容由 ChatFrmManager 管理。
    /// </summary>
    public class ChatFrm : FormEx
    {
        #region 成员

        /// <summary>
        /// Returned by both GetKeyToString and ToString, so the static key and an instance's string
        /// match.
        /// </summary>
        private const string _keyString = "ChatFrm";

        #endregion

        #region 构造

        /// <summary>
        /// 创建会话窗口，交给 ChatFrmManager 建立会话头和输出面板
        /// </summary>
        public ChatFrm(ChattingSession session)
        {
            this.InitializeComponent();

            // 先放上菜单、建好窗口（Mono 这时才从客户区扣掉菜单的高度），会话页再按客户区排布
            if (IsPGGroupSession(session))
            {
                this.Menu = MainFormControlManager.GetPGGroupChatMainMenu;
            }
            else
            {
                this.Menu = MainFormControlManager.GetChatMainMenu;
            }

            this.CreateHandle();

            // Reset before the page is built, so OnClosing treats this window as not yet closed
            // through CloseChatPage.
            ChatCommonMethod.IsCloseChatFrm = false;

            ChatFrmManager chatFrmManager = ChatFrmManager.GetChatFrmManagerInstance();
            // The window is registered with the manager before the manager builds the tab control
            // for it.
            chatFrmManager.SetChatFrm = this;
            chatFrmManager.CreateChatTabControl(this, session);
        }

        #endregion

        #region 键值

        public static string GetKeyToString()
        {
            return _keyString;
        }

        public override string ToString()
        {
            return _keyString;
        }

        #endregion

        #region 大小

        /// <summary>
        /// 手机上会话窗口占满屏幕、没有边框，软键也不在窗口里：宽、高就是客户区的宽、高（Mono 的 Width/Height 含边框和菜单）
        /// </summary>
        public new int Width
        {
            // Because these use new rather than override, the hiding applies only through a
            // ChatFrm reference. Code holding the window as a Form still gets the base Width and
            // Height.
            get { return this.ClientSize.Width; }
        }

        public new int Height
        {
            get { return this.ClientSize.Height; }
        }

        #endregion

        #region 方法

        /// <summary>
        /// ClientSize is set first, then replaced by the main form's full size when a main form
        /// exists.
        /// </summary>
        private void InitializeComponent()
        {
            this.Text = StringTable.Windows_MainfForm_Title;
            this.KeyPreview = false;
            this.ClientSize = new System.Drawing.Size(176, 180);
            if (MainFormControlManager.MyMainForm != null)
            {
                this.Size = MainFormControlManager.MyMainForm.Size;
            }
        }

        private static bool IsPGGroupSession(ChattingSession session)
        {
            return session != null
                && (session._ChatType == ChatType.PGGroup || session._SendType == SendType.PGGroup);
        }

        /// <summary>
        /// 关闭会话窗口（结束模式对话框）
        /// </summary>
        public void CloseChatFrm()
        {
            // Setting DialogResult ends the modal ShowDialog, and OnClosing still runs on the way
            // out.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// 重连成功：恢复输入和按钮、菜单
        /// </summary>
        public void SetReConnectSuccessControls()
        {
            ChatFrmManager.GetChatFrmManagerInstance().SetReConnectiong(false);
            this.SetMenuEnabled(true);
            this.Text = StringTable.Windows_MainfForm_Title;
        }

        /// <summary>
        /// 正在重连：禁止输入和发送
        /// </summary>
        public void SetReConnecttingControls()
        {
            ChatFrmManager.GetChatFrmManagerInstance().SetReConnectiong(true);
            this.SetMenuEnabled(false);
            this.Text = StringTable.ReConnecting_Form_Title;
        }

        /// <summary>
        /// 左键（发送）在重连时不可用，右键菜单保留（可以关闭会话）
        /// </summary>
        private void SetMenuEnabled(bool isEnabled)
        {
            // Only item 0 is touched. Nothing happens when there is no menu or it has no items.
            if (this.Menu != null && this.Menu.MenuItems.Count > 0)
            {
                this.Menu.MenuItems[0].Enabled = isEnabled;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ChatFrmManager chatFrmManager = ChatFrmManager.GetChatFrmManagerInstance();
            // Also skips a tab control that was already disposed.
            if (chatFrmManager._chatFrm == this && chatFrmManager._ChatTabControl != null && !chatFrmManager._ChatTabControl.IsDisposed)
            {
                chatFrmManager._ChatTabControl.Size = this.ClientSize;
                chatFrmManager.OutputpanelReSize();
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            ChatFrmManager chatFrmManager = ChatFrmManager.GetChatFrmManagerInstance();
            // Focus goes to the input box only while it is enabled, so it is not forced during a
            // reconnect.
            if (chatFrmManager._chatFrm == this && chatFrmManager._outputPanel != null && chatFrmManager._outputPanel.tbInput.Enabled)
            {
                chatFrmManager._outputPanel.tbInput.Focus();
            }
        }

        /// <summary>
        /// 不是经“关闭”菜单关闭的（例如窗口被关掉），也要保存输入并释放会话页
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // When the flag is already true, CloseChatPage has already run, so calling it again
            // would repeat that work.
            if (!ChatCommonMethod.IsCloseChatFrm)
            {
                ChatCommonMethod.CloseChatPage();
            }
            base.OnClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ChatFrmManager chatFrmManager = ChatFrmManager.GetChatFrmManagerInstance();
                // The manager is disposed only if it still belongs to this window.
                if (chatFrmManager._chatFrm == this)
                {
                    chatFrmManager.Dispose();
                }
                // 会话菜单属于这个窗口（Mono 的菜单只跟踪它第一次所在的窗口）：随窗口放下，下一个会话窗口由 MenuFactory 重建
                this.Menu = null;
                // Both static menu references are cleared, whichever one this window used.
                MainFormControlManager.GetChatMainMenu = null;
                MainFormControlManager.GetPGGroupChatMainMenu = null;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
