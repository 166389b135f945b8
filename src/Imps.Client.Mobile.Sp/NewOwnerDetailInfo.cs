/*
 * Shows the signed-in user's own profile in a scrolling form and lets the user edit it: portrait,
 * id, score with medal icons, nickname, mood phrase, birthday, blood type, name, phones, mails and
 * job details. The constructor reads the score first, then builds and registers the controls and
 * adds the medal icons. The Load handler copies the stored values from
 * IMCore.AccountsManager._MyUserInfoConfig.userInfo into the fields. Saving happens through
 * Confirm, from the OK item or from a close that no menu item started. Confirm validates the
 * fields, builds a fresh UserInfoConfig from them and passes it to
 * WorkThread.ChangeOwnerDetailInfo. Changing the portrait opens its own dialog, writes the result
 * straight into the stored user info and sends it through the HTTP manager.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Imps.Client.Mobile.Util.CommonUtil;
using Imps.Client.Mobile.Utility.ToolExtension;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Sp;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// Inherits AddControl, NormalTitle, _IsConfirmOperator and the reconnect hooks from
    /// frmScollingFormBase; every control here is positioned by hand with fixed pixel coordinates.
    /// </summary>
    public class NewOwnerDetailInfo : frmScollingFormBase
    {
        #region Constant
        /// <summary>
        /// Upper clamp for the level. 27 gives 3 gold medals, while the largest medal count comes
        /// from 26: 2 gold, 2 silver and 2 copper, which is 6 icons and matches the six slots in
        /// GetLevelValue.
        /// </summary>
        const int MaxScoreLevel = 27;
        const int MinScoreLevel = 0;
        #endregion

        #region Members
        private MenuItem miCancel;
        private MenuItem miOption;
        private MenuItem miChangePortrait;
        private MenuItem miOK;
        private PictureBox pictureBox1;
        private Label lblScoreLevel;
        private Label lblScore;
        private Label lblScoreNumber;
        private Label lblFetionId;
        private Label lblGender;
        private ComboBox cmbGender;
        /// <summary>
        /// Shows the user's id; it is filled from contact._Sid on load, replacing the designer
        /// text.
        /// </summary>
        private Label label1;
        private Label lblNickName;
        private TextBox txtNickName;
        private Label lblImpresa;
        private TextBox txtImpresa;
        private Label lblBirthday;
        private TextBox txtYear;
        private Label lblYear;
        private TextBox txtMonth;
        private Label lblMonth;
        private TextBox txtDay;
        private Label lblDay;
        private Label lblBrood;
        private ComboBox cmbBrood;
        private Label lblNama;
        private TextBox txtName;
        private Label lblMobileNo;
        private Label lblWorkPhoneNo;
        private TextBox txtWorkPhoneNo;
        private Label lblFamilyPhoneNo;
        private TextBox txtFamilyPhoneNo;
        private Label lblOtherPhoneNo;
        private TextBox txtOtherPhoneNo;
        private Label lblDefaultMail;
        private ComboBox cmbDefaultMail;
        private Label lblWorkMail;
        private TextBox txtWorkMail;
        private Label lblPersonalMail;
        private TextBox txtPersonalMail;
        private Label lblOtherMail;
        private TextBox txtOtherMail;
        private Label lblCompany;
        private TextBox txtCompany;
        private Label lblCompanyWeb;
        private TextBox txtCompanyWeb;
        private Label lblJob;
        private TextBox txtJob;
        private MainMenu mmInfo;

        /// <summary>
        /// Both are set by GetScoreValue in the constructor and stay 0 when no score object exists.
        /// </summary>
        private int ScoreLevel = 0;
        private int ScoreValue = 0;

        /// <summary>
        /// Medal images cached by the GoldenImage, SilverImage and CopperImage properties; each
        /// stays null until its first successful load.
        /// </summary>
        private Image _gold;
        private Image _silver;
        private Image _copper;
        #endregion

        /// <summary>
        /// Order matters here. GetScoreValue must run before AddScorePictureBox, which reads
        /// ScoreLevel. InitializeComponent must run before AddBaseControls and AddScorePictureBox,
        /// because both use the controls it creates.
        /// </summary>
        public NewOwnerDetailInfo()
        {
            GetScoreValue();
            InitializeComponent();
            AddBaseControls();
            AddScorePictureBox();
            this.txtNickName.MaxLength = 64;
            this.txtImpresa.MaxLength = 256;
          }

        /// <summary>
        /// Hands each designer-created control to the base form's AddControl, then sets the title
        /// the base form shows. A control created in InitializeComponent but not added here is
        /// never shown.
        /// </summary>
        private void AddBaseControls()
        {
            this.AddControl(this.pictureBox1);
            this.AddControl(this.lblFetionId);
            this.AddControl(this.lblGender);
            this.AddControl(this.cmbGender);
            this.AddControl(this.lblScoreLevel);
            this.AddControl(this.lblScore);
            this.AddControl(this.lblScoreNumber);
            this.AddControl(this.label1);
            this.AddControl(this.lblNickName);
            this.AddControl(this.txtNickName);
            this.AddControl(this.lblImpresa);
            this.AddControl(this.txtImpresa);
            this.AddControl(this.lblBirthday);
            this.AddControl(this.txtYear);
            this.AddControl(this.lblYear);
            this.AddControl(this.txtMonth);
            this.AddControl(this.lblMonth);
            this.AddControl(this.txtDay);
            this.AddControl(this.lblDay);
            this.AddControl(this.lblBrood);
            this.AddControl(this.cmbBrood);
            this.AddControl(this.lblNama);
            this.AddControl(this.txtName);
            this.AddControl(this.lblMobileNo);
            this.AddControl(this.lblWorkPhoneNo);
            this.AddControl(this.txtWorkPhoneNo);
            this.AddControl(this.lblFamilyPhoneNo);
            this.AddControl(this.txtFamilyPhoneNo);
            this.AddControl(this.lblOtherPhoneNo);
            this.AddControl(this.txtOtherPhoneNo);
            this.AddControl(this.lblDefaultMail);
            this.AddControl(this.cmbDefaultMail);
            this.AddControl(this.lblWorkMail);
            this.AddControl(this.txtWorkMail);
            this.AddControl(this.lblPersonalMail);
            this.AddControl(this.txtPersonalMail);
            this.AddControl(this.lblOtherMail);
            this.AddControl(this.txtOtherMail);
            this.AddControl(this.lblCompany);
            this.AddControl(this.txtCompany);
            this.AddControl(this.lblCompanyWeb);
            this.AddControl(this.txtCompanyWeb);
            this.AddControl(this.lblJob);
            this.AddControl(this.txtJob);
            NormalTitle = StringTable.StringTable.Windows_Form_Title + "个人资料";
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Creates every control and lays it out top to bottom, from y=3 down to the job box at
        /// y=780, far past the 176x180 client size. The form also wires Load, which fills the
        /// fields, and Closing, which may save. The combo items are literal strings; later
        /// selection code matches them against StringTable values.
        /// </summary>
        private void InitializeComponent()
        {
            #region Instance
            this.mmInfo = new MainMenu();
            this.miCancel = new MenuItem();
            this.miOption = new MenuItem();
            this.miChangePortrait = new MenuItem();
            this.miOK = new MenuItem();
            this.pictureBox1 = new PictureBox();
            this.lblFetionId = new Label();
            this.lblGender = new Label();
            this.cmbGender = new ComboBox();
            this.lblScoreLevel = new Label();
            this.lblScore = new Label();
            this.lblScoreNumber = new Label();
            this.label1 = new Label();
            this.lblNickName = new Label();
            this.txtNickName = new TextBox();
            this.lblImpresa = new System.Windows.Forms.Label();
            this.txtImpresa = new System.Windows.Forms.TextBox();
            this.lblBirthday = new Label();
            this.txtYear = new TextBox();
            this.lblYear = new Label();
            this.txtMonth = new TextBox();
            this.lblMonth = new Label();
            this.txtDay = new TextBox();
            this.lblDay = new Label();
            this.lblBrood = new Label();
            this.cmbBrood = new ComboBox();
            this.lblNama = new Label();
            this.txtName = new TextBox();
            this.lblMobileNo = new Label();
            this.lblWorkPhoneNo = new Label();
            this.txtWorkPhoneNo = new TextBox();
            this.lblFamilyPhoneNo = new Label();
            this.txtFamilyPhoneNo = new TextBox();
            this.lblOtherPhoneNo = new Label();
            this.txtOtherPhoneNo = new TextBox();
            this.lblDefaultMail = new Label();
            this.cmbDefaultMail = new ComboBox();
            this.lblWorkMail = new Label();
            this.txtWorkMail = new TextBox();
            this.lblPersonalMail = new Label();
            this.txtPersonalMail = new TextBox();
            this.lblOtherMail = new Label();
            this.txtOtherMail = new TextBox();
            this.lblCompany = new Label();
            this.txtCompany = new TextBox();
            this.lblCompanyWeb = new Label();
            this.txtCompanyWeb = new TextBox();
            this.lblJob = new Label();
            this.txtJob = new TextBox();

            #endregion

            #region MainMenu

            this.mmInfo.MenuItems.Add(this.miCancel);
            this.mmInfo.MenuItems.Add(this.miOption);
            this.miCancel.Text = "返回";
            this.miCancel.Click += new EventHandler(miCancel_Click);
            this.miOption.MenuItems.Add(this.miChangePortrait);
            this.miOption.MenuItems.Add(this.miOK);
            this.miOption.Text = "选项";
            this.miChangePortrait.Text = "修改头像";
            this.miChangePortrait.Click += new EventHandler(miChangePortrait_Click);
            this.miOK.Text = "确认";
            this.miOK.Click += new EventHandler(miOK_Click);

            #endregion

            #region Right

            this.pictureBox1.Location = new System.Drawing.Point(3, 3);
            this.pictureBox1.Size = new System.Drawing.Size(96, 96);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;

            this.lblFetionId.Location = new System.Drawing.Point(56, 3);
            this.lblFetionId.Size = new System.Drawing.Size(20, 18);
            this.lblFetionId.Text = "飞信号";

            this.lblGender.Location = new System.Drawing.Point(56, 31);
            this.lblGender.Size = new System.Drawing.Size(23, 15);
            this.lblGender.Text = "性别";

            this.cmbGender.Items.Add("女");
            this.cmbGender.Items.Add("男");
            this.cmbGender.Location = new System.Drawing.Point(106, 27);
            this.cmbGender.Size = new System.Drawing.Size(69, 20);
            this.label1.Location = new System.Drawing.Point(104, 3);
            this.label1.Size = new System.Drawing.Size(70, 18);
            this.label1.Text = "123456789";
            this.lblScore.Location = new System.Drawing.Point(3, 60);
            this.lblScore.Size = new System.Drawing.Size(30, 18);
            this.lblScore.Text = "经验值";

            this.lblScoreNumber.Location = new System.Drawing.Point(50, 60);
            this.lblScoreNumber.Size = new System.Drawing.Size(70, 18);

            this.lblScoreLevel.Location = new System.Drawing.Point(3, 80);
            this.lblScoreLevel.Size = new System.Drawing.Size(30, 18);
            this.lblScoreLevel.Text = "等级";

            this.lblNickName.Location = new System.Drawing.Point(3, 100);
            this.lblNickName.Size = new System.Drawing.Size(160, 18);
            this.lblNickName.Text = "昵称";

            this.txtNickName.Location = new System.Drawing.Point(3, 120);
            this.txtNickName.Size = new System.Drawing.Size(160, 24);
            this.txtNickName.MaxLength = 64;

            this.lblImpresa.Location = new System.Drawing.Point(3, 149);
            this.lblImpresa.Size = new System.Drawing.Size(160, 18);
            this.lblImpresa.Text = "心情短语";

            this.txtImpresa.Location = new System.Drawing.Point(3, 169);
            this.txtImpresa.Size = new System.Drawing.Size(160, 24);
            this.txtImpresa.MaxLength = 256;

            this.lblBirthday.Location = new System.Drawing.Point(3, 196);
            this.lblBirthday.Size = new System.Drawing.Size(160, 18);
            this.lblBirthday.Text = "生日";

            this.txtYear.Location = new System.Drawing.Point(3, 214);
            this.txtYear.Size = new System.Drawing.Size(40, 24);
            this.txtYear.MaxLength = 4;
            this.lblYear.Location = new System.Drawing.Point(46, 214);
            this.lblYear.Size = new System.Drawing.Size(10, 18);
            this.lblYear.Text = "年";

            this.txtMonth.Location = new System.Drawing.Point(68, 214);
            this.txtMonth.Size = new System.Drawing.Size(30, 24);
            this.txtMonth.MaxLength = 2;
            this.lblMonth.Location = new System.Drawing.Point(100, 214);
            this.lblMonth.Size = new System.Drawing.Size(10, 18);
            this.lblMonth.Text = "月";

            this.txtDay.Location = new System.Drawing.Point(122, 214);
            this.txtDay.Size = new System.Drawing.Size(30, 24);
            this.txtDay.MaxLength = 2;
            this.lblDay.Location = new System.Drawing.Point(154, 214);
            this.lblDay.Size = new System.Drawing.Size(10, 18);
            this.lblDay.Text = "日";

            this.lblBrood.Location = new System.Drawing.Point(3, 240);
            this.lblBrood.Size = new System.Drawing.Size(160, 18);
            this.lblBrood.Text = "血型";

            this.cmbBrood.Items.Add("未知");
            this.cmbBrood.Items.Add("A");
            this.cmbBrood.Items.Add("B");
            this.cmbBrood.Items.Add("AB");
            this.cmbBrood.Items.Add("O");
            this.cmbBrood.Items.Add("其它");
            this.cmbBrood.Location = new System.Drawing.Point(3, 260);
            this.cmbBrood.Size = new System.Drawing.Size(160, 20);

            this.lblNama.Location = new System.Drawing.Point(3, 282);
            this.lblNama.Size = new System.Drawing.Size(160, 18);
            this.lblNama.Text = "姓名";

            this.txtName.Location = new System.Drawing.Point(3, 302);
            this.txtName.Size = new System.Drawing.Size(160, 24);
            this.txtName.MaxLength = 64;

            this.lblMobileNo.Location = new System.Drawing.Point(3, 328);
            this.lblMobileNo.Size = new System.Drawing.Size(160, 18);
            this.lblMobileNo.Text = "手机号:";

            this.lblWorkPhoneNo.Location = new System.Drawing.Point(3, 348);
            this.lblWorkPhoneNo.Size = new System.Drawing.Size(160, 18);
            this.lblWorkPhoneNo.Text = "工作电话";
            this.txtWorkPhoneNo.Location = new System.Drawing.Point(3, 368);
            this.txtWorkPhoneNo.Size = new System.Drawing.Size(160, 24);
            this.txtWorkPhoneNo.MaxLength = 32;

            this.lblFamilyPhoneNo.Location = new System.Drawing.Point(3, 394);
            this.lblFamilyPhoneNo.Size = new System.Drawing.Size(160, 18);
            this.lblFamilyPhoneNo.Text = "家庭电话";
            this.txtFamilyPhoneNo.Location = new System.Drawing.Point(3, 414);
            this.txtFamilyPhoneNo.Size = new System.Drawing.Size(160, 24);
            this.txtFamilyPhoneNo.MaxLength = 32;

            this.lblOtherPhoneNo.Location = new System.Drawing.Point(3, 440);
            this.lblOtherPhoneNo.Size = new System.Drawing.Size(160, 18);
            this.lblOtherPhoneNo.Text = "其他电话";
            this.txtOtherPhoneNo.Location = new System.Drawing.Point(3, 460);
            this.txtOtherPhoneNo.Size = new System.Drawing.Size(160, 24);
            this.txtOtherPhoneNo.MaxLength = 32;

            this.lblDefaultMail.Location = new System.Drawing.Point(3, 486);
            this.lblDefaultMail.Size = new System.Drawing.Size(160, 18);
            this.lblDefaultMail.Text = "首选邮件";

            this.cmbDefaultMail.Items.Add("工作邮件");
            this.cmbDefaultMail.Items.Add("个人邮件");
            this.cmbDefaultMail.Items.Add("其他邮件");
            this.cmbDefaultMail.Location = new System.Drawing.Point(3, 506);
            this.cmbDefaultMail.Size = new System.Drawing.Size(160, 20);


            this.lblWorkMail.Location = new System.Drawing.Point(3, 528);
            this.lblWorkMail.Size = new System.Drawing.Size(160, 18);
            this.lblWorkMail.Text = "工作邮件";
            this.txtWorkMail.Location = new System.Drawing.Point(3, 548);
            this.txtWorkMail.Size = new System.Drawing.Size(160, 24);
            this.txtWorkMail.MaxLength = 64;

            this.lblPersonalMail.Location = new System.Drawing.Point(3, 574);
            this.lblPersonalMail.Size = new System.Drawing.Size(160, 18);
            this.lblPersonalMail.Text = "个人邮件";
            this.txtPersonalMail.Location = new System.Drawing.Point(3, 594);
            this.txtPersonalMail.Size = new System.Drawing.Size(160, 24);
            this.txtPersonalMail.MaxLength = 64;

            this.lblOtherMail.Location = new System.Drawing.Point(3, 620);
            this.lblOtherMail.Size = new System.Drawing.Size(160, 18);
            this.lblOtherMail.Text = "其他邮件";
            this.txtOtherMail.Location = new System.Drawing.Point(3, 640);
            this.txtOtherMail.Size = new System.Drawing.Size(160, 24);
            this.txtOtherMail.MaxLength = 64;

            this.lblCompany.Location = new System.Drawing.Point(3, 666);
            this.lblCompany.Size = new System.Drawing.Size(160, 18);
            this.lblCompany.Text = "公司名称";
            this.txtCompany.Location = new System.Drawing.Point(3, 686);
            this.txtCompany.Size = new System.Drawing.Size(160, 24);
            this.txtCompany.MaxLength = 128;

            this.lblCompanyWeb.Location = new System.Drawing.Point(3, 712);
            this.lblCompanyWeb.Size = new System.Drawing.Size(160, 18);
            this.lblCompanyWeb.Text = "公司主页";
            this.txtCompanyWeb.Location = new System.Drawing.Point(3, 734);
            this.txtCompanyWeb.Size = new System.Drawing.Size(160, 24);
            this.txtCompanyWeb.MaxLength = 128;

            this.lblJob.Location = new System.Drawing.Point(3, 760);
            this.lblJob.Size = new System.Drawing.Size(160, 18);
            this.lblJob.Text = "职位";
            this.txtJob.Location = new System.Drawing.Point(3, 780);
            this.txtJob.Size = new System.Drawing.Size(160, 24);
            this.txtJob.MaxLength = 32;
            #endregion

            #region OtherControl
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Load += new EventHandler(NewOwnerDetailInfo_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(NewOwnerDetailInfo_Closing);
            this.Menu = this.mmInfo;
            this.Text = StringTable.StringTable.Windows_Form_Title + "个人资料";
            #endregion

        }
        #endregion

        /// <summary>
        /// Runs on every close. While a connection is in progress the form closes without saving.
        /// Otherwise, a close that neither menu item started counts as a save: success sets OK, and
        /// failure cancels the close so the user can fix the field the warning named.
        /// </summary>
        private void NewOwnerDetailInfo_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (MainFormControlManager.IsConnecting) return;
            if (!this._IsConfirmOperator&&!MainFormControlManager.IsConnecting)
            {
                if (Confirm())
                    this.DialogResult = DialogResult.OK;
                else
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// Sets the flag before DialogResult, so the Closing handler that follows sees it and skips
        /// Confirm; nothing entered is submitted.
        /// </summary>
        private void miCancel_Click(object sender, EventArgs e)
        {
            this._IsConfirmOperator = true;
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// On failure, CheckInputInfo has already shown a warning and the form stays open. On
        /// success the flag keeps the Closing handler from running Confirm, and so submitting, a
        /// second time.
        /// </summary>
        private void miOK_Click(object sender, EventArgs e)
        {
            if (Confirm())
            {
                this._IsConfirmOperator = true;
                this.DialogResult=DialogResult.OK;
            }
        }

        /// <summary>
        /// Returns true right after the info built by SetUserInfo is handed to
        /// WorkThread.ChangeOwnerDetailInfo. It neither waits on that call nor reads a result from
        /// it.
        /// </summary>
        private bool Confirm()
        {
            if (CheckInputInfo())
            {
                WorkThread.ChangeOwnerDetailInfo(SetUserInfo());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opens the portrait picker seeded with the current path and image. The stored user info
        /// is changed only when the dialog returns OK with a non-empty path and PortraitChange set.
        /// The picker is always unregistered and disposed once ShowDialog returns.
        /// </summary>
        private void miChangePortrait_Click(object sender, EventArgs e)
        {
            Sp.ChatManage.UserFaceSelectNewFrom uf = new Sp.ChatManage.UserFaceSelectNewFrom();
            string sFilePath = GetPortrainFilePath();
            uf.FromPortraitPath = sFilePath;
            uf.pbFace.Image = pictureBox1.Image;
            Imps.Client.Mobile.Utility.ToolsUtility.ipanel.Enabled = false;
            ShowFormManager.AddShowedForm(uf);
            Imps.Client.Mobile.Utility.ToolsUtility.ipanel.Enabled = false;
            if (uf.ShowDialog() == DialogResult.OK)
            {
                // OK without a change, or with an empty path, leaves the portrait and the stored
                // info as they were.
                if (uf.SelectPortraitPath.Length > 0 && uf.PortraitChange)
                {
                    pictureBox1.Image = new Bitmap(uf.SelectPortraitPath);
                    // Writes straight into the shared account config rather than going through
                    // SetUserInfo, so the portrait change does not wait for the form's OK.
                    IMCore.AccountsManager._MyUserInfoConfig.userInfo.contact._userFace = pictureBox1.Image;
                    IMCore.AccountsManager._MyUserInfoConfig.userInfo._Is_Photo_Default = uf.IsDefault;
                    IMCore.AccountsManager._MyUserInfoConfig.userInfo.Photo_Path = uf.SelectPortraitPath;
                    Common.GetHttpManagerInstance().SetPortrait(uf.SelectPortraitPath, uf.PortraitType);
                }

            }
            // Runs whatever the dialog result was, undoing the AddShowedForm registration made
            // before ShowDialog.
            ShowFormManager.CloseShowedForm(uf);
            uf.Dispose();
            uf = null;
        }

        /// <summary>
        /// Filling happens on Load rather than in the constructor, so the controls exist and are
        /// registered before values are set.
        /// </summary>
        private void NewOwnerDetailInfo_Load(object sender, EventArgs e)
        {
            InitUserInfo();
        }

        /// <summary>
        /// If CommonManager.CheckupUserInfo fails, every field keeps its designer default, and the
        /// gender combo has no selection, so saving then stops at the gender warning.
        /// </summary>
        private void InitUserInfo()
        {
            if (!CommonManager.CheckupUserInfo())
                return;
            pictureBox1.Image = IMCore.AccountsManager._MyUserInfoConfig.userInfo.contact._userFace;
            label1.Text = IMCore.AccountsManager._MyUserInfoConfig.userInfo.contact._Sid;
            txtNickName.Text = IMCore.AccountsManager._MyUserInfoConfig.userInfo.contact._nickName;
            lblScoreNumber.Text = ScoreValue.ToString();
            txtImpresa.Text = IMCore.AccountsManager._MyUserInfoConfig.userInfo.contact._presence;
            InitGenderControl();
            InitBirthdayControl();
            InitBloodControl();
            txtName.Text = IMCore.AccountsManager._MyUserInfoConfig.userInfo.Name;
            // The label text becomes the StringTable prefix, then ": ", then the number, so the
            // field is read-only; SetUserInfo never reads it back.
            lblMobileNo.Text = StringTable.StringTable.CommonClass.Login_Account_Mobile_No_Text + ": " +
                IMCore.AccountsManager._MyUserInfoConfig.userInfo.contact.MobileNo;
            txtWorkPhoneNo.Text = IMCore.AccountsManager._MyUserInfoConfig.userInfo.work_phone;
            txtFamilyPhoneNo.Text = IMCore.AccountsManager._MyUserInfoConfig.userInfo.home_phone;
            txtOtherPhoneNo.Text = IMCore.AccountsManager._MyUserInfoConfig.userInfo.other_phone;
            InitDefaultMailControl();
            txtWorkMail.Text = IMCore.AccountsManager._MyUserInfoConfig.userInfo.work_email;
            txtPersonalMail.Text = IMCore.AccountsManager._MyUserInfoConfig.userInfo.personal_email;
            txtOtherMail.Text = IMCore.AccountsManager._MyUserInfoConfig.userInfo.other_email;
            txtCompany.Text = IMCore.AccountsManager._MyUserInfoConfig.userInfo.Company;
            txtCompanyWeb.Text = IMCore.AccountsManager._MyUserInfoConfig.userInfo.Company_website;
            txtJob.Text = IMCore.AccountsManager._MyUserInfoConfig.userInfo.job_title;
        }

        /// <summary>
        /// primary_email may hold a code ("1", "2" or "3") or an address equal to one of the three
        /// mail fields. The checks run personal, then work, then other, so an address stored in two
        /// fields selects the first match. Any other non-empty value, or an empty one, falls back
        /// to personal. For example, "2" or a value equal to work_email selects the work item.
        /// </summary>
        private void InitDefaultMailControl()
        {
            if (IMCore.AccountsManager._MyUserInfoConfig.userInfo.primary_email != null && IMCore.AccountsManager._MyUserInfoConfig.userInfo.primary_email != "")
            {
                if (IMCore.AccountsManager._MyUserInfoConfig.userInfo.primary_email == "1" || IMCore.AccountsManager._MyUserInfoConfig.userInfo.primary_email == IMCore.AccountsManager._MyUserInfoConfig.userInfo.personal_email)
                    cmbDefaultMail.SelectedItem = StringTable.StringTable.CommonClass.ExtendInfo_Personal_Email;
                else if (IMCore.AccountsManager._MyUserInfoConfig.userInfo.primary_email == "2" || IMCore.AccountsManager._MyUserInfoConfig.userInfo.primary_email == IMCore.AccountsManager._MyUserInfoConfig.userInfo.work_email)
                    cmbDefaultMail.SelectedItem = StringTable.StringTable.CommonClass.ExtendInfo_Work_Email;
                else if (IMCore.AccountsManager._MyUserInfoConfig.userInfo.primary_email == "3" || IMCore.AccountsManager._MyUserInfoConfig.userInfo.primary_email == IMCore.AccountsManager._MyUserInfoConfig.userInfo.other_email)
                    cmbDefaultMail.SelectedItem = StringTable.StringTable.CommonClass.ExtendInfo_Other_Email;
                else
                    cmbDefaultMail.SelectedItem = StringTable.StringTable.CommonClass.ExtendInfo_Personal_Email;
            }
            else
                cmbDefaultMail.SelectedItem = StringTable.StringTable.CommonClass.ExtendInfo_Personal_Email;
        }

        /// <summary>
        /// Null, "" and "0" select index 0, the first item. A first character from '1' to '8' makes
        /// the whole string parse as an index, so "3" selects index 3, which is "AB". Anything else
        /// is matched by item text, which is the form SetUserInfo saves, such as "AB" or "O".
        /// </summary>
        private void InitBloodControl()
        {
            if (IMCore.AccountsManager._MyUserInfoConfig.userInfo.BloodType != null && IMCore.AccountsManager._MyUserInfoConfig.userInfo.BloodType != "" && IMCore.AccountsManager._MyUserInfoConfig.userInfo.BloodType != "0")
            {
                if (IMCore.AccountsManager._MyUserInfoConfig.userInfo.BloodType[0] > '0' && IMCore.AccountsManager._MyUserInfoConfig.userInfo.BloodType[0] < '9')
                    cmbBrood.SelectedIndex = int.Parse(IMCore.AccountsManager._MyUserInfoConfig.userInfo.BloodType);
                else
                    cmbBrood.SelectedItem = IMCore.AccountsManager._MyUserInfoConfig.userInfo.BloodType;
            }
            else
                cmbBrood.SelectedIndex = 0;
        }

        /// <summary>
        /// Expects BirthDate as year-month-day split on '-', with a day part of at least two
        /// characters; only its first two characters are kept. "1990-05-17 00:00:00" gives 1990 /
        /// 05 / 17. "1990-5-7" fails the length test and gets the default date instead.
        /// </summary>
        private void InitBirthdayControl()
        {
            if (IMCore.AccountsManager._MyUserInfoConfig.userInfo.birthday_valid)
            {
                string sBirthday = IMCore.AccountsManager._MyUserInfoConfig.userInfo.BirthDate;
                string[] items = sBirthday.Split('-');
                if (items.Length >= 3 && items[2].Length >= 2)
                {
                    this.txtYear.Text = items[0];
                    this.txtMonth.Text = items[1];
                    this.txtDay.Text = items[2].Substring(0, 2);
                }
                else
                {
                    InitDefaultBirthdayControl();
                }
            }
            else
            {
                InitDefaultBirthdayControl();
            }
        }

        /// <summary>
        /// The default birthday is January 1st, 23 years before the current year on the device
        /// clock.
        /// </summary>
        private void InitDefaultBirthdayControl()
        {
            int year = System.DateTime.Now.Year - 23;
            this.txtYear.Text = year.ToString();
            this.txtMonth.Text = "1";
            this.txtDay.Text = "1";
        }

        /// <summary>
        /// Any gender other than Male or Female leaves the combo unselected, which CheckInputInfo
        /// rejects on save until the user picks one.
        /// </summary>
        private void InitGenderControl()
        {
            switch (IMCore.AccountsManager._MyUserInfoConfig.userInfo.contact._genderType)
            {
                case Utility.GenderType.Male:
                    cmbGender.SelectedItem = StringTable.StringTable.CommonClass.Boy;
                    break;
                case Utility.GenderType.Female:
                    cmbGender.SelectedItem = StringTable.StringTable.CommonClass.Girl;
                    break;
            }
        }

        /// <summary>
        /// Returns the stored photo path. When the config is missing or the path is null or empty,
        /// it uses the default portrait directory plus "00.GIF", so the picker always gets a path.
        /// </summary>
        private string GetPortrainFilePath()
        {
            string pPath = null;
            if (IMCore.AccountsManager._MyUserInfoConfig != null && IMCore.AccountsManager._MyUserInfoConfig.userInfo != null)
                pPath = IMCore.AccountsManager._MyUserInfoConfig.userInfo.Photo_Path;
            
            if (pPath == null || pPath == "")
                pPath = Utility.ToolsUtility.DefaultPortraitPath + "00.GIF";
            return pPath;
        }
        /// <summary>
        /// Loads the image once and caches it. A failed load is swallowed and leaves null, so the
        /// next get tries again. A setter call replaces the cache, including with null. The other
        /// two medal properties work the same way.
        /// </summary>
        public Image GoldenImage
        {
            get
            {
                if (_gold == null)
                {
                    try
                    {
                        _gold = (Image)Utility.ToolsUtility.GetResourceImage("GoldenMedal");
                    }
                    catch
                    {
                    }
                }
                return _gold;
            }
            set
            {
                _gold = value;
            }
        }
        /// <summary>
        /// Same lazy, retry-on-null caching as GoldenImage, for the silver medal.
        /// </summary>
        public Image SilverImage
        {
            get
            {
                if (_silver == null)
                {
                    try
                    {
                        _silver = (Image)Utility.ToolsUtility.GetResourceImage("SilverMedal");
                    }
                    catch
                    {
                    }
                }
                return _silver;
            }
            set
            {
                _silver = value;
            }
        }
        /// <summary>
        /// Same lazy, retry-on-null caching as GoldenImage; the copper medal uses the "BronzeMedal"
        /// resource.
        /// </summary>
        public Image CopperImage
        {
            get
            {
                if (_copper == null)
                {
                    try
                    {
                        _copper = (Image)Utility.ToolsUtility.GetResourceImage("BronzeMedal");
                    }
                    catch
                    {
                    }
                }
                return _copper;
            }
            set
            {
                _copper = value;
            }
        }

        /// <summary>
        /// Each gold medal stands for 9 levels. Level 23 gives 23 / 9 = 2 gold.
        /// </summary>
        private int getGoldCount(int scoreLevel)
        {
            return scoreLevel / 9;

        }

        /// <summary>
        /// Each silver medal stands for 3 of the levels left after gold. Level 23 leaves 23 % 9 =
        /// 5, which gives 5 / 3 = 1 silver.
        /// </summary>
        private int getSliverCount(int scoreLevel)
        {
            return (scoreLevel % 9) / 3;
        }

        /// <summary>
        /// Copper takes what is left, from 0 to 2. Level 23 gives 5 % 3 = 2 copper, so 2 + 1 + 2 =
        /// 5 icons.
        /// </summary>
        private int getCopperCount(int scoreLevel)
        {
            return (scoreLevel % 9) % 3;
        }

        /// <summary>
        /// Does nothing without a score object, and also does nothing, not even the no-level text,
        /// if any medal image failed to load. The level is first clamped to 0..27. Icons go gold
        /// first, then silver, then copper, and a running slot number from 1 decides where
        /// GetLevelValue places each one.
        /// </summary>
        private void AddScorePictureBox()
        {
            if (IMCore.AccountsManager._Score == null)
                return;
            if (this.ScoreLevel > MaxScoreLevel)
                this.ScoreLevel = MaxScoreLevel;
            else if (this.ScoreLevel < 0)
                this.ScoreLevel = 0;

            Image pCopper = CopperImage;
            Image pGold = GoldenImage;
            Image pSilver = SilverImage;

            if (pCopper == null || pGold == null || pSilver == null)
                return;

            // Level 0 has no medals, so a text label fills the spot at (50, 80) where the first
            // icon would go.
            if (ScoreLevel == 0)
            {
                Label lblTips = new Label();
                lblTips.Location = new System.Drawing.Point(50, 80);
                lblTips.Size = new System.Drawing.Size(70, 18);
                lblTips.Text = "暂无等级";
                this.AddControl(lblTips);
            }
            else
            {
                int AddValueGold = this.getGoldCount(ScoreLevel);
                int AddValueSilver = getSliverCount(ScoreLevel);
                int AddValueCopper = getCopperCount(ScoreLevel);

                int levelValue = 0;

                for (int i = 0; i < AddValueGold; i++)
                {
                    levelValue = levelValue + 1;
                    this.GetLevelValue(levelValue, 1);
                }
                for (int i = 0; i < AddValueSilver; i++)
                {
                    levelValue = levelValue + 1;
                    this.GetLevelValue(levelValue, 2);
                }
                for (int i = 0; i < AddValueCopper; i++)
                {
                    levelValue = levelValue + 1;
                    this.GetLevelValue(levelValue, 3);
                }
            }
        }

        /// <summary>
        /// Slot n, from 1 to 6, gets a 20x23 picture box at x = 40 + 10n, y = 80; slot 3 lands at x
        /// = 70. Slot numbers outside 1..6 add nothing, though the clamp in AddScorePictureBox
        /// keeps the count at 6 or fewer.
        /// </summary>
        private void GetLevelValue(int LevelValue, int picType)
        {

            switch (LevelValue)
            {
                case 1:
                    PictureBox pictureBoxLevelValue1 = new PictureBox();
                    pictureBoxLevelValue1.Location = new System.Drawing.Point(50, 80);
                    pictureBoxLevelValue1.Size = new System.Drawing.Size(20, 23);
                    pictureBoxLevelValue1.Image = this.AddPicture(picType);
                    this.AddControl(pictureBoxLevelValue1);
                    break;
                case 2:
                    PictureBox pictureBoxLevelValue2 = new PictureBox();
                    pictureBoxLevelValue2.Location = new System.Drawing.Point(60, 80);
                    pictureBoxLevelValue2.Size = new System.Drawing.Size(20, 23);
                    pictureBoxLevelValue2.Image = this.AddPicture(picType);
                    this.AddControl(pictureBoxLevelValue2);
                    break;
                case 3:
                    PictureBox pictureBoxLevelValue3 = new PictureBox();
                    pictureBoxLevelValue3.Location = new System.Drawing.Point(70, 80);
                    pictureBoxLevelValue3.Size = new System.Drawing.Size(20, 23);
                    pictureBoxLevelValue3.Image = this.AddPicture(picType);
                    this.AddControl(pictureBoxLevelValue3);
                    break;
                case 4:
                    PictureBox pictureBoxLevelValue4 = new PictureBox();
                    pictureBoxLevelValue4.Location = new System.Drawing.Point(80, 80);
                    pictureBoxLevelValue4.Size = new System.Drawing.Size(20, 23);
                    pictureBoxLevelValue4.Image = this.AddPicture(picType);
                    this.AddControl(pictureBoxLevelValue4);
                    break;
                case 5:
                    PictureBox pictureBoxLevelValue5 = new PictureBox();
                    pictureBoxLevelValue5.Location = new System.Drawing.Point(90, 80);
                    pictureBoxLevelValue5.Size = new System.Drawing.Size(20, 23);
                    pictureBoxLevelValue5.Image = this.AddPicture(picType);
                    this.AddControl(pictureBoxLevelValue5);
                    break;
                case 6:
                    PictureBox pictureBoxLevelValue6 = new PictureBox();
                    pictureBoxLevelValue6.Location = new System.Drawing.Point(100, 80);
                    pictureBoxLevelValue6.Size = new System.Drawing.Size(20, 23);
                    pictureBoxLevelValue6.Image = this.AddPicture(picType);
                    this.AddControl(pictureBoxLevelValue6);
                    break;
            }
        }

        /// <summary>
        /// Maps the kind code used by AddScorePictureBox: 1 is gold, 2 is silver, 3 is copper. Any
        /// other code gives null, which leaves the picture box empty.
        /// </summary>
        private Image AddPicture(int picType)
        {
            switch (picType)
            {
                case 1:
                    return GoldenImage;
                case 2:
                    return SilverImage;
                case 3:
                    return CopperImage;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Runs before the controls exist, so it only stores the numbers; InitUserInfo and
        /// AddScorePictureBox use them later.
        /// </summary>
        private void GetScoreValue()
        {
            if (IMCore.AccountsManager._Score != null)
            {
                ScoreLevel = IMCore.AccountsManager._Score.score_level;
                ScoreValue = IMCore.AccountsManager._Score.score_value;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, showing a single warning; the
        /// user only sees the next problem after fixing this one. The ref errMessage carries each
        /// validator's text into the message box.
        /// </summary>
        private bool CheckInputInfo()
        {
            string errMessage = "";
            if (cmbGender.SelectedItem == null)
            {
                MessageBox.Show(StringTable.StringTable.CommonClass.GenderType_Is_Null_String, StringTable.StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return false;
            }
            if (!MobileString.CheckNickName(txtNickName.Text, ref errMessage, true))
            {
                MessageBox.Show(errMessage, StringTable.StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return false;
            }
            if (!MobileString.CheckImpresa(txtImpresa.Text, ref errMessage))
            {
                MessageBox.Show(errMessage, StringTable.StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return false;
            }
            if (!MobileString.CheckBirthday(txtYear.Text, txtMonth.Text, txtDay.Text, ref errMessage))
            {
                MessageBox.Show(errMessage, StringTable.StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return false;
            }
            // A CheckName failure whose message equals NickName_Is_Not_Null_String is let through;
            // only other name errors block the save.
            if (!MobileString.CheckName(txtName.Text, ref errMessage) && errMessage != StringTable.StringTable.CommonClass.NickName_Is_Not_Null_String)
            {
                MessageBox.Show(errMessage, StringTable.StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return false;
            }
            if (cmbDefaultMail.SelectedItem == null)
            {
                MessageBox.Show(StringTable.StringTable.CommonClass.Primary_Mail_Is_Null_String, StringTable.StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return false;
            }
            if (!MobileString.CheckEmail(txtPersonalMail.Text, Util.MailType.PersonalMail, ref errMessage))
            {
                MessageBox.Show(errMessage, StringTable.StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return false;
            }
            if (!MobileString.CheckEmail(txtWorkMail.Text, Util.MailType.WebMail, ref errMessage))
            {
                MessageBox.Show(errMessage, StringTable.StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return false;
            }
            if (!MobileString.CheckEmail(txtOtherMail.Text, Util.MailType.OtherMail, ref errMessage))
            {
                MessageBox.Show(errMessage, StringTable.StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a new UserInfoConfig from the fields instead of editing the stored one. It relies
        /// on CheckInputInfo having run, because it calls ToString on cmbGender.SelectedItem
        /// without a null check. Nickname, mood phrase and name are trimmed; phones, mails, company
        /// and job are copied as typed.
        /// </summary>
        private Utility.UserInfoConfig SetUserInfo()
        {
            Utility.UserInfoConfig pUserInfo = new Utility.UserInfoConfig();
            pUserInfo.userInfo.contact._nickName = this.txtNickName.Text.Trim();
            pUserInfo.userInfo.contact._presence = this.txtImpresa.Text.Trim();
            // The device type sent is always PC, whatever device this form runs on.
            pUserInfo.userInfo.contact._deviceType = Utility.DeviceType.PC;

            // A selected item matching neither StringTable gender string leaves _genderType at
            // whatever the new object starts with.
            if (this.cmbGender.SelectedItem.ToString() == StringTable.StringTable.CommonClass.Boy)
                pUserInfo.userInfo.contact._genderType = Utility.GenderType.Male;
            else if (this.cmbGender.SelectedItem.ToString() == StringTable.StringTable.CommonClass.Girl)
                pUserInfo.userInfo.contact._genderType = Utility.GenderType.Female;

            pUserInfo.userInfo.BirthDate = GetBirthday();
            // With no selection the literal first combo item is sent. Otherwise the item text is
            // sent, which InitBloodControl later matches by text.
            if (cmbBrood.SelectedItem == null)
                pUserInfo.userInfo.BloodType = "未知";
            else
                pUserInfo.userInfo.BloodType = this.cmbBrood.SelectedItem.ToString();
            pUserInfo.userInfo.Name = this.txtName.Text.Trim();
            pUserInfo.userInfo.work_phone = this.txtWorkPhoneNo.Text;
            pUserInfo.userInfo.home_phone = this.txtFamilyPhoneNo.Text;
            pUserInfo.userInfo.other_phone = this.txtOtherPhoneNo.Text;
            pUserInfo.userInfo.primary_email = GetDefaultMailIndex();
            pUserInfo.userInfo.work_email = this.txtWorkMail.Text;
            pUserInfo.userInfo.personal_email = this.txtPersonalMail.Text;
            pUserInfo.userInfo.other_email = this.txtOtherMail.Text;
            pUserInfo.userInfo.Company = this.txtCompany.Text;
            pUserInfo.userInfo.Company_website = this.txtCompanyWeb.Text;
            pUserInfo.userInfo.job_title = this.txtJob.Text;
            return pUserInfo;
        }

        /// <summary>
        /// Reverses the coding read by InitDefaultMailControl: personal is "1", work is "2", other
        /// is "3". An unknown item or no selection gives "2" (work), although the loading side
        /// falls back to personal.
        /// </summary>
        private string GetDefaultMailIndex()
        {
            if (this.cmbDefaultMail.SelectedItem != null)
            {
                if (this.cmbDefaultMail.SelectedItem.ToString() == StringTable.StringTable.CommonClass.ExtendInfo_Personal_Email)
                    return "1";
                else if (this.cmbDefaultMail.SelectedItem.ToString() == StringTable.StringTable.CommonClass.ExtendInfo_Work_Email)
                    return "2";
                else if (this.cmbDefaultMail.SelectedItem.ToString() == StringTable.StringTable.CommonClass.ExtendInfo_Other_Email)
                    return "3";
                else
                    return "2";
            }
            else
                return "2";
        }

        /// <summary>
        /// Joins year, month and day with '-', without zero-padding. An empty year becomes the
        /// current year minus 23, and an empty month or day becomes "1". Year "1990", month "5" and
        /// an empty day give "1990-5-1". Its day part is only one character, so InitBirthdayControl
        /// would show the default date for it.
        /// </summary>
        private string GetBirthday()
        {
            StringBuilder sb = new StringBuilder();
            if (this.txtYear.Text != null && this.txtYear.Text != "")
                sb.Append(this.txtYear.Text);
            else
            {
                int year = System.DateTime.Now.Year - 23;
                sb.Append(year.ToString());
            }
            sb.Append("-");
            if (this.txtMonth.Text != null && this.txtMonth.Text != "")
                sb.Append(this.txtMonth.Text);
            else
                sb.Append("1");
            sb.Append("-");
            if (this.txtDay.Text != null && this.txtDay.Text != "")
                sb.Append(this.txtDay.Text);
            else
                sb.Append("1");
            return sb.ToString();
        }

        /// <summary>
        /// While reconnecting, the two items that send data to the server, OK and change portrait,
        /// are disabled on top of what the base class disables.
        /// </summary>
        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();
            this.miOK.Enabled = false;
            this.miChangePortrait.Enabled = false;
        }

        /// <summary>
        /// Re-enables the two items disabled in SetReConnecttingControls once the connection is
        /// back.
        /// </summary>
        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
            this.miOK.Enabled = true;
            this.miChangePortrait.Enabled = true;
        }
    }
}
