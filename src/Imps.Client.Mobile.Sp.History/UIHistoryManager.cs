/*
 * Central access point for the history screens. It builds the phone-history and message-history
 * tab pages, attaches their default context menus and hands each control to its manager to
 * populate. The controls are kept in public fields that PhoneHistoryControlManager reads back
 * through this singleton, so GetPhoneHistoryPage must run before that manager's delete and lookup
 * calls. It also opens a reply from a history node as either a Fetion chat or an SMS chat. It
 * reports state such as whether any history exists, whether a group is selected and which call
 * entry is current. Dispose clears this singleton and the two manager singletons.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Imps.Client.Mobile.Api.PhoneLog;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.Status;
using TabControlEx;
using TabPage = TabControlEx.TabPage;
using Imps.Client.UI.Utility.History;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp.History
{
    public class UIHistoryManager
    {
        #region Fields

        private static UIHistoryManager _historyManager;

        public TabPage _phoneHistoryPage;
        public TabPage _messageHistoryPage;
        public TreeViewEx _messageHistoryTreeView;
        public CallHistoryList _callHistory;

        public MainMenu _phoneHistoryMenu;
        public MainMenu _messageHistoryMenu;
        #endregion

        #region Constructor
        private UIHistoryManager() { }
        #endregion

        #region Public
        public static UIHistoryManager GetHistoryManagerInstance()
        {
            if (_historyManager == null)
                _historyManager = new UIHistoryManager();
            return _historyManager;
        }

        /// <summary>
        /// Each of the other managers is reached through its own accessor, which creates an
        /// instance if needed and then clears the reference again. Controls and menus held in
        /// fields are not disposed here.
        /// </summary>
        public void Dispose()
        {
            _historyManager = null;
            MessageHistoryTreeViewManager.GetHistoryTreeViewManagerInstance().Dispose();
            PhoneHistoryControlManager.GetPhoneHistoryControlManagerInstance().Dispose();
        }

        /// <summary>
        /// Each call builds a new page and replaces the stored page and list. The list is the
        /// page's first control, and it must be stored in _callHistory before InitCallHistory,
        /// because the phone manager's delete and lookup methods read it from this field.
        /// </summary>
        public TabPage GetPhoneHistoryPage()
        {
            _phoneHistoryPage = TabPageFactory.GetTabPage(new CreateTabPageFlag(TabPageType.PhoneHistoryPage));
            _callHistory = _phoneHistoryPage.Controls[0] as CallHistoryList;
            _callHistory.customcm = PhoneHistoryContextMenuControler.GetPhoneHistoryContextMenuControler().GetDefaultPhoneHistoryContextMenu();
            PhoneHistoryControlManager.GetPhoneHistoryControlManagerInstance().InitCallHistory(_callHistory);
            return _phoneHistoryPage;
        }

        /// <summary>
        /// Each call builds a new page and replaces the stored tree. The tree view is the page's
        /// first control and is handed to the tree manager, which adds groups and leaves to it.
        /// </summary>
        public TabPage GetMessageHistoryPage()
        {
            _messageHistoryPage = TabPageFactory.GetTabPage(new CreateTabPageFlag(TabPageType.MessageHistoryPage));
            _messageHistoryTreeView = _messageHistoryPage.Controls[0] as TreeViewEx;
            _messageHistoryTreeView.customcm = MessageHistoryContectMenuControler.GetMessageHistoryContextMenuControler().GetDefaultMessageHistoryContextMenu();
            MessageHistoryTreeViewManager.GetHistoryTreeViewManagerInstance().InitMessageHistoryTreeView(_messageHistoryTreeView);
            return _messageHistoryPage;
        }

        /// <summary>
        /// Built once on first request and then reused.
        /// </summary>
        public MainMenu GetMessageHistoryMenu()
        {
            if (_messageHistoryMenu == null)
                _messageHistoryMenu = MenuFactory.GetMainMenu(MenuTypes.MessageHistoryMenu);
            return _messageHistoryMenu;
        }

        /// <summary>
        /// Built once on first request and then reused.
        /// </summary>
        public MainMenu GetPhoneHistoryMenu()
        {
            if (_phoneHistoryMenu == null)
                _phoneHistoryMenu = MenuFactory.GetMainMenu(MenuTypes.PhoneHistoryMenu);
            return _phoneHistoryMenu;
        }

        /// <summary>
        /// isMoreInfo is reset to false before delegating, so the caller sees false unless
        /// HistoryManager sets it. start and count are passed through unchanged.
        /// </summary>
        public ArrayList GetHistoryByTargetFile(String sid, SaveMessageType type, Int32 start, Int32 count, ref bool isMoreInfo)
        {
            isMoreInfo = false;
            return HistoryManager.GetHistoryManagerInstance().GetHistoryMessageListByTargetFile(sid, type, start, count, ref isMoreInfo);
        }

        /// <summary>
        /// Looks up a shown form by the history form's key. Only when that form is a frmHistory is
        /// it asked to close its chat, and nothing happens when no such form is shown.
        /// </summary>
        public void CloseFrmHistory()
        {
            Form historyFrm = ShowFormManager.CheckUpShowedForm(frmHistory.GetKeyToString());
            if (historyFrm != null)
            {
                frmHistory type = historyFrm as frmHistory;
                if (type != null)
                    type.CloseChatFrm();
            }
        }
        #endregion

        #region 操作历史记录
        
        #region 处理记录消息
        /// <summary>
        /// For Fetion entries, the contact is found by uri when one is stored, otherwise by sid
        /// from the history file name. Blacklisted contacts, last contacts and unknown contacts
        /// each show a message box and return false. Every other type opens an SMS chat to _Uri and
        /// returns true.
        /// </summary>
        public Boolean SendMessage(HistoryTreeViewData data)
        {
            if (data._saveMessageType == SaveMessageType.FetionMessage)
            {
                Contact _Contact;
                if (data._Uri != null && data._Uri != "")
                    _Contact = ContactsManager.GetContactByUri(data._Uri);
                else
                    _Contact = ContactsManager.GetContactBySid(data._historyFileName);
                if (_Contact != null)
                {
                    if (_Contact._friendsType == FriendsType.BlackList)
                    {
                        MessageBox.Show("您不能对加入黑名单的好友发起会话！", 
                            StringTable.StringTable.MessageBox.InfoCaption, 
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                        return false;
                    }
                    if (_Contact._friendsType == FriendsType.LastContact)
                    {
                        MessageBox.Show("您不能对最近联系人发起会话！",
                            StringTable.StringTable.MessageBox.InfoCaption,
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                            MessageBoxDefaultButton.Button1);
                        return false;
                    }
                    ChatManager.SendMessage2(_Contact, SendType.Message);
                }
                else
                {
                    MessageBox.Show("没有找到相应人的相关信息，无法给此用户回复消息");
                    return false;
                }
                return true;
            }
            else
            {
                // Address-list entries open the SMS chat as an address-book user. All other
                // non-Fetion types, including system messages, open it as an SMS friend.
                if (data._saveMessageType == SaveMessageType.AddressListSms)
                    SendMessageBySms(data._Uri, data._NickName, FriendsType.UserInAddressList);
                else
                    SendMessageBySms(data._Uri, data._NickName, FriendsType.SmsFriend);
                return true;
            }
        }

        public void SendMessageBySms(String number, String name, FriendsType friendType)
        {
            ChatManager.SendMessageWithAddressListUserByPhoneNumber2(number, name, friendType, String.Empty);
        }
        #endregion

        #region 计算是否有记录消息
        /// <summary>
        /// True as soon as any top-level group has at least one child. The system-message node
        /// counts, because it sits under the first group.
        /// </summary>
        public Boolean IsExistMessageHistory()
        {
            if (_messageHistoryTreeView == null 
                || _messageHistoryTreeView.TreeNodes == null 
                || _messageHistoryTreeView.TreeNodes.Count == 0)
                return false;
            foreach (TreeNodeEx node in _messageHistoryTreeView.TreeNodes)
                if (node != null && node.TreeNodes.Count > 0)
                    return true;
            return false;
        }
        #endregion

        #region 计算是否为组
        /// <summary>
        /// True only when the selected node's tag is marked GroupData. Leaves, the system-message
        /// node and an empty selection all give false.
        /// </summary>
        public Boolean IsGroupSelected()
        {
            if (_messageHistoryTreeView != null && _messageHistoryTreeView.SelectedNode != null)
            {
                HistoryTreeViewData data = _messageHistoryTreeView.SelectedNode.Tag as HistoryTreeViewData;
                if (data != null && data._NodeType == NodeType.GroupData)
                    return true;
                else 
                    return false;
            }
            else
                return false;
        }
        #endregion

        #region 计算当前记录
        /// <summary>
        /// Reads the entry back from the selected item's tag. For the placeholder item the tag is
        /// not a CallLogEntry, so null is returned.
        /// </summary>
        public CallLogEntry GetCurrentCallLogEntry()
        {
            if (_callHistory != null && _callHistory.SelectedItem != null)
                return (_callHistory.SelectedItem as CallHistoryListItem).tag as CallLogEntry;
            else
                return null;
        }
        #endregion

        #region 跟新记录
        /// <summary>
        /// Renames every item whose phone number equals the entry's number, then redraws. The
        /// entry's name is used as given, without ParseName's fallbacks.
        /// </summary>
        public void UpdateCallHistoryItems(CallLogEntry entry)
        {
            if (_callHistory.ListControlItems.Count == 0 || entry == null)
                return;
            foreach (CallHistoryListItem item in _callHistory.ListControlItems)
            {
                if (item == null)
                    continue;
                if (item.PhoneNumber == entry.Number)
                    item.Text = entry.Name;
            }
            _callHistory.Invalidate();
        }
        #endregion
        #endregion
    }
}
