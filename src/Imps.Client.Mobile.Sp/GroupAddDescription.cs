/*
 * A popup that asks the user for a verification message when requesting to join a group. The
 * constructor shows the group's name and number, adds the labels and a 64-character text box to
 * the panel, and wires the two soft keys: the left one closes the dialog with OK and the right one
 * with Cancel. The caller reads the typed text through GetDescription after the dialog returns.
 * Each resize first resizes the panel and then lays out the controls inside its body.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Utility.StringTable;
using fg;
using Microsoft.WindowsCE.Forms;

namespace Imps.Client.Mobile.Sp
{
    public class GroupAddDescription : FormPopupBase
    {
        public GroupAddDescription(string GroupName, string GroupSid)
        {
            InitializeComponent();
            CreateDefaultMenu("发送", "返回");
            menuItemLeft.Click += new EventHandler(Send_Click);
            menuItemRight.Click += new EventHandler(Return_Click);
            PanelBodyHeight = fg.GdiHelper.ScaleY(80);

            lblGroupName.Text = "群名称 " + GroupName;
            lblGroupSid.Text = "群号码 " + GroupSid;
            lblInfo.Text = "请输入验证信息";
            lblInfo.Level = 1;
            lblGroupName.Level = 1;
            lblGroupSid.Level = 1;
            m_panel.Controls.Add(this.lblGroupName);
            m_panel.Controls.Add(this.lblGroupSid);
            m_panel.Controls.Add(this.lblInfo);
            m_panel.Controls.Add(this.txtGroupAddDescription);
            m_panel.Caption = "加入群";
        }
        protected override void Dispose(bool disposing)
        {
            //退出界面
            base.Dispose(disposing);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The panel is resized before the child controls because their layout is computed from
            // m_panel.BodyRect.
            base.ResizePanel();
            ResizeControls();
        }
        private void ResizeControls()
        {

            // The labels are null until InitializeComponent runs, so a resize that arrives before
            // then skips the layout.
            if (this.lblGroupName != null && this.lblGroupSid != null)
            {
                int rowHeight = GdiHelper.ScaleY(20);
                GdiRect rect = m_panel.BodyRect;
                GdiRect rectRow1 = rect.TopRect(rowHeight);
                GdiRect rectRow2 = rect.MiddleRectV(rowHeight, rowHeight);
                // Rows are ScaleY(20) high. The top row splits evenly between group name and group
                // number, and the text box is centred in the bottom two rows at the default text
                // box height.
                GdiRect rectTxtBox = rect.BottomRect(rowHeight * 2);

                lblGroupName.Bounds = rectRow1.LeftRect(rectRow1.Width / 2).ToRectangle();
                lblGroupSid.Bounds = rectRow1.RightRect(rectRow1.Width / 2).ToRectangle();
                lblInfo.Bounds = rectRow2.ToRectangle();
                txtGroupAddDescription.Bounds = rectTxtBox.CenterRect(rectTxtBox.Width, ParamManager.Default_TextBoxHeight).ToRectangle();
            }

        }

        #region InitializeComponent



        private void InitializeComponent()
        {
            this.lblGroupName = new Imps.Client.Mobile.Controls.MyLabel();
            this.lblGroupSid = new Imps.Client.Mobile.Controls.MyLabel();
            this.lblInfo = new Imps.Client.Mobile.Controls.MyLabel();
            this.txtGroupAddDescription = new Imps.Client.Mobile.Controls.MyTextBox();

            this.txtGroupAddDescription.MaxLength = 64;
            
            this.Closing += new System.ComponentModel.CancelEventHandler(this.GroupAddDescription_Closing);
        }
        #endregion




        #region 成员

        MyLabel lblGroupName;
        MyLabel lblGroupSid;
        MyLabel lblInfo;
        MyTextBox txtGroupAddDescription;

        #endregion
        #region 响应事件


        private void GroupAddDescription_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }
        private void Return_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void Send_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        #endregion


        #region 属性

        public string GetDescription
        {
            get
            {
                return this.txtGroupAddDescription.Text;
            }
        }

        #endregion
    }
}
