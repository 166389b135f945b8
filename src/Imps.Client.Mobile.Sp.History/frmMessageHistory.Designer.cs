using System;
using System.Drawing;
using System.Windows.Forms;

using Imps.Client.Mobile.ControlsEx;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.UI.Utility.History;
using Imps.Client.Mobile.Sp.Refactoring;

namespace Imps.Client.Mobile.Sp.History
{
    public class frmMessageHistory : FormWithTitle
    {
        #region 子控件树
        private MessagesContactNode MessageHistoryNode;
        public static MessagesTree MessageHistoryTree;
        #endregion
        #region Control
        private Win32PopupMenu m_menu;
        #endregion
        private MessageHistoryListData data;
        private MessagePanel m_messagepanel = null;
        public frmMessageHistory() : base("聊天记录")
        {
            InitializeComponent();
            this.CreateDefaultMenu(StringTable.DialogButton.OK, StringTable.DialogButton.Option);
            this.menuItemLeft.Click += new EventHandler(menuItemLeft_Click);
            this.menuItemRight.Click += new EventHandler(miOption_Popup);
            AddMenu();
            SetDefaultText();
        }

        private void AddMenu()
        {
            this.m_menu.Append(5320, StringTable.PhoneHistoryMenu.getStrByID(StringTable.PhoneHistoryMenu.MenuItemID.IDM_PHONEHISTORYTREE_GROUP_SEARCH));
            this.m_menu.Append(5330, StringTable.PhoneHistoryMenu.getStrByID(StringTable.PhoneHistoryMenu.MenuItemID.IDM_PHONEHISTORYTREE_ALLDELETE));
            this.m_menu.Append(5400, StringTable.PhoneHistoryMenu.getStrByID(StringTable.PhoneHistoryMenu.MenuItemID.IDM_PHONEHISTORYTREE_RETURN));
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.m_menu = new Imps.Client.Mobile.Controls.Win32PopupMenu();
            this.m_messagepanel = new Imps.Client.Mobile.ControlsEx.MessagePanel();
            MessageHistoryTree = this.m_messagepanel.m_contactlist as MessagesTree;
            // 
            // frmMessageHistory
            // 
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.SetControl(this.m_messagepanel);

        }
        private void SetDefaultText()
        {
            menuItemLeft.Text = StringTable.PhoneHistoryMenu.getStrByID(StringTable.PhoneHistoryMenu.MenuItemID.IDM_PHONEHISTORYTREE_VIEW);
        }
        private void SetMenuItemLeftEnabled()
        {
            if (MessageHistoryTree == null || MessageHistoryTree.GetSelectedItem() == null || MessageHistoryTree.GetGroup(0).ContactsCount() == 0)
            {
                menuItemLeft.Enabled = false;
            }
            else
            {
                menuItemLeft.Enabled = true;
            }
        }
        private void SetSearchListMenuItemEnable()
        {
            if (m_messagepanel.m_searchlist == null || m_messagepanel.m_searchlist.m_list.Count == 0)
            {
                menuItemLeft.Enabled = false;
            }
            else
            {
                menuItemLeft.Enabled = true;
            }
        }
        private MessageHistoryListData GetHistoryTreeViewData()
        {
            MessagesContactNode node = MessageHistoryTree.GetSelectedItem() as MessagesContactNode;
            if (node == null)
            {
                return null;
            }
            else
            {
                return node.m_data;
            }
        }
        private MessageHistoryListData GetSearchHistoryTreeViewData()
        {
            MessagesContactNode node = m_messagepanel.m_searchlist.GetSelectedItem() as MessagesContactNode;
            if (node == null)
            {
                return null;
            }
            else
            {
                return node.m_data;
            }
        }
        private void DeleteSearchNode()
        {
            if (m_messagepanel.m_searchlist != null)
            {
                MessagesContactNode node = m_messagepanel.m_searchlist.GetSelectedItem() as MessagesContactNode;
                if (MessageHistoryTree != null && node != null)
                {
                    MessageHistoryTree.RemoveContacts(node);
                }
            }
        }
        private void DeleteAllSearchNode()
        {
            if (m_messagepanel.m_searchlist != null)
            {
                while (m_messagepanel.m_searchlist.m_list.Count > 0)
                {
                    MessagesContactNode node = m_messagepanel.m_searchlist.m_list[0] as MessagesContactNode;
                    if (node != null)
                    {
                        if (node.m_data != null)
                        {
                            HistoryManager.GetHistoryManagerInstance().DeleteHistoryTargetSid(ContactsManager.GetFemooNumber(node.m_data._Uri));
                        }
                        MessageHistoryTree.RemoveContacts(node);
                    }
                }
            }
        }
        public override string ToString()
        {
            return FormKey();
        }

        public static string GetKeyToString()
        {
            return FormKey();
        }

        private static string FormKey()
        {
            return "frmMessageHistory";
        }

        /// <summary>
        /// 右键菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miOption_Popup(object sender, EventArgs e)
        {
            if (MessageHistoryTree == null || MessageHistoryTree.GetSelectedItem() == null || MessageHistoryTree.GetGroup(0).ContactsCount() == 0)
            {
                m_menu.GrayedItem(5320);
                m_menu.GrayedItem(5330);
            }
            else
            {
                m_menu.EnableItem(5320);
                m_menu.EnableItem(5330);
            }
            int cmd = m_menu.ShowRight();
            if (cmd != 0)
            {
                menuSelect(cmd);

            }
        }
        private void menuSelect(int cmd)
        {

            int iMenuId = cmd;
            switch (iMenuId)
            {
                case 5320://组内查询
                    HistoryGroupSearch_Click();
                    break;
                case 5330:
                    ClearAllMessages_Click();
                    break;
                case 5400:
                    Return_Click();
                    break;
            }
        }
        private void menuItemLeft_Click(object sender,EventArgs e)
        {
            if (m_messagepanel.IsSearching)
            {
                data = GetSearchHistoryTreeViewData();
            }
            else
            {
                data = GetHistoryTreeViewData();
            }
            if (data != null)
            {
                frmViewHistoryInfo view = new frmViewHistoryInfo(data._historyFileName, SaveMessageType.FetionMessage, true);
                view.ShowDialog();
                bool isSendMsg = view.IsSendMsg;
                bool isDelete = view.IsClearAllHistoryInfo;
                CommonLogicLayerMethod.DisposeForm(view, false);

                if (isSendMsg)
                {
                    MessageUIHistoryManager.GetHistoryManagerInstance().SendMessage(data);
                }
                else
                {
                    if (isDelete)
                    {
                        if (m_messagepanel.IsSearched)
                        {
                            DeleteSearchNode();
                            SetSearchListMenuItemEnable();
                            return;
                        }
                        MessageHistoryTree.RemoveContacts(MessageHistoryTree.GetSelectedItem() as MessagesContactNode);
                        SetMenuItemLeftEnabled();
                    }

                }
            }
        }
        private void HistoryGroupSearch_Click()
        {           
            m_messagepanel.EnterSearch();          
            m_menu.RemoveItem(5320);
        }
        private void ClearInfos_Click()
        {
            if (DialogResult.OK != MyMessageBox.Show("是否确认删除与他的消息历史?", 
                                                     StringTable.MessageBox.InfoCaption, 
                                                     MessageBoxButtons.OKCancel, 
                                                     MessageBoxIcon.Asterisk, 
                                                     MessageBoxDefaultButton.Button1))
            {
                return;
            }

            MessageHistoryListData hisdata = GetHistoryTreeViewData();
            if (hisdata!=null)
            {
                HistoryManager.GetHistoryManagerInstance().DeleteHistoryTargetSid(ContactsManager.GetFemooNumber(hisdata._Uri));
                MessageHistoryTree.RemoveContacts(MessageHistoryTree.GetSelectedItem() as MessagesContactNode);
            }
        }

        private void ClearAllMessages_Click()
        {
            if (DialogResult.OK != MyMessageBox.Show("是否清空所有聊天记录？", 
                                                       StringTable.MessageBox.InfoCaption, 
                                                       MessageBoxButtons.OKCancel, 
                                                       MessageBoxIcon.Question, 
                                                       MessageBoxDefaultButton.Button1))
            {
                return;
            }
            if (m_messagepanel.IsSearched)
            {
                DeleteAllSearchNode();
                SetSearchListMenuItemEnable();
                return;
            }
            HistoryManager.GetHistoryManagerInstance().DeleteAllHistoryDirectory();
            for (int g = 0; g < MessageHistoryTree.GroupCount(); g++)
                while (MessageHistoryTree.GetGroup(g).ContactsCount() > 0)
                    MessageHistoryTree.RemoveContacts(MessageHistoryTree.GetGroup(g).GetContacts(0));
             SetMenuItemLeftEnabled();
        }

        private void Return_Click()
        {
            if (m_messagepanel.IsSearching)
            {
                m_menu.InsertItem(0, 5320, StringTable.PhoneHistoryMenu.getStrByID(StringTable.PhoneHistoryMenu.MenuItemID.IDM_PHONEHISTORYTREE_GROUP_SEARCH));
                m_messagepanel.LeaveSearch();
                SetMenuItemLeftEnabled();
            }
            else
            {
                this.DialogResult = DialogResult.Cancel;
            }
        }

        protected override void OnLoadBegin()
        {
            SetMenuItemLeftEnabled();
        }

        public void CloseChatFrm()
        {
            this.DialogResult = DialogResult.OK;
        }
    }
}
