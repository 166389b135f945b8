/*
 * Message history panel. On construction it reads the history file lists, builds three groups of
 * contact rows and shows them in a MessagesTree. EnterSearch hides that list and shows a keyword
 * box above a SearchList. Each text change refills the results with contacts whose text or history
 * file name contains the keyword, and LeaveSearch restores the tree. _isSearching drives layout,
 * and _isSearched records whether the current keyword is non-empty.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using Imps.Client.Mobile.Sp;
using Imps.Client.Mobile.Utility;
using Imps.Client.UI.Utility.History;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 消息历史面板：有历史记录的联系人列表（m_contactlist），
    /// 搜索时上面一个关键字输入框，下面是搜索结果（m_searchlist）。
    /// </summary>
    public class MessagePanel : Panel
    {
        #region Fields
        /// <summary>联系人列表</summary>
        public ContactsList m_contactlist;

        /// <summary>搜索结果</summary>
        public SearchList m_searchlist;

        private TextBox _searchBox;
        private bool _isSearching;
        private bool _isSearched;
        #endregion

        public MessagePanel()
        {
            this.BackColor = Color.White;
            MessagesTree tree = new MessagesTree();
            this.m_contactlist = tree;
            this.m_searchlist = new SearchList();
            this.m_searchlist.Visible = false;
            // Links the tree to the same SearchList shown in this panel.
            tree.SearchList = this.m_searchlist;

            this._searchBox = new TextBox();
            this._searchBox.Visible = false;
            this._searchBox.TextChanged += new EventHandler(this.SearchBox_TextChanged);
            this._searchBox.KeyDown += new KeyEventHandler(this.SearchBox_KeyDown);

            this.Controls.Add(this.m_contactlist);
            this.Controls.Add(this.m_searchlist);
            this.Controls.Add(this._searchBox);
            // History is read only here, so the groups reflect the files listed at construction.
            this.LoadHistoryContacts();
            this.LayoutChildren();
        }

        #region Properties
        /// <summary>正在搜索</summary>
        public bool IsSearching
        {
            get { return this._isSearching; }
        }

        /// <summary>已输入关键字搜索过</summary>
        public bool IsSearched
        {
            get { return this._isSearched; }
        }
        #endregion

        #region Search
        /// <summary>进入搜索：显示关键字输入框和结果</summary>
        public void EnterSearch()
        {
            this._isSearching = true;
            // Entering resets the previous keyword and results, so each search starts empty.
            this._isSearched = false;
            this._searchBox.Text = string.Empty;
            this.m_searchlist.m_list.Clear();
            this.m_searchlist.UpdateList();
            this.m_contactlist.Visible = false;
            this._searchBox.Visible = true;
            this.m_searchlist.Visible = true;
            this.LayoutChildren();
            // Focus goes to the keyword box so typing starts the search at once.
            this._searchBox.Focus();
        }

        /// <summary>退出搜索，回到联系人列表</summary>
        public void LeaveSearch()
        {
            this._isSearching = false;
            this._isSearched = false;
            this._searchBox.Visible = false;
            this.m_searchlist.Visible = false;
            // Results are cleared without calling UpdateList; EnterSearch calls it before the list
            // is shown again.
            this.m_searchlist.m_list.Clear();
            this.m_contactlist.Visible = true;
            this.LayoutChildren();
            this.m_contactlist.Focus();
        }

        private void SearchBox_TextChanged(object sender, EventArgs e)
        {
            // The keyword is trimmed and lower-cased, and row text is lower-cased before matching,
            // so the text match ignores case; file names are compared as stored.
            string key = this._searchBox.Text.Trim().ToLower();
            this.m_searchlist.m_list.Clear();
            // An empty keyword leaves the results empty and IsSearched false.
            this._isSearched = key.Length > 0;
            if (this._isSearched)
            {
                // Every contact in every group is scanned, expanded or not; e.g. the keyword ab
                // matches a row named Abc through its lower-cased text.
                for (int g = 0; g < this.m_contactlist.GroupCount(); g++)
                {
                    GroupItem group = this.m_contactlist.GetGroup(g);
                    for (int i = 0; i < group.ContactsCount(); i++)
                    {
                        ContactsItem item = group.GetContacts(i);
                        MessagesContactNode node = item as MessagesContactNode;
                        // Rows that are not MessagesContactNode match only by their text.
                        string number = node != null && node.m_data != null ? node.m_data._historyFileName : string.Empty;
                        if (item.Text.ToLower().IndexOf(key) >= 0 || (number != null && number.IndexOf(key) >= 0))
                            this.m_searchlist.m_list.Add(item);
                    }
                }
            }
            this.m_searchlist.UpdateList();
        }

        private void SearchBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Down moves focus into the results only when there are results; otherwise the key
            // stays with the box.
            if (e.KeyCode == Keys.Down && this.m_searchlist.m_list.Count > 0)
            {
                this.m_searchlist.Focus();
                e.Handled = true;
            }
        }
        #endregion

        #region Loading and layout
        /// <summary>
        /// 从消息历史文件列出联系人：飞信好友、通讯录短信、其他短信三组
        /// </summary>
        private void LoadHistoryContacts()
        {
            HybridDictionary files = HistoryManager.GetHistoryManagerInstance().GetHistoryFiles();
            // Keys "0", "1" and "2" of the history file table fill the three groups; a missing key
            // or a value that is not a string array gives null and an empty group.
            this.AddHistoryGroup("飞信好友", files["0"] as string[], true);
            this.AddHistoryGroup("通讯录短信", files["1"] as string[], false);
            this.AddHistoryGroup("其他短信", files["2"] as string[], false);
        }

        private void AddHistoryGroup(string name, string[] sids, bool isFetion)
        {
            GroupItem group = new GroupItem(name);
            if (sids != null)
            {
                foreach (string sid in sids)
                {
                    MessageHistoryListData data = new MessageHistoryListData();
                    // The sid is used as file name, name and URI until a matching contact replaces
                    // the last two.
                    data._historyFileName = sid;
                    data._NickName = sid;
                    data._Uri = sid;
                    // Only the first group is looked up as contacts; the two SMS groups keep the
                    // raw sid as their name.
                    if (isFetion)
                    {
                        Contact contact = ContactsManager.GetContactBySid(sid);
                        if (contact != null)
                        {
                            data._NickName = contact.GetNickName;
                            data._Uri = contact._Uri;
                        }
                    }
                    group.AddContacts(new MessagesContactNode(data));
                }
            }
            this.m_contactlist.AddGroup(group);
        }

        private void LayoutChildren()
        {
            // Skips layout until the search box has been created.
            if (this._searchBox == null)
                return;
            int top = 0;
            if (this._isSearching)
            {
                // The box spans the width minus 2-pixel margins; e.g. a preferred height of 20
                // puts the lists at top 24.
                this._searchBox.Bounds = new Rectangle(2, 2, Math.Max(1, this.ClientSize.Width - 4), this._searchBox.PreferredHeight);
                top = this._searchBox.Bottom + 2;
            }
            Rectangle rest = new Rectangle(0, top, this.ClientSize.Width, Math.Max(1, this.ClientSize.Height - top));
            // Both lists share one rectangle; the constructor, EnterSearch and LeaveSearch keep
            // exactly one of them visible.
            this.m_contactlist.Bounds = rest;
            this.m_searchlist.Bounds = rest;
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            this.LayoutChildren();
        }
        #endregion
    }
}
