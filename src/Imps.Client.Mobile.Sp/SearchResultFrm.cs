/*
 * Shows the results of a buddy search in a list and lets the user add a found user or view their
 * details. AssignCondition stores the search criteria and starts a query through WorkThread. The
 * worker later calls AsyncUpdate, AsyncShowMessage and the other Async methods from another
 * thread, and these use Invoke to run UI code on the form's thread. While the details dialog is
 * open it is held in _viewBuddyInfoFrm, so photo, detail and termination callbacks go to it
 * instead of to this form. The hidden fifth column holds each row's URI, which the menu handlers
 * use to find the selected user again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Util;
using Imps.Client.IMCore;


namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 搜索结果窗体
    /// </summary>
    public class SearchResultFrm:frmScollingFormBase
    {
        private ListView lvResult;
        private MainMenu mmResult;
        private ContextMenu cmResult;
        private MenuItem miCancel;
        private MenuItem miOperator;
        private MenuItem miAdd;
        private MenuItem cmiAdd;
        private MenuItem miSearch;
        private MenuItem miBuddyInfo;
        private MenuItem cmiBuddyInfo;
        private MenuItem miLine;
        private MenuItem miModifyCondition;

        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        
        /// <summary>
        /// The latest result set from AsyncUpdate. UpdateUI builds the rows from it, and the
        /// selection handlers search it by URI.
        /// </summary>
        private Imps.Client.Mobile.Utility.UserInfo[] _objUserInfoList = null;

        /// <summary>
        /// Non-null only while miBuddyInfo_Click has the details dialog open. The Async callbacks
        /// check it to decide where to send their data.
        /// </summary>
        private ViewBuddyInfoFrm _viewBuddyInfoFrm = null;

        /// <summary>
        /// Search criteria saved by AssignCondition, so that miSearch_Click can run the same query
        /// again through BuddyMatching.
        /// </summary>
        string _nickname;
        int _start_age;
        int _end_age;
        GenderType _gender;
        string _birthday;
        string _province;
        private ColumnHeader columnHeader5;
        string _city;
        ExBool _online;
        ExBool _hasProtrait;
        /// <summary>
        /// Message handed from AsyncShowMessage to ShowMessage on the UI thread. Both methods lock
        /// on this field.
        /// </summary>
        string _strMessage;
        public SearchResultFrm()
        {
            //页面初始化、添加到移动用户控制器
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Registers the list with the scrolling base form.
            this.AddControl(this.lvResult);
            this.columnHeader1.Text = StringTable.Contact.NickName;
            this.columnHeader2.Text = StringTable.Contact.Age;
            this.columnHeader3.Text = StringTable.Contact.Gender;
            this.columnHeader4.Text = StringTable.ConditionSearch.Province;
            this.miCancel.Text = StringTable.DialogButton.Cancel;
            this.miOperator.Text = StringTable.DialogButton.Operator;
            this.miAdd.Text = StringTable.DialogButton.AddBuddy;
            this.cmiAdd.Text = StringTable.DialogButton.AddBuddy;
            this.miBuddyInfo.Text = StringTable.DialogButton.BrowseData;
            this.cmiBuddyInfo.Text = StringTable.DialogButton.BrowseData;
            this.miSearch.Text = StringTable.ConditionSearch.Search2;
            this.miModifyCondition.Text = StringTable.ConditionSearch.ModifyConditionSearch;
            this.Text = StringTable.Windows_Form_Title + StringTable.ConditionSearch.ConditionSearchResult;
            // NormalTitle stores the title that the base form shows in its normal state.
            NormalTitle = this.Text;
            this.lvResult.Font = StringTable.CommonClass.systemFont;
            // Starts as an empty string rather than null, because ShowMessage and AsyncShowMessage
            // lock on this field, and locking on null throws.
            _strMessage = "";
            // Unknow leaves online status and portrait out of the match until AssignCondition
            // supplies real values.
            _online = ExBool.Unknow;
            _hasProtrait = ExBool.Unknow;
        }


        #region

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
		}
        #endregion

        #region 窗体方法
        #region ShowMessage
        /// <summary>
        /// ShowMessage
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">EventArgs</param>
        private void ShowMessage(object sender, EventArgs e)
        {
            lock (_strMessage)
            {
                MessageBox.Show(_strMessage);
            }
        }
        #endregion

        #region BuddyMatching
        /// <summary>
        /// BuddyMatching
        /// </summary>
        private void BuddyMatching()
        {
            // Search is disabled and the list cleared until UpdateUI runs, so a second query
            // cannot start while one is pending.
            this.Text = StringTable.ConditionSearch.Searching;
            this.miSearch.Enabled = false;
            this.lvResult.Items.Clear();
            // The first argument comes from the list height: with the designer height of 180,
            // integer division gives 180 / 16 = 11, then 11 - 2 = 9. The ages are sent as strings,
            // and -1 means the age is not used as a criterion.
            WorkThread.GetFunctionWorkInstance().BuddyMatching(
                this.lvResult.Height / 16 - 2,
                this._nickname,
                this._start_age.ToString(),
                this._end_age.ToString(),
                this._gender,
                this._birthday,
                this._province,
                this._city,
                this._online,
                this._hasProtrait);
            
        }
        #endregion

        #region SyncTerminateAction
        /// <summary>
        /// 发送错误消息
        /// </summary>
        /// <param name="p_strMessage">错误详细信息</param>
        public void SyncTerminateAction(string p_strMessage)
        {
            // If the details dialog is open, the message goes to it. Then DialogResult Cancel
            // closes this form as well.
            if (this._viewBuddyInfoFrm != null)
            {
                this._viewBuddyInfoFrm.SyncTerminateAction(p_strMessage);
            }
            else
            {
                MessageBox.Show(p_strMessage);
            }
            this.DialogResult = DialogResult.Cancel;
        }
        #endregion



        #region AssignCondition
        /// <summary>
        /// 指派搜索条件
        /// </summary>
        /// <param name="nickname">昵称。本条件可模糊搜索。若为空或为null
        /// 则匹配时不匹配该字段。</param>
        /// <param name="start_age">开始年龄。如果为-1则不作为匹配字段。</param>
        /// <param name="end_age">截止年龄。如果为-1则不作为匹配字段。</param>
        /// <param name="gender">性别。性别包括未知、男、女。未知则不作为搜索项。</param>
        /// <param name="birthday">生日。生日格式为"年、月、日"，例如<b>1980,6,5</b>。
        /// 本条件为范围搜索。若为空或null则不作为匹配项。</param>
        /// <param name="province">省份。可模糊搜索。若为空或为null则不作为匹配项</param>
        /// <param name="city">城市。可模糊搜索。若为空或为null则不作为匹配项.</param>
        /// <param name="online">是否在线。0、在线。1、不在线。2、未知。未知则不作为匹配项</param>
        /// <param name="hasPortrait">是否有头像。0、有头像。1、无头像。2、未知。未知则不作为匹配项</param>
        public void AssignCondition(
            string nickname,
            int start_age,
            int end_age,
            GenderType gender,
            string birthday,
            string province,
            string city,
            ExBool online,
            ExBool hasPortrait)
        {
            this._nickname = nickname;
            this._start_age = start_age;
            this._end_age = end_age;
            this._gender = gender;
            this._birthday = birthday;
            this._province = province;
            this._city = city;
            this._online = online;
            this._hasProtrait = hasPortrait;
            // Assigning criteria starts the search at once, so callers need no separate call to
            // begin it.
            BuddyMatching();
        }
        #endregion

        #region AsyncUpdate
        /// <summary>
        /// 更新搜索结果
        /// </summary>
        /// <param name="p_objUserInfoList">搜索结果集</param>
        public void AsyncUpdate(Imps.Client.Mobile.Utility.UserInfo[] p_objUserInfoList)
        {
            this._objUserInfoList = p_objUserInfoList;
            // Invoke blocks the worker thread until UpdateUI has rebuilt the list on the UI
            // thread.
            this.Invoke(new EventHandler(UpdateUI));

        }
        #endregion

        #region AsyncUpdateContactDetailsInfo
        /// <summary>
        /// 更新好友详细信息的相应内存数据
        /// </summary>
        /// <param name="p_objUserInfo">信息集</param>
        public void AsyncUpdateContactDetailsInfo(Imps.Client.Mobile.Utility.UserInfo p_objUserInfo)
        {
            if (p_objUserInfo != null && this._viewBuddyInfoFrm != null)
            {
                try
                {
                    // The selected row's URI is read from the hidden column. If nothing is
                    // selected, this throws, and the empty catch below swallows it, along with any
                    // other failure in this block.
                    string uri = this.lvResult.Items[this.lvResult.SelectedIndices[0]].SubItems[4].Text;
                    UserInfo selected = null;
                    // Matching trims and upper-cases both sides. The loop does not stop at the
                    // first hit, so the last matching entry wins. If there is no match, nothing is
                    // updated.
                    for (int i = 0; this._objUserInfoList != null && i < this._objUserInfoList.Length; i++)
                        if (this._objUserInfoList[i].contact._Uri.Trim().ToUpper() == uri.Trim().ToUpper())
                            selected = this._objUserInfoList[i];
                    if (selected == null) return;
                        new Common().CopyUserInfo(selected, p_objUserInfo);

                    // The dialog receives the stored entry, after it has been combined with the
                    // new data.
                    _viewBuddyInfoFrm.AsyncUpdate(
                        selected);
                }
                catch { }
            }
        }
        #endregion

        #region AsyncUpdatePhoto
        /// <summary>
        /// 更改图片
        /// </summary>
        /// <param name="p_strURI">用户Uri</param>
        /// <param name="p_byeArrPhotoData">图片数据</param>
        public void AsyncUpdatePhoto(string p_strURI, byte[] p_byeArrPhotoData)
        {
            if (this._viewBuddyInfoFrm != null)
            {
                _viewBuddyInfoFrm.AsyncUpdatePhoto(p_strURI, p_byeArrPhotoData);
            }
        }
        #endregion


        #region AsyncShowMessage
        /// <summary>
        /// 异线程显示消息框
        /// </summary>
        /// <param name="p_strMessage">消息框中的字符串</param>
        public void AsyncShowMessage(string p_strMessage)
        {
            // Null or blank messages are dropped without showing anything.
            if (p_strMessage == null || p_strMessage.Trim().Length < 1)
            {
                return;
            }
            lock (_strMessage)
            {
                _strMessage = p_strMessage.Trim();
            }
            // Runs ShowMessage on the UI thread and waits until the message box is dismissed.
            Invoke(new EventHandler(ShowMessage));
        }
        #endregion
        #endregion
        #region windows Component 
        /// <summary>
        /// The four visible column widths add up to 65+35+35+40 = 175 pixels inside the 176-pixel
        /// list. The URI column has width 0, so it is stored but not shown. The context menu
        /// repeats the Add and Browse items and uses the same handlers. All four start disabled
        /// until lvResult_SelectedIndexChanged sees a selection.
        /// </summary>
        private void InitializeComponent()
        {
            this.lvResult = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.mmResult = new System.Windows.Forms.MainMenu();
            this.cmResult = new System.Windows.Forms.ContextMenu();
            this.miCancel = new System.Windows.Forms.MenuItem();
            this.miOperator = new System.Windows.Forms.MenuItem();
            this.miAdd = new System.Windows.Forms.MenuItem();
            this.cmiAdd = new System.Windows.Forms.MenuItem();
            this.miBuddyInfo = new System.Windows.Forms.MenuItem();
            this.cmiBuddyInfo = new System.Windows.Forms.MenuItem();
            this.miSearch = new System.Windows.Forms.MenuItem();
            this.miLine = new System.Windows.Forms.MenuItem();
            this.miModifyCondition = new System.Windows.Forms.MenuItem();
            // 
            // lvResult
            // 
            this.lvResult.Columns.Add(this.columnHeader1);
            this.lvResult.Columns.Add(this.columnHeader2);
            this.lvResult.Columns.Add(this.columnHeader3);
            this.lvResult.Columns.Add(this.columnHeader4);
            this.lvResult.Columns.Add(this.columnHeader5);
            this.lvResult.FullRowSelect = true;
            this.lvResult.Location = new System.Drawing.Point(0, 0);
            this.lvResult.Size = new System.Drawing.Size(176, 180);
            this.lvResult.View = System.Windows.Forms.View.Details;
            this.lvResult.ContextMenu = this.cmResult;
            this.lvResult.SelectedIndexChanged += new System.EventHandler(this.lvResult_SelectedIndexChanged);
            this.columnHeader1.Width = 65;
            this.columnHeader2.Width = 35;
            this.columnHeader3.Width = 35;
            this.columnHeader4.Width = 40;
            this.columnHeader5.Text = "URI";
            this.columnHeader5.Width = 0;
            // 
            // mmResult
            // 
            this.mmResult.MenuItems.Add(this.miCancel);
            this.mmResult.MenuItems.Add(this.miOperator);
            // 
            // cmResult
            // 
            this.cmResult.MenuItems.Add(this.cmiAdd);
            this.cmResult.MenuItems.Add(this.cmiBuddyInfo);
            // 
            // miCancel
            // 
            this.miCancel.Click += new System.EventHandler(this.miCancel_Click);
            // 
            // miOperator
            // 
            this.miOperator.MenuItems.Add(this.miAdd);
            this.miOperator.MenuItems.Add(this.miBuddyInfo);
            this.miOperator.MenuItems.Add(this.miSearch);
            this.miOperator.MenuItems.Add(this.miLine);
            this.miOperator.MenuItems.Add(this.miModifyCondition);
            // 
            // miAdd
            // 
            this.miAdd.Enabled = false;
            this.miAdd.Click += new System.EventHandler(this.miAdd_Click);
            // 
            // cmiAdd
            // 
            this.cmiAdd.Enabled = false;
            this.cmiAdd.Click += new System.EventHandler(this.miAdd_Click);
            // 
            // miBuddyInfo
            // 
            this.miBuddyInfo.Enabled = false;
            this.miBuddyInfo.Click += new System.EventHandler(this.miBuddyInfo_Click);
            // 
            // cmiBuddyInfo
            // 
            this.cmiBuddyInfo.Enabled = false;
            this.cmiBuddyInfo.Click += new System.EventHandler(this.miBuddyInfo_Click);
            // 
            // miSearch
            // 
            this.miSearch.Click += new System.EventHandler(this.miSearch_Click);
            // 
            // miLine
            // 
            this.miLine.Text = "-";
            // 
            // miModifyCondition
            // 
            this.miModifyCondition.Click += new System.EventHandler(this.miModifyCondition_Click);
            // 
            // SearchResultFrm
            // 
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mmResult;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.SearchResultFrm_Closing);
            this.ControlBox = false;
        }
        #endregion


        #region 事件
        #region SearchResultFrm_Closing
        /// <summary>
        /// 窗体关闭
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">CancelEventArgs</param>
        private void SearchResultFrm_Closing(object sender, CancelEventArgs e)
        {
            if (Refactoring.MainFormControlManager.IsConnecting)
            {
            }
        }
        #endregion

        #region UpdateUI

        /// <summary>
        /// 更新搜索结果界面
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">EventArgs</param>
        private void UpdateUI(object sender, EventArgs e)
        {
            // Puts back the results title that BuddyMatching replaced with the searching text, and
            // enables Search again. This happens even when the result is empty.
            this.Text = StringTable.ConditionSearch.ConditionSearchResult;
            this.miSearch.Enabled = true;
            this.lvResult.Items.Clear();

            if (this._objUserInfoList == null || this._objUserInfoList.Length < 1)
            {
                return;
            }

            ListViewItem item = null;

            int age = -1;
            string gender = "";
            string nickname = "";
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            System.Collections.Hashtable hash = new System.Collections.Hashtable();
            // Each user becomes a five-column row: name, age, gender, province and URI.
            for (int i = 0; i < this._objUserInfoList.Length; i++)
            {
                switch (this._objUserInfoList[i].contact._genderType)
                {
                    case GenderType.Boy:
                        gender = StringTable.Contact.Boy;
                        break;
                    case GenderType.Girl:
                        gender = StringTable.Contact.Girl;
                        break;
                    default:
                        gender = StringTable.Contact.Unknown;
                        break;
                }
                try
                {
                    // An age that is missing or not numeric becomes -1. An age of 0 or less is
                    // shown as the fixed unknown text instead of a number.
                    age = int.Parse(_objUserInfoList[i].age);
                }
                catch
                {
                    age = -1;
                }

                // A null or blank nickname is replaced by the contact's _Sid.
                nickname = this._objUserInfoList[i].contact._nickName == null || this._objUserInfoList[i].contact._nickName.Trim().Length <= 0 ? this._objUserInfoList[i].contact._Sid : this._objUserInfoList[i].contact._nickName;
                item = new ListViewItem(new string[5]{
                                                         nickname,
                                                         age>0?age.ToString():"未知",
                                                         gender,
                                                         this._objUserInfoList[i].Province,
                                                         this._objUserInfoList[i].contact._Uri
                                                         });
                // The sort key is the display name followed by the URI. For example, names "b" and
                // "a" give keys "b" + uri and "a" + uri, and the "a" row is listed first.
                list.Add(nickname + this._objUserInfoList[i].contact._Uri);
                hash[nickname + this._objUserInfoList[i].contact._Uri] = item;
            }
            // ArrayList.Sort uses the default comparer. Each key then fetches its row from the
            // hash.
            list.Sort();
            for (int i = 0; i < list.Count; i++)
            {
                this.lvResult.Items.Add(hash[list[i].ToString()] as ListViewItem);
            }
        }
        #endregion

        #region miBuddyInfo_Click
        /// <summary>
        /// Opens a modal details dialog for the selected row. The dialog is created from the
        /// matching UserInfo when one is found, and from just the URI string otherwise.
        /// </summary>
        private void miBuddyInfo_Click(object sender, EventArgs e)
        {
            if (this.lvResult.SelectedIndices.Count < 1)
            {
                return;
            }

            string uri = this.lvResult.Items[this.lvResult.SelectedIndices[0]].SubItems[4].Text;
            UserInfo uriKey = null;
            for (int i = 0; this._objUserInfoList != null && i < this._objUserInfoList.Length; i++)
            {
                // The same case-insensitive, trimmed match as AsyncUpdateContactDetailsInfo, but
                // here it stops at the first hit.
                if (this._objUserInfoList[i].contact._Uri.Trim().ToUpper() == uri.Trim().ToUpper())
                {
                    uriKey = this._objUserInfoList[i];
                    break;
                }
            }

            if (uriKey != null)
            {
                this._viewBuddyInfoFrm = new ViewBuddyInfoFrm(uriKey);
            }
            else
            {
                this._viewBuddyInfoFrm = new ViewBuddyInfoFrm(uri);
            }
            ShowFormManager.AddShowedForm(this._viewBuddyInfoFrm);
            // ShowDialog blocks here. During that time, worker callbacks reach the dialog through
            // _viewBuddyInfoFrm. The field is cleared after disposal so that later callbacks fall
            // back to this form.
            this._viewBuddyInfoFrm.ShowDialog();
            ShowFormManager.CloseShowedForm(this._viewBuddyInfoFrm);
            this._viewBuddyInfoFrm.Dispose();
            this._viewBuddyInfoFrm = null;
        }
        #endregion

        #region miAdd_Click
        private void miAdd_Click(object sender, EventArgs e)
        {
            if (this.lvResult.SelectedIndices.Count < 1)
            {
                return;
            }
            string key = this.lvResult.Items[this.lvResult.SelectedIndices[0]].SubItems[4].Text;
            string sip_tel = "";
            Util.AddBuddyType type = AddBuddyType.Sip;
            // The first three characters of the upper-cased URI choose the kind. A URI with any
            // other prefix keeps the default Sip type and an empty number.
            switch (key.Trim().ToUpper().Substring(0, 3))
            {
                case "TEL":
                    // Takes exactly 11 characters after the four-character "tel:" prefix.
                    sip_tel = key.Trim().Substring(4, 11);
                    type = AddBuddyType.Tel;
                    break;
                case "SIP":
                    // The account is the text between "sip:" and "@". For example,
                    // "sip:12345@host" has the "@" at index 9, so Substring(4, 5) gives "12345".
                    // Without an "@", the rest of the URI is taken. The index is found on the
                    // untrimmed key.
                    int idx = key.IndexOf("@");
                    sip_tel = key.Trim().Substring(4, idx > 0 ? idx - 4 : key.Length - 4);
                    type = AddBuddyType.Sip;
                    break;
            }
            AddContactBuddyFrm frm =
                new AddContactBuddyFrm(
                type, sip_tel);
            ShowFormManager.AddShowedForm(frm);
            frm.ShowDialog();
            ShowFormManager.CloseShowedForm(frm);
            frm.Dispose();
            frm = null;
        }
        #endregion

        #region miCancel_Click
        private void miCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
        #endregion

        #region miSearch_Click
        private void miSearch_Click(object sender, EventArgs e)
        {
            this.BuddyMatching();
        }
        #endregion

        #region miModifyCondition_Click
        private void miModifyCondition_Click(object sender, EventArgs e)
        {
            // Ignore tells the caller that the user wants to change the criteria, which is
            // different from Cancel.
            this.DialogResult = DialogResult.Ignore;
        }
        #endregion

        #region lvResult_SelectedIndexChanged
        private void lvResult_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The Add and Browse items in both menus are enabled only while a row is selected.
            if (this.lvResult.SelectedIndices.Count > 0)
            {
                this.miAdd.Enabled = true;
                this.cmiAdd.Enabled = true;
                this.miBuddyInfo.Enabled = true;
                this.cmiBuddyInfo.Enabled = true;
            }
            else
            {
                this.miAdd.Enabled = false;
                this.miBuddyInfo.Enabled = false;

                this.cmiAdd.Enabled = false;
                this.cmiBuddyInfo.Enabled = false;
            }
        }
        #endregion
        #endregion

        #region 公共方法

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
            // After reconnecting, the base state is restored and the menu items are reactivated.
            ReActivateMenuItem();
        }

        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();
        }

        #endregion
    }
}
