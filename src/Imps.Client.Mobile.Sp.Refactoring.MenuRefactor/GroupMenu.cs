/*
 * Builds the group-tab menus. The left soft key either opens a group chat with the selected group
 * or, once its caption has been switched to the receive-message text, offers to lift a message
 * block. The right soft key lists open chat, block or unblock messages, search, view info and
 * quit. GetMainMenu and GetPgGroupMenu rebuild the items before use; the latter copies the
 * right-menu items into a Win32 popup. Each handler starts from the group tree view's selected
 * node and finds its PGGroup by the node contact's URI. Blocking is kept in the group's
 * IsInceptOrNoIncept flag, saved through SaveGroupMessageConfigFile, and the left caption text
 * doubles as a marker of that state.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Util;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.Sp.Managers;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.UI.Utility;
using Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    public class GroupMenu : MenuBase
    {
        protected MenuItem miOpenGroup;
        protected MenuItem miSearchGroup;
        protected MenuItem miGroupInfo;
        protected MenuItem miLogoutGroup;
        protected MenuItem miAutoShowMessage;//是否自动弹出该群留言板
        public GroupMenu()
            : base()
        {
            // The left key starts disabled, and its Click handler branches on its own caption
            // text.
            _myLeftMenuItem.Text = StringTable.S_OpenGroupMenuText;
            _myLeftMenuItem.Enabled = false;
            _myLeftMenuItem.Click += new EventHandler(_myLeftMenuItem_Click);
            _myRightMenuItem.Text = StringTable.MainForm.miBuddyOperator;
            // The right menu's Popup is routed to a handler with an empty body, so opening it
            // changes no item state.
            _myRightMenuItem.Popup += new EventHandler(_myLeftMenuItem_Popup);
        }

        public GroupMenu(bool isPopupMenu)
            : this()
        {
        }

        public static string GroupLeftMenuStr()
        {
            return StringTable.S_OpenGroupMenuText;
        }

        //群菜单放进弹出菜单
        public void GetPgGroupMenu(Imps.Client.Mobile.Controls.Win32PopupMenu popup)
        {
            CreateMainMenu(null);
            // Only the right-menu items go into the popup; the left soft key has no counterpart
            // there.
            AppendPopupMenuItems(popup, _myRightMenuItem.MenuItems);
        }

        public override MainMenu GetMainMenu()
        {
            CreateMainMenu(null);
            return base.GetMainMenu();
        }

        public override void CreateMainMenu(TabPageTag tag)
        {
            // Only the right items are built here; the left soft key is the single item created in
            // the constructor.
            CreateRightMenuItems();
            _myMainMenu.MenuItems.Add(_myLeftMenuItem);
            _myMainMenu.MenuItems.Add(_myRightMenuItem);
        }

        private void CreateRightMenuItems()
        {
            InitializeRightMenuItems();
            AddRightMenuItemsToBaseMenu();
        }

        private void AddRightMenuItemsToBaseMenu()
        {
            _myRightMenuItem.MenuItems.Add(miOpenGroup);
            _myRightMenuItem.MenuItems.Add(miAutoShowMessage);
            _myRightMenuItem.MenuItems.Add(miSearchGroup);
            _myRightMenuItem.MenuItems.Add(miGroupInfo);
            _myRightMenuItem.MenuItems.Add(miLogoutGroup);
        }

        private void InitializeRightMenuItems()
        {
            InitializeOpenGroups();
            InitializeAutoShowMessage();
            InitializeSearchGroups();
            InitializeGroupInfo();
            InitializeLogoutGroup();
        }

        private void InitializeOpenGroups()
        {
            miOpenGroup = new MenuItem();
            miOpenGroup.Text = "群聊";
            miOpenGroup.Enabled = false;
            // Shares the left soft key's Click handler, so this item also unblocks rather than
            // opens a chat while the left caption shows the receive-message text.
            miOpenGroup.Click += new EventHandler(_myLeftMenuItem_Click);
        }

        private void InitializeSearchGroups()
        {
            miSearchGroup = new MenuItem();
            miSearchGroup.Text = "搜索群";
            miSearchGroup.Click += new EventHandler(miSearchGroup_Click);
        }

        private void InitializeGroupInfo()
        {
            miGroupInfo = new MenuItem();
            miGroupInfo.Text = "查看群";
            miGroupInfo.Enabled = false;
            miGroupInfo.Click += new EventHandler(miGroupInfo_Click);
        }

        private void InitializeLogoutGroup()
        {
            miLogoutGroup = new MenuItem();
            miLogoutGroup.Text = "退出群";
            miLogoutGroup.Enabled = false;
            miLogoutGroup.Click += new EventHandler(miLogoutGroup_Click);
        }

        private void InitializeAutoShowMessage()
        {
            miAutoShowMessage = new MenuItem();
            miAutoShowMessage.Text = "屏蔽群消息";
            // Acts as a toggle: the click handler blocks a receiving group, and otherwise offers
            // to lift the block.
            miAutoShowMessage.Enabled = false;
            miAutoShowMessage.Click += new EventHandler(miAutoShowMessage_Click);
        }

        private void miAutoShowMessage_Click(object sender, EventArgs e)
        {
            if (MainFormControlManager.GetPGGroupTreeView.SelectedNode == null)
                return;
            TreeNodeEx node = MainFormControlManager.GetPGGroupTreeView.SelectedNode;
            if (node == null) return;
            PGGroup pgGroup = PGGroupsManager.GetPGGroupByUri(node.Contact._Uri);
            if (pgGroup == null) return;
            // IsInceptOrNoIncept true means messages are being received, so the click blocks the
            // group. False means it is blocked, so the user is asked to lift the block, and
            // nothing changes unless OK is pressed.
            if (pgGroup.IsInceptOrNoIncept)
                SetRefuseMessage(pgGroup);
            else
            {
                if (DialogResult.OK == MessageBox.Show("该群已被屏蔽，是否解除屏蔽？",
                                                 StringTable.MessageBox.InfoCaption,
                                                 MessageBoxButtons.OKCancel, MessageBoxIcon.Question,
                                                 MessageBoxDefaultButton.Button1))
                {
                    SetReceiveMessage(pgGroup, node);
                }
            }
            // Repaints the group tree either way so its nodes reflect the changed state.
            MainFormControlManager.GetPGGroupTreeView.Refresh();
        }

        /// <summary>
        /// 接收信息
        /// </summary>
        /// <param name="node"></param>
        private void SetReceiveMessage(PGGroup pgGroup, TreeNodeEx node)
        {
            Contact contact = null;
            contact = node.Contact;
            if (contact == null) return;
            // Only a contact whose relation status is Normal gets its chat session re-added; any
            // other status, or a node with no contact, changes nothing.
            if (contact._relation_status != RelationStatus.Normal) return;
            PGGroupChatSessionManager.AddPGGroupSession(pgGroup.Uri);
        }

        /// <summary>
        /// 屏蔽消息
        /// </summary>
        /// <param name="node"></param>
        private void SetRefuseMessage(PGGroup pgGroup)
        {
            // Switches the left caption to the receive-message text so the next left-key press
            // takes the unblock branch of _myLeftMenuItem_Click.
            _myLeftMenuItem.Text = StringTable.S_ReceiveMessageMenuText;
            pgGroup.IsInceptOrNoIncept = false;
            miOpenGroup.Enabled = false;
            // The cleared flag is written to the group message config file so the block persists.
            PGGroupsManager.SaveGroupMessageConfigFile();
            miAutoShowMessage.Text = StringTable.S_UnShieldingGroupMessageMenuText;
            // Removes the group's chat entry, selects the group tab page, then drops its chat
            // session and clears IsStatusCode200.
            ChattingManager.DeleteChattingNode(pgGroup.Uri);
            MainFormControlManager.TabPageContainer.SetSelectTabPage(MainFormControlManager.GetGroupTabPage);
            PGGroupChatSessionManager.DelePGGroupSession(pgGroup.Uri);
            pgGroup.IsStatusCode200 = false;
        }

        /// <summary>
        /// 退出群
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miLogoutGroup_Click(object sender, EventArgs e)
        {
            if (MainFormControlManager.GetPGGroupTreeView.SelectedNode == null)
                return;
            TreeNodeEx node = MainFormControlManager.GetPGGroupTreeView.SelectedNode;
            if (node == null) return;
            PGGroup pgGroup = PGGroupManager._PGGroup.GetPGGroup(node.Contact._Uri);
            if (pgGroup == null) return;
            // Only the group owner is refused; every other subscription status gets the
            // confirmation prompt.
            if (pgGroup.SubscriptionStatus == PGGroupSubscriptionStatus.GroupOwner)
            {
                MessageBox.Show("您是该群组超级管理员,不能直接退出该群组", "系统提示");
            }
            else
            {
                string s = string.Empty;
                // The prompt names the group by nickname, and by its Sid when the nickname is
                // empty.
                if (node.Contact._nickName != "")
                    s = string.Format("您要退出的群组是 {0}\r\n您确认要退出吗?", node.Contact._nickName);
                else
                    s = string.Format("您要退出的群组ID为 {0}\r\n您确认要退出吗?", node.Contact._Sid);
                // Button2 (No) is the default, so quitting needs an explicit Yes.
                if (DialogResult.No == MessageBox.Show(s, "系统提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                    return;
                // The quit request goes out with the group URI for any relation status.
                if(node.Contact._relation_status == RelationStatus.Normal)
                    Common.GetPGGroupManager().SVC_PGQuitGroup(node.Contact._Uri);
                else
                    Common.GetPGGroupManager().SVC_PGQuitGroup(node.Contact._Uri);
            }
        }

        /// <summary>
        /// 查看群组资料
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miGroupInfo_Click(object sender, EventArgs e)
        {
            TreeNodeEx node = MainFormControlManager.GetPGGroupTreeView.SelectedNode;
            if (node == null)
                return;
            PGGroup pgGroup = PGGroupsManager.GetPGGroupByUri(node.Contact._Uri);
            if (pgGroup == null)
                return;
            GroupPropertiesForm infoForm = new GroupPropertiesForm();
            ShowFormManager.AddShowedForm(infoForm);
            // Detail loading starts before the modal dialog so the form can fill while it is
            // shown. After it closes, the form is unregistered and disposed, and the tree node is
            // refreshed from the group info.
            infoForm.AsyncUpdateGroupInfoDetails(pgGroup);
            infoForm.ShowDialog();
            ShowFormManager.CloseShowedForm(infoForm);
            CommonLogicLayerMethod.DisposeForm(infoForm, false);
            TreeNodesManager.UpdateGroopTreeNodeInfoByPGGroupInfo(pgGroup.Uri);
        }

        /// <summary>
        /// 搜索群
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void miSearchGroup_Click(object sender, EventArgs e)
        {
            // The search dialog is registered with ShowFormManager only while it is shown modally.
            FormGroupSearching form = new FormGroupSearching();
            ShowFormManager.AddShowedForm(form);
            DialogResult result = form.ShowDialog();
            ShowFormManager.CloseShowedForm(form);
            if (result == DialogResult.Cancel)
            {
            }
        }

        /// <summary>
        /// 打开群消息
        /// </summary>
        private void OpenGroupMessage()
        {
            if (MainFormControlManager.GetPGGroupTreeView.SelectedNode == null)
                return;
            Contact c = null;
            TreeNodeEx node = MainFormControlManager.GetPGGroupTreeView.SelectedNode;
            if (node != null)
                c = node.Contact;
            if (c == null)
                return;
            // Group chat opens only for a group whose relation status is Normal.
            if (c._relation_status != RelationStatus.Normal)
                return;
            ChatManager.SendMessage2(c, SendType.GroupChat);
        }

        private void _myLeftMenuItem_Popup(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 左边【群聊】菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _myLeftMenuItem_Click(object sender, EventArgs e)
        {
            // The caption equals the receive-message text only after SetRefuseMessage ran. The
            // user then confirms unblocking before the selection is looked up, and Cancel leaves
            // the group blocked.
            if (_myLeftMenuItem.Text.Equals(StringTable.S_ReceiveMessageMenuText))
            {
                if (DialogResult.OK != MessageBox.Show("该群已被屏蔽，是否解除屏蔽？", StringTable.MessageBox.InfoCaption,
                                   MessageBoxButtons.OKCancel, MessageBoxIcon.Question,
                                   MessageBoxDefaultButton.Button1))
                    return;
                if (MainFormControlManager.GetPGGroupTreeView.SelectedNode == null)
                    return;
                TreeNodeEx node = MainFormControlManager.GetPGGroupTreeView.SelectedNode;
                if (node == null) return;
                PGGroup pgGroup = PGGroupsManager.GetPGGroupByUri(node.Contact._Uri);
                if (pgGroup == null) return;
                SetReceiveMessage(pgGroup, node);
            }
            else
                OpenGroupMessage();
        }

    }
}
