/*
 * A read-only Windows Forms screen that shows one contact's profile: photo, ID, gender, score
 * medals, names, presence phrase, mobile status, province, birthday and age, zodiac animal and
 * blood type, phone, email and color ring. Each constructor creates the controls, sets their label
 * texts and fonts, registers them with the scrolling base through AddControl, then fills the boxes
 * from a UserInfo with UpdateUI. After that it draws the medal row and, unless the contact is of
 * type StrangeMobile, asks the work thread for detailed info. AsyncUpdate and AsyncUpdatePhoto
 * bring new data onto the UI thread with Invoke and rerun UpdateUI.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Imps.Client.Mobile.Utility;
using System.IO;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// The order inside both constructors matters: InitializeComponent must create the controls
    /// before any Text, Font or AddControl call touches them, and UpdateUI must run before
    /// AddScorePictureBox because ScoreLevel is only set inside UpdateUI.
    /// </summary>
    public class ViewBuddyInfoFrm : frmScollingFormBase
    {

        private Label lScoreLevel;
        /// <summary>
        /// The medal split gives 3 gold and nothing else at 27, and at most 6 medals below it (26
        /// is 2 gold, 2 silver, 2 copper), which matches the 6 slots GetLevelValue can place.
        /// </summary>
        private const int MaxScoreLevel = 27;
        private const int MinScoreLevel = 0;
        private Label lNickName;
        private TextBox txtNickName;
        private Label lGender;
        private TextBox txtGender;
        private Label lMobileStatus;
        private TextBox txtMobileStatu;
        private Label lQNumber;
        private TextBox txtMQ;
        private Label lProvince;
        private TextBox txtProvince;
        private Label lAge;
        private TextBox txtAge;
        private Label lBloodType;
        private TextBox txtBloodType;
        private Label lEmail;
        private TextBox txtEMail;

        private Label lPresence;

        private MainMenu mmBuddyInfo;

        private MenuItem miCancel;

        /// <summary>
        /// Only RefreshBuffer takes this lock.
        /// </summary>
        private Object _objLocker = new object();

        private PictureBox pbFace;
        private TextBox txtPresence;
        private Label lblPhone;
        private TextBox txtPhoneNo;
        private UserInfo _objUserInfo;
        private Label lblColorRing;
        private TextBox txtColorRing;
        private string _strURI;
        private Label lName;
        private TextBox txtName;

        private Image _gold;
        private Image _silver;
        private Image _copper;

        /// <summary>
        /// Stays 0 unless UpdateUI finds a positive level on the contact; AddScorePictureBox clamps
        /// it to 0..27.
        /// </summary>
        private int ScoreLevel = 0;

        /// <summary>
        /// Builds the form from a contact URI, reading the contact from ContactManager's store. The
        /// URI is trimmed both for storage and for the lookup.
        /// </summary>
        public ViewBuddyInfoFrm(string p_strURI)
        {
            InitializeComponent();

            this.NormalTitle = StringTable.Contact.BuddyReading;
            this.lQNumber.Text = StringTable.Contact.ClientID;
            this.lGender.Text = StringTable.Contact.Gender;
            this.lNickName.Text = StringTable.Contact.NickName;

            this.lPresence.Text = StringTable.Contact.Phrase;
            this.lMobileStatus.Text = StringTable.Contact.MobileStatus;
            this.lProvince.Text = StringTable.Contact.OwnProvince;
            this.lAge.Text = StringTable.Contact.BirthAge;
            this.lBloodType.Text = StringTable.Contact.BirthAnimalBloodType;
            this.lblPhone.Text = StringTable.Contact.MobileNumber3;
            this.lEmail.Text = StringTable.Contact.Mail;
            this.lblColorRing.Text = StringTable.Contact.ColorRing;
          
            miCancel.Text = StringTable.DialogButton.Return;
            this.lName.Text = StringTable.Contact.Name;

            this.AddControl(this.pbFace);
            this.AddControl(this.lQNumber);
            this.AddControl(this.txtMQ);
            this.AddControl(this.lGender);
            this.AddControl(this.txtGender);
            this.AddControl(lScoreLevel);
            this.AddControl(this.lNickName);
            this.AddControl(this.txtNickName);
            this.AddControl(this.lName);
            this.AddControl(this.txtName);
            this.AddControl(this.lPresence);
            this.AddControl(this.txtPresence);
           
            this.AddControl(this.lMobileStatus);
            this.AddControl(this.txtMobileStatu);
            this.AddControl(this.lProvince);
            this.AddControl(this.txtProvince);
            this.AddControl(this.lAge);
            this.AddControl(this.txtAge);
            this.AddControl(this.lBloodType);
            this.AddControl(this.txtBloodType);
            this.AddControl(this.lblPhone);
            this.AddControl(this.txtPhoneNo);
            this.AddControl(this.lEmail);
            this.AddControl(this.txtEMail);
            this.AddControl(this.lblColorRing);
            this.AddControl(this.txtColorRing);

            InitFont();

            _strURI = p_strURI.Trim();
            // GetUserInfo may give null here; UpdateUI then returns at once and the boxes stay
            // empty until a placeholder is made below.
            this._objUserInfo = ContactManager._Contacts.GetUserInfo(p_strURI.Trim());

            // Runs before AddScorePictureBox so that ScoreLevel already holds the contact's level
            // when the medals are drawn.
            UpdateUI(this, null);

            // Replaces the BuddyInfo title that UpdateUI has just set, and keeps NormalTitle in
            // step with it.
            this.Text = StringTable.Contact.BuddyReading;
            this.NormalTitle = Text;

            AddScorePictureBox();

            // With no stored contact, a bare UserInfo that carries only the URI is created so the
            // detail request below has something to work on.
            if (null == _objUserInfo)
            {
                _objUserInfo = new UserInfo();
                _objUserInfo.contact._Uri = _strURI;
            }

            // The request gives no data back here; the fields are refreshed only when AsyncUpdate
            // or AsyncUpdatePhoto is later called on this form.
            if (_objUserInfo.contact._friendsType != FriendsType.StrangeMobile)
                WorkThread.GetFunctionWorkInstance().GetContactDetailsInfo(_objUserInfo);
            else
            {
                // For a StrangeMobile contact no details are requested; only the Sid, when
                // present, is shown, and the title switches to BuddyInfo.
                if (null != _objUserInfo.contact._Sid)
                    this.txtMQ.Text = _objUserInfo.contact._Sid.Trim();
                this.Text = StringTable.Contact.BuddyInfo;
            }

            this.Focus();
        }


        /// <summary>
        /// Same setup as the URI constructor, but it uses the UserInfo it is given. The
        /// StrangeMobile branch here sets only the Sid and leaves the title unchanged.
        /// </summary>
        public ViewBuddyInfoFrm(UserInfo p_objUserInfo)
        {
            InitializeComponent();

            this.NormalTitle = StringTable.Contact.BuddyReading;
            this.lQNumber.Text = StringTable.Contact.ClientID;
            this.lGender.Text = StringTable.Contact.Gender;
            this.lNickName.Text = StringTable.Contact.NickName;
           
            this.lPresence.Text = StringTable.Contact.Phrase;
            this.lMobileStatus.Text = StringTable.Contact.MobileStatus;
            this.lProvince.Text = StringTable.Contact.OwnProvince;
            this.lAge.Text = StringTable.Contact.BirthAge;
            this.lBloodType.Text = StringTable.Contact.BirthAnimalBloodType;
            this.lblPhone.Text = StringTable.Contact.MobileNumber3;
            this.lEmail.Text = StringTable.Contact.Mail;
            this.lblColorRing.Text = StringTable.Contact.ColorRing;
            miCancel.Text = StringTable.DialogButton.Return;
            this.lName.Text = StringTable.Contact.Name;

            this.AddControl(this.pbFace);
            this.AddControl(this.lQNumber);
            this.AddControl(this.txtMQ);
            this.AddControl(this.lGender);
            this.AddControl(this.txtGender);
            this.AddControl(lScoreLevel);
            this.AddControl(this.lNickName);
            this.AddControl(this.txtNickName);
            this.AddControl(this.lName);
            this.AddControl(this.txtName);
            this.AddControl(this.lPresence);
            this.AddControl(this.txtPresence);
            
            this.AddControl(this.lMobileStatus);
            this.AddControl(this.txtMobileStatu);
            this.AddControl(this.lProvince);
            this.AddControl(this.txtProvince);
            this.AddControl(this.lAge);
            this.AddControl(this.txtAge);
            this.AddControl(this.lBloodType);
            this.AddControl(this.txtBloodType);
            this.AddControl(this.lblPhone);
            this.AddControl(this.txtPhoneNo);
            this.AddControl(this.lEmail);
            this.AddControl(this.txtEMail);
            this.AddControl(this.lblColorRing);
            this.AddControl(this.txtColorRing);

            InitFont();

            // Reads the URI from the argument's contact before anything else touches it, so a
            // placeholder built below would reuse that URI.
            _strURI = p_objUserInfo.contact._Uri;
            this._objUserInfo = p_objUserInfo;

            UpdateUI(this, null);

            // Only Text is reset here; NormalTitle keeps the BuddyReading value set at the top of
            // this constructor.
            this.Text = StringTable.Contact.BuddyReading;

            AddScorePictureBox();

            if (null == _objUserInfo)
            {
                _objUserInfo = new UserInfo();
                _objUserInfo.contact._Uri = _strURI;
            }

            if (_objUserInfo.contact._friendsType != FriendsType.StrangeMobile)
                WorkThread.GetFunctionWorkInstance().GetContactDetailsInfo(_objUserInfo);
            else if (null != _objUserInfo.contact._Sid)
                this.txtMQ.Text = _objUserInfo.contact._Sid.Trim();

            this.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gives the shared systemFont to the labels and text boxes, so it must run after
        /// InitializeComponent has created them.
        /// </summary>
        private void InitFont()
        {
            this.txtNickName.Font = StringTable.CommonClass.systemFont;
            this.txtBloodType.Font = StringTable.CommonClass.systemFont;
            this.lAge.Font = StringTable.CommonClass.systemFont;
            this.txtAge.Font = StringTable.CommonClass.systemFont;
            this.lProvince.Font = StringTable.CommonClass.systemFont;
            this.txtProvince.Font = StringTable.CommonClass.systemFont;
            this.lQNumber.Font = StringTable.CommonClass.systemFont;
            this.lMobileStatus.Font = StringTable.CommonClass.systemFont;
            this.txtMobileStatu.Font = StringTable.CommonClass.systemFont;
            this.lGender.Font = StringTable.CommonClass.systemFont;
            this.txtGender.Font = StringTable.CommonClass.systemFont;
            this.lScoreLevel.Font = StringTable.CommonClass.systemFont;
            this.lNickName.Font = StringTable.CommonClass.systemFont;
            this.txtMQ.Font = StringTable.CommonClass.systemFont;
            this.lPresence.Font = StringTable.CommonClass.systemFont;
            this.txtPresence.Font = StringTable.CommonClass.systemFont;
            this.txtEMail.Font = StringTable.CommonClass.systemFont;
            this.lBloodType.Font = StringTable.CommonClass.systemFont;
            this.lEmail.Font = StringTable.CommonClass.systemFont;
            this.txtProvince.Font = StringTable.CommonClass.systemFont;
            this.lblPhone.Font = StringTable.CommonClass.systemFont;
            this.txtPhoneNo.Font = StringTable.CommonClass.systemFont;
            this.lName.Font = StringTable.CommonClass.systemFont;
            this.txtName.Font = StringTable.CommonClass.systemFont;
            this.lblColorRing.Font = StringTable.CommonClass.systemFont;
            this.txtColorRing.Font = StringTable.CommonClass.systemFont;
        }

        /// <summary>
        /// Draws a snapshot of the top of the profile into a new bitmap the size of the form,
        /// splitting its width into three equal columns. Nothing is drawn when no UserInfo is held.
        /// </summary>
        private void RefreshBuffer()
        {
            lock (_objLocker)
            {
                if (null == _objUserInfo)
                    return;
                Image tmp = new System.Drawing.Bitmap(this.Width, this.Height);
                Brush bHead = new SolidBrush(this.ForeColor);


                Graphics gpSnd = System.Drawing.Graphics.FromImage(tmp);

                // For a 176-pixel-wide form, xValue is about 58.7; the photo fills a square of
                // that size in the first column, and labels and values sit in the second and third
                // columns.
                float xValue = tmp.Width / 3f;
                float w = xValue;
                float h = 0;    //每一行的高度

                float gap = 3;

                try
                {
                    // Decodes PhotoData into the contact's cached face image. If decoding fails
                    // the error is swallowed and the face image that was already there is kept.
                    if (null != _objUserInfo.PhotoData && _objUserInfo.PhotoData.Length > 0)
                        _objUserInfo.contact._userFace = new System.Drawing.Bitmap(new System.IO.MemoryStream(_objUserInfo.PhotoData));

                }
                catch
                {

                }

                if (null != _objUserInfo.contact._userFace)
                    gpSnd.DrawImage(_objUserInfo.contact._userFace, new Rectangle(0, 0, (int)xValue, (int)w), new Rectangle(0, 0, _objUserInfo.contact._userFace.Width, _objUserInfo.contact._userFace.Height), GraphicsUnit.Pixel);

                h = 24;
                gpSnd.DrawString(StringTable.Contact.ClientID, StringTable.CommonClass.systemFont, bHead, new RectangleF(xValue + 1, 0, xValue - 1, h));
                gpSnd.DrawString(_objUserInfo.contact._Sid, StringTable.CommonClass.systemFont, bHead, new RectangleF(xValue * 2 + 1, 0, xValue - 1, h));
                // The gender row starts at half the photo's height, so the ID and gender rows sit
                // beside the photo.
                gpSnd.DrawString(StringTable.Contact.Gender, StringTable.CommonClass.systemFont, bHead, new RectangleF(xValue + 1, xValue / 2, xValue - 1, h));
                gpSnd.DrawString(_objUserInfo.contact._genderType == GenderType.BOY ? StringTable.Contact.Boy :
                   _objUserInfo.contact._genderType == GenderType.GIRL ? StringTable.Contact.Girl : StringTable.Contact.Unknown,
                   StringTable.CommonClass.systemFont, bHead, new RectangleF(xValue * 2 + 1, xValue / 2, xValue - 1, h));

                // The name row starts at 24 + 3 = 27 and the nickname row at 54. Both span the
                // second and third columns.
                float y = h + gap;

                gpSnd.DrawString(StringTable.Contact.Name, StringTable.CommonClass.systemFont, bHead, new RectangleF(0, y, xValue, h));
                gpSnd.DrawString(_objUserInfo.Name != null ? _objUserInfo.Name.Trim() :"", StringTable.CommonClass.systemFont, bHead, new RectangleF(xValue + 1, y, xValue * 2 - 1, h));

                y += h + gap;

                gpSnd.DrawString(StringTable.Contact.NickName, StringTable.CommonClass.systemFont, bHead, new RectangleF(0, y, xValue, h));
                gpSnd.DrawString(_objUserInfo.contact._nickName != null ? _objUserInfo.contact._nickName.Trim() : "", StringTable.CommonClass.systemFont, bHead, new RectangleF(xValue + 1, y, xValue * 2 - 1, h));
            }
        }

        /// <summary>
        /// Has the EventHandler signature so that AsyncUpdate and AsyncUpdatePhoto can run it
        /// through Invoke. Every field is rebuilt from _objUserInfo, but several boxes are written
        /// only when the new value is not blank.
        /// </summary>
        private void UpdateUI(object sender, EventArgs e)
        {
            if (null == _objUserInfo)
                return;

            this.Text = StringTable.Contact.BuddyInfo;

            this.txtNickName.Text = null != _objUserInfo.contact._nickName ? _objUserInfo.contact._nickName.Trim() : "";

            this.txtName.Text = null != _objUserInfo.Name ? _objUserInfo.Name.Trim() : "";

            // A blank Sid does not overwrite the ID already shown, such as the one set for a
            // StrangeMobile contact.
            if (null != _objUserInfo.contact._Sid && _objUserInfo.contact._Sid.Trim().Length > 0)
                this.txtMQ.Text = _objUserInfo.contact._Sid.Trim();

            switch (_objUserInfo.contact._genderType)
            {
                case GenderType.BOY:
                    this.txtGender.Text = StringTable.Contact.Boy;
                    break;
                case GenderType.GIRL:
                    this.txtGender.Text = StringTable.Contact.Girl;
                    break;
                default:
                    this.txtGender.Text = StringTable.Contact.Unknown;
                    break;
            }

            // Like the Sid, the province box keeps its earlier text when the new value is blank.
            if (null != _objUserInfo.Province && _objUserInfo.Province.Trim().Length > 0)
                this.txtProvince.Text = _objUserInfo.Province;

            // Shows the full date only when birthday_valid is set and only the year otherwise. A
            // BirthDate that cannot be parsed gives the literal fallback text instead.
            try
            {
                if (_objUserInfo.birthday_valid)
                    this.txtAge.Text = DateTime.Parse(_objUserInfo.BirthDate).ToString("yyyy-MM-dd");
                else
                    this.txtAge.Text = DateTime.Parse(_objUserInfo.BirthDate).ToString("yyyy");
            }
            catch
            {
                this.txtAge.Text = "未知/";
            }

            DateTime dt;
            TimeSpan max, min;
            try
            {
                // Parses the text just written back into a date. The literal fallback text cannot
                // be parsed, so the catch below appends its own text to it.
                dt=DateTime.Parse(txtAge.Text);
                // 36500 days, about 100 years. A birthday older than that, or in the future (a
                // negative span), replaces the whole text. For example, a birth date of 1990-03-15
                // passes and becomes "1990-03-15/" plus the age value.
                max = new TimeSpan(36500, 0, 0, 0); ;
                min = new TimeSpan(0, 0, 0);

                if (DateTime.Today - dt > max || DateTime.Today - dt < min)
                    this.txtAge.Text = "未知";
                else
                {
                    this.txtAge.Text += "/";
                    if (null != _objUserInfo.age && _objUserInfo.age.Trim().Length > 0)
                        this.txtAge.Text += _objUserInfo.age.Trim();
                    else
                        this.txtAge.Text += "未知";
                }

            }
            catch
            {
                this.txtAge.Text += "未知";
            }


            // Any exception while reading lunar_animal falls back to Unknown. The blood type, or
            // Unknown, is then appended after a slash.
            try
            {
                this.txtBloodType.Text = _objUserInfo.lunar_animal;
            }
            catch
            {
                this.txtBloodType.Text = StringTable.Contact.Unknown;
            }

            if (null != _objUserInfo.BloodType && _objUserInfo.BloodType.Trim().Length > 0)
                this.txtBloodType.Text += "/"+_objUserInfo.BloodType;
            else
                this.txtBloodType.Text +="/"+ StringTable.Contact.Unknown;

            if (null != _objUserInfo.primary_email)
                this.txtEMail.Text = _objUserInfo.primary_email;
            else
                this.txtEMail.Text = "";

            // Fresh PhotoData wins over the contact's cached face image. Data that fails to decode
            // is ignored and the previous picture stays in place.
            if (null != _objUserInfo.PhotoData && _objUserInfo.PhotoData.Length > 0)
            {
                try
                {
                    MemoryStream pStream = new MemoryStream(_objUserInfo.PhotoData);
                    pbFace.Image = new System.Drawing.Bitmap(pStream);
                    pbFace.Invalidate();
                }
                catch
                {

                }
            }
            else if (null != _objUserInfo.contact._userFace)
            {
                pbFace.Image = _objUserInfo.contact._userFace;
                pbFace.Invalidate();
            }

            // Shows the first non-blank number in this order: mobile, work, home, other. The
            // stored value is trimmed.
            if (null != _objUserInfo.contact.MobileNo && _objUserInfo.contact.MobileNo.Trim().Length > 0)
                this.txtPhoneNo.Text = _objUserInfo.contact.MobileNo.Trim();
            else if (null != _objUserInfo.work_phone && _objUserInfo.work_phone.Trim().Length > 0)
                this.txtPhoneNo.Text = _objUserInfo.work_phone.Trim();
            else if (null != _objUserInfo.home_phone && _objUserInfo.home_phone.Trim().Length > 0)
                this.txtPhoneNo.Text = _objUserInfo.home_phone.Trim();
            else if (null != _objUserInfo.other_phone && _objUserInfo.other_phone.Trim().Length > 0)
                this.txtPhoneNo.Text = _objUserInfo.other_phone.Trim();
            else
                this.txtPhoneNo.Text = "";

            // A level of zero or less leaves ScoreLevel as it was. AddScorePictureBox runs only
            // from the constructors, so a level that arrives through a later AsyncUpdate changes
            // ScoreLevel but not the medals on screen.
            if (_objUserInfo.contact._ScoreLevel > 0)
                ScoreLevel = _objUserInfo.contact._ScoreLevel;

            if (null != _objUserInfo.contact._presence && _objUserInfo.contact._presence.Trim().Length > 0)
                this.txtPresence.Text = _objUserInfo.contact._presence;

            // When the status is NA the box keeps its earlier text.
            if (_objUserInfo.contact._mobile_status != MobileDeviceStatus.NA)
                this.txtMobileStatu.Text = Common.GetMobileDeviceStatus(_objUserInfo.contact._mobile_status);

            this.txtColorRing.Text = null == _objUserInfo.contact.ColorRing ? "" : _objUserInfo.contact.ColorRing.Trim();
        }

        /// <summary>
        /// Replaces the whole UserInfo and then redraws. Invoke runs UpdateUI on the form's UI
        /// thread and blocks the caller until it finishes.
        /// </summary>
        public void AsyncUpdate(UserInfo detailInfo)
        {
            this._objUserInfo = detailInfo;
            Invoke(new EventHandler(UpdateUI));
        }

        /// <summary>
        /// Drops the call when the URI or the photo bytes are empty, or when the photo belongs to
        /// another contact. URIs are compared after Trim and ToUpper, so "sip:Abc " matches
        /// "SIP:ABC".
        /// </summary>
        public void AsyncUpdatePhoto(String p_strURI, Byte[] p_byeArrPhotoData)
        {
            if (null == p_strURI || p_strURI.Trim().Length < 1 || null == p_byeArrPhotoData || p_byeArrPhotoData.Length < 1)
                return;

            if (null == this._objUserInfo || null == _objUserInfo.contact || this._objUserInfo.contact._Uri.Trim().ToUpper() != p_strURI.Trim().ToUpper())
                return;

            this._objUserInfo.PhotoData = p_byeArrPhotoData;
            Invoke(new EventHandler(UpdateUI));
        }

        /// <summary>
        /// Shows the message and then sets DialogResult to OK, which closes the form when it is
        /// shown modally.
        /// </summary>
        public void SyncTerminateAction(String p_strMessage)
        {
            MessageBox.Show(p_strMessage);
            this.DialogResult = DialogResult.OK;
        }

        #region "主界面构造"
        /// <summary>
        /// Builds a fixed layout: a 96x96 stretched photo at the top left, ID and gender beside it,
        /// a score row at y 67, then label/value rows every 30 pixels from y 87 to 357. Labels
        /// start at x 3 and read-only boxes at x 73, and each box takes the form's back color. A
        /// menu holds the single return item.
        /// </summary>
        private void InitializeComponent()
        {
            this.pbFace = new System.Windows.Forms.PictureBox();
            this.lQNumber = new System.Windows.Forms.Label();
            this.txtMQ = new System.Windows.Forms.TextBox();
            this.lGender = new System.Windows.Forms.Label();
            this.txtGender = new System.Windows.Forms.TextBox();
            this.lScoreLevel = new System.Windows.Forms.Label();
            lNickName = new System.Windows.Forms.Label();
            txtNickName = new System.Windows.Forms.TextBox();
            lPresence = new System.Windows.Forms.Label();
            txtPresence = new System.Windows.Forms.TextBox();

            this.lMobileStatus = new System.Windows.Forms.Label();
            this.txtMobileStatu = new System.Windows.Forms.TextBox();
            this.lProvince = new System.Windows.Forms.Label();
            this.txtProvince = new System.Windows.Forms.TextBox();
            this.lAge = new System.Windows.Forms.Label();
            this.txtAge = new System.Windows.Forms.TextBox();
            this.lBloodType = new System.Windows.Forms.Label();
            this.txtBloodType = new System.Windows.Forms.TextBox();
            this.lblPhone = new System.Windows.Forms.Label();
            this.txtPhoneNo = new System.Windows.Forms.TextBox();
            this.lEmail = new System.Windows.Forms.Label();
            this.txtEMail = new System.Windows.Forms.TextBox();
            this.lblColorRing = new System.Windows.Forms.Label();
            this.txtColorRing = new System.Windows.Forms.TextBox();
            this.mmBuddyInfo = new System.Windows.Forms.MainMenu();
            this.miCancel = new System.Windows.Forms.MenuItem();
            this.lName = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();

            // 
            // pbFace
            // 
            this.pbFace.Location = new System.Drawing.Point(0, 4);
            this.pbFace.Size = new System.Drawing.Size(96, 96);
            this.pbFace.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // lQNumber
            // 
            this.lQNumber.Location = new System.Drawing.Point(60, 8);
            this.lQNumber.Size = new System.Drawing.Size(20, 22);
            // 
            // txtMQ
            // 
            this.txtMQ.Location = new System.Drawing.Point(105, 8);
            this.txtMQ.Size = new System.Drawing.Size(62, 24);
            this.txtMQ.ReadOnly = true;
            this.txtMQ.BackColor = this.BackColor;
            // 
            // lGender
            // 
            this.lGender.Location = new System.Drawing.Point(60, 35);
            this.lGender.Size = new System.Drawing.Size(20, 15);
            // 
            // txtGender
            // 
            this.txtGender.Location = new System.Drawing.Point(105, 35);
            this.txtGender.Size = new System.Drawing.Size(62, 24);
            this.txtGender.ReadOnly = true;
            this.txtGender.BackColor = this.BackColor;

            this.lScoreLevel.Location = new System.Drawing.Point(3, 67);
            this.lScoreLevel.Size = new System.Drawing.Size(20, 15);
            this.lScoreLevel.Text = "等级";

            // 
            // lNickName;
            // 
            lNickName.Location = new System.Drawing.Point(3, 87);
            lNickName.Size = new System.Drawing.Size(20, 15);
            // 
            // txtNickName;
            // 
            txtNickName.Location = new System.Drawing.Point(73, 87);
            txtNickName.Size = new System.Drawing.Size(94, 24);
            txtNickName.ReadOnly = true;
            txtNickName.BackColor = this.BackColor;
            //
            // lName
            // 
            this.lName.Location = new System.Drawing.Point(3, 117);
            this.lName.Size = new System.Drawing.Size(20, 15);
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(73, 117);
            this.txtName.Size = new System.Drawing.Size(94, 24);
            this.txtName.ReadOnly = true;
            this.txtName.BackColor = this.BackColor;

            // 
            // lPresence;
            // 
            lPresence.Location = new System.Drawing.Point(3, 147);
            lPresence.Size = new System.Drawing.Size(35, 22);
            // 
            // txtPresence;
            // 
            txtPresence.Location = new System.Drawing.Point(73, 147);
            txtPresence.Size = new System.Drawing.Size(94, 24);
            txtPresence.ReadOnly = true;
            txtPresence.BackColor = this.BackColor;

            // 
            // lMobileStatus;
            // 
            this.lMobileStatus.Location = new System.Drawing.Point(3, 177);
            this.lMobileStatus.Size = new System.Drawing.Size(36, 22);
            // 
            // txtMobileStatu;
            // 
            this.txtMobileStatu.Location = new System.Drawing.Point(73, 177);
            this.txtMobileStatu.Size = new System.Drawing.Size(94, 24);
            this.txtMobileStatu.ReadOnly = true;
            this.txtMobileStatu.BackColor = this.BackColor;
            // 
            // lProvince
            // 
            this.lProvince.Location = new System.Drawing.Point(3, 207);
            this.lProvince.Size = new System.Drawing.Size(37, 22);
            // 
            // txtProvince
            // 
            this.txtProvince.Location = new System.Drawing.Point(73, 207);
            this.txtProvince.Size = new System.Drawing.Size(94, 24);
            this.txtProvince.ReadOnly = true;
            this.txtProvince.BackColor = this.BackColor;

            // 
            // lAge
            // 
            this.lAge.Location = new System.Drawing.Point(3, 237);
            this.lAge.Size = new System.Drawing.Size(38, 22);
            // 
            // txtAge
            // 
            this.txtAge.Location = new System.Drawing.Point(73, 237);
            this.txtAge.Size = new System.Drawing.Size(94, 24);
            this.txtAge.ReadOnly = true;
            this.txtAge.BackColor = this.BackColor;
            // 
            // lBloodType
            // 
            this.lBloodType.Location = new System.Drawing.Point(3, 267);
            this.lBloodType.Size = new System.Drawing.Size(38, 22);
            // 
            // txtBloodType
            // 
            this.txtBloodType.Location = new System.Drawing.Point(73, 267);
            this.txtBloodType.Size = new System.Drawing.Size(94, 24);
            this.txtBloodType.ReadOnly = true;
            this.txtBloodType.BackColor = this.BackColor;

            // 
            // lblPhone
            // 
            this.lblPhone.Location = new System.Drawing.Point(3, 297);
            this.lblPhone.Size = new System.Drawing.Size(20, 22);
            // 
            // txtPhoneNo
            // 
            this.txtPhoneNo.Location = new System.Drawing.Point(73, 297);
            this.txtPhoneNo.Size = new System.Drawing.Size(94, 24);
            this.txtPhoneNo.ReadOnly = true;
            this.txtPhoneNo.BackColor = this.BackColor;
            // 
            // lEmail
            // 
            this.lEmail.Location = new System.Drawing.Point(3, 327);
            this.lEmail.Size = new System.Drawing.Size(38, 22);
            // 
            // txtEMail
            // 
            this.txtEMail.Location = new System.Drawing.Point(73, 327);
            this.txtEMail.Size = new System.Drawing.Size(94, 24);
            this.txtEMail.ReadOnly = true;
            this.txtEMail.BackColor = this.BackColor;

            this.lblColorRing.Location = new System.Drawing.Point(3, 357);
            this.lblColorRing.Size = new System.Drawing.Size(38, 22);

            this.txtColorRing.Location = new System.Drawing.Point(73, 357);
            this.txtColorRing.Size = new System.Drawing.Size(94, 24);
            this.txtColorRing.ReadOnly = true;
            this.txtColorRing.BackColor = this.BackColor;
            // 
            // mmBuddyInfo
            // 
            this.mmBuddyInfo.MenuItems.Add(this.miCancel);
            //
            // miCancel
            //
            this.miCancel.Click += new EventHandler(miCancel_Click);

            this.ClientSize = new System.Drawing.Size(176, 180);

            this.Menu = mmBuddyInfo;

            this.Closing += new System.ComponentModel.CancelEventHandler(ViewBuddyInfoFrm_Closing);

        }

        /// <summary>
        /// Neither branch changes e, so this handler never cancels the closing.
        /// </summary>
        void ViewBuddyInfoFrm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (Refactoring.MainFormControlManager.IsConnecting)
            {
            }

        }

        /// <summary>
        /// Setting DialogResult closes the modal form with OK.
        /// </summary>
        private void miCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }
        #endregion

        #region 增加评分的相关数据
        /// <summary>
        /// 
        /// 金奖章
        /// 
        /// </summary>
        public Image GoldenImage
        {
            // Loads the image from resources on first use. A failed load is swallowed, leaves
            // null, and is tried again on the next get.
            get
            {
                if (_gold == null)
                {
                    try
                    {
                        _gold = (System.Drawing.Bitmap)ToolsUtility.GetResourceImage("GoldenMedal");
                    }
                    catch
                    {

                    }
                }
                return _gold;
            }
            // A value set here is returned from then on without loading from resources. Setting
            // null makes the next get load from resources again.
            set
            {
                _gold = value;
            }
        }

        public Image SilverImage
        {
            get
            {
                // Same lazy loading as GoldenImage, with the same retry after a failure.
                if (_silver == null )
                {
                    try
                    {
                        _silver = (System.Drawing.Bitmap)ToolsUtility.GetResourceImage("SilverMedal");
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

        public Image CopperImage
        {
            get
            {
                // Same lazy loading as the other medals. The bronze resource backs the copper
                // medal.
                if (_copper == null)
                {
                    try
                    {
                        _copper = (System.Drawing.Bitmap)ToolsUtility.GetResourceImage("BronzeMedal");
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
        /// Each gold medal is worth 9 levels. For a level of 14, the counts are 1 gold, (14 % 9) /
        /// 3 = 1 silver and 14 % 3 = 2 copper.
        /// </summary>
        private int getGoldCount(int scoreLevel)
        {
            return scoreLevel / 9;
        }

        /// <summary>
        /// Counts the 3-level silver medals in what is left after the golds.
        /// </summary>
        private int getSliverCount(int scoreLevel)
        {
            return scoreLevel % 9 / 3;
        }

        /// <summary>
        /// Gives the levels left after gold and silver, 0 to 2, and each one becomes a copper
        /// medal.
        /// </summary>
        private int getCopperCount(int scoreLevel)
        {
            return scoreLevel % 9 % 3;
        }

        /// <summary>
        /// Clamps ScoreLevel to 0..27 and then adds either a text label or a row of medal pictures
        /// in the score row. It should be called only once per form, because each call adds new
        /// controls.
        /// </summary>
        private void AddScorePictureBox()
        {
            if (ScoreLevel > MaxScoreLevel)
                ScoreLevel = MaxScoreLevel;

            else if (ScoreLevel < 0)
                ScoreLevel = 0;


            Image gold = GoldenImage;

            Image copper = CopperImage;

            Image silver = SilverImage;


            // If any medal image failed to load, the score row is left empty, without even the
            // no-level label.
            if (gold == null || copper == null || silver == null )
                return;

            // A level of 0 shows a text label where the medals would go.
            if (ScoreLevel == 0)//没有等级
            {
                Label lbl = new Label();
                lbl.Location = new Point(73, 67);
                lbl.Size = new Size(70, 15);
                lbl.Text = "暂无等级";
                AddControl(lbl);
            }
            else
            {
                int goldCount = getGoldCount(ScoreLevel);
                int silverCount = getSliverCount(ScoreLevel);
                int copperCount = getCopperCount(ScoreLevel);


                // scoreValue is the slot number of each medal: golds take the first slots, then
                // silvers, then coppers. For 14 that gives gold in slot 1, silver in slot 2 and
                // copper in slots 3 and 4.
                int scoreValue = 0;

                for (int i = 0; i < goldCount; i++)
                {
                    scoreValue += 1;
                    GetLevelValue(scoreValue, 1);
                }

                for (int i = 0; i < silverCount; i++)
                {
                    scoreValue += 1;
                    GetLevelValue(scoreValue, 2);
                }

                for (int i = 0; i < copperCount; i++)
                {
                    scoreValue += 1;
                    GetLevelValue(scoreValue, 3);
                }

            }
        }

        /// <summary>
        /// Places a 20x23 picture for slot n at x = 73 + 10 * (n - 1). Neighboring pictures
        /// therefore overlap by 10 pixels. Slot numbers outside 1..6 add nothing.
        /// </summary>
        private void GetLevelValue(int LevelValue, int picType)
        {
            switch (LevelValue)
            {
                case 1:
                    {
                        PictureBox pb = new PictureBox();
                        pb.Location = new Point(73, 67);
                        pb.Size = new Size(20, 23);
                        pb.Image = AddPicture(picType);
                        AddControl(pb);
                    }
                    break;
                case 2:
                    {
                        PictureBox pb = new PictureBox();
                        pb.Location = new Point(83, 67);
                        pb.Size = new Size(20, 23);
                        pb.Image = AddPicture(picType);
                        AddControl(pb);
                    }
                    break;
                case 3:
                    {
                        PictureBox pb = new PictureBox();
                        pb.Location = new Point(93, 67);
                        pb.Size = new Size(20, 23);
                        pb.Image = AddPicture(picType);
                        AddControl(pb);
                    }
                    break;
                case 4:
                    {
                        PictureBox pb = new PictureBox();
                        pb.Location = new Point(103, 67);
                        pb.Size = new Size(20, 23);
                        pb.Image = AddPicture(picType);
                        AddControl(pb);
                    }
                    break;
                case 5:
                    {
                        PictureBox pb = new PictureBox();
                        pb.Location = new Point(113, 67);
                        pb.Size = new Size(20, 23);
                        pb.Image = AddPicture(picType);
                        AddControl(pb);
                    }
                    break;
                case 6:
                    {
                        PictureBox pb = new PictureBox();
                        pb.Location = new Point(123, 67);
                        pb.Size = new Size(20, 23);
                        pb.Image = AddPicture(picType);
                        AddControl(pb);
                    }
                    break;

            }

        }

        /// <summary>
        /// Maps 1 to gold, 2 to silver and 3 to copper. Any other value gives null.
        /// </summary>
        private Image AddPicture(int picType)
        {
            switch (picType)
            {
                case 1:
                    {
                        return GoldenImage;
                    }
                case 2:
                    {
                        return SilverImage;
                    }
                case 3:
                    {
                        return CopperImage;
                    }
                default:
                    return null;
            }
        }

        #endregion
        #region Key value 相关
        /// <summary>
        /// The fixed form key, "ViewBuddyInfoFrm", is returned here and from the static
        /// GetKeyToString, so instances and callers without an instance get the same key.
        /// </summary>
        public override string ToString()
        {
            return FormKey();
        }

        public static string GetKeyToString()
        {
            return FormKey();
        }

        static String FormKey()
        {
            return ("ViewBuddyInfoFrm");
        }

        /// <summary>
        /// Adds nothing to the base reconnecting behavior. The same holds for
        /// SetReConnectSuccessControls below.
        /// </summary>
        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();
        }

        public override void SetReConnectSuccessControls()
        {

            base.SetReConnectSuccessControls();
        }
        #endregion
    }
}
