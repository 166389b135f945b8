/*
 * Builds the Open, Delete and Reply items for the message-history tree and handles their clicks.
 * Each click reads the HistoryTreeViewData bound to the node selected in the history manager's
 * tree. The three fields stay null until the Create methods assign them, so CreateContextMenuItem
 * must run before a subclass adds any of them to a menu. Reply passes the data to
 * UIHistoryManager.SendMessage and closes the history form if that succeeds. Delete asks for
 * confirmation, removes the stored history and then removes the tree node. Open shows the history
 * in a modal viewer and acts on the viewer's outcome after it closes.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.UI.Utility.History;
using Imps.Client.Mobile.Sp.History;
using System.IO;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    /// <summary>
    /// 消息历史右键菜单
    /// </summary>
    public class MessageHistoryContextMenu : MenuBase
    {
        /// <summary>
        /// Null until CreateOpenMenuItem runs; each call replaces it with a new MenuItemEx wired to
        /// miOpen_Click.
        /// </summary>
        protected MenuItemEx miOpen;
        /// <summary>
        /// Null until CreateDeleteMenuItem runs; each call replaces it with a new item.
        /// </summary>
        protected MenuItem miDelete;
        /// <summary>
        /// Null until CreateSendMessageMenuItem runs.
        /// </summary>
        protected MenuItem miSendMessage;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MessageHistoryContextMenu()
        {
        }

        /// <summary>
        /// 创建消息历史菜单项
        /// </summary>
        /// <param name="tag"></param>
        public override void CreateMainMenu(TabPageTag tag)
        {
        }

        /// <summary>
        /// 创建右键菜单项
        /// </summary>
        protected void CreateContextMenuItem()
        {
            // Fills all three fields so a subclass can place them; calling this again swaps in
            // fresh items with fresh handlers, and any item already added to a menu keeps the old
            // one.
            CreateOpenMenuItem();
            CreateDeleteMenuItem();
            CreateSendMessageMenuItem();
        }

        /// <summary>
        /// 创建发送消息菜单项
        /// </summary>
        /// <returns>发送消息菜单项</returns>
        public MenuItem CreateSendMessageMenuItem()
        {
            // The new item is stored in the field and also returned, so both refer to the same
            // object.
            miSendMessage = new MenuItem();
            miSendMessage.Text = Imps.Client.Mobile.Utility.StringTable.HistoryText.Message_History_Reply_Text;
            miSendMessage.Click += new EventHandler(miSendMessage_Click);

            //返回菜单项
            return miSendMessage;
        }

        /// <summary>
        /// 创建打开菜单项
        /// </summary>
        /// <returns>打开菜单项</returns>
        public MenuItemEx CreateOpenMenuItem()
        {
            miOpen = new MenuItemEx();
            miOpen.Text = Imps.Client.Mobile.Utility.StringTable.HistoryText.Message_History_Open_MenuItem_Text;
            miOpen.Click += new EventHandler(miOpen_Click);

            //返回菜单项
            return miOpen;
        }

        /// <summary>
        /// 创建删除菜单项
        /// </summary>
        /// <returns>删除菜单项</returns>
        public MenuItem CreateDeleteMenuItem()
        {
            miDelete = new MenuItem();
            miDelete.Text = Imps.Client.Mobile.Utility.StringTable.HistoryText.Message_History_Delete_MenuItem_Text;
            miDelete.Click += new EventHandler(miDelete_Click);

            //返回菜单项
            return miDelete;
        }

        /// <summary>
        /// 回复单击事件响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miSendMessage_Click(object sender, EventArgs e)
        {
            // The selection is read at click time, not when the menu was built, so Reply acts on
            // whichever node is selected now.
            HistoryTreeViewData historyData = GetHistoryTreeViewData();

            // A null here means no node is selected or the node's Tag is not a
            // HistoryTreeViewData, and the click does nothing; the history form closes only when
            // SendMessage returns true.
            if (historyData != null)
            {
                //回复消息
                if (UIHistoryManager.GetHistoryManagerInstance().SendMessage(historyData))
                {
                    //关闭消息历史窗体
                    UIHistoryManager.GetHistoryManagerInstance().CloseFrmHistory();
                }
            }
        }

        /// <summary>
        /// 删除单击事件响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miDelete_Click(object sender, EventArgs e)
        {
            //确认是否删除选中的消息历史
            if (DialogResult.OK != MessageBox.Show("是否确认删除与他的消息历史?", Imps.Client.Mobile.Utility.StringTable.StringTable.MessageBox.InfoCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1))
            {
                // Any answer other than OK, including Cancel, leaves both the stored history and
                // the tree untouched.
                return;
            }

            //获取选中节点绑定的数据
            HistoryTreeViewData historyData = GetHistoryTreeViewData();

            // Storage is deleted first, keyed by the number GetFemooNumber derives from _Uri
            // together with _saveMessageType, and only then is the node removed from the tree.
            if (historyData != null)
            {
                //删除答复消息历史
                HistoryManager.GetHistoryManagerInstance().DeleteHistoryTargetSid(ContactsManager.GetFemooNumber(historyData._Uri), historyData._saveMessageType);

                //从节点列表中删除该节点
                MessageHistoryTreeViewManager.GetHistoryTreeViewManagerInstance().DeleteNode(historyData);
            }
        }

        /// <summary>
        /// 获取历史列表信息
        /// </summary>
        /// <returns>历史列表节点列表信息</returns>
        protected HistoryTreeViewData GetHistoryTreeViewData()
        {
            // Shared by every click handler, so all of them act on the node currently selected in
            // UIHistoryManager's _messageHistoryTreeView.
            TreeNodeEx treeNode = UIHistoryManager.GetHistoryManagerInstance()._messageHistoryTreeView.SelectedNode;
            if (treeNode != null)
            {
                // The 'as' cast yields null instead of throwing when the Tag holds another type,
                // so callers need only a null check.
                return treeNode.Tag as HistoryTreeViewData;
            }

            return null;
        }

        /// <summary>
        /// 打开单击事件响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miOpen_Click(object sender, EventArgs e)
        {
            //获取选中节点绑定的数据
            HistoryTreeViewData historyData = GetHistoryTreeViewData();

            //判断节点数据是否为空
            if (historyData != null)
            {
                //获取查看消息历史窗体
                frmViewHistoryInfo frm = new frmViewHistoryInfo(historyData._historyFileName, historyData._saveMessageType, true);

                // The form is registered before ShowDialog and unregistered with CloseShowedForm
                // after it returns, on both branches below.
                ShowFormManager.AddShowedForm(frm);

                //显示窗体
                frm.ShowDialog();

                //判断是否为文件传输类型
                if (historyData._saveMessageType == SaveMessageType.FileTransferMsg)
                {
                    //系统消息文件如果不存在则删除该节点
                    if (!File.Exists(HistoryManager.SystemMessageFile))
                    {
                        // For file-transfer entries, the node is removed only when
                        // HistoryManager.SystemMessageFile no longer exists after the viewer
                        // closes; the viewer's reply and clear flags are not read on this path.
                        TreeViewEx messageHistoryTreeView = MessageHistoryTreeViewManager.GetHistoryTreeViewManagerInstance()._messageHistoryTreeView;

                        //获取选中节点
                        TreeNodeEx oldSelectNode = UIHistoryManager.GetHistoryManagerInstance()._messageHistoryTreeView.SelectedNode;
                        // Removal is skipped when nothing is selected.
                        if (oldSelectNode != null)
                        {
                            messageHistoryTreeView.RemoveTreeNode(oldSelectNode);
                        }
                    }
                    // The form is unregistered and disposed whether or not a node was removed.
                    ShowFormManager.CloseShowedForm(frm);
                    CommonLogicLayerMethod.DisposeFormNotSetFocus(frm);
                }
                else
                {
                    //判断是否回复消息
                    bool isReplyMsg = frm.IsSendMsg;

                    //是否删除该条消息
                    bool isDeleteHistoryInfo = frm.IsClearAllHistoryInfo;

                    //关闭显示窗体
                    ShowFormManager.CloseShowedForm(frm);

                    // Both flags were read from the form before this disposal, which is why they
                    // are copied into locals first.
                    CommonLogicLayerMethod.DisposeFormNotSetFocus(frm);

                    //回复消息
                    if (isReplyMsg)
                    {
                        // Here the history form closes whatever SendMessage returns; when both
                        // flags are set, the reply wins and the node is not deleted.
                        UIHistoryManager.GetHistoryManagerInstance().SendMessage(historyData);

                        //关闭消息历史窗体
                        UIHistoryManager.GetHistoryManagerInstance().CloseFrmHistory();
                    }
                    //判断是否删除
                    else if (isDeleteHistoryInfo)
                    {
                        //从节点列表中删除该节点
                        MessageHistoryTreeViewManager.GetHistoryTreeViewManagerInstance().DeleteNode(historyData);
                    }
                }
            }
        }
    }
}
