/*
 * Contact row for the contact list that adds nothing to EmbodyContactNode; it only passes the
 * contact to the base constructor.
 */
using System;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 联系人列表中的飞信好友
    /// </summary>
    public class DerivedContactNode : EmbodyContactNode
    {
        public DerivedContactNode(Contact contact)
            : base(contact)
        {
        }
    }
}
