/*
 * Edits which parts of the user's profile one contact may see and how that contact may reach the
 * user by mobile voice chat. The constructor builds the check boxes and voice options and marks
 * the title as loading. The Load event asks the worker thread for this contact's current
 * authorization, and AsnycUpdate later shows the reply and restores the plain title. Until then
 * the controls show defaults: every box unchecked and the fourth voice option selected. OK builds
 * a new Authorization from the controls through CollectInfo and sends it only if a reply was
 * received, then closes the form either way.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Sp.Refactoring;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 个人授权：对一个好友公开哪些资料，是否允许他呼叫手机语聊。
    /// 打开时向服务器读取该好友的授权，读到后由 AsnycUpdate 显示。
    /// </summary>
    public class PersonalAuthorizationFrm : frmScollingFormBase
    {
        #region 成员

        private CheckBox ckbBirthday;
        private CheckBox ckbEmail;
        private CheckBox ckbBusiness;
        private CheckBox ckbPhone;
        private Label lVoice;
        private ComboBox cmbVoice;
        private MainMenu mmPersonal;
        private MenuItem miOK;
        private MenuItem miCancel;

        /// <summary>
        /// _contact may be null. _authorization stays null until AsnycUpdate receives a non-null
        /// reply, and OK sends a change only once it is set.
        /// </summary>
        private Contact _contact;
        private Authorization _authorization;

        #endregion

        #region 构造

        /// <summary>
        /// A null contact is allowed. The title then has no nickname, the Load handler requests
        /// nothing and OK sends nothing.
        /// </summary>
        public PersonalAuthorizationFrm(Contact contact)
        {
            this._contact = contact;
            this.InitializeComponent();
            base.AddControl(this.ckbBirthday);
            base.AddControl(this.ckbEmail);
            base.AddControl(this.ckbBusiness);
            base.AddControl(this.ckbPhone);
            base.AddControl(this.lVoice);
            base.AddLastControl(this.cmbVoice);

            this.ckbBirthday.Text = StringTable.StringTable.Authorization.OpenBirth;
            this.ckbEmail.Text = StringTable.StringTable.Authorization.OpenMail;
            this.ckbBusiness.Text = StringTable.StringTable.Authorization.OpenBusiness;
            this.ckbPhone.Text = StringTable.StringTable.Authorization.OpenPhone;
            this.lVoice.Text = StringTable.StringTable.Authorization.MobileVoice;
            this.miOK.Text = StringTable.StringTable.DialogButton.OK;
            this.miCancel.Text = StringTable.StringTable.DialogButton.Cancel;
            // The voice items must exist before AsnycUpdate runs, because it selects the item
            // whose Tag matches the received value.
            this.InitCmbVoice();
            this.InitFont();

            // The " - 读取中" suffix stays until AsnycUpdate replaces the title, which happens even
            // when the reply is null.
            this.Text = this.GetTitle() + " - 读取中";
            base.NormalTitle = this.Text;
        }

        #endregion

        #region 键值

        public static string GetKeyToString()
        {
            return FormKey();
        }

        public override string ToString()
        {
            return FormKey();
        }

        private static string FormKey()
        {
            return "PersonalAuthorizationFrm";
        }

        #endregion

        #region 界面

        private void InitializeComponent()
        {
            this.ckbBirthday = new CheckBox();
            this.ckbEmail = new CheckBox();
            this.ckbBusiness = new CheckBox();
            this.ckbPhone = new CheckBox();
            this.lVoice = new Label();
            this.cmbVoice = new ComboBox();
            this.mmPersonal = new MainMenu();
            this.miOK = new MenuItem();
            this.miCancel = new MenuItem();

            this.ckbBirthday.Location = new System.Drawing.Point(4, 5);
            this.ckbBirthday.Size = new System.Drawing.Size(165, 18);
            this.ckbEmail.Location = new System.Drawing.Point(4, 25);
            this.ckbEmail.Size = new System.Drawing.Size(165, 18);
            this.ckbBusiness.Location = new System.Drawing.Point(4, 45);
            this.ckbBusiness.Size = new System.Drawing.Size(165, 18);
            this.ckbPhone.Location = new System.Drawing.Point(4, 65);
            this.ckbPhone.Size = new System.Drawing.Size(165, 18);
            this.lVoice.Location = new System.Drawing.Point(0, 90);
            this.lVoice.Size = new System.Drawing.Size(170, 15);
            this.cmbVoice.Location = new System.Drawing.Point(9, 108);
            this.cmbVoice.Size = new System.Drawing.Size(150, 18);
            this.cmbVoice.DropDownStyle = ComboBoxStyle.DropDownList;

            this.mmPersonal.MenuItems.Add(this.miOK);
            this.mmPersonal.MenuItems.Add(this.miCancel);
            this.miOK.Click += new EventHandler(this.miOK_Click);
            this.miCancel.Click += new EventHandler(this.miCancel_Click);

            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mmPersonal;
            this.Load += new EventHandler(this.PersonalAuthorizationFrm_Load);
        }

        private void InitFont()
        {
            this.ckbBirthday.Font = StringTable.StringTable.CommonClass.systemFont;
            this.ckbEmail.Font = StringTable.StringTable.CommonClass.systemFont;
            this.ckbBusiness.Font = StringTable.StringTable.CommonClass.systemFont;
            this.ckbPhone.Font = StringTable.StringTable.CommonClass.systemFont;
            this.lVoice.Font = StringTable.StringTable.CommonClass.systemFont;
            this.cmbVoice.Font = StringTable.StringTable.CommonClass.systemFont;
        }

        /// <summary>
        /// “手机语聊”的选项
        /// </summary>
        private void InitCmbVoice()
        {
            this.cmbVoice.Items.Clear();
            // Each item carries its IvrRelationStatus in Tag. AsnycUpdate and CollectInfo cast Tag
            // back to that enum, so every item added here needs such a Tag.
            this.cmbVoice.Items.Add(new ComboBoxItem(IvrRelationStatus.ToMobile.ToString(), StringTable.StringTable.Authorization.DirectCall, IvrRelationStatus.ToMobile));
            this.cmbVoice.Items.Add(new ComboBoxItem(IvrRelationStatus.ToPC.ToString(), StringTable.StringTable.Authorization.DirectCall2, IvrRelationStatus.ToPC));
            this.cmbVoice.Items.Add(new ComboBoxItem(IvrRelationStatus.All.ToString(), StringTable.StringTable.Authorization.DirectCall3, IvrRelationStatus.All));
            this.cmbVoice.Items.Add(new ComboBoxItem(IvrRelationStatus.Checking.ToString(), StringTable.StringTable.Authorization.NeedApply1, IvrRelationStatus.Checking));
            this.cmbVoice.Items.Add(new ComboBoxItem(IvrRelationStatus.OnlyRec.ToString(), StringTable.StringTable.Authorization.NeedApply3, IvrRelationStatus.OnlyRec));
            this.cmbVoice.Items.Add(new ComboBoxItem(IvrRelationStatus.Rejected.ToString(), StringTable.StringTable.Authorization.AllReject, IvrRelationStatus.Rejected));
            // Index 3 is the Checking item, the same value a new Authorization holds in
            // BuddyMobileChat, so the combo and a fresh Authorization agree before any reply.
            this.cmbVoice.SelectedIndex = 3;
        }

        private string GetTitle()
        {
            // Without a contact the title has no nickname, giving the form title followed by "
            // 个人授权".
            string nickName = this._contact == null ? string.Empty : ContactsManagerEx.GetNickName(this._contact);
            return StringTable.StringTable.Windows_Form_Title + nickName + " 个人授权";
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Scales the combo box with the form's outer width at the designer ratio of 150 to
            // 176; a 240-wide form gives 36000/176 = 204.
            this.cmbVoice.Width = this.Width * 150 / 176;
        }

        #endregion

        #region 读取与显示

        private void PersonalAuthorizationFrm_Load(object sender, EventArgs e)
        {
            // Without a contact nothing is requested, so the title keeps its loading suffix.
            if (this._contact != null)
            {
                WorkThread.GetFunctionWorkInstance().GetSingleContactPersonalAuthorization(this._contact._Uri);
            }
        }

        /// <summary>
        /// 服务器返回该好友的授权：显示出来
        /// </summary>
        public void AsnycUpdate(Authorization authorization)
        {
            // The title is reset before the null check, so a null reply still ends the loading
            // state, although OK will not send anything afterward.
            this.Text = this.GetTitle();
            base.NormalTitle = this.Text;
            if (authorization == null)
            {
                return;
            }
            this._authorization = authorization;
            // Only Agreed ticks a box, and any other status shows as unchecked. Because
            // CollectInfo turns unchecked into Rejected, a field received as Checking and left
            // alone is sent back as Rejected.
            this.ckbBirthday.Checked = authorization.Birthay == BuddyRelationStatus.Agreed;
            this.ckbEmail.Checked = authorization.Email == BuddyRelationStatus.Agreed;
            this.ckbBusiness.Checked = authorization.Business == BuddyRelationStatus.Agreed;
            this.ckbPhone.Checked = authorization.PhoneNumber == BuddyRelationStatus.Agreed;
            // Selects the voice item whose Tag equals the received value. If none matches, the
            // earlier selection (index 3 at first) is kept.
            for (int i = 0; i < this.cmbVoice.Items.Count; i++)
            {
                if ((IvrRelationStatus)((ComboBoxItem)this.cmbVoice.Items[i]).Tag == authorization.BuddyMobileChat)
                {
                    this.cmbVoice.SelectedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// 收集界面上的授权
        /// </summary>
        private Authorization CollectInfo()
        {
            // Builds a new object instead of editing the received one. It copies version, Contact
            // and GlobalAddedMe from the reply because this form has no controls for them; before
            // any reply they keep the Authorization defaults.
            Authorization authorization = new Authorization();
            if (this._authorization != null)
            {
                authorization.version = this._authorization.version;
                authorization.Contact = this._authorization.Contact;
                authorization.GlobalAddedMe = this._authorization.GlobalAddedMe;
            }
            // Requires a non-null _contact; miOK_Click checks that before calling.
            authorization.uri = this._contact._Uri;
            authorization.Birthay = this.ckbBirthday.Checked ? BuddyRelationStatus.Agreed : BuddyRelationStatus.Rejected;
            authorization.Email = this.ckbEmail.Checked ? BuddyRelationStatus.Agreed : BuddyRelationStatus.Rejected;
            authorization.Business = this.ckbBusiness.Checked ? BuddyRelationStatus.Agreed : BuddyRelationStatus.Rejected;
            authorization.PhoneNumber = this.ckbPhone.Checked ? BuddyRelationStatus.Agreed : BuddyRelationStatus.Rejected;
            // With no selection, BuddyMobileChat keeps the Authorization default, Checking.
            ComboBoxItem voiceItem = this.cmbVoice.SelectedItem as ComboBoxItem;
            if (voiceItem != null)
            {
                authorization.BuddyMobileChat = (IvrRelationStatus)voiceItem.Tag;
            }
            return authorization;
        }

        #endregion

        #region 按键

        private void miOK_Click(object sender, EventArgs e)
        {
            this._IsConfirmOperator = true;
            // Nothing is sent until the server's authorization has arrived, but the form still
            // closes with OK.
            if (this._contact != null && this._authorization != null)
            {
                WorkThread.GetFunctionWorkInstance().ChangePersonalAuthorizationWorkThread(this.CollectInfo());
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
            // While reconnecting, OK is handed to the base class as a menu item to disable, and
            // the success override calls ReActivateMenuItem.
            base.AddDisableMenuitems(this.miOK);
        }

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
            base.ReActivateMenuItem();
        }

        #endregion
    }
}
