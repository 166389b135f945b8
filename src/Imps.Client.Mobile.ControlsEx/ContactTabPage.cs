/*
 * Tab page holding a contact list and a search-result list that both fill the page, with the
 * search list hidden at start. Which one is seen follows the search list's Visible flag, and the
 * keyword string records whether a search has been typed.
 */
using System;
using System.Windows.Forms;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 联系人页：联系人列表（m_contactlist），按关键字（m_text）搜索时显示搜索结果（m_searchlist）
    /// </summary>
    public class ContactTabPage : TabControlEx.TabPage
    {
        /// <summary>联系人列表</summary>
        public DerivedContactsList m_contactlist;

        /// <summary>搜索结果</summary>
        public ContactsList m_searchlist;

        /// <summary>搜索的关键字</summary>
        public string m_text = string.Empty;

        public ContactTabPage()
        {
            this.m_contactlist = new DerivedContactsList();
            this.m_contactlist.Dock = DockStyle.Fill;
            this.m_searchlist = new ContactsList();
            this.m_searchlist.Dock = DockStyle.Fill;
            // Starts hidden so the contact list shows first; IsSearching reads this flag.
            this.m_searchlist.Visible = false;
            this.Controls.Add(this.m_contactlist);
            this.Controls.Add(this.m_searchlist);
        }

        /// <summary>正在显示搜索结果</summary>
        public bool IsSearching
        {
            get { return this.m_searchlist.Visible; }
        }

        /// <summary>已输入关键字搜索过</summary>
        public bool IsSearched
        {
            get { return this.m_text.Length > 0; }
        }
    }
}
