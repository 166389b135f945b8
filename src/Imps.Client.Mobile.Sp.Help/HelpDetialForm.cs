/*
 * A help page form whose whole area is taken by a HelpContextListBox, which the constructor
 * creates after InitializeComponent. SetText puts the help text into that list box. The form's one
 * menu item closes it by setting DialogResult to OK, and OnResize keeps the list box at the origin
 * with the form's size. On a reconnect notice, the title switches between a fixed name and the
 * reconnecting caption.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.ControlsEx;
using Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp.Help
{
    public class HelpDetialForm : FormBase
    {
        public HelpDetialForm()
        {
            InitializeComponent();
            HelpDetial();
        }

        public void SetText(string str)
        {
            if (this.helpContextListDetail != null)
                this.helpContextListDetail.Text = str;
        }

        private void HelpDetial()
        {
            helpContextListDetail = new HelpContextListBox();
            this.Controls.Add(helpContextListDetail);
            helpContextListDetail.Location = new Point(0, 0);
            helpContextListDetail.Size = this.Size;
            
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.menuItem1.Text = "返回";
            this.menuItem1.Click += new EventHandler(menuItem1_Click);
            //
            // HelpDetialForm
            //
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Menu = this.mainMenu1;
            this.Text = "帮助";

        }
        #endregion
        #region 菜单事件
        private void menuItem1_Click(object sender, EventArgs e)
        {
            // Assigning DialogResult on a form shown with ShowDialog closes it and returns OK to
            // the caller.
            this.DialogResult = DialogResult.OK;
        }
        #endregion

        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MainMenu mainMenu1;
        private HelpContextListBox helpContextListDetail;

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Setting ClientSize in InitializeComponent can raise a resize before HelpDetial has
            // created the list box, so the null check skips layout at that point.
            if (this.helpContextListDetail != null)
            {
                helpContextListDetail.Location = new Point(0, 0);
                helpContextListDetail.Size = this.Size;
                
            }
        }

        public override void OnReConnectProcess(bool isReConnectedSucceed)
        {
            if (isReConnectedSucceed)
            {
                this.Text = "Fetion";
            }
            else
                this.Text = StringTable.ReConnecting_Form_Title;
        }
    }
}
