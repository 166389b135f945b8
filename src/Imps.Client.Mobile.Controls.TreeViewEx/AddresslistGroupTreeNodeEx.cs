/*
 * Root group node for the address book, drawn as a group row followed by a count.
 */
using System;
using System.Drawing;

namespace Imps.Client.Mobile.Controls.TreeViewEx
{
    /// <summary>
    /// 手机通讯录的根节点；子节点在第一次打开时才加载
    /// </summary>
    public class AddresslistGroupTreeNodeEx : TreeNodeEx
    {
        public AddresslistGroupTreeNodeEx(TreeViewEx owner)
            : base(owner)
        {
        }

        protected internal override bool IsGroup
        {
            get { return true; }
        }

        protected internal override void Draw(Graphics g, Rectangle row, bool selected, TreeViewEx tree)
        {
            string count = this.GroupFriendCountText;
            // GroupFriendCountText is used if set; otherwise the child count in brackets, so 12
            // children give "(12)" and no children give no count.
            if (count.Length == 0 && this.TreeNodes.Count > 0)
                count = "(" + this.TreeNodes.Count.ToString() + ")";
            this.DrawGroupRow(g, row, selected, tree, count);
        }
    }
}
