/*
 * Shows a small form that asks for a new contact group name and, once the name is accepted, queues
 * the group's creation on the work thread. Confirm rejects reserved system group names, names that
 * MobileString.CheckGroupName refuses, a group count at the configured limit, and names already in
 * use. It runs from the OK menu or from a close without a menu choice, with _IsConfirmOperator
 * preventing a second run. NewGroupName lets the caller read the trimmed name afterwards.
 */
namespace Imps.Client.Mobile.Sp
{
    using Imps.Client.IMCore;
    using Imps.Client.Mobile.Sp.Refactoring;
    using Imps.Client.Mobile.Util.CommonUtil;
    using Imps.Client.Mobile.Utility.StringTable;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class AddContacts : frmScollingFormBase
    {
        private Label lInfo;
        private System.Windows.Forms.MainMenu mmAddContacts;
        private System.Windows.Forms.MenuItem miCancel;
        private System.Windows.Forms.MenuItem miOK;
        private TextBox txtContactsName;

        public AddContacts()
        {
            this.InitializeComponent();
            base.AddControl(this.lInfo);
            base.AddLastControl(this.txtContactsName);
            this.lInfo.Text = StringTable.Contact.ContactGroupName;
            this.miOK.Text = StringTable.DialogButton.OK;
            this.miCancel.Text = StringTable.DialogButton.Cancel;
            this.Text = StringTable.Windows_Form_Title + StringTable.Contact.AddGroup;
            this.NormalTitle = StringTable.Windows_Form_Title + StringTable.Contact.AddGroup;
            this.InitFont();
        }

        /// <summary>
        /// During a reconnect the close proceeds as it is. Otherwise a close without a menu choice
        /// must pass Confirm, or the close is cancelled.
        /// </summary>
        private void AddContacts_Closing(object sender, CancelEventArgs e)
        {
            if (MainFormControlManager.IsConnecting)
            {
                return;
            }
            if (!this._IsConfirmOperator && !MainFormControlManager.IsConnecting)
            {
                if (this.Confirm())
                {
                    base.DialogResult = DialogResult.OK;
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        private bool Confirm()
        {
            // CheckGroupName fills this with the warning text to show when it rejects the name.
            string pText = "";
            string contactSysListName = this.txtContactsName.Text.Trim();
            if (((contactSysListName == StringTable.Contact.TreeView_Last_Contacts_Name) || (contactSysListName == StringTable.MobileContactMenuText.Mobile_Address_List_String)) || (contactSysListName == StringTable.Contact.TreeView_Not_In_Group_Name))
            {
                MessageBox.Show(StringTable.CommonClass.Modified_Same_System_Group_Name, StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return false;
            }
            if (!MobileString.CheckGroupName(contactSysListName, ref pText))
            {
                MessageBox.Show(pText, StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return false;
            }
            if (((ContactManager._Contacts != null) && (ContactManager._Contacts.GroupList != null)) && (ContactManager._Contacts.GroupList.Count != 0))
            {
                // The limit and duplicate checks run under the contact-list lock that ToolsUtility
                // shares, so GroupList is read under the same lock others can hold while changing
                // it.
                lock (Imps.Client.Mobile.Utility.ToolsUtility._lockobj4ContactList)
                {
                    if (Imps.Client.Mobile.Utility.ToolsUtility._systemConfig.Parameters.max_buddy_list != null)
                    {
                        int num = Convert.ToInt32(Imps.Client.Mobile.Utility.ToolsUtility._systemConfig.Parameters.max_buddy_list);
                        // The group count minus one is compared with the limit, so a limit of 20
                        // rejects once GroupList holds 21 entries.
                        if ((ContactManager._Contacts.GroupList.Count - 1) >= num)
                        {
                            MessageBox.Show(string.Format(StringTable.CommonClass.Group_Over_Max_Group_Number, num), StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                            return false;
                        }
                    }
                    foreach (Imps.Client.Mobile.Utility.Group group in ContactManager._Contacts.GroupList.Values)
                    {
                        // Names are compared exactly as typed after trimming, so names that differ
                        // only in case are not treated as duplicates.
                        if (group.name == contactSysListName)
                        {
                            MessageBox.Show(StringTable.CommonClass.Group_Name_Exists_String, StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                            return false;
                        }
                    }
                }
            }
            WorkThread.GetFunctionWorkInstance().AddGroupWorkThread(contactSysListName);
            return true;
        }

        private void InitFont()
        {
            this.lInfo.Font = StringTable.CommonClass.systemFont;
            this.txtContactsName.Font = StringTable.CommonClass.systemFont;
        }

        /// <summary>
        /// The name field accepts at most 0x40 characters. Closing is hooked here so that leaving
        /// without the menu still validates the name.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtContactsName = new TextBox();
            this.lInfo = new Label();
            this.mmAddContacts = new System.Windows.Forms.MainMenu();
            this.miOK = new System.Windows.Forms.MenuItem();
            this.miCancel = new System.Windows.Forms.MenuItem();
            this.txtContactsName.Location = new System.Drawing.Point(8, 0x1c);
            this.txtContactsName.Size = new System.Drawing.Size(160, 0x18);
            this.txtContactsName.MaxLength = 0x40;
            this.lInfo.Location = new System.Drawing.Point(8, 8);
            this.lInfo.Size = new System.Drawing.Size(0x98, 15);
            this.mmAddContacts.MenuItems.Add(this.miOK);
            this.mmAddContacts.MenuItems.Add(this.miCancel);
            this.miOK.Click += new EventHandler(this.miOK_Click);
            this.miCancel.Click += new EventHandler(this.miCancel_Click);
            base.ClientSize = new System.Drawing.Size(0xb0, 180);
            base.Menu = this.mmAddContacts;
            base.Closing += new CancelEventHandler(this.AddContacts_Closing);
        }

        private void miCancel_Click(object sender, EventArgs e)
        {
            this._IsConfirmOperator = true;
            base.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// _IsConfirmOperator is set before DialogResult so that the Closing raised by that
        /// assignment skips a second Confirm and a duplicate group request. A failed Confirm leaves
        /// the flag unchanged.
        /// </summary>
        private void miOK_Click(object sender, EventArgs e)
        {
            if (this.Confirm())
            {
                this._IsConfirmOperator = true;
                base.DialogResult = DialogResult.OK;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Keeps the 0x98/0xb0 ratio, so a width of 240 gives 207.
            this.txtContactsName.Width = (base.Width * 0x98) / 0xb0;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public string NewGroupName
        {
            get
            {
                return this.txtContactsName.Text.Trim();
            }
        }

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
            this.ReActivateMenuItem();
        }

        /// <summary>
        /// During a reconnect, OK is passed to the base form's list of menu items to disable.
        /// </summary>
        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();
            System.Windows.Forms.MenuItem[] items = new System.Windows.Forms.MenuItem[] { this.miOK };
            base.AddDisableMenuitems(items);
        }
    }
}
