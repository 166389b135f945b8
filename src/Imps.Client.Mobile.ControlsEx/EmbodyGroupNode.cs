/*
 * Group row that wraps a Contact describing the group and builds its label from the name, the
 * online count and the number of contact rows it holds. The show style is stored here and read by
 * DerivedContactsList when it paints.
 */
using System;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 联系人列表（DerivedContactsList）中的一个分组：分组名、在线人数/人数
    /// </summary>
    public class EmbodyGroupNode : GroupItem
    {
        /// <summary>分组（_nickName 为组名，_Uri 为组编号，_onlineCount 为在线人数）</summary>
        public Contact contact;

        private GroupShowType _showType = GroupShowType.Online;

        public EmbodyGroupNode(Contact contact)
            : base(string.Empty)
        {
            this.contact = contact;
        }

        /// <summary>分组（同 contact）</summary>
        public object Tag
        {
            get { return this.contact; }
        }

        /// <summary>样式</summary>
        public GroupShowType ShowType
        {
            get { return this._showType; }
        }

        public void SetStyle(GroupShowType showType)
        {
            // Changing the style does not repaint; the list uses it at its next redraw.
            this._showType = showType;
        }

        public override string Text
        {
            get
            {
                if (this.contact == null)
                    return string.Empty;
                // E.g. the name Friends with _onlineCount 3 and 10 rows added gives Friends(3/10);
                // the second number counts rows held in this group.
                return this.contact.GetNickName + "(" + this.contact._onlineCount.ToString() + "/" + this.ContactsCount().ToString() + ")";
            }
        }
    }
}
