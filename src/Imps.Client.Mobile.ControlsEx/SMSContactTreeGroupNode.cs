/*
 * Group row whose label appends ContactsCount(), e.g. stored text G with a count of 3 reads G(3).
 * The setter stores the plain text, so the count is recomputed on each read.
 */
using System;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 短信页中一个联系人的分组行（下面是他的短信或号码）
    /// </summary>
    public class SMSContactTreeGroupNode : GroupItem
    {
        public SMSContactTreeGroupNode(string text)
            : base(text)
        {
        }

        public override string Text
        {
            get { return base.Text + "(" + this.ContactsCount().ToString() + ")"; }
            set { base.Text = value; }
        }
    }
}
