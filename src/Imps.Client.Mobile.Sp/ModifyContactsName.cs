/*
 * Renames a contact group. The caller sets ContactsName, which fills the text box and puts the
 * caret at its end, and ContactsId. OK runs Confirm, and the form closes only when Confirm returns
 * true. Confirm returns true at once for an unchanged name. Otherwise it rejects system group
 * names, names that fail MobileString.CheckGroupName, and names used by another group, showing a
 * warning each time. A name that passes every check is handed to a worker thread for the rename.
 */
using System;
using System.Windows.Forms;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Util.CommonUtil;
using Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 修改好友分组的名称
    /// </summary>
    public class ModifyContactsName : frmScollingFormBase
    {
        private Label lInfo;
        private TextBox txtContactsName;
        private MainMenu mmModify;
        private MenuItem miOK;
        private MenuItem miCancel;

        /// <summary>
        /// Both fields default to empty, and the setters turn null into empty. ContactsId is
        /// trimmed but ContactsName is not, so a stored name with surrounding spaces never equals
        /// the trimmed input in Confirm.
        /// </summary>
        private string _contactsName = string.Empty;
        private string _contactsId = string.Empty;

        public ModifyContactsName()
        {
            this.InitializeComponent();
            base.AddControl(this.lInfo);
            base.AddLastControl(this.txtContactsName);
            this.lInfo.Text = StringTable.Contact.ContactGroupName;
            this.miOK.Text = StringTable.DialogButton.OK;
            this.miCancel.Text = StringTable.DialogButton.Cancel;
            this.Text = StringTable.Windows_Form_Title + "修改组名";
            base.NormalTitle = this.Text;
            this.lInfo.Font = StringTable.CommonClass.systemFont;
            this.txtContactsName.Font = StringTable.CommonClass.systemFont;
        }

        /// <summary>
        /// 原组名
        /// </summary>
        public string ContactsName
        {
            set
            {
                this._contactsName = value == null ? string.Empty : value;
                this.txtContactsName.Text = this._contactsName;
                // Puts the caret after the old name so typing adds to its end.
                this.txtContactsName.SelectionStart = this.txtContactsName.Text.Length;
            }
        }

        /// <summary>
        /// 组编号
        /// </summary>
        public string ContactsId
        {
            set
            {
                this._contactsId = value == null ? string.Empty : value.Trim();
            }
        }

        /// <summary>
        /// The text box accepts at most 0x40 (64) characters.
        /// </summary>
        private void InitializeComponent()
        {
            this.lInfo = new Label();
            this.txtContactsName = new TextBox();
            this.mmModify = new MainMenu();
            this.miOK = new MenuItem();
            this.miCancel = new MenuItem();

            this.lInfo.Location = new System.Drawing.Point(8, 8);
            this.lInfo.Size = new System.Drawing.Size(0x98, 15);
            this.txtContactsName.Location = new System.Drawing.Point(8, 0x1c);
            this.txtContactsName.Size = new System.Drawing.Size(160, 0x18);
            this.txtContactsName.MaxLength = 0x40;

            this.mmModify.MenuItems.Add(this.miOK);
            this.mmModify.MenuItems.Add(this.miCancel);
            this.miOK.Click += new EventHandler(this.miOK_Click);
            this.miCancel.Click += new EventHandler(this.miCancel_Click);

            this.ClientSize = new System.Drawing.Size(0xb0, 180);
            this.Menu = this.mmModify;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Scales the text box with the form's outer width by the designer ratio 0x98/0xb0
            // (152/176); integer division truncates, so a width of 240 gives 36480/176 = 207.
            this.txtContactsName.Width = (base.Width * 0x98) / 0xb0;
        }

        /// <summary>
        /// 检查新组名，合格则发送修改请求
        /// </summary>
        private bool Confirm()
        {
            string newName = this.txtContactsName.Text.Trim();
            // An unchanged name counts as success and sends no request, so OK simply closes the
            // form.
            if (newName == this._contactsName)
            {
                return true;
            }
            // Names equal to any of the three system group labels are refused before any other
            // validation.
            if ((newName == StringTable.Contact.TreeView_Last_Contacts_Name) || (newName == StringTable.MobileContactMenuText.Mobile_Address_List_String) || (newName == StringTable.Contact.TreeView_Not_In_Group_Name))
            {
                MessageBox.Show(StringTable.CommonClass.Modified_Same_System_Group_Name, StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return false;
            }
            string pText = string.Empty;
            // When the check fails, the text it leaves in pText is shown as the warning.
            if (!MobileString.CheckGroupName(newName, ref pText))
            {
                MessageBox.Show(pText, StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return false;
            }
            // If the contact list or its group list is not loaded, the duplicate check is skipped
            // and the rename goes ahead.
            if (ContactManager._Contacts != null && ContactManager._Contacts.GroupList != null)
            {
                // The groups are scanned under the shared contact-list lock. The group being
                // renamed is excluded by id, so its current name never counts as a clash.
                lock (Imps.Client.Mobile.Utility.ToolsUtility._lockobj4ContactList)
                {
                    foreach (Imps.Client.Mobile.Utility.Group group in ContactManager._Contacts.GroupList.Values)
                    {
                        if (group.name == newName && group.id != this._contactsId)
                        {
                            MessageBox.Show(StringTable.CommonClass.Group_Name_Exists_String, StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                            return false;
                        }
                    }
                }
            }
            // Reached only after every check passes. The rename runs on the worker, and Confirm
            // returns true without waiting for its result.
            WorkThread.GetFunctionWorkInstance().ModifyGroupNameWorkThread(this._contactsId, newName);
            return true;
        }

        private void miOK_Click(object sender, EventArgs e)
        {
            // On false a warning has already been shown and the form stays open for another try.
            if (this.Confirm())
            {
                this._IsConfirmOperator = true;
                this.DialogResult = DialogResult.OK;
            }
        }

        private void miCancel_Click(object sender, EventArgs e)
        {
            this._IsConfirmOperator = true;
            this.DialogResult = DialogResult.Cancel;
        }

        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();
            // During reconnection OK is handed to the base class as a menu item to disable, and
            // the success override calls ReActivateMenuItem.
            base.AddDisableMenuitems(this.miOK);
        }

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
            base.ReActivateMenuItem();
        }
    }
}
