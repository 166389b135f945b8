/*
 * Tree node for a phone address-book contact. It has no status dot, and its second text is the
 * mobile number or empty, whatever showPresence is.
 */
using System;
using System.Drawing;

namespace Imps.Client.Mobile.Controls.TreeViewEx
{
    /// <summary>
    /// 手机通讯录中的一个联系人：名字，第二行号码
    /// </summary>
    public class AddreslistTreeNodeEx : TreeNodeEx
    {
        public AddreslistTreeNodeEx()
        {
        }

        protected override Color GetStatusColor()
        {
            // Color.Empty makes DrawContactRow skip the status dot.
            return Color.Empty;
        }

        protected internal override string GetSecondText(bool showPresence)
        {
            if (this.Contact == null || this.Contact.MobileNo == null)
                return string.Empty;
            return this.Contact.MobileNo;
        }
    }
}
