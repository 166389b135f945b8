/*
 * Shows the phone's received SMS as a tree grouped by sender. LoadSms reads the inbox records
 * through PhoneStore and merges them by normalized number into SmsContact objects. It builds one
 * collapsed group node per contact and records in _groupContacts which contact each group stands
 * for. The selection handler and the menu commands map the current row back to its contact through
 * GetSelectedContact, so that table has to be rebuilt whenever the tree is. The delete commands
 * rewrite the inbox file and then call LoadSms again to refresh both. Subclasses supply the detail
 * window through CreateFormSmsDetail.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Imps.Client.Mobile.Api;
using Imps.Client.Mobile.Api.Call;
using Imps.Client.Mobile.ControlsEx;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sms
{
    /// <summary>
    /// 本机短信页：手机收件箱中的短信按发送者分组（每个发送者一组，组下是他的短信），
    /// 可以查看、给发送者打电话、清除他的短信或全部短信。短信取自手机（stand-in 的 sms_inbox.txt）。
    /// </summary>
    public abstract class SMSTabPage : TabControlEx.TabPage
    {
        #region 成员

        /// <summary>
        /// One file name used for reading, writing and path lookup, so all of them act on the same
        /// inbox.
        /// </summary>
        private const string _inboxFile = "sms_inbox.txt";

        /// <summary>
        /// 发送者及其短信
        /// </summary>
        protected ContactsList m_tree;

        /// <summary>
        /// 分组行 → 该发送者（SmsContact）
        /// </summary>
        private Hashtable _groupContacts = new Hashtable();

        #endregion

        #region 构造

        /// <summary>
        /// The tree is created, wired and added before LoadSms runs, because LoadSms clears and
        /// fills it. The page therefore shows the inbox as soon as it is constructed.
        /// </summary>
        public SMSTabPage()
        {
            this.m_tree = new ContactsList();
            this.m_tree.Font = StringTable.StringTable.CommonClass.systemFont;
            this.m_tree.Dock = DockStyle.Fill;
            // Activating any row, whether a group or a single message, opens the sender's detail
            // window.
            this.m_tree.SelectContacts += new ContactsList.OnSelectContactsHandler(this.m_tree_SelectContacts);
            this.Controls.Add(this.m_tree);
            this.LoadSms();
        }

        #endregion

        #region 读取短信

        /// <summary>
        /// 从手机收件箱读出短信，按号码分组，新的在前
        /// </summary>
        private void LoadSms()
        {
            // The tree and the group table are cleared together, so no old group node keeps
            // mapping to a contact after a reload.
            this.m_tree.Clear();
            this._groupContacts.Clear();

            ArrayList records = PhoneStore.ReadRecords(_inboxFile);
            // Every message gets the same received time: the inbox file's last write time, or the
            // current time when the file does not exist. Times are not kept per message.
            DateTime receivedTime = DateTime.Now;
            string path = PhoneStore.GetPath(_inboxFile);
            if (File.Exists(path))
            {
                receivedTime = File.GetLastWriteTime(path);
            }

            Hashtable contactsByNumber = new Hashtable();
            ArrayList contacts = new ArrayList();
            // Walks the records from last to first, so later records come first. For example,
            // records A1, B1, A2 in file order are visited as A2, B1, A1. That gives contacts A
            // then B, with A's list holding A2 then A1.
            for (int i = records.Count - 1; i >= 0; i--)
            {
                string[] fields = (string[])records[i];
                string number = PhoneStore.NormalizeNumber(PhoneStore.Field(fields, 0));
                // Records whose number normalizes to empty are skipped and never shown.
                if (number.Length == 0)
                {
                    continue;
                }
                // Grouping uses the normalized number. The group name is taken from the first
                // record seen for that number, which is the latest one in the file.
                SmsContact contact = contactsByNumber[number] as SmsContact;
                if (contact == null)
                {
                    contact = new SmsContact(number, PhoneStore.Field(fields, 1));
                    contactsByNumber[number] = contact;
                    contacts.Add(contact);
                }
                contact.SmsList.Add(new SmsInfo(PhoneStore.Field(fields, 2), receivedTime));
            }

            foreach (SmsContact contact in contacts)
            {
                SMSContactTreeGroupNode group = new SMSContactTreeGroupNode(contact.Name);
                foreach (SmsInfo info in contact.SmsList)
                {
                    group.AddContacts(new SmsTreeNode(info));
                }
                group.Collapse();
                // The key is the group node object itself, which is what GetSelectedContact looks
                // up.
                this._groupContacts[group] = contact;
                this.m_tree.AddGroup(group);
            }
            this.m_tree.Invalidate();
        }

        /// <summary>
        /// 选中行所属的发送者
        /// </summary>
        private SmsContact GetSelectedContact()
        {
            // A selected message row is mapped to its group through ContactsItem.Group, and a
            // selected group row is used directly. If nothing is selected, or the item is neither
            // kind, the method returns null.
            object item = this.m_tree.GetSelectedItem();
            GroupItem group = item as GroupItem;
            if (group == null)
            {
                ContactsItem contactsItem = item as ContactsItem;
                if (contactsItem != null)
                {
                    group = contactsItem.Group;
                }
            }
            if (group == null)
            {
                return null;
            }
            // Also returns null if the group is not in the table.
            return this._groupContacts[group] as SmsContact;
        }

        #endregion

        #region 查看

        /// <summary>
        /// 创建某个发送者的短信详情窗口（子类决定回复与转发）
        /// </summary>
        protected abstract FormSmsDetail CreateFormSmsDetail(SmsContact sc);

        /// <summary>
        /// 打开选中发送者的短信详情
        /// </summary>
        protected void ShowSmsDetailForm()
        {
            SmsContact contact = this.GetSelectedContact();
            if (contact == null)
            {
                return;
            }
            // The window is registered with ShowFormManager while it is shown modally. It is
            // unregistered and disposed after ShowDialog returns.
            FormSmsDetail detailForm = this.CreateFormSmsDetail(contact);
            Imps.Client.Mobile.Sp.ShowFormManager.AddShowedForm(detailForm);
            detailForm.ShowDialog();
            Imps.Client.Mobile.Sp.ShowFormManager.CloseShowedForm(detailForm);
            detailForm.Dispose();
        }

        /// <summary>
        /// The contacts argument is ignored; the current tree selection decides which sender opens.
        /// </summary>
        private void m_tree_SelectContacts(object sender, ContactsItem contacts)
        {
            this.ShowSmsDetailForm();
        }

        #endregion

        #region 菜单命令

        /// <summary>
        /// 给选中的发送者打电话
        /// </summary>
        public void MakePhoneCall()
        {
            SmsContact contact = this.GetSelectedContact();
            if (contact == null)
            {
                return;
            }
            // Dials only after OK. This prompt defaults to OK, while both delete prompts default
            // to Cancel (Button2).
            if (MessageBox.Show(StringTable.StringTable.PHoneMakeCall_Information, StringTable.StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK)
            {
                CallManager.MakeCall(contact.PhoneNumber);
            }
        }

        /// <summary>
        /// 清除选中发送者的全部短信
        /// </summary>
        public void DeleteContactSMS()
        {
            SmsContact contact = this.GetSelectedContact();
            if (contact == null)
            {
                return;
            }
            if (MessageBox.Show("确定清除" + contact.Name + "的短信吗？", StringTable.StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.OK)
            {
                return;
            }
            // Rereads the file rather than using the loaded tree. It keeps every record whose
            // normalized number differs from the contact's PhoneNumber, writes them back with the
            // header, then rebuilds the tree and the table.
            ArrayList records = PhoneStore.ReadRecords(_inboxFile);
            ArrayList remain = new ArrayList();
            foreach (string[] fields in records)
            {
                if (PhoneStore.NormalizeNumber(PhoneStore.Field(fields, 0)) != contact.PhoneNumber)
                {
                    remain.Add(fields);
                }
            }
            PhoneStore.WriteRecords(_inboxFile, "number, name, text", remain);
            this.LoadSms();
        }

        /// <summary>
        /// 清除全部短信
        /// </summary>
        public void DeleteGroupSMS()
        {
            // With no groups loaded there is nothing to clear, so no confirmation is shown.
            if (this._groupContacts.Count == 0)
            {
                return;
            }
            if (MessageBox.Show("确定清除全部短信吗？", StringTable.StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.OK)
            {
                return;
            }
            // An empty record list leaves a file holding only the header line.
            PhoneStore.WriteRecords(_inboxFile, "number, name, text", new ArrayList());
            this.LoadSms();
        }

        #endregion
    }
}
