/*
 * Supplies the history window's soft-key menu. The left key closes the history form. The right key
 * opens a popup holding the inherited Open and Delete items plus Clear group and Clear all.
 * GetMainMenu fills the menu through CreateMainMenu before returning the base menu. Each time the
 * right popup opens, item enablement is recalculated from the current tree selection and from
 * whether any history exists. Both clear commands ask for confirmation, delete stored history
 * first and then remove the matching tree nodes.
 */
using System;
using System.Windows.Forms;
using Imps.Client.UI.Utility.History;
using Imps.Client.Mobile.Sp.History;
using Imps.Client.Mobile.Util;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    /// <summary>
    /// 消息历史菜单类
    /// </summary>
    public class MessageHistoryMenu : MessageHistoryContextMenu
    {
        /// <summary>
        /// 清空组信息
        /// </summary>
        private MenuItem miClearGroupMessages;
        /// <summary>
        /// 清空所有信息
        /// </summary>
        private MenuItem miClearAllMessages;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MessageHistoryMenu()
        {
            // Text and handlers for both soft keys are set once here; the right key's submenu
            // items are added later by CreateMainMenu.
            _myLeftMenuItem.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.DialogButton.Return;
            _myLeftMenuItem.Click += new EventHandler(_myLeftMenuItem_Click);

            _myRightMenuItem.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.MainForm.miBuddyOperator;
            // Popup is used rather than Click so enablement is refreshed just before the submenu
            // is shown.
            _myRightMenuItem.Popup += new EventHandler(_myRightMenuItem_Popup);
        }

        /// <summary>
        /// 获取主菜单
        /// </summary>
        /// <returns>主菜单</returns>
        public override MainMenu GetMainMenu()
        {
            // Items are created and added on every call; the tag is null because this override
            // does not read it.
            CreateMainMenu(null);
            return base.GetMainMenu();
        }

        /// <summary>
        /// 消息历史菜单创建
        /// </summary>
        public override void CreateMainMenu(TabPageTag tag)
        {
            //创建右键菜单项
            CreateRightMenuItems();

            // The left key is added first, so it takes the first position in the main menu.
            _myMainMenu.MenuItems.Add(_myLeftMenuItem);

            _myMainMenu.MenuItems.Add(_myRightMenuItem);
        }

        /// <summary>
        /// 创建右键菜单项
        /// </summary>
        private void CreateRightMenuItems()
        {
            //创建右键菜单
            CreateContextMenuItem();

            miClearGroupMessages = new MenuItem();
            miClearGroupMessages.Text = Imps.Client.Mobile.Utility.StringTable.HistoryText.Message_History_Clear_Group_Messages_MenuItem_Text;
            miClearGroupMessages.Click += new EventHandler(miClearGroupMessages_Click);

            miClearAllMessages = new MenuItem();
            miClearAllMessages.Text = Imps.Client.Mobile.Utility.StringTable.HistoryText.Message_History_Clear_All_Messages_MenuItem_Text;
            miClearAllMessages.Click += new EventHandler(miClearAllMessages_Click);

            // miOpen and miDelete are assigned by CreateContextMenuItem above; without that call
            // these Adds would receive null.
            _myRightMenuItem.MenuItems.Add(miOpen);
            _myRightMenuItem.MenuItems.Add(miDelete);
            _myRightMenuItem.MenuItems.Add(miClearGroupMessages);
            _myRightMenuItem.MenuItems.Add(miClearAllMessages);
        }

        /// <summary>
        /// 清空所有消息历史菜单项事件响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miClearAllMessages_Click(object sender, EventArgs e)
        {
            //确认是否删除所有消息历史
            if (DialogResult.OK != MessageBox.Show("是否确认清空所有信息？", Imps.Client.Mobile.Utility.StringTable.StringTable.MessageBox.InfoCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
            {
                // Declining leaves everything as it was; on OK every history directory is deleted
                // before all nodes are cleared from the tree.
                return;
            }

            //删除消息历史目录节点
            HistoryManager.GetHistoryManagerInstance().DeleteAllHistoryDirectory();

            //从节点列表中删除该节点
            MessageHistoryTreeViewManager.GetHistoryTreeViewManagerInstance().DeleteAllNodes();
        }

        /// <summary>
        /// 清空组消息历史菜单项事件响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miClearGroupMessages_Click(object sender, EventArgs e)
        {
            //确认是否删除该组所有消息历史
            if (DialogResult.OK != MessageBox.Show("是否确认清空该组信息？", Imps.Client.Mobile.Utility.StringTable.StringTable.MessageBox.InfoCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
            {
                // On OK, the group comes from the selected node's _saveMessageType: directories of
                // that type are deleted, then DeletaAllNodeByGroup removes that group's nodes;
                // without HistoryTreeViewData on the selection, nothing happens.
                return;
            }

            //获取当前节点绑定的历史数据
            HistoryTreeViewData historyData = GetHistoryTreeViewData();

            //判断节点数据是否为空
            if (historyData != null)
            {
                //删除组类型消息历史目录节点
                HistoryManager.GetHistoryManagerInstance().DeleteHistoryDirectoryByType(historyData._saveMessageType);

                //从节点列表中删除该组类型的节点
                MessageHistoryTreeViewManager.GetHistoryTreeViewManagerInstance().DeletaAllNodeByGroup(historyData);
            }
        }

        /// <summary>
        /// 右键事件菜单项事件响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _myRightMenuItem_Popup(object sender, EventArgs e)
        {
            // With nothing selected, the three selection-based items are disabled; Clear all is
            // decided separately below.
            if (UIHistoryManager.GetHistoryManagerInstance()._messageHistoryTreeView.SelectedNode == null)
            {
                miOpen.Enabled = false; 
                miDelete.Enabled = false;
                miClearGroupMessages.Enabled = false;
            }
            else
            {
                // Example: a selected group with 3 child nodes gets Open off, Delete off and Clear
                // group on; an empty group gets all three off.
                if (UIHistoryManager.GetHistoryManagerInstance().IsGroupSelected())
                {
                    miOpen.Enabled = false;
                    miDelete.Enabled = false;

                    if (UIHistoryManager.GetHistoryManagerInstance()._messageHistoryTreeView.SelectedNode.TreeNodes.Count > 0)
                        miClearGroupMessages.Enabled = true;
                    else
                        miClearGroupMessages.Enabled = false;
                }
                else
                {
                    // A non-group node enables Open and Delete but never Clear group.
                    miOpen.Enabled = true;
                    miDelete.Enabled = true;
                    miClearGroupMessages.Enabled = false;
                }
            }

            //是否存在消息历史
            if (UIHistoryManager.GetHistoryManagerInstance().IsExistMessageHistory())
            {
                // Clear all depends only on IsExistMessageHistory, not on the selection.
                miClearAllMessages.Enabled = true;
            }
            else
            {
                miClearAllMessages.Enabled = false;
            }
        }
        /// <summary>
        /// 返回键事件响应事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _myLeftMenuItem_Click(object sender, EventArgs e)
        {
            //关闭消息历史窗体
            UIHistoryManager.GetHistoryManagerInstance().CloseFrmHistory();
        }
    }
}
