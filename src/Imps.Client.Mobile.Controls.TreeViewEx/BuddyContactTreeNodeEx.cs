/*
 * Contact node that adds nothing to TreeNodeEx, so it uses the default row, status colour and
 * search.
 */
using System;
using System.Drawing;

namespace Imps.Client.Mobile.Controls.TreeViewEx
{
    /// <summary>
    /// 飞信好友节点：头像、状态、名字、心情短语
    /// </summary>
    public class BuddyContactTreeNodeEx : TreeNodeEx
    {
        public BuddyContactTreeNodeEx()
        {
        }
    }
}
