/*
 * Group row for the contact list that adds nothing to EmbodyGroupNode; its constructor hands a
 * BuddyGroupContact to the base as the group's contact.
 */
using System;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 联系人列表中的好友分组（用户分组、状态组、终端组）
    /// </summary>
    public class DerivedGroupNode : EmbodyGroupNode
    {
        public DerivedGroupNode(BuddyGroupContact contact)
            : base(contact)
        {
        }
    }
}
