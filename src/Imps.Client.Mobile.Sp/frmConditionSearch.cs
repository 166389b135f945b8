/*
 * Collects search conditions (nickname, province, city, gender, age range, birthday and online
 * status), checks them, and hands them to a result form shown as a modal dialog. Province, gender
 * and birthday lists are filled in Load, and changing the province or month selection rebuilds the
 * city or day list. The form reuses one result form across searches, and it stays alive only while
 * that dialog returns Ignore. Asynchronous callbacks are forwarded to the result form when one
 * exists. Otherwise messages are shown here, with background-thread messages routed to the UI
 * thread through Invoke.
 */
#region using

using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Util;

#endregion

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 条件查找窗口
    /// </summary>
    public class ConditionSearchFrm : frmScollingFormBase
    {
        #region DllImport
        /// <summary>
        /// Window message sent from the age boxes' GotFocus handlers to change the focused edit
        /// control's input mode.
        /// </summary>
        public const uint EM_SETINPUTMODE = 0x00DE;

        /// <summary>
        /// Input-mode values for EM_SETINPUTMODE; the GotFocus handlers pass EIM_SPELL as wParam
        /// and EIM_NUMBERS as lParam.
        /// </summary>
        public const uint EIM_SPELL = 0;
        public const uint EIM_AMBIG = 1;
        public const uint EIM_NUMBERS = 2;

        public static IntPtr GetFocus()
        { return Imps.Client.Mobile.Api.Win32Api.GetFocus(); }

        /// <summary>
        /// Casts each unsigned argument to int before calling the shared Win32Api wrapper, so the
        /// constants above can be passed as declared.
        /// </summary>
        public static int SendMessage(IntPtr hWnd, uint Message, uint wParam, uint lParam)
        { return Imps.Client.Mobile.Api.Win32Api.SendMessage(hWnd, (int)Message, (int)wParam, (int)lParam); }

        #endregion

        #region UI控件

        private System.Windows.Forms.Label lProvince;
        private System.Windows.Forms.ComboBox cmbProvince;
        private System.Windows.Forms.Label lCity;
        private System.Windows.Forms.ComboBox cmbCity;
        private System.Windows.Forms.Label lGender;
        private System.Windows.Forms.ComboBox cmbGender;

        private System.Windows.Forms.Label lMinAge;
        private System.Windows.Forms.TextBox txtMinAge;
        private System.Windows.Forms.TextBox txtMaxAge;
        private System.Windows.Forms.Label lNickName;
        private System.Windows.Forms.CheckBox ckbOnline;
        private System.Windows.Forms.MainMenu mmSearch;
        private System.Windows.Forms.MenuItem miSearch;
        private System.Windows.Forms.MenuItem miCancel;
        private System.Windows.Forms.Label lMaxAge;
        private System.Windows.Forms.TextBox txtNickName;

        private System.Windows.Forms.ComboBox cmbMonth;
        private System.Windows.Forms.Label lblBirthday;
        private System.Windows.Forms.Label lblMonth;
        private System.Windows.Forms.ComboBox cmbDay;
        private System.Windows.Forms.Label lblDay;

        #endregion

        //搜索结果
        private SearchResultFrm _searchResultFrm;

        /// <summary>
        /// Latest text stored by AsyncShowMessage and read back by ShowMessage after it is
        /// marshalled to the UI thread. It starts as an empty string because lock needs a non-null
        /// object.
        /// </summary>
        private string _strMessage;

        public ConditionSearchFrm()
        {
            //资源化
            //
            InitializeComponent();
            lProvince.Text = StringTable.ConditionSearch.Province;
            lCity.Text = StringTable.ConditionSearch.City;
            ckbOnline.Text = StringTable.ConditionSearch.Online;
            lblDay.Text = StringTable.Owner.Day;
            lblMonth.Text = StringTable.Owner.Month;
            lblBirthday.Text = StringTable.Owner.ShortBirthday;
            lMaxAge.Text = StringTable.ConditionSearch.MaxAge;
            lMinAge.Text = StringTable.ConditionSearch.MinAge;
            lGender.Text = StringTable.Contact.Gender;
            lNickName.Text = StringTable.Contact.NickName;
            //
            //添加按钮
            miSearch.Text = StringTable.ConditionSearch.Search1;
            miCancel.Text = StringTable.DialogButton.Cancel;
            
            this.Text = StringTable.Windows_Form_Title
                + StringTable.ConditionSearch._ConditionSearch;
            NormalTitle = this.Text;

            // These month-style entries are replaced when InitBirthday selects the first month and
            // cmbMonth_SelectedIndexChanged rebuilds the day list.
            cmbDay.Items.Add(StringTable.ConditionSearch.UnLimited);
            for (int i = 1; i <= 12; i++)
                cmbDay.Items.Add(i.ToString());

            // Controls are registered in the same top-to-bottom order as their Y positions in
            // InitializeComponent, from the nickname at 4 down to the online box at 214.
            AddControl(lNickName);
            AddControl(txtNickName);
            AddControl(lProvince);
            AddControl(cmbProvince);
            AddControl(lCity);
            AddControl(cmbCity);
            AddControl(lGender);
            AddControl(cmbGender);

            AddControl(lMinAge);
            AddControl(txtMinAge);
            AddControl(lMaxAge);
            AddControl(txtMaxAge);
            AddControl(lblBirthday);
            AddControl(cmbMonth);
            AddControl(lblMonth);
            AddControl(cmbDay);
            AddControl(lblDay);
            AddControl(ckbOnline);

            InitFont();

            _strMessage = "";
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void InitFont()
        {
            lCity.Font = StringTable.CommonClass.systemFont;
            lGender.Font = StringTable.CommonClass.systemFont;
            lMaxAge.Font = StringTable.CommonClass.systemFont;
            lMinAge.Font = StringTable.CommonClass.systemFont;
            lNickName.Font = StringTable.CommonClass.systemFont;
            lProvince.Font = StringTable.CommonClass.systemFont;

            txtMaxAge.Font = StringTable.CommonClass.systemFont;
            txtMinAge.Font = StringTable.CommonClass.systemFont;
            txtNickName.Font = StringTable.CommonClass.systemFont;
            ckbOnline.Font = StringTable.CommonClass.systemFont;

            cmbCity.Font = StringTable.CommonClass.systemFont;
            cmbGender.Font = StringTable.CommonClass.systemFont;
            cmbProvince.Font = StringTable.CommonClass.systemFont;

            lblBirthday.Font = StringTable.CommonClass.systemFont;
            lblMonth.Font = StringTable.CommonClass.systemFont;
            lblDay.Font = StringTable.CommonClass.systemFont;

            cmbMonth.Font = StringTable.CommonClass.systemFont;
            cmbDay.Font = StringTable.CommonClass.systemFont;
        }

        // 初始化省份信息
        private void InitProvice()
        {
            // Index 0 is always the plain "unlimited" string, not a ComboBoxItem; miSearch_Click
            // treats index 0 as no province.
            cmbProvince.Items.Clear();
            ComboBoxItem cb = null;
            cmbProvince.Items.Add(StringTable.ConditionSearch.UnLimited);

            if (ToolsUtility.Provinces.Count < 1)
                ToolsUtility.LoadStringResource();

            // The keys are province IDs, so the list is sorted by ID, not by display name. Each
            // item stores the ID and uses the name as both text and tag.
            ArrayList prolist = new ArrayList(ToolsUtility.Provinces.Keys);

            prolist.Sort();
            IEnumerator enu = prolist.GetEnumerator();
            while (enu.MoveNext())
            {
                cb = new ComboBoxItem(enu.Current.ToString(), ToolsUtility.Provinces[enu.Current].ToString(), ToolsUtility.Provinces[enu.Current].ToString());
                cmbProvince.Items.Add(cb);
            }

            // Any selection made here fires cmbProvince_SelectedIndexChanged, which fills the city
            // list. If assigning the user's own province as Text throws, the selection falls back
            // to "unlimited".
            if (cmbProvince.Items.Count > 0)
                if ((AccountsManager._MyUserInfoConfig.userInfo.Province != null) &&
                    (AccountsManager._MyUserInfoConfig.userInfo.Province.Length > 0))
                {
                    try
                    {
                        cmbProvince.Text = AccountsManager._MyUserInfoConfig.userInfo.Province;
                    }
                    catch
                    {
                        cmbProvince.SelectedIndex = 0;
                    }
                }
                else
                {
                    cmbProvince.SelectedIndex = 0;
                }
        }

        // 初始化城市信息
        private void InitCity()
        {
            cmbCity.Items.Clear();
            cmbCity.Items.Add( StringTable.ConditionSearch.UnLimited);

            if (ToolsUtility.City.Count < 1)
                ToolsUtility.LoadStringResource();

            // When "unlimited" is selected, SelectedItem is a plain string, so the as-cast yields
            // null and only the "unlimited" city entry remains.
            ComboBoxItem cbProvince = cmbProvince.SelectedItem  as ComboBoxItem;
            if (cbProvince == null)
            {
                if (cmbCity.Items.Count > 0)
                    cmbCity.SelectedIndex = 0;
                return;
            }

            ComboBoxItem cb = null;
            // The table maps city ID to city name. Values are sorted so cities appear
            // alphabetically, and each ID is then found again by a reverse lookup.
            Hashtable ht = ToolsUtility.getCityFromProvince(cbProvince.ID);
            ArrayList c_key = new ArrayList(ht.Values);
            c_key.Sort();
            IEnumerator enu = c_key.GetEnumerator();

            while (enu.MoveNext())
            {
                // The reverse lookup is a linear scan, so building the list costs about n²
                // comparisons for n cities. Two cities with the same name would both receive the
                // first key the scan meets.
                cb = new ComboBoxItem(getKeyFromValue(ht, enu.Current.ToString()), enu.Current.ToString(), enu.Current.ToString());
                cmbCity.Items.Add(cb);
            }
            if (cmbCity.Items.Count > 0)
                cmbCity.SelectedIndex = 0;
            ht.Clear();
            ht = null;
        }

        /// <summary>
        /// Returns the first key whose value's string form equals svalue, or an empty string when
        /// nothing matches.
        /// </summary>
        private string getKeyFromValue(Hashtable ht, string svalue)
        {
            foreach (string key in ht.Keys)
            {
                if (ht[key].ToString() == svalue)
                {
                    return key;
                }
            }

            return "";
        }

        // 初始化性别列表
        private void InitGender()
        {
            cmbGender.Items.Clear();
            // Each Tag holds the GenderType value that miSearch_Click casts back when building the
            // search.
            cmbGender.Items.Add(new ComboBoxItem(GenderType.Unlimited.ToString(), StringTable.ConditionSearch.UnLimited,
                GenderType.Unlimited));
            cmbGender.Items.Add(new ComboBoxItem(GenderType.Male.ToString(), StringTable.Contact.Boy,
                GenderType.Male));
            cmbGender.Items.Add(new ComboBoxItem(GenderType.Female.ToString(), StringTable.Contact.Girl,
                GenderType.Female));

            
            //判断自己的性别放到默认选项上
            if (AccountsManager._MyUserInfoConfig.userInfo.contact._genderType == GenderType.Female)
                cmbGender.SelectedIndex = 2;
            else if (AccountsManager._MyUserInfoConfig.userInfo.contact._genderType == GenderType.Male)
                cmbGender.SelectedIndex = 1;
            else
                cmbGender.SelectedIndex = 0;
        }

        //初始化生日
        private void InitBirthday()
        {
            cmbMonth.Items.Clear();
            cmbMonth.Items.Add(StringTable.ConditionSearch.UnLimited);
            for (int i = 1; i <= 12; i++)
                cmbMonth.Items.Add(i.ToString());

            // Selecting index 0 fires cmbMonth_SelectedIndexChanged, which resets the day list to
            // its single placeholder.
            cmbMonth.SelectedIndex = 0;
        }

        /// <summary>
        /// 显示消息
        /// </summary>
        private void ShowMessage(object sender, EventArgs e)
        {
            // Runs on the UI thread through Invoke from AsyncShowMessage, showing whatever text
            // was stored last.
            lock (_strMessage)
            {
                System.Windows.Forms.MessageBox.Show(_strMessage);
            }
        }

        /// <summary>
        /// 当条件查询发生错误时，调用此函数终止条件查询流程
        /// 并显示错误信息
        /// </summary>
        public void SyncTerminateAction(string p_strMessage)
        {
            //如果结果窗口为空则继续在本窗口显示，其误在结果窗口显示
            if (_searchResultFrm != null)
            {
                // While a result form exists, the error goes to that form and this form stays
                // open. Otherwise setting DialogResult to Cancel ends this form's modal loop.
                _searchResultFrm.SyncTerminateAction(p_strMessage);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(p_strMessage);
                this.DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary> 收到详细信息后的更新窗口信息 </summary>
        public void AsyncUpdateContactDetailsInfo(UserInfo p_objUserInfo)
        {
            // Updates that arrive before any search has opened a result form are dropped.
            if (p_objUserInfo != null && _searchResultFrm != null)
            {
                _searchResultFrm.AsyncUpdateContactDetailsInfo(p_objUserInfo);
            }
        }

        /// <summary> 更新窗口信息</summary>
        public void AsyncUpdateSearchResult(UserInfo[] p_objUserInfoArr)
        {
            if (_searchResultFrm != null)
                _searchResultFrm.AsyncUpdate(p_objUserInfoArr);
        }

        /// <summary>
        /// 异步更新头像
        /// </summary>
        public void AsyncUpdatePhoto(string p_strURI, byte[] p_byeArrPhotoData)
        {
            if (_searchResultFrm != null)
                _searchResultFrm.AsyncUpdatePhoto(p_strURI, p_byeArrPhotoData);
        }

        /// <summary>
        /// 异步更新，显示
        /// </summary>
        public void AsyncShowMessage(string p_strMessage)
        {
            // Null or whitespace-only messages are ignored and do not replace the stored text.
            if (p_strMessage == null || p_strMessage.Trim().Length < 1) return;

            lock (_strMessage)
            {
                _strMessage = p_strMessage;
            }

            // The result form receives the message directly. Without one, Invoke marshals
            // ShowMessage onto this form's UI thread and blocks until it has run.
            if (_searchResultFrm != null)
                _searchResultFrm.AsyncShowMessage(_strMessage);
            else this.Invoke(new EventHandler(ShowMessage));
        }

        #region 窗口代码
        private void InitializeComponent()
        {
            this.lProvince = new System.Windows.Forms.Label();
            this.cmbProvince = new System.Windows.Forms.ComboBox();
            this.lCity = new System.Windows.Forms.Label();
            this.cmbCity = new System.Windows.Forms.ComboBox();
            this.ckbOnline = new System.Windows.Forms.CheckBox();
            this.cmbDay = new System.Windows.Forms.ComboBox();
            this.lblDay = new System.Windows.Forms.Label();
            this.cmbMonth = new System.Windows.Forms.ComboBox();
            this.lblMonth = new System.Windows.Forms.Label();
            this.lblBirthday = new System.Windows.Forms.Label();
            this.txtMaxAge = new System.Windows.Forms.TextBox();
            this.lMaxAge = new System.Windows.Forms.Label();
            this.txtMinAge = new System.Windows.Forms.TextBox();
            this.lMinAge = new System.Windows.Forms.Label();
            this.cmbGender = new System.Windows.Forms.ComboBox();
            this.lGender = new System.Windows.Forms.Label();
            this.txtNickName = new System.Windows.Forms.TextBox();
            this.lNickName = new System.Windows.Forms.Label();
            this.mmSearch = new System.Windows.Forms.MainMenu();
            this.miSearch = new System.Windows.Forms.MenuItem();
            this.miCancel = new System.Windows.Forms.MenuItem();
            // 
            // lProvince
            // 
            this.lProvince.Location = new System.Drawing.Point(0, 40);
            this.lProvince.Size = new System.Drawing.Size(38, 15);
            // 
            // cmbProvince
            // 
            this.cmbProvince.Location = new System.Drawing.Point(64, 38);
            this.cmbProvince.Size = new System.Drawing.Size(104, 20);
            this.cmbProvince.SelectedIndexChanged += new System.EventHandler(this.cmbProvince_SelectedIndexChanged);
            // 
            // lCity
            // 
            this.lCity.Location = new System.Drawing.Point(0, 66);
            this.lCity.Size = new System.Drawing.Size(38, 15);
            // 
            // cmbCity
            // 
            this.cmbCity.Location = new System.Drawing.Point(64, 65);
            this.cmbCity.Size = new System.Drawing.Size(104, 20);
            // 
            // ckbOnline
            // 
            this.ckbOnline.Location = new System.Drawing.Point(8, 214);
            this.ckbOnline.Size = new System.Drawing.Size(72, 17);
            // 
            // cmbDay
            // 
            this.cmbDay.Location = new System.Drawing.Point(100, 187);
            this.cmbDay.Size = new System.Drawing.Size(45, 20);
            // 
            // lblDay
            // 
            this.lblDay.Location = new System.Drawing.Point(155, 189);
            this.lblDay.Size = new System.Drawing.Size(15, 19);
            // 
            // cmbMonth
            // 
            this.cmbMonth.Location = new System.Drawing.Point(30, 187);
            this.cmbMonth.Size = new System.Drawing.Size(45, 20);
            this.cmbMonth.SelectedIndexChanged += new System.EventHandler(this.cmbMonth_SelectedIndexChanged);
            // 
            // lblMonth
            // 
            this.lblMonth.Location = new System.Drawing.Point(85, 189);
            this.lblMonth.Size = new System.Drawing.Size(8, 19);
            // 
            // lblBirthday
            // 
            this.lblBirthday.Location = new System.Drawing.Point(0, 189);
            this.lblBirthday.Size = new System.Drawing.Size(15, 15);
            // 
            // txtMaxAge
            // 
            this.txtMaxAge.Location = new System.Drawing.Point(64, 157);
            this.txtMaxAge.Size = new System.Drawing.Size(104, 24);
            this.txtMaxAge.GotFocus += new System.EventHandler(this.txtMaxAge_GotFocus);
            this.txtMaxAge.MaxLength = 2;
            // 
            // lMaxAge
            // 
            this.lMaxAge.Location = new System.Drawing.Point(0, 160);
            this.lMaxAge.Size = new System.Drawing.Size(40, 15);
            // 
            // txtMinAge
            // 
            this.txtMinAge.Location = new System.Drawing.Point(64, 125);
            this.txtMinAge.Size = new System.Drawing.Size(104, 24);
            this.txtMinAge.GotFocus += new System.EventHandler(this.txtMinAge_GotFocus);
            this.txtMinAge.MaxLength = 2;
            // 
            // lMinAge
            // 
            this.lMinAge.Location = new System.Drawing.Point(0, 128);
            this.lMinAge.Size = new System.Drawing.Size(40, 15);
            // 
            // cmbGender
            // 
            this.cmbGender.Location = new System.Drawing.Point(64, 95);
            this.cmbGender.Size = new System.Drawing.Size(104, 20);
            // 
            // lGender
            // 
            this.lGender.Location = new System.Drawing.Point(0, 96);
            this.lGender.Size = new System.Drawing.Size(40, 15);
            // 
            // txtNickName
            // 
            this.txtNickName.Location = new System.Drawing.Point(64, 4);
            this.txtNickName.Size = new System.Drawing.Size(104, 24);
            this.txtNickName.Multiline = false;
            this.txtNickName.MaxLength = 15;
            // 
            // lNickName
            // 
            this.lNickName.Location = new System.Drawing.Point(0, 8);
            this.lNickName.Size = new System.Drawing.Size(40, 15);
            // 
            // mmSearch
            // 
            this.mmSearch.MenuItems.Add(this.miSearch);
            this.mmSearch.MenuItems.Add(this.miCancel);
            // 
            // miSearch
            // 
            this.miSearch.Click += new System.EventHandler(this.miSearch_Click);
            // 
            // miCancel
            // 
            this.miCancel.Click += new System.EventHandler(this.miCancel_Click);
            // 
            // ConditionSearchFrm
            // 

            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mmSearch;
            this.Load += new System.EventHandler(this.ConditionSearchFrm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ConditionSearchFrm_Closing);
            this.ControlBox = false;
        }

        #endregion

        #region  UI事件
        private void ConditionSearchFrm_Closing(object sender, CancelEventArgs e)
        {
            // While the main form reports a connection in progress, the DialogResult is left
            // unchanged.
            if (Refactoring.MainFormControlManager.IsConnecting) return;
            this.DialogResult = DialogResult.OK;
        }

        private void ConditionSearchFrm_Load(object sender, EventArgs e)
        {
            // InitProvice runs first because its selection triggers InitCity. InitBirthday's
            // selection then rebuilds the day list.
            InitProvice();
            InitGender();
            InitBirthday();
            this.Refresh();
        }

        private void miSearch_Click(object sender, EventArgs e)
        {
            int maxAge = -1;
            int minAge = -1;

            string birthday = "";

            // With a month chosen, the birthday becomes month/day text; for example, month 3 and
            // day 15 give "3/15". Index 0 ("unlimited") leaves it empty.
            if (cmbMonth.SelectedIndex > 0)
                birthday = cmbMonth.Text + "/" + cmbDay.Text;

            // Every failure path, including int.Parse on non-digits, lands in the catch block,
            // which shows the age-range message and aborts the search.
            try
            {
                if ((txtMaxAge.Text != null) && (txtMaxAge.Text.Trim().Length > 0))
                {
                    maxAge = int.Parse(txtMaxAge.Text);

                    // Typed ages must be between 2 and 99, and the boxes accept at most two
                    // characters. An empty box defaults to 99 for the maximum or 2 for the
                    // minimum.
                    if ((maxAge < 2) || (maxAge > 99)) throw new Exception();
                }
                else
                    maxAge = 99;
                if ((txtMinAge.Text != null) && (txtMinAge.Text.Trim().Length > 0))
                {
                    minAge = int.Parse(txtMinAge.Text);
                    if ((minAge < 2) || (minAge > 99)) throw new Exception();
                }
                else
                    minAge = 2;
                // After the defaults both ages are at least 2, so only an inverted range can fail
                // here; for example, minimum 30 with maximum 20 is rejected.
                if (((minAge < 0) && (maxAge > 0)) || ((maxAge < 0) && (minAge > 0)))
                    throw new Exception();
                else if (minAge > maxAge) throw new Exception();
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show(StringTable.ConditionSearch.ConditionSearchAgeRange);

                return;
            }

            // The result form is created lazily and kept between searches until a dialog result
            // other than Ignore disposes it.
            if (_searchResultFrm == null)
                _searchResultFrm = new SearchResultFrm();

            // Index 0 of province or city sends an empty ID. An unchecked online box sends
            // Unlimited rather than False, and the final flag is always Unlimited.
            _searchResultFrm.AssignCondition(
                txtNickName.Text.Trim(),
                minAge,
                maxAge,
                (GenderType)((ComboBoxItem)cmbGender.SelectedItem).Tag,
                birthday.Length > 1 ? birthday : "",
                cmbProvince.SelectedIndex > 0 ? ((ComboBoxItem)cmbProvince.SelectedItem).ID : "",
                cmbCity.SelectedIndex > 0 ? ((ComboBoxItem)cmbCity.SelectedItem).ID : "",
                ckbOnline.Checked ? ExBool.True : ExBool.Unlimited,
                ExBool.Unlimited);

            // The result form is registered with ShowFormManager only while its modal dialog is
            // open.
            ShowFormManager.AddShowedForm(_searchResultFrm);
            DialogResult result = _searchResultFrm.ShowDialog();
            ShowFormManager.CloseShowedForm(_searchResultFrm);

            // Ignore keeps the result form and returns the user here to edit the conditions. Any
            // other result disposes it and closes this form with OK.
            if (result != DialogResult.Ignore)
            {
                _searchResultFrm.Dispose();
                _searchResultFrm = null;
                this.DialogResult = DialogResult.OK;
            }
        }

        private void miCancel_Click(object sender, EventArgs e)
        {
                this.DialogResult = DialogResult.Cancel;
        }

        private void txtMaxAge_GotFocus(object sender, EventArgs e)
        {
            // GetFocus returns the handle that currently has focus, which is the age box raising
            // GotFocus. That box is switched to numeric input so the keypad types digits directly.
            IntPtr hwnd = GetFocus();
            SendMessage(hwnd, EM_SETINPUTMODE, EIM_SPELL, EIM_NUMBERS);
        }
        private void txtMinAge_GotFocus(object sender, EventArgs e)
        {
            IntPtr hwnd = GetFocus();
            SendMessage(hwnd, EM_SETINPUTMODE, EIM_SPELL, EIM_NUMBERS);
        }

        #endregion

        /// <summary>
        /// Each province change rebuilds the city list from scratch and resets it to "unlimited".
        /// </summary>
        private void cmbProvince_SelectedIndexChanged(object sender, EventArgs e)
        {
            InitCity();
        }

        private void cmbMonth_SelectedIndexChanged(object sender, EventArgs e)
        {
            cmbDay.Items.Clear();

            // With no month chosen, the day list holds only a placeholder entry, and
            // miSearch_Click then ignores the day.
            if (cmbMonth.SelectedIndex < 1)
            {
                cmbDay.Items.Add("不限");
                cmbDay.SelectedIndex = 0;
            }
            else
            {
                // February always allows 29 days. Other months take the last day of that month in
                // 1900; for example, month 4 gives 1900-4-1, plus one month is May 1, minus one
                // day is April 30, so 30 days.
                int iMonth = int.Parse(cmbMonth.Text);
                int maxday = 0;
                if (iMonth == 2)
                    maxday = 29;
                else
                    maxday = DateTime.Parse("1900-" + cmbMonth.Text + "-1").AddMonths(1).AddDays(-1).Day;

                for (int i = 1; i <= maxday; i++)
                    cmbDay.Items.Add(i.ToString());

                // The first day is preselected after every month change, so a previously chosen
                // day is not kept.
                cmbDay.SelectedIndex = 0;
                
            }

            
        }

        public override string ToString()
        {
            // ToString and the static GetKeyToString return the same constant, so a key read from
            // an instance matches one built from the type.
            return FormKey();
        }

        public static string GetKeyToString()
        {
            return FormKey();
        }

        private static string FormKey()
        {
            return "ConditionSearchFrm";
        }

        public override void  SetReConnectSuccessControls()
        {
 
            base.SetReConnectSuccessControls();
            // After reconnecting, the base class restores the controls and ReActivateMenuItem is
            // then called for this form.
            ReActivateMenuItem();
        }

    public override void SetReConnecttingControls()
    {
        // No form-specific handling is needed while reconnecting, so only the base behaviour runs.
        base.SetReConnecttingControls();
    }
    }
}
