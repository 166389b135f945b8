/*
 * Small form that asks for a phone number to forward an SMS to and reports the choice through
 * DialogResult: OK for a typed number, Yes for choosing from the address book, Cancel for giving
 * up. PhoneNumber gives the trimmed text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 转发短信：输入号码（确定 → OK），或从通讯录选（→ Yes），取消（→ Cancel）
    /// </summary>
    public class FormSmsForwardPopup : Form
    {
        private TextBox _number;

        public FormSmsForwardPopup()
        {
            this.Text = "转发短信";
            this.ClientSize = new Size(176, 100);

            Label label = new Label();
            label.Text = "请输入手机号码:";
            label.Bounds = new Rectangle(4, 4, 168, 18);
            this._number = new TextBox();
            this._number.Bounds = new Rectangle(4, 26, 168, 20);

            this.Controls.Add(label);
            this.Controls.Add(this._number);

            MainMenu menu = new MainMenu();
            MenuItem ok = new MenuItem();
            ok.Text = "确定";
            ok.Click += new EventHandler(this.Ok_Click);
            MenuItem option = new MenuItem();
            option.Text = "选项";
            MenuItem addressBook = new MenuItem();
            addressBook.Text = "从通讯录选择";
            addressBook.Click += new EventHandler(this.AddressBook_Click);
            MenuItem cancel = new MenuItem();
            cancel.Text = "取消";
            cancel.Click += new EventHandler(this.Cancel_Click);
            option.MenuItems.Add(addressBook);
            option.MenuItems.Add(cancel);
            menu.MenuItems.Add(ok);
            menu.MenuItems.Add(option);
            this.Menu = menu;
        }

        /// <summary>输入的号码</summary>
        public string PhoneNumber
        {
            // Trimmed, so a box holding only spaces counts as empty.
            get { return this._number.Text.Trim(); }
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            // An empty number shows a prompt and leaves DialogResult unset instead of returning
            // OK.
            if (this.PhoneNumber.Length == 0)
            {
                MessageBox.Show("请输入手机号码");
                return;
            }
            this.DialogResult = DialogResult.OK;
        }

        private void AddressBook_Click(object sender, EventArgs e)
        {
            // Yes only signals the address-book choice; nothing here checks the typed text.
            this.DialogResult = DialogResult.Yes;
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
