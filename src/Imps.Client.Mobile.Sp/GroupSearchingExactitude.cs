/*
 * A popup for finding a group by its exact number. TextChanged rejects a typed non-digit or more
 * than nine characters as soon as they appear. Search_Click checks the trimmed entry again, sends
 * the search request through the group manager and then shows FormGroupSearchResult modally.
 * Cancelling the result form cancels this popup too; otherwise the box is cleared and the popup
 * stays open for another search.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Utility.StringTable;


namespace Imps.Client.Mobile.Sp
{
    public class GroupSearchingExactitude : FormPopupBase
    {
        public GroupSearchingExactitude()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            CreateDefaultMenu(StringTable.GroupMenu.getStrById(StringTable.GroupMenu.MenuItemID.searchMenuItem), StringTable.GroupMenu.getStrById(StringTable.GroupMenu.MenuItemID.returnMenuItem));
            menuItemLeft.Click += new EventHandler(Search_Click);
            menuItemRight.Click += new EventHandler(Return_Click);
            PanelBodyHeight = 100;

            lblInfo.Text = "请输入群号码";
            lblInfo.Level =1;
            m_panel.Controls.Add(this.lblInfo);
            m_panel.Controls.Add(this.txtSearchByIDKey);
            m_panel.Caption = "精确搜索";
        }
        protected override void Dispose(bool disposing)
        {
            //退出界面
            base.Dispose(disposing);
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            base.ResizePanel();
            ResizeControls();   // 调整内容

        }
        private void ResizeControls()
        {
            if (this.lblInfo != null && this.txtSearchByIDKey != null)
            {
              
                // The base row is inset 20 pixels from each side and is 20 high. On a form 240
                // wide, that gives rows 200 wide starting at x = 20, shifted down for the label
                // and the text box.
                fg.GdiRect rectint= fg.GdiRect.FromXYWH(20, 10, base.Width - 40, 20);

                lblInfo.Bounds= rectint.MoveDown(26).ToRectangle();
                this.txtSearchByIDKey.Bounds = rectint.MoveDown(52).ToRectangle();
            }
        }

        private void InitFont()
        {
            
            this.lblInfo.Font = StringTable.CommonClass.systemFont;
            
            this.txtSearchByIDKey.Font = StringTable.CommonClass.systemFont;
        }

        #region InitializeComponent



        private void InitializeComponent()
        {
            this.lblInfo = new Imps.Client.Mobile.Controls.MyLabel();
            this.txtSearchByIDKey = new Imps.Client.Mobile.Controls.MyTextBox();
            this.txtSearchByIDKey.MaxLength = 64;
            this.txtSearchByIDKey.TextChanged += new EventHandler(txtSearchByIDKey_TextChanged);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.GroupSearchingExactitude_Closing);
        }
        #endregion




        #region 成员

        Imps.Client.Mobile.Controls.MyLabel lblInfo; //标识
        Imps.Client.Mobile.Controls.MyTextBox txtSearchByIDKey; //查询关键字
        bool _IsConfirmOperator = false;

        #endregion
        #region 响应事件

        private void Search_Click(object sender, System.EventArgs e)
        {
            #region 客户端过滤搜索关键字


            // Length is checked on the trimmed text. Blank input only shows a message and keeps
            // the box, while 1 to 4 or more than 9 characters also clear it. For example, 1234 is
            // rejected and 12345 passes on to the digit check.
            if (this.txtSearchByIDKey.Text.Trim().Length == 0)  //搜索关键字为空
            {
                MyMessageBox.Show("您未输入群组号码", StringTable.MessageBox.InfoCaption);
                return;
            }
            else if (this.txtSearchByIDKey.Text.Trim().Length < 5)  //搜索关键字长度小于规定的长度
            {
                MyMessageBox.Show("输入的群组号不正确,请重新输入", StringTable.MessageBox.InfoCaption);
                txtSearchByIDKey.Text = string.Empty;
                return;
            }
            else if (this.txtSearchByIDKey.Text.Trim().Length > 9) //搜索关键字长度大于规定的长度
            {
                MyMessageBox.Show("您输入的群组号不正确", StringTable.MessageBox.InfoCaption);
                txtSearchByIDKey.Text = string.Empty;
                return;
            }
            else  //数字检验
            {
                for (int i = 0; i < this.txtSearchByIDKey.Text.Length - 1; i++)
                {
                    char ch = this.txtSearchByIDKey.Text[i];
                    // A character outside '0' to '9' clears the box and returns before any search
                    // request is sent.
                    if (ch < '0' || ch > '9')
                    {
                        MyMessageBox.Show("输入的群组号中有0-9之外的字符", StringTable.MessageBox.InfoCaption);
                        txtSearchByIDKey.Text = string.Empty;
                        return;
                    }
                }
            }

            #endregion

            Common.GetPGGroupManager().SVC_PGSearchGroup(this.txtSearchByIDKey.Text.Trim());



            FormGroupSearchResult frm = new FormGroupSearchResult();
            // The result form is registered with ShowFormManager only while it is shown;
            // afterwards the last registered form is brought to the front again.
            ShowFormManager.AddShowedForm(frm);
            DialogResult result = frm.ShowDialog();
            ShowFormManager.CloseShowedForm(frm);



            ShowFormManager.BringLastFormFront();
            // Only a Cancel from the result form closes this popup; any other result leaves it
            // open with an empty box.
            if (result == DialogResult.Cancel)
            {
                this.DialogResult = DialogResult.Cancel;
            }
            this.txtSearchByIDKey.Text = string.Empty;
        }


        private void Return_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void GroupSearchingExactitude_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        private void txtSearchByIDKey_TextChanged(object sender, EventArgs e)
        {
            // Clearing the box below raises TextChanged again with empty text, which returns here
            // without showing another message.
            if (this.txtSearchByIDKey.Text.Length == 0) return;

            char ch = this.txtSearchByIDKey.Text[this.txtSearchByIDKey.Text.Length - 1];
            if (ch < '0' || ch > '9')
            {
                MyMessageBox.Show("输入的群组号中有0-9之外的字符", StringTable.MessageBox.InfoCaption);
                txtSearchByIDKey.Text = string.Empty;
                // Focusing the form and then the text box puts input back into the emptied box
                // after the message closes.
                this.Focus();
                this.txtSearchByIDKey.Focus();

                return;
            }
            else if (this.txtSearchByIDKey.Text.Length > 9) //搜索关键字长度大于规定的长度
            {
                MyMessageBox.Show("您输入的群组号不正确", StringTable.MessageBox.InfoCaption);
                txtSearchByIDKey.Text = string.Empty;
                return;
            }

        }


        #endregion
    }
}
