/*
 * Message history node that is a group only at the root, where Parent is null. Under a parent it
 * draws as a plain one-line contact row with no status dot.
 */
using System;
using System.Drawing;

namespace Imps.Client.Mobile.Controls.TreeViewEx
{
    /// <summary>
    /// 消息记录的类别节点（飞信消息、通讯录短信、其他短信）；
    /// 挂在类别下时（系统消息）是一个普通行
    /// </summary>
    public class MessageHistoryGroupTreeNodeEx : TreeNodeEx
    {
        public MessageHistoryGroupTreeNodeEx()
        {
        }

        protected internal override bool IsGroup
        {
            get { return this.Parent == null; }
        }

        protected internal override int GetLineCount(TreeNodeShowMode mode)
        {
            return 1;
        }

        protected internal override void Draw(Graphics g, Rectangle row, bool selected, TreeViewEx tree)
        {
            if (this.IsGroup)
            {
                string count = this.GroupFriendCountText;
                // Without a set count text it shows the child count, including "(0)" when there
                // are none.
                if (count.Length == 0)
                    count = "(" + this.TreeNodes.Count.ToString() + ")";
                this.DrawGroupRow(g, row, selected, tree, count);
            }
            else
            {
                // Color.Empty means no status dot on the non-group row.
                this.DrawContactRow(g, row, selected, tree, Color.Empty);
            }
        }
    }
}
