/*
 * Asks the user to confirm deleting one group, named by ContactName and identified by ContactId,
 * which the caller sets after construction. Confirm starts the group deletion on the work thread
 * when an ID is set and closes with OK; cancel closes with Cancel.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Sp.Refactoring;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 确认删除一个（空的）好友分组
    /// </summary>
    public class DeleteContactsForm : frmScollingFormBase
    {
        private Label lMsg;
        private MainMenu mmDeleteGroup;
        private MenuItem miOK;
        private MenuItem miCancel;

        /// <summary>
        /// Both start empty, so the label and the ID check work even if the caller never sets them.
        /// </summary>
        private string _contactName = string.Empty;
        private string _contactId = string.Empty;

        public DeleteContactsForm()
        {
            this.InitializeComponent();
            base.AddControl(this.lMsg);
            this.lMsg.Font = StringTable.StringTable.CommonClass.systemFont;
            this.miOK.Text = StringTable.StringTable.DialogButton.Confirm;
            this.miCancel.Text = StringTable.StringTable.DialogButton.Cancel;
            this.Text = StringTable.StringTable.Windows_Form_Title + StringTable.StringTable.Contact.DelGroup;
            base.NormalTitle = this.Text;
            // Shows the prompt with an empty name until ContactName is set, which redraws it.
            this.RefreshMessage();
        }

        /// <summary>
        /// 分组名
        /// </summary>
        public string ContactName
        {
            set
            {
                this._contactName = value == null ? string.Empty : value;
                this.RefreshMessage();
            }
        }

        /// <summary>
        /// 分组编号
        /// </summary>
        public string ContactId
        {
            set
            {
                // Trimmed, so an ID made only of spaces counts as unset.
                this._contactId = value == null ? string.Empty : value.Trim();
            }
        }

        private void RefreshMessage()
        {
            this.lMsg.Text = "确定删除组 " + this._contactName + "?";
        }

        private void InitializeComponent()
        {
            this.lMsg = new Label();
            this.mmDeleteGroup = new MainMenu();
            this.miOK = new MenuItem();
            this.miCancel = new MenuItem();

            this.lMsg.Location = new System.Drawing.Point(4, 8);
            this.lMsg.Size = new System.Drawing.Size(168, 60);

            this.mmDeleteGroup.MenuItems.Add(this.miOK);
            this.mmDeleteGroup.MenuItems.Add(this.miCancel);
            this.miOK.Click += new EventHandler(this.miOK_Click);
            this.miCancel.Click += new EventHandler(this.miCancel_Click);

            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mmDeleteGroup;
        }

        private void miOK_Click(object sender, EventArgs e)
        {
            this._IsConfirmOperator = true;
            // With no ID, nothing is deleted, yet the form still returns OK.
            if (this._contactId.Length > 0)
            {
                WorkThread.GetFunctionWorkInstance().DeleteGroupWorkThread(this._contactId);
            }
            this.DialogResult = DialogResult.OK;
        }

        private void miCancel_Click(object sender, EventArgs e)
        {
            this._IsConfirmOperator = true;
            this.DialogResult = DialogResult.Cancel;
        }

        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();
            // Only OK is disabled during reconnection; cancel remains available.
            base.AddDisableMenuitems(this.miOK);
        }

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
            base.ReActivateMenuItem();
        }
    }
}
