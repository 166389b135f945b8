/*
 * Form for one SMS contact: a read-only text box in the top third shows the selected message, and
 * a list below holds one group with that contact's messages. Moving the selection updates the text
 * box. Confirming a message row or pressing the left soft key calls ReplySMS, and the right soft
 * key calls Forward. Both are abstract, so sending is done by a subclass. Esc sets DialogResult to
 * Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 一个联系人的短信详情：上面是选中短信的全文，下面是他的短信列表；
    /// 左软键“回复”，右软键“转发”，返回用 Esc。发送由子类（FormSmsDetailFinal）实现。
    /// </summary>
    public abstract class FormSmsDetail : Form
    {
        #region Fields
        /// <summary>短信列表（一个分组：这个联系人）</summary>
        protected ContactsList m_tree;

        /// <summary>联系人</summary>
        protected SmsContact m_sc;

        private TextBox _content;
        #endregion

        public FormSmsDetail(SmsContact sc)
        {
            this.m_sc = sc;
            this.Text = sc == null ? string.Empty : sc.Name;
            // KeyPreview lets OnKeyDown see Esc even while the list or text box has focus.
            this.KeyPreview = true;

            this._content = new TextBox();
            this._content.Multiline = true;
            this._content.ReadOnly = true;
            this._content.WordWrap = true;
            this._content.ScrollBars = ScrollBars.Vertical;
            // Left out of the tab order, so tabbing skips the text box.
            this._content.TabStop = false;

            this.m_tree = new ContactsList();
            this.m_tree.SelectedContactsChange += new ContactsList.OnSelectedContactsChangeHandler(this.Tree_SelectedContactsChange);
            this.m_tree.SelectContacts += new ContactsList.OnSelectContactsHandler(this.Tree_SelectContacts);

            // A null contact still gets a group with empty text, so the list shows one group row
            // and no messages.
            GroupItem group = new GroupItem(sc == null ? string.Empty : sc.Name + " " + sc.PhoneNumber);
            if (sc != null)
            {
                foreach (SmsInfo info in sc.SmsList)
                    group.AddContacts(new SmsTreeNode(info));
            }
            // The group is filled before it is added; until AddGroup it has no owner, so
            // AddContacts does no row rebuilding.
            this.m_tree.AddGroup(group);

            this.Controls.Add(this._content);
            this.Controls.Add(this.m_tree);

            MainMenu menu = new MainMenu();
            MenuItem reply = new MenuItem();
            reply.Text = "回复";
            reply.Click += new EventHandler(this.Reply_Click);
            MenuItem forward = new MenuItem();
            forward.Text = "转发";
            forward.Click += new EventHandler(this.Forward_Click);
            menu.MenuItems.Add(reply);
            menu.MenuItems.Add(forward);
            this.Menu = menu;
            // Layout runs once here; later sizes arrive through OnResize.
            this.LayoutChildren();
        }

        #region Overridables
        /// <summary>回复选中的短信（子类实现发送）</summary>
        protected abstract void ReplySMS();

        /// <summary>转发选中的短信（子类实现发送）</summary>
        protected abstract void Forward();
        #endregion

        #region Events
        private void Reply_Click(object sender, EventArgs e)
        {
            this.ReplySMS();
        }

        private void Forward_Click(object sender, EventArgs e)
        {
            this.Forward();
        }

        private void Tree_SelectedContactsChange(object sender, ContactsItem contacts)
        {
            SmsTreeNode node = contacts as SmsTreeNode;
            // Shows the message's Subject, or clears the text for a row that is not an SmsTreeNode
            // or has no info; selecting the group row raises a different event, so the last text
            // stays.
            this._content.Text = node == null || node.m_info == null ? string.Empty : node.m_info.Subject;
        }

        private void Tree_SelectContacts(object sender, ContactsItem contacts)
        {
            this.ReplySMS();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape)
            {
                this.DialogResult = DialogResult.Cancel;
                e.Handled = true;
            }
        }

        private void LayoutChildren()
        {
            // The text box gets a third of the height, rounded down, and the list gets the rest,
            // at least 1; e.g. a height of 180 gives 60 and 120.
            int contentHeight = this.ClientSize.Height / 3;
            this._content.Bounds = new Rectangle(0, 0, this.ClientSize.Width, contentHeight);
            this.m_tree.Bounds = new Rectangle(0, contentHeight, this.ClientSize.Width, Math.Max(1, this.ClientSize.Height - contentHeight));
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Skips layout until the constructor has created the list.
            if (this.m_tree != null)
                this.LayoutChildren();
        }
        #endregion
    }
}
