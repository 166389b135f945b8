/*
 * A dialog listing the mobile numbers in the phone's address book so one can be picked.
 * LoadAddressList asks PoomLogic for the contact collection and, for each contact, gathers the
 * trimmed, distinct numbers that ToolsUtility accepts as mobile. It falls back to the contact's
 * phoneNumber only when none were found. Each number adds one list row and one parallel _entries
 * pair. miOK maps the selected row index into _entries, so the two must stay the same length and
 * order. Callers read phoneName and phoneNumber after DialogResult.OK.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using Imps.Client.Mobile.Poom;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp.AddressList
{
    /// <summary>
    /// 从手机通讯录中选一个联系人的手机号码（转发短信时用）
    /// </summary>
    public class frmSelectAddressList : frmScollingFormBase
    {
        private ListBox lbAddressList;
        private MainMenu mmSelect;
        private MenuItem miOK;
        private MenuItem miCancel;

        /// <summary>
        /// 与列表各行对应的（姓名, 号码）
        /// </summary>
        private ArrayList _entries = new ArrayList();
        /// <summary>
        /// Both values stay empty unless OK is chosen.
        /// </summary>
        private string _phoneName = string.Empty;
        private string _phoneNumber = string.Empty;

        /// <summary>
        /// LoadAddressList runs after InitializeComponent because it fills the list box and sets
        /// the OK item.
        /// </summary>
        public frmSelectAddressList()
        {
            this.InitializeComponent();
            base.AddLastControl(this.lbAddressList);
            this.lbAddressList.Font = StringTable.StringTable.CommonClass.systemFont;
            this.miOK.Text = StringTable.StringTable.DialogButton.Select;
            this.miCancel.Text = StringTable.StringTable.DialogButton.Cancel;
            this.Text = StringTable.StringTable.Windows_Form_Title + "选择联系人";
            base.NormalTitle = this.Text;
            this.LoadAddressList();
        }

        /// <summary>
        /// 选中联系人的姓名
        /// </summary>
        public string phoneName
        {
            get
            {
                return this._phoneName;
            }
        }

        /// <summary>
        /// 选中联系人的手机号码
        /// </summary>
        public string phoneNumber
        {
            get
            {
                return this._phoneNumber;
            }
        }

        private void InitializeComponent()
        {
            this.lbAddressList = new ListBox();
            this.mmSelect = new MainMenu();
            this.miOK = new MenuItem();
            this.miCancel = new MenuItem();

            this.lbAddressList.Location = new System.Drawing.Point(2, 2);
            this.lbAddressList.Size = new System.Drawing.Size(172, 170);

            this.mmSelect.MenuItems.Add(this.miOK);
            this.mmSelect.MenuItems.Add(this.miCancel);
            this.miOK.Click += new EventHandler(this.miOK_Click);
            this.miCancel.Click += new EventHandler(this.miCancel_Click);

            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mmSelect;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Leaves a 2-pixel margin on each side, matching the list's x position of 2. For
            // example, a client width of 240 gives a list 236 wide.
            this.lbAddressList.Width = this.ClientSize.Width - 4;
        }

        /// <summary>
        /// 列出通讯录中每个联系人的每个手机号码
        /// </summary>
        private void LoadAddressList()
        {
            HybridDictionary contacts = PoomLogic.GetPoomLogicInstance().CreateAddressListContactColl();
            foreach (DictionaryEntry de in contacts)
            {
                // Collection values that are not AddressListContactBase are skipped.
                AddressListContactBase contact = de.Value as AddressListContactBase;
                if (contact == null)
                {
                    continue;
                }
                // Duplicates are removed per contact only, so two contacts sharing a number each
                // get a row.
                ArrayList numbers = new ArrayList();
                if (contact._PhoneColl != null)
                {
                    foreach (DictionaryEntry phone in contact._PhoneColl)
                    {
                        string number = phone.Value as string;
                        // The comparison uses trimmed values, so a number with and without
                        // surrounding spaces is counted once.
                        if (number != null && ToolsUtility.IsValidMobileNumber(number.Trim()) && !numbers.Contains(number.Trim()))
                        {
                            numbers.Add(number.Trim());
                        }
                    }
                }
                // The fallback applies whenever the collection gave no valid number, including
                // when _PhoneColl is null.
                if (numbers.Count == 0 && contact.phoneNumber != null && ToolsUtility.IsValidMobileNumber(contact.phoneNumber.Trim()))
                {
                    numbers.Add(contact.phoneNumber.Trim());
                }
                foreach (string number in numbers)
                {
                    // entry[0] is the contact name, which may be null; entry[1] is the trimmed
                    // number.
                    this._entries.Add(new string[] { contact.name, number });
                    this.lbAddressList.Items.Add(contact.name + ": " + number);
                }
            }
            if (this.lbAddressList.Items.Count > 0)
            {
                this.lbAddressList.SelectedIndex = 0;
            }
            this.miOK.Enabled = this.lbAddressList.Items.Count > 0;
        }

        private void miOK_Click(object sender, EventArgs e)
        {
            int index = this.lbAddressList.SelectedIndex;
            // Guards against no selection, where the index is -1.
            if (index < 0 || index >= this._entries.Count)
            {
                return;
            }
            string[] entry = (string[])this._entries[index];
            // A null name is returned as an empty string. The number cannot be null, because only
            // non-null numbers are added.
            this._phoneName = entry[0] == null ? string.Empty : entry[0];
            this._phoneNumber = entry[1];
            this._IsConfirmOperator = true;
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Sets the base class's flag before cancelling, just as OK does.
        /// </summary>
        private void miCancel_Click(object sender, EventArgs e)
        {
            this._IsConfirmOperator = true;
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
