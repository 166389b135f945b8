/*
 * Builds and wires the main form's tree view controls. The contacts tree and the group tree are
 * static instances created on first access; the history-message tree is created fresh on each
 * call. All three are sized to the main form minus the tab control height. Their event handlers
 * keep MainFormControlManager.SelectedTreeNode and the menus in step with the selection, open
 * chats or send group invites when an item is selected, and rebuild nodes on LoadContact. The
 * contacts tree's LoadContact sets TreeNodesManager._IsReInitAddressList; DrawCompleted later uses
 * that flag once and then clears it.
 */
using System;
using Imps.Client.Mobile.Controls.TreeViewEx;
using System.Windows.Forms;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor;
using Imps.Client.Mobile.Poom;
using Imps.Client.Mobile.UI_SpcCommon.MobileForm;
using Microsoft.WindowsCE.Forms;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.Mobile.Sp.Managers;


namespace Imps.Client.Mobile.Sp.Refactoring
{
    public class TreeViewManager
    {
        //General contacts treeview
        static TreeViewEx _ContactsTreeView = null;
        //Group treeview
        static TreeViewEx _PGGroupTreeView = null;

        /// <summary>
        /// Everything else in the class is static, so an instance carries no state.
        /// </summary>
        public TreeViewManager()
        {
        }

        #region  PGGroupTreeView
        public static TreeViewEx GetGroupTreeView
        {
            get
            {
                // First access creates the control and attaches its handlers, so the handlers are
                // attached once per process.
                if (_PGGroupTreeView == null)
                    CreatePGGroupTreeViewControl();

                return _PGGroupTreeView;
            }
        }

        private static void CreatePGGroupTreeViewControl()
        {
            _PGGroupTreeView = new TreeViewEx(TreeviewType.PGClientStyle);
            _PGGroupTreeView.Font = StringTable.CommonClass.systemFont;
            _PGGroupTreeView.Indent = 10;
            _PGGroupTreeView.ItemHeight = fg.helper.Scale(18);
            _PGGroupTreeView.Location = new System.Drawing.Point(0, 0);
            _PGGroupTreeView.SelectedIndex = 0;
            _PGGroupTreeView.ShowLines = false;
            _PGGroupTreeView.ShowPlusMinus = true;
            // The group tree shows only online nodes, with presence, in PG style; the contacts
            // tree keeps the default show mode.
            _PGGroupTreeView.TreeNodeShowMode = TreeNodeShowMode.OnlineOnly;
            _PGGroupTreeView.ShowPresence = true;
            _PGGroupTreeView.Size = new System.Drawing.Size(MainFormControlManager.MyMainForm.Size.Width, MainFormControlManager.MyMainForm.Size.Height - ToolsUtility.TabControlHeight_MainForm);

            // SelectedIndexChange and JustSelected share one handler, so the menu state is
            // refreshed by either event.
            _PGGroupTreeView.SelectedIndexChange += new EventHandler(PGGroupTreeView_SelectedIndexChange);
            _PGGroupTreeView.AfterSelect += new EventHandler(PGGroupTreeView_AfterSelect);
            _PGGroupTreeView.LoadContact += new EventHandler(_PGGroupTreeView_LoadContact);
            _PGGroupTreeView.JustSelected += new EventHandler(PGGroupTreeView_SelectedIndexChange);
        }

        /// <summary>
        /// Top item 0 and sub-items 0 and 1 of item 1 are enabled only for BothAccept contacts;
        /// sub-items 2 to 4 are enabled in both branches. This assumes item 1 has at least five
        /// sub-items.
        /// </summary>
        static void PGGroupTreeView_SelectedIndexChange(object sender, EventArgs e)
        {
            //限制已经点击按钮后，菜单栏和群组好友选择导致异步错误
            if (MainFormControlManager.IsConnecting)
                return;

            //treeviewclick里面一样。。。无法统一
            if (MainFormControlManager.GetPGGroupTreeView.SelectedNode.Contact._relation_status == RelationStatus.BothAccept)
            {
                MainFormControlManager.GetGroupsMainMenu.MenuItems[0].Enabled = true;
                MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[0].Enabled = true; //"设置网络好友提醒";
                MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[1].Enabled = true; //"不再接收网络好友提醒";    
                MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[2].Enabled = true; //"设置本地提醒";  
                MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[3].Enabled = true; //"不在接收本地提醒";     
                MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[4].Enabled = true; //"设置转邮件提醒";   
            }
            else
            {
                MainFormControlManager.GetGroupsMainMenu.MenuItems[0].Enabled = false;
                MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[0].Enabled = false; //"设置网络好友提醒";
                MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[1].Enabled = false; //"不再接收网络好友提醒";    
                MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[2].Enabled = true; //"设置本地提醒";  
                MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[3].Enabled = true; //"不在接收本地提醒";     
                MainFormControlManager.GetGroupsMainMenu.MenuItems[1].MenuItems[4].Enabled = true; //"设置转邮件提醒";   
            }

            // The shared selection is updated after the menus, so other code sees the node the
            // menus were set for.
            MainFormControlManager.SelectedTreeNode = MainFormControlManager.GetPGGroupTreeView.SelectedNode;
        }

        static void PGGroupTreeView_AfterSelect(object sender, EventArgs e)
        {
            //限制已经点击按钮后，菜单栏和群组好友选择导致异步错误
            if (MainFormControlManager.IsConnecting)
                return;
            Contact pgGroupContact=new Contact();
            // The new Contact above is replaced at once; only the selected node's contact is used.
            pgGroupContact = _PGGroupTreeView.SelectedNode.Contact;//标记1006
            if (pgGroupContact._relation_status != RelationStatus.BothAccept)
                return;
            // A group invite message is sent only for BothAccept contacts whose URI has invite
            // status set.
            if (PGGroupsManager.GetGroupInviteStatus(((ContactBase)pgGroupContact)._Uri))
                ChatManager.SendMessage2(pgGroupContact, SendType.PgGroupGroupInvite); //群发要邀请加入群的信息
        }
        #endregion

        #region  ContactTreeView

        public static TreeViewEx GetContactTreeView
        {
            get
            {
                if (_ContactsTreeView == null)
                    CreateContactsTreeViewControl();

                return _ContactsTreeView;
            }
        }

        private static void CreateContactsTreeViewControl()
        {
            // Built with the default constructor and then switched to FetionClientStyle, unlike
            // the group tree, which takes its style in the constructor.
            _ContactsTreeView = new TreeViewEx();
            _ContactsTreeView.Indent = 10;
            _ContactsTreeView.TreeviewType = TreeviewType.FetionClientStyle;
            _ContactsTreeView.ItemHeight = fg.helper.Scale(18);
            _ContactsTreeView.Location = new System.Drawing.Point(0, 0);
            _ContactsTreeView.SelectedIndex = 0;
            _ContactsTreeView.ShowLines = false;
            _ContactsTreeView.ShowPlusMinus = true;
            _ContactsTreeView.Size = new System.Drawing.Size(MainFormControlManager.MyMainForm.Size.Width, MainFormControlManager.MyMainForm.Size.Height - ToolsUtility.TabControlHeight_MainForm);
            _ContactsTreeView.Font = StringTable.CommonClass.systemFont;

            _ContactsTreeView.SelectedIndexChange += new EventHandler(ContactsTreeView_SelectedIndexChange);
            _ContactsTreeView.AfterSelect += new EventHandler(ContactTreeView_AfterSelect);
            _ContactsTreeView.LoadContact += new EventHandler(_ContactsTreeView_LoadContact);
            // Only the contacts tree handles DrawCompleted, because the address-list reinit flag
            // belongs to it.
            _ContactsTreeView.DrawCompleted += new EventHandler(ContactTreeView_DrawCompleted);
        }

        static void _ContactsTreeView_LoadContact(object sender, EventArgs e)
        {
            //设置标志为1，在下面重新绘画节点的时候，重新进行allcontactoffline的菜单设置
            TreeNodesManager._IsReInitAddressList = true;
            ContactTreeViewManager.InitTreeView(MainFormControlManager.GetContactsTreeView
                                                , ToolsUtility._Configure._groupType);
        }

        static void _PGGroupTreeView_LoadContact(object sender, EventArgs e)
        {
            // Existing nodes are cleared first, so reloading rebuilds the group list instead of
            // adding to it.
            MainFormControlManager.GetPGGroupTreeView.TreeNodes.Clear();
            TreeNodesManager.InitTreeViewGroupNode(MainFormControlManager.GetPGGroupTreeView, true);
        }

        static void ContactsTreeView_SelectedIndexChange(object sender, EventArgs e)
        {
            AdjustSelectedNode();
        }

        /// <summary>
        /// Adapter to update FriendNode when select ContactTreeView
        /// </summary>
        static void ContactTreeView_AfterSelect(object sender, EventArgs e)
        {
            // Branches on SelectedTreeNode, which AdjustSelectedNode sets on each index change.
            // Device nodes expand address-list entries when there are any, address-list users get
            // a tagged message, and other contacts open a chat window.
            if (MainFormControlManager.SelectedTreeNode.Contact._friendsType == FriendsType.PocketDevice)
            {
                // Address-list nodes are filled only when the address list is not empty; the
                // reinit flag decides whether existing entries are rebuilt. The tree is redrawn
                // either way.
                if (PoomLogic.GetPoomLogicInstance().GetAddressListCount != 0)
                    TreeNodesManager.InitAddressListUserNode(MainFormControlManager.SelectedTreeNode, TreeNodesManager._IsReInitAddressList);

                MainFormControlManager.GetContactsTreeView.Invalidate();
            }
            else if (MainFormControlManager.SelectedTreeNode.Contact._friendsType == FriendsType.AddressListUser)
            {
                ChatManager.SendMessageWithAddressListUserByTag(MainFormControlManager.SelectedTreeNode.Contact);
            }
            else
            {
                // This branch reads the tree's SelectedNode directly, and opens a chat window only
                // if a session is possible for that friend type.
                if (MainFormManager.CheckupSessionPossibilityByFriendType(MainFormControlManager.GetContactsTreeView.SelectedNode.Contact))
                    ChatManager.SendMessage2(MainFormControlManager.GetContactsTreeView.SelectedNode.Contact, SendType.ChatWindow);
            }
        }

        static void ContactTreeView_DrawCompleted(object sender, EventArgs e)
        {
            // Runs only when the reinit flag is set and a node is selected. Without a selection
            // the flag stays set until a later draw.
            if (TreeNodesManager._IsReInitAddressList && MainFormControlManager.GetContactsTreeView.SelectedNode != null)
            {
                MainFormControlManager.SelectedTreeNode = MainFormControlManager.GetContactsTreeView.SelectedNode;
                MenuManager.GetMenuManagerInstance().SwitchContactListMainMenu(MainFormControlManager.SelectedTreeNode.Contact._friendsType);
                TreeNodesManager._IsReInitAddressList = false;
            }
        }

        public static void AdjustSelectedNode()
        {
            // This assumes a node is selected; a null SelectedNode would throw when its Contact is
            // read.
            MainFormControlManager.SelectedTreeNode = MainFormControlManager.GetContactsTreeView.SelectedNode;
            MenuManager.GetMenuManagerInstance().SwitchContactListMainMenu(MainFormControlManager.SelectedTreeNode.Contact._friendsType);
        }
        #endregion

        /// <summary>
        /// Not cached: each call returns a new control that the caller owns and must place on a
        /// form.
        /// </summary>
        public static TreeViewEx CreateHistoryMessageTreeView()
        {
            TreeViewEx _HistoryMessageTreeView = new TreeViewEx();
            _HistoryMessageTreeView.TreeviewType = TreeviewType.MessageListStyle;
            _HistoryMessageTreeView.Indent = 10;
            _HistoryMessageTreeView.ItemHeight = fg.helper.Scale(18);
            _HistoryMessageTreeView.Location = new System.Drawing.Point(0, 0);
            _HistoryMessageTreeView.SelectedIndex = 0;
            _HistoryMessageTreeView.ShowLines = false;
            _HistoryMessageTreeView.ShowPlusMinus = true;
            _HistoryMessageTreeView.Size = new System.Drawing.Size(MainFormControlManager.MyMainForm.Size.Width, MainFormControlManager.MyMainForm.Size.Height - ToolsUtility.TabControlHeight_MainForm);
            _HistoryMessageTreeView.Font = StringTable.CommonClass.systemFont;

            return _HistoryMessageTreeView;
            
        }
    }
}
