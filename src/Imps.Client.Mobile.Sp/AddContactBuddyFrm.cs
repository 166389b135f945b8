/*
 * Shows a scrolling mobile form for adding a buddy by mobile number or by Sid, with a
 * self-introduction and a target group. Constructors build the controls and prefill the
 * introduction from the user's own profile according to _addBuddyType, and the radio buttons
 * switch that mode later. Load fills the group combo and disables OK once the buddy limit is
 * reached. Confirm checks the input, rejects self and existing friends, then passes the request to
 * the work thread. It runs from the OK menu or from a close without a menu choice, and
 * _IsConfirmOperator keeps it from running twice.
 */
namespace Imps.Client.Mobile.Sp
{
    using Imps.Client.IMCore;
    using Imps.Client.Mobile.Sp.Refactoring;
    using Imps.Client.Mobile.Util;
    using Imps.Client.Mobile.Util.CommonUtil;
    using Imps.Client.Mobile.Utility;
    using Imps.Client.Mobile.Utility.StringTable;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class AddContactBuddyFrm : frmScollingFormBase
    {
        public const uint EIM_AMBIG = 1;
        public const uint EIM_NUMBERS = 2;
        public const uint EIM_SPELL = 0;
        /// <summary>
        /// These values match the arguments that txtMobileNo_GotFocus sends: the message equals
        /// EM_SETINPUTMODE and the lParam equals EIM_NUMBERS.
        /// </summary>
        public const uint EM_SETINPUTMODE = 0xde;
        private RadioButton ckbFetionId;
        private RadioButton ckbMobileNo;
        private ComboBox cmbContacts;
        private System.Windows.Forms.MenuItem miCancel;
        private System.Windows.Forms.MenuItem miOK;
        private Label lblContacts;
        private Label lblMgs;
        private Label lblOwnerInfo;
        private Label lMobileNo;
        private System.Windows.Forms.MainMenu mmAddContactBuddy;
        /// <summary>
        /// Set through SelectedGroupName. It is read only when Load builds the group list, so it
        /// must be assigned before the form is shown.
        /// </summary>
        private string _selectedGroupName;
        private TextBox txtMobileNo;
        private TextBox txtOwnerInfo;

        public AddContactBuddyFrm()
        {
            this.CommonControlMethod();
            this.InitControlText();
        }

        public AddContactBuddyFrm(string p_strMobileNo) : this(Imps.Client.Mobile.Util.AddBuddyType.MobileNo, p_strMobileNo)
        {
        }

        /// <summary>
        /// _addBuddyType is assigned before CommonControlMethod so that _mthInitInfo prefills for
        /// the right mode. InitControlText then resets lblOwnerInfo to SelfIntro2, so the Sid
        /// branch below applies the Sid label and radio state again.
        /// </summary>
        public AddContactBuddyFrm(Imps.Client.Mobile.Util.AddBuddyType p_addBuddyType, string p_strID)
        {
            this._addBuddyType = p_addBuddyType;
            this.CommonControlMethod();
            this.InitControlText();
            if (this._addBuddyType == Imps.Client.Mobile.Util.AddBuddyType.Sid)
            {
                this.ckbFetionId.Checked = true;
                this.ckbMobileNo.Checked = false;
                this.lblMgs.Visible = false;
                this.lblMgs.SendToBack();
                this.lblOwnerInfo.Text = StringTable.Contact.SelfIntro;
            }
            this.txtMobileNo.Text = p_strID;
        }

        /// <summary>
        /// Counts every contact that is not a LocalContacts entry and compares that count with
        /// max_buddies, writing "300" into the shared config when it is unset. For example, 300
        /// such contacts against the default gives 300 &gt;= 300, so the tip is shown and false is
        /// returned.
        /// </summary>
        private bool _blnCapacityChecking()
        {
            bool flag = true;
            if ((ContactManager._Contacts != null) && (ContactManager._Contacts.UserInfoList.Count != 0))
            {
                if ((ToolsUtility._systemConfig.Parameters.max_buddies == null) || (ToolsUtility._systemConfig.Parameters.max_buddies == ""))
                {
                    ToolsUtility._systemConfig.Parameters.max_buddies = "300";
                }
                int buddyCount = 0;
                foreach (UserInfo info in ContactManager._Contacts.UserInfoList.Values)
                {
                    if (info.contact._friendsType != FriendsType.LocalContacts)
                    {
                        buddyCount++;
                    }
                }
                if (buddyCount >= int.Parse(ToolsUtility._systemConfig.Parameters.max_buddies))
                {
                    MessageBox.Show(StringTable.Contact.MaxBuddyTipInfo, StringTable.MessageBox.InfoCaption);
                    flag = false;
                }
            }
            return flag;
        }

        private void _mthAddControls()
        {
            base.AddControl(this.lMobileNo);
            base.AddControl(this.ckbMobileNo);
            base.AddControl(this.ckbFetionId);
            base.AddControl(this.txtMobileNo);
            base.AddControl(this.lblMgs);
            base.AddControl(this.lblOwnerInfo);
            base.AddControl(this.txtOwnerInfo);
            base.AddControl(this.lblContacts);
            base.AddControl(this.cmbContacts);
        }

        private void _mthInitFont()
        {
            this.lblMgs.Font = StringTable.CommonClass.systemFont;
            this.lMobileNo.Font = StringTable.CommonClass.systemFont;
            this.ckbMobileNo.Font = StringTable.CommonClass.systemFont;
            this.ckbFetionId.Font = StringTable.CommonClass.systemFont;
            this.lblMgs.Font = StringTable.CommonClass.systemFont;
            this.lblContacts.Font = StringTable.CommonClass.systemFont;
            this.lblOwnerInfo.Font = StringTable.CommonClass.systemFont;
            this.txtMobileNo.Font = StringTable.CommonClass.systemFont;
            this.txtOwnerInfo.Font = StringTable.CommonClass.systemFont;
            this.cmbContacts.Font = StringTable.CommonClass.systemFont;
        }

        /// <summary>
        /// Groups whose trimmed id begins with "-" are left out. The rest are ordered by
        /// ComboBoxItem's own comparison, and the entry whose DisplayName equals _selectedGroupName
        /// is preselected. If several names match, the last one wins; if none match, index 0 is
        /// used.
        /// </summary>
        private void _mthInitGroupNames()
        {
            Group[] groupArray = ContactManager._Contacts.GetGroupArray();
            ArrayList items = new ArrayList();
            for (int i = 0; (groupArray != null) && (i < groupArray.Length); i++)
            {
                if (groupArray[i].id.Trim().StartsWith("-"))
                {
                    continue;
                }
                items.Add(new ComboBoxItem(groupArray[i].id, groupArray[i].name));
            }
            items.Sort();
            int selectedIndex = 0;
            for (int j = 0; j < items.Count; j++)
            {
                this.cmbContacts.Items.Add(items[j]);
                if (((this._selectedGroupName != null) && (this._selectedGroupName.Length > 0)) && ((items[j] as ComboBoxItem).DisplayName == this._selectedGroupName))
                {
                    selectedIndex = j;
                }
            }
            if (this.cmbContacts.Items.Count > 0)
            {
                this.cmbContacts.SelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// A MobileNo introduction is limited to 4 characters and prefers the trimmed Name over the
        /// nickname, while Sid allows 20 characters and keeps the nickname. Assigning Text in code
        /// is not limited by MaxLength, so the text is cut by hand, for example "abcdefg" becomes
        /// "abcd".
        /// </summary>
        private void _mthInitInfo()
        {
            if (AccountsManager._MyUserInfoConfig.userInfo.contact._nickName != null)
            {
                this.txtOwnerInfo.Text = AccountsManager._MyUserInfoConfig.userInfo.contact._nickName.Trim();
            }
            switch (this._addBuddyType)
            {
                case Imps.Client.Mobile.Util.AddBuddyType.Sid:
                    this.lblMgs.Visible = false;
                    this.lblMgs.SendToBack();
                    this.lblOwnerInfo.Text = StringTable.Contact.SelfIntro;
                    this.txtOwnerInfo.MaxLength = 20;
                    break;

                case Imps.Client.Mobile.Util.AddBuddyType.MobileNo:
                    this.txtOwnerInfo.MaxLength = 4;
                    if ((AccountsManager._MyUserInfoConfig.userInfo.Name != null) && (AccountsManager._MyUserInfoConfig.userInfo.Name.Trim().Length > 0))
                    {
                        this.txtOwnerInfo.Text = AccountsManager._MyUserInfoConfig.userInfo.Name.Trim();
                    }
                    break;
            }
            if (this.txtOwnerInfo.Text.Length > this.txtOwnerInfo.MaxLength)
            {
                this.txtOwnerInfo.Text = this.txtOwnerInfo.Text.Substring(0, this.txtOwnerInfo.MaxLength);
            }
            this.txtMobileNo.Focus();
        }

        /// <summary>
        /// While a reconnect is in progress the close goes ahead untouched. Otherwise a close that
        /// did not come from a menu choice runs Confirm: success turns the close into OK, and
        /// failure cancels the close so the user can correct the input.
        /// </summary>
        private void AddContactBuddyFrm_Closing(object sender, CancelEventArgs e)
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

        private void AddContactBuddyFrm_Load(object sender, EventArgs e)
        {
            this._mthInitGroupNames();
            if (!this._blnCapacityChecking())
            {
                this.miOK.Enabled = false;
            }
        }

        private void CommonControlMethod()
        {
            this.InitializeComponent();
            this._mthAddControls();
            this._mthInitFont();
            this._mthInitInfo();
        }

        /// <summary>
        /// Each failing check shows its own tip and returns false, and only full success queues the
        /// AddContact call. Format errors are raised as exceptions so that one catch shows
        /// TipMessage2.
        /// </summary>
        private bool Confirm()
        {
            string mobileNo = this.txtMobileNo.Text.Trim();
            if (mobileNo.Length < 1)
            {
                MessageBox.Show(StringTable.Contact.TipMessage1, StringTable.MessageBox.InfoCaption);
                return false;
            }
            try
            {
                // double.Parse would accept "." and ",", so they are rejected here before the
                // numeric check.
                if (mobileNo.IndexOf(".") >= 0)
                {
                    throw new Exception();
                }
                if (mobileNo.IndexOf(",") >= 0)
                {
                    throw new Exception();
                }
                Imps.Client.Mobile.Util.AddBuddyType type = this._addBuddyType;
                if (type != Imps.Client.Mobile.Util.AddBuddyType.Sid)
                {
                    if (mobileNo.Length < 11)
                    {
                        throw new Exception();
                    }
                    // Longer input keeps only its last 11 characters, for example "0012345678901"
                    // becomes "12345678901".
                    if (mobileNo.Length > 11)
                    {
                        mobileNo = mobileNo.Substring(mobileNo.Length - 11, 11);
                    }
                    double.Parse(mobileNo);
                    if (!ToolsUtility.IsValidMobileNumber(mobileNo))
                    {
                        throw new Exception();
                    }
                }
                else
                {
                    // A Sid must be 4 to 10 characters long and must parse as a number.
                    if ((mobileNo.Length < 4) || (mobileNo.Length > 10))
                    {
                        throw new Exception();
                    }
                    double.Parse(mobileNo);
                }
            }
            catch
            {
                MessageBox.Show(StringTable.Contact.TipMessage2, StringTable.MessageBox.InfoCaption);
                return false;
            }
            if (this.txtOwnerInfo.Text.Trim().Length < 1)
            {
                MessageBox.Show(StringTable.Contact.TipMessage3, StringTable.MessageBox.InfoCaption);
                return false;
            }
            // Adding your own Sid or mobile number is refused, compared against the possibly
            // shortened value.
            if (((this._addBuddyType == Imps.Client.Mobile.Util.AddBuddyType.Sid) && (AccountsManager._MyUserInfoConfig.userInfo.contact._Sid == mobileNo)) || ((this._addBuddyType == Imps.Client.Mobile.Util.AddBuddyType.MobileNo) && (AccountsManager._MyUserInfoConfig.userInfo.contact.MobileNo == mobileNo)))
            {
                MessageBox.Show(StringTable.Contact.TipMessage5, StringTable.MessageBox.InfoCaption);
                return false;
            }
            // A match counts as a duplicate only when it is not a LocalContacts entry and its
            // relation is IsMyFriend. The scan stops at the first match.
            bool flag = false;
            if (ContactManager._Contacts != null)
            {
                foreach (UserInfo info in ContactManager._Contacts.UserInfoList.Values)
                {
                    if (this._addBuddyType != Imps.Client.Mobile.Util.AddBuddyType.Sid)
                    {
                        if (((info.contact.MobileNo == this.txtMobileNo.Text.Trim()) && (info.contact._friendsType != FriendsType.LocalContacts)) && (info.contact._relation_status == RelationStatus.IsMyFriend))
                        {
                            flag = true;
                        }
                    }
                    else if (((info.contact._Sid == this.txtMobileNo.Text.Trim()) && (info.contact._friendsType != FriendsType.LocalContacts)) && (info.contact._relation_status == RelationStatus.IsMyFriend))
                    {
                        flag = true;
                    }
                    if (flag)
                    {
                        break;
                    }
                }
            }
            if (flag)
            {
                MessageBox.Show(StringTable.Contact.TipMessage4, StringTable.MessageBox.InfoCaption);
                return false;
            }
            // With no group selected, an empty id array is sent.
            string[] contactID = (this.cmbContacts.SelectedItem == null) ? new string[0] : new string[] { ((ComboBoxItem) this.cmbContacts.SelectedItem).ID };
            WorkThread.GetFunctionWorkInstance().AddContact(this.txtMobileNo.Text.Trim(), this._addBuddyType, contactID, this.txtOwnerInfo.Text.Trim());
            return true;
        }

        /// <summary>
        /// OK stays disabled while reconnecting, so Confirm cannot queue work meanwhile.
        /// </summary>
        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();
            this.miOK.Enabled = false;
        }

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
            this.miOK.Enabled = true;
        }

        /// <summary>
        /// Changing MaxLength does not shorten text already in txtOwnerInfo.
        /// </summary>
        private void ckbFetionId_Click(object sender, EventArgs e)
        {
            this.lblOwnerInfo.Text = StringTable.Contact.SelfIntro;
            this._addBuddyType = Imps.Client.Mobile.Util.AddBuddyType.Sid;
            this.txtOwnerInfo.MaxLength = 20;
            this.lblMgs.Visible = false;
        }

        private void ckbMobileNo_Click(object sender, EventArgs e)
        {
            this.lblOwnerInfo.Text = StringTable.Contact.SelfIntro2;
            this._addBuddyType = Imps.Client.Mobile.Util.AddBuddyType.MobileNo;
            this.txtOwnerInfo.MaxLength = 4;
            this.lblMgs.Visible = true;
            this.txtMobileNo.Enabled = true;
        }

        public static IntPtr GetFocus()
        { return Imps.Client.Mobile.Api.Win32Api.GetFocus(); }

        /// <summary>
        /// Runs after _mthInitInfo, so the lblOwnerInfo text set here replaces any mode-specific
        /// label chosen there.
        /// </summary>
        private void InitControlText()
        {
            this.lblMgs.Text = StringTable.Contact.ShowYourMobileNumber;
            this.lMobileNo.Text = AddContactBuddyFrmText.Tip_Input_MobileID_Or_FetionID;
            this.ckbMobileNo.Text = StringTable.Contact.MobileNumber;
            this.ckbFetionId.Text = StringTable.LeftMenu.SID;
            this.miOK.Text = StringTable.DialogButton.Add;
            this.miCancel.Text = StringTable.DialogButton.Cancel;
            this.lblOwnerInfo.Text = StringTable.Contact.SelfIntro2;
            this.lblContacts.Text = StringTable.Contact.AddBuddyTo;
            this.Text = StringTable.Windows_Form_Title + StringTable.Contact.AddBuddy;
            this.NormalTitle = this.Text;
        }

        /// <summary>
        /// Lays out the controls for a client area 0xb0 wide. The mobile radio starts checked and
        /// the introduction starts at MaxLength 4, matching the MobileNo default of _addBuddyType.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblMgs = new Label();
            this.lMobileNo = new Label();
            this.ckbMobileNo = new RadioButton();
            this.ckbFetionId = new RadioButton();
            this.mmAddContactBuddy = new System.Windows.Forms.MainMenu();
            this.miOK = new System.Windows.Forms.MenuItem();
            this.miCancel = new System.Windows.Forms.MenuItem();
            this.txtMobileNo = new TextBox();
            this.lblOwnerInfo = new Label();
            this.lblContacts = new Label();
            this.txtOwnerInfo = new TextBox();
            this.cmbContacts = new ComboBox();
            this.lblMgs.Location = new Point(5, 0x42);
            this.lblMgs.Size = new Size(0xa6, 0x10);
            this.lMobileNo.Location = new Point(5, 4);
            this.lMobileNo.Size = new Size(0xa6, 15);
            this.ckbMobileNo.Location = new Point(5, 20);
            this.ckbMobileNo.Size = new Size(90, 30);
            this.ckbMobileNo.Checked = true;
            this.ckbMobileNo.Click += new EventHandler(this.ckbMobileNo_Click);
            this.ckbFetionId.Location = new Point(100, 20);
            this.ckbFetionId.Size = new Size(90, 30);
            this.ckbFetionId.Click += new EventHandler(this.ckbFetionId_Click);
            this.mmAddContactBuddy.MenuItems.Add(this.miOK);
            this.mmAddContactBuddy.MenuItems.Add(this.miCancel);
            this.miOK.Click += new EventHandler(this.miOK_Click);
            this.miCancel.Click += new EventHandler(this.miCancel_Click);
            this.txtMobileNo.Location = new Point(5, 0x29);
            this.txtMobileNo.Size = new Size(0xa6, 0x18);
            this.txtMobileNo.GotFocus += new EventHandler(this.txtMobileNo_GotFocus);
            this.lblOwnerInfo.Location = new Point(5, 0x53);
            this.lblOwnerInfo.Size = new Size(0xa6, 15);
            this.lblContacts.Font = new Font("Nina", 11f, FontStyle.Regular);
            this.lblContacts.Location = new Point(5, 0x7c);
            this.lblContacts.Size = new Size(0xa6, 15);
            this.txtOwnerInfo.Location = new Point(5, 0x63);
            this.txtOwnerInfo.MaxLength = 4;
            this.txtOwnerInfo.Size = new Size(0xa6, 0x18);
            this.cmbContacts.Location = new Point(5, 140);
            this.cmbContacts.Size = new Size(0xa6, 20);
            base.ClientSize = new Size(0xb0, 180);
            base.Menu = this.mmAddContactBuddy;
            base.Load += new EventHandler(this.AddContactBuddyFrm_Load);
            base.Closing += new CancelEventHandler(this.AddContactBuddyFrm_Closing);
        }

        private void miCancel_Click(object sender, EventArgs e)
        {
            this._IsConfirmOperator = true;
            base.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// _IsConfirmOperator is set before DialogResult because assigning DialogResult closes the
        /// form and raises Closing. Without the flag, Closing would call Confirm again and queue a
        /// second add.
        /// </summary>
        private void miOK_Click(object sender, EventArgs e)
        {
            if (this.Confirm())
            {
                this._IsConfirmOperator = true;
                base.DialogResult = DialogResult.OK;
            }
            else
            {
                this._IsConfirmOperator = false;
            }
        }

        /// <summary>
        /// Keeps the 0xa6/0xb0 width ratio, so a width of 176 gives 166 and a width of 240 gives
        /// 226 after integer division.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.txtMobileNo.Width = (base.Width * 0xa6) / 0xb0;
            this.txtOwnerInfo.Width = (base.Width * 0xa6) / 0xb0;
            this.cmbContacts.Width = (base.Width * 0xa6) / 0xb0;
        }

        public static int SendMessage(IntPtr hWnd, uint Message, uint wParam, uint lParam)
        { return Imps.Client.Mobile.Api.Win32Api.SendMessage(hWnd, (int)Message, (int)wParam, (int)lParam); }

        /// <summary>
        /// Sends the message to whichever window currently has focus, not to a handle taken from
        /// txtMobileNo itself.
        /// </summary>
        private void txtMobileNo_GotFocus(object sender, EventArgs e)
        {
            IntPtr hWnd = GetFocus();
            SendMessage(hWnd, 0xde, 0, 2);
        }

        private void txtMQ_GotFocus(object sender, EventArgs e)
        {
            IntPtr hWnd = GetFocus();
            SendMessage(hWnd, 0xde, 0, 2);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// The field initializer runs before any constructor body, so the parameterless constructor
        /// prefills in MobileNo mode.
        /// </summary>
        private Imps.Client.Mobile.Util.AddBuddyType _addBuddyType = Imps.Client.Mobile.Util.AddBuddyType.MobileNo;
        /// <summary>
        /// Only true has an effect: it disables the Sid radio, and false leaves it as it is.
        /// </summary>
        public bool AddFetionBuddyFromAddresslist
        {
            set
            {
                if (value)
                {
                    this.ckbFetionId.Enabled = false;
                }
            }
        }

        public string SelectedGroupName
        {
            set
            {
                this._selectedGroupName = value;
            }
        }
    }
}
