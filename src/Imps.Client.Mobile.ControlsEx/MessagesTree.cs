/*
 * Message-history contact list that keeps a linked search-result list in step on removal. Removing
 * a MessagesContactNode first takes it out of the search list and redraws that list, then runs the
 * tree's own removal. Other nodes go straight to the base removal.
 */
using System;
using Imps.Client.Mobile.Controls;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 消息历史列表：分组“飞信好友”、“通讯录短信”、“其他短信”，每组下是有历史记录的联系人
    /// </summary>
    public class MessagesTree : ContactsList
    {
        private SearchList _searchList;

        public MessagesTree()
        {
        }

        /// <summary>同时显示搜索结果的列表（删除时也从中去掉）</summary>
        internal SearchList SearchList
        {
            get { return this._searchList; }
            set { this._searchList = value; }
        }

        /// <summary>
        /// 删除一个联系人（搜索结果中的也删除）
        /// </summary>
        public void RemoveContacts(MessagesContactNode node)
        {
            if (node == null)
                return;
            // The search list is optional, and a node that never appeared among the results skips
            // it and goes straight to the tree removal.
            if (this._searchList != null && this._searchList.m_list.Contains(node))
            {
                this._searchList.m_list.Remove(node);
                this._searchList.UpdateList();
            }
            // A base-qualified call is not virtual, so this runs the base implementation and does
            // not loop back into the object override below.
            base.RemoveContacts(node);
        }

        public override void RemoveContacts(object node)
        {
            // Sends MessagesContactNode arguments of the object overload through the typed
            // overload, so the search list is updated for them too.
            MessagesContactNode messageNode = node as MessagesContactNode;
            if (messageNode != null)
                this.RemoveContacts(messageNode);
            else
                base.RemoveContacts(node);
        }
    }
}
