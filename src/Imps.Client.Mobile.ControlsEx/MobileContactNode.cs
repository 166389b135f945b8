/*
 * Labels a mobile buddy row as its base text followed by the mobile number in parentheses, e.g.
 * base text A with number 123 gives A(123). With no contact or an empty number, only the base text
 * is shown.
 */
using System;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 联系人列表中的手机好友：名字后面是手机号
    /// </summary>
    public class MobileContactNode : EmbodyContactNode
    {
        public MobileContactNode(Contact contact)
            : base(contact)
        {
        }

        public override string Text
        {
            get
            {
                if (this.contact == null || this.contact.MobileNo == null || this.contact.MobileNo.Length == 0)
                    return base.Text;
                return base.Text + "(" + this.contact.MobileNo + ")";
            }
        }
    }
}
