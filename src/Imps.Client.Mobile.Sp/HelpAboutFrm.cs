using System;
using System.Windows.Forms;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 帮助 - 关于：产品名称、版本和版权
    /// </summary>
    public class HelpAboutFrm : frmScollingFormBase
    {
        private Label lAbout;
        private MainMenu mmAbout;
        private MenuItem miReturn;

        public HelpAboutFrm()
        {
            this.InitializeComponent();
            base.AddControl(this.lAbout);
            this.lAbout.Font = StringTable.StringTable.CommonClass.systemFont;
            // ProductVersion is read from the running application each time the form is built, so
            // the text follows the assembly's version information.
            this.lAbout.Text = StringTable.StringTable.Windows_MainfForm_Title + "\r\n"
                + "版本: " + Application.ProductVersion + "\r\n\r\n"
                + "Copyright (C) 中国移动通信集团公司\r\n"
                + "版权所有";
            this.miReturn.Text = StringTable.StringTable.DialogButton.Return;
            this.Text = StringTable.StringTable.Windows_Form_Title + "关于";
            base.NormalTitle = this.Text;
        }

        private void InitializeComponent()
        {
            this.lAbout = new Label();
            this.mmAbout = new MainMenu();
            this.miReturn = new MenuItem();

            this.lAbout.Location = new System.Drawing.Point(4, 8);
            this.lAbout.Size = new System.Drawing.Size(168, 120);

            this.mmAbout.MenuItems.Add(this.miReturn);
            this.miReturn.Click += new EventHandler(this.miReturn_Click);

            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mmAbout;
        }

        private void miReturn_Click(object sender, EventArgs e)
        {
            this._IsConfirmOperator = true;
            this.DialogResult = DialogResult.OK;
        }
    }
}
