/*
 * Shows whom an invitation goes to and lets the user edit the invitation text before the server
 * sends it. The setters for URI, Sid and NickName each rebuild the info label through RefreshInfo,
 * so they can be set in any order after construction. Send does something only when a URI was set.
 * It then calls InviteRegister on the contacts manager, records the returned call id in the
 * send-operator list under "InviteRegister", and closes the form with OK.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Sp.Refactoring;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 邀请只用手机的好友开通飞信：显示被邀请者，可以修改邀请的话，“发送”后由服务器发出邀请
    /// </summary>
    public class InviteRegisterImpsFrm : frmScollingFormBase
    {
        private Label lInfo;
        private TextBox txtInvite;
        private MainMenu mmInvite;
        private MenuItem miSend;
        private MenuItem miCancel;

        /// <summary>
        /// These fields start as empty strings and the setters turn null into empty, so RefreshInfo
        /// and miSend_Click can test Length without null checks.
        /// </summary>
        private string _uri = string.Empty;
        private string _sid = string.Empty;
        private string _nickName = string.Empty;

        public InviteRegisterImpsFrm()
        {
            this.InitializeComponent();
            base.AddControl(this.lInfo);
            base.AddLastControl(this.txtInvite);
            this.lInfo.Font = StringTable.StringTable.CommonClass.systemFont;
            this.txtInvite.Font = StringTable.StringTable.CommonClass.systemFont;
            this.miSend.Text = StringTable.StringTable.CommonClass.MenuItem_Send_Text;
            this.miCancel.Text = StringTable.StringTable.DialogButton.Cancel;
            this.Text = StringTable.StringTable.Windows_Form_Title + StringTable.StringTable.LeftMenu.InviteToDredge;
            base.NormalTitle = this.Text;
            this.txtInvite.Text = "我正在使用飞信，可以免费发短信、聊天，快来开通吧！";
            // Runs here so the label is filled before any setter runs; with nothing set it reads
            // "邀请 () 开通飞信".
            this.RefreshInfo();
        }

        #region 属性

        public string URI
        {
            set
            {
                this._uri = value == null ? string.Empty : value;
                this.RefreshInfo();
            }
        }

        public string Sid
        {
            set
            {
                this._sid = value == null ? string.Empty : value;
                this.RefreshInfo();
            }
        }

        public string NickName
        {
            set
            {
                this._nickName = value == null ? string.Empty : value;
                this.RefreshInfo();
            }
        }

        #endregion

        private void RefreshInfo()
        {
            // A set Sid wins. Only when it is empty and a URI exists is the number taken from
            // GetFetionId, treating the URI as a mobile buddy; if both are empty the parentheses
            // stay empty.
            string number = this._sid;
            if (number.Length == 0 && this._uri.Length > 0)
            {
                number = ContactsManagerEx.GetFetionId(this._uri, FriendsType.MobileBuddy);
            }
            this.lInfo.Text = "邀请 " + this._nickName + "(" + number + ") 开通飞信";
        }

        private void InitializeComponent()
        {
            this.lInfo = new Label();
            this.txtInvite = new TextBox();
            this.mmInvite = new MainMenu();
            this.miSend = new MenuItem();
            this.miCancel = new MenuItem();

            this.lInfo.Location = new System.Drawing.Point(4, 4);
            this.lInfo.Size = new System.Drawing.Size(168, 32);
            this.txtInvite.Location = new System.Drawing.Point(4, 40);
            this.txtInvite.Size = new System.Drawing.Size(168, 80);
            this.txtInvite.Multiline = true;
            this.txtInvite.MaxLength = 140;

            this.mmInvite.MenuItems.Add(this.miSend);
            this.mmInvite.MenuItems.Add(this.miCancel);
            this.miSend.Click += new EventHandler(this.miSend_Click);
            this.miCancel.Click += new EventHandler(this.miCancel_Click);

            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mmInvite;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Keeps a 4-pixel margin on both sides, matching the text box's X of 4; a 240-wide
            // client gives a width of 232.
            this.txtInvite.Width = this.ClientSize.Width - 8;
        }

        private void miSend_Click(object sender, EventArgs e)
        {
            // With no URI there is no one to invite, so the click is ignored and the form stays
            // open.
            if (this._uri.Length == 0)
            {
                return;
            }
            this._IsConfirmOperator = true;
            // The text is trimmed before sending, and the value returned by InviteRegister is kept
            // as a string to serve as the key of the send-operator entry added next.
            string callId = Common.GetContactsManagerInstance().InviteRegister(this._uri, this.txtInvite.Text.Trim()).ToString();
            Common.GetSendOperatorListInstance().Add(callId, "InviteRegister");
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
            // While reconnecting, Send is handed to the base class as a menu item to disable;
            // SetReConnectSuccessControls then calls ReActivateMenuItem.
            base.AddDisableMenuitems(this.miSend);
        }

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
            base.ReActivateMenuItem();
        }
    }
}
