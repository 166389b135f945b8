/*
 * Runs the history parts of the message screen through one shared instance. It lazily builds the
 * history menu and checks that there is enough free storage to keep history. It opens the history
 * viewer for a contact, either inside an open chat form or on the main form. It replies to a
 * history entry by resolving the contact and handing off to ChatManager, and it closes the history
 * list form. Dispose clears the shared instance so that the next GetHistoryManagerInstance call
 * builds a fresh one. It also disposes the history tree-view manager's instance.
 */
using System.Windows.Forms;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.ControlsEx;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Sp.ChatManage;
using fg;
using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.UI.Utility.History;

namespace Imps.Client.Mobile.Sp.History
{
    /// <summary>
    /// messageUI之history管理器
    /// </summary>
    public class MessageUIHistoryManager
    {
        /// <summary>
        /// Shared instance, created on first request and cleared by Dispose.
        /// </summary>
        private static MessageUIHistoryManager _messageUIHistoryManager;
        public MessagesTree _messageHistoryTreeView;
        public MainMenu _messageHistoryMenu;
        /// <summary>
        /// 私有构造方法（为了保证单例）
        /// </summary>
        private MessageUIHistoryManager()
        {
            return;
        }

        /// <summary>
        /// 获得MessageUI历史管理器的实例
        /// </summary>
        public static MessageUIHistoryManager GetHistoryManagerInstance()
        {
            // The instance is built on the first call only. Later calls return that same object
            // until Dispose resets the field.
            if(_messageUIHistoryManager == null)
            {
                _messageUIHistoryManager = new MessageUIHistoryManager();
            }
            return _messageUIHistoryManager;
        }

        /// <summary>
        /// 释放当前管理器（释放历史目录管理器后再手动释放当前管理器）
        /// </summary>
        public void Dispose()
        {
            // The menu cached in _messageHistoryMenu stays with the old object. A manager obtained
            // after this call builds its own menu again.
            _messageUIHistoryManager = null;
            MessageHistoryTreeViewManager.GetHistoryTreeViewManagerInstance().Dispose();
        }

        /// <summary>
        /// 获得MessageUI历史管理器中的菜单
        /// </summary>
        /// <returns>MainMenu</returns>
        public MainMenu GetMessageHistoryMenu()
        {
            // The menu is built once per manager instance from MenuFactory and reused on every
            // later call.
            if(_messageHistoryMenu == null)
            {
                _messageHistoryMenu = MenuFactory.GetMainMenu(MenuTypes.MessagesHistory);
            }
            return _messageHistoryMenu;
        }

        /// <summary>
        /// 判断设备内存是否可用
        /// </summary>
        public bool IsHavePhoneMemory()
        {
            PInvokeLib.ULARGE_INTEGER stFreeBytesAvailable = PInvokeLib.GetDiskFreeSpace(ToolsUtility.m_sCabFilePath);
            // Free bytes are converted to KB, and anything under 100 KB counts as too little. For
            // example, 50,000 free bytes gives about 48 KB, so the user is warned and false is
            // returned.
            if ((stFreeBytesAvailable.FreeBytesAvailable / 1024) < 100)
            {
                string sResult = "存储空间不足,将不保留历史信息。";
                MyMessageBox.Show(sResult, StringTable.MessageBox.InfoCaption, MessageBoxButtons.OK);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 查看历史记录
        /// </summary>
        /// <param name="sid">查看的历史记录对方的sid</param>
        public void MessagesHistoryInfo(string sid, string nickName)
        {
            // With no sid there is no history to show, so the method returns without opening any
            // form.
            if(sid == null || sid == string.Empty)
            {
                return;
            }
            if(nickName == null || nickName == string.Empty)
            {
                nickName = sid;
            }

            // The viewer is hosted by the chat form if one is currently shown, and otherwise by
            // the main form, so it opens over the screen the user is on.
            frmViewHistoryInfo frmHistory = new frmViewHistoryInfo(sid, SaveMessageType.FetionMessage,true);
            ChatFrm _chatFrm = ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) as ChatFrm;
            if (_chatFrm != null)
            {
                _chatFrm.ShowForm(frmHistory);
            }
            else
            {
                MainFormControlManager.MyMainForm.ShowForm(frmHistory);
            }
            // The history form is released once ShowForm returns.
            CommonLogicLayerMethod.DisposeForm(frmHistory, false);
        }

        /// <summary>
        /// 判断是否有历史纪录
        /// </summary>
        public bool IsHaveMessagesHistoryInfo(string sid)
        {
            // Delegates to the shared HistoryManager, which checks whether a history file exists
            // for this sid.
            return Imps.Client.UI.Utility.History.HistoryManager.GetHistoryManagerInstance().ValidateIsHaveMessagesHistoryFile(sid);
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        public bool SendMessage(MessageHistoryListData data)
        {
            Contact _contact = null;
            // A non-empty URI is preferred for the lookup. Otherwise _historyFileName is treated
            // as the contact's sid.
            if (data._Uri != null && data._Uri != "")
            {
                _contact = ContactsManager.GetContactByUri(data._Uri);
            }
            else
            {
                _contact = ContactsManager.GetContactBySid(data._historyFileName);
            }
            if (_contact != null)
            {
                // Blocked contacts and strangers are refused with a message, and false is returned
                // before anything is sent.
                if (_contact._friendsType == FriendsType.Blocked)
                {
                    MyMessageBox.Show("您不能对加入黑名单的好友发起会话！", StringTable.MessageBox.InfoCaption,
                                MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                    return false;
                }
                if (_contact._friendsType == FriendsType.Stranger) 
                {
                    MyMessageBox.Show("您不能对最近联系人发起会话！", StringTable.MessageBox.InfoCaption,
                                MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
                     return false;
                }
                // Only a found contact that is neither blocked nor a stranger reaches this send.
                ChatManager.SendMessage2(_contact, SendType.ChatSend);
            }
            else
            {
                MyMessageBox.Show("没有找到相应人的相关信息，无法给此用户回复消息");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 关闭历史记录显示界面
        /// </summary>
        public void CloseFrmHistory()
        {
            // The history list form is found by its key string. Nothing happens if it is not
            // currently shown.
            Form _frmHistory = ShowFormManager.CheckUpShowedForm(frmMessageHistory.GetKeyToString());
            if (_frmHistory != null)
            {
                frmMessageHistory _myFrmHistory = _frmHistory as frmMessageHistory;
                if (_myFrmHistory != null)
                {
                    _myFrmHistory.CloseChatFrm();
                }
            }
        }
    }
}
