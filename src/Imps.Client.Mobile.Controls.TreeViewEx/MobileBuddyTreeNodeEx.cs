/*
 * Contact node with a fixed steel-blue status dot, whatever the online state, and the mobile
 * number as its second text, ignoring presence.
 */
using System;
using System.Drawing;

namespace Imps.Client.Mobile.Controls.TreeViewEx
{
    /// <summary>
    /// 手机好友（未开通飞信）节点：状态点画成手机色
    /// </summary>
    public class MobileBuddyTreeNodeEx : TreeNodeEx
    {
        public MobileBuddyTreeNodeEx()
        {
        }

        protected override Color GetStatusColor()
        {
            return Color.SteelBlue;
        }

        protected internal override string GetSecondText(bool showPresence)
        {
            if (this.Contact == null || this.Contact.MobileNo == null)
                return string.Empty;
            return this.Contact.MobileNo;
        }
    }
}
