/*
 * Group node drawn as a group row followed by GetGroupCountText: the set count text, or
 * "(online/total)" built from the contact's online count and the child count.
 */
using System;
using System.Drawing;

namespace Imps.Client.Mobile.Controls.TreeViewEx
{
    /// <summary>
    /// 好友分组节点：组名 + "(在线/总数)"
    /// </summary>
    public class BuddyGroupTreeNodeEx : TreeNodeEx
    {
        public BuddyGroupTreeNodeEx(TreeViewEx owner)
            : base(owner)
        {
        }

        protected internal override bool IsGroup
        {
            get { return true; }
        }

        protected internal override void Draw(Graphics g, Rectangle row, bool selected, TreeViewEx tree)
        {
            this.DrawGroupRow(g, row, selected, tree, this.GetGroupCountText());
        }
    }
}
