/*
 * Leaf node for one history entry, always one line high and drawn as a contact row without a
 * status dot.
 */
using System;
using System.Drawing;

namespace Imps.Client.Mobile.Controls.TreeViewEx
{
    /// <summary>
    /// 一个消息记录文件（一个联系人）
    /// </summary>
    public class MessageHistoryTreeNodeEx : TreeNodeEx
    {
        public MessageHistoryTreeNodeEx()
        {
        }

        protected internal override int GetLineCount(TreeNodeShowMode mode)
        {
            return 1;
        }

        protected internal override void Draw(Graphics g, Rectangle row, bool selected, TreeViewEx tree)
        {
            this.DrawContactRow(g, row, selected, tree, Color.Empty);
        }
    }
}
