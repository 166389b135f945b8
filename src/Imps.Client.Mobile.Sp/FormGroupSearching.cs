/*
 * Presents a group search dialog with two exclusive modes: search by a major/minor category plus a
 * name keyword, or exact search by a numeric group number. The two checkboxes drive the mode;
 * checking one unchecks the other, and each checkbox handler enables its own inputs or disables
 * and clears them, recomputing whether the search menu item is usable. The category combo boxes
 * are filled from GroupCategoryUtility.GroupCategoryInfo, whose entries map each major category
 * key to an ArrayList of minor categories. Search starts the request through the group manager,
 * then opens FormGroupSearchResult modally and either passes a Cancel result upward or resets both
 * modes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp
{
    public class FormGroupSearching : frmScollingFormBase
    {
        #region "variables"

        /// <summary>
        /// Windows Mobile edit-control message and input-mode values, sent by
        /// txtSearchByIDKey_GotFocus so the group-number box starts in numeric entry.
        /// </summary>
        public const uint EM_SETINPUTMODE = 0x00DE;
        public const uint EIM_SPELL = 0x0000;
        public const uint EIM_AMBIG = 0x0001;
        public const uint EIM_NUMBERS = 0x0002;

        private MenuItem miSearch;
        private MenuItem miReturn;
        private System.Windows.Forms.CheckBox chkSearchByType;
        private System.Windows.Forms.Label lblMajorType;
        private System.Windows.Forms.ComboBox cboMajorType;
        private System.Windows.Forms.ComboBox cboMinorType;
        private System.Windows.Forms.Label lblMinorType;
        private System.Windows.Forms.TextBox txtSearchByTypeKey;
        private System.Windows.Forms.Label lblSearchByTypeKey;
        private System.Windows.Forms.CheckBox ckbSearchByID;
        private System.Windows.Forms.TextBox txtSearchByIDKey;
        private System.Windows.Forms.Label lblSearchByIDKey;
        private MainMenu mmGroupSearching;
        #endregion

        public static IntPtr GetFocus()
        { return Imps.Client.Mobile.Api.Win32Api.GetFocus(); }

        public static int SendMessage(IntPtr hWnd, uint Message, uint wParam, uint lParam)
        { return Imps.Client.Mobile.Api.Win32Api.SendMessage(hWnd, (int)Message, (int)wParam, (int)lParam); }

		/// <summary>
		/// Sets the 240-pixel design width, builds the controls and registers each input with the
		/// scrolling base, then resets both modes and fills the major-category list.
		/// </summary>
		public FormGroupSearching()
		{
            // Matches the 240 width the designer layout and OnResize scaling assume.
            _fltBasicUIWidth = 240;

            //
            // Required for Windows Form Designer support
            //
            this.NormalTitle = "群组搜索";
            InitializeComponent();
            InitFont();
            InitCaption();

            this.AddControl(this.chkSearchByType);
            this.AddControl(this.lblMajorType);
            this.AddControl(this.cboMajorType);
            this.AddControl(this.lblMinorType);
            this.AddControl(this.cboMinorType);
            this.AddControl(this.lblSearchByTypeKey);
            this.AddControl(this.txtSearchByTypeKey);
            this.AddControl(this.ckbSearchByID);
            this.AddControl(this.lblSearchByIDKey);
            this.AddControl(this.txtSearchByIDKey);

            // InitState already calls InitMajorType; the second call clears and rebuilds the list,
            // so the result is the same single set of items.
            InitState();
            InitMajorType();
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

        private void InitializeComponent()
        {
            this.mmGroupSearching = new System.Windows.Forms.MainMenu();
            this.miSearch = new System.Windows.Forms.MenuItem();
            this.miReturn = new System.Windows.Forms.MenuItem();
            this.chkSearchByType = new System.Windows.Forms.CheckBox();
            this.lblMajorType = new System.Windows.Forms.Label();
            this.cboMajorType = new System.Windows.Forms.ComboBox();
            this.cboMinorType = new System.Windows.Forms.ComboBox();
            this.lblMinorType = new System.Windows.Forms.Label();
            this.txtSearchByTypeKey = new System.Windows.Forms.TextBox();
            this.lblSearchByTypeKey = new System.Windows.Forms.Label();
            this.ckbSearchByID = new System.Windows.Forms.CheckBox();
            this.txtSearchByIDKey = new System.Windows.Forms.TextBox();
            this.lblSearchByIDKey = new System.Windows.Forms.Label();
            // 
            // mmGroupSearching
            // 
            this.mmGroupSearching.MenuItems.Add(this.miSearch);
            this.mmGroupSearching.MenuItems.Add(this.miReturn);
            // 
            // miSearch
            // 
            this.miSearch.Text = "搜索";
            this.miSearch.Click += new System.EventHandler(this.miSearch_Click);
            // 
            // miReturn
            // 
            this.miReturn.Text = "返回";
            this.miReturn.Click += new System.EventHandler(this.miReturn_Click);
            // 
            // chkSearchByType
            // 
            this.chkSearchByType.Location = new System.Drawing.Point(4, 4);
            this.chkSearchByType.Size = new System.Drawing.Size(70, 20);
            this.chkSearchByType.Text = "分类搜索:";
            this.chkSearchByType.CheckStateChanged += new System.EventHandler(chkSearchByType_CheckStateChanged);
            // 
            // lblMajorType
            // 
            this.lblMajorType.Location = new System.Drawing.Point(27, 33);
            this.lblMajorType.Size = new System.Drawing.Size(70, 20);
            this.lblMajorType.Text = "一级分类:";
            // 
            // cboMajorType
            // 
            this.cboMajorType.Location = new System.Drawing.Point(104, 30);
            this.cboMajorType.Size = new System.Drawing.Size(122, 22);
            this.cboMajorType.SelectedIndexChanged += new System.EventHandler(this.cboMajorType_SelectedIndexChanged);
            // 
            // cboMinorType
            // 
            this.cboMinorType.Location = new System.Drawing.Point(104, 58);
            this.cboMinorType.Size = new System.Drawing.Size(122, 22);
            // 
            // lblMinorType
            // 
            this.lblMinorType.Location = new System.Drawing.Point(27, 61);
            this.lblMinorType.Size = new System.Drawing.Size(70, 20);
            this.lblMinorType.Text = "二级分类:";
            // 
            // txtSearchByTypeKey
            // 
            this.txtSearchByTypeKey.Location = new System.Drawing.Point(104, 86);
            this.txtSearchByTypeKey.Size = new System.Drawing.Size(122, 21);
            // 
            // lblSearchByTypeKey
            // 
            this.lblSearchByTypeKey.Location = new System.Drawing.Point(50, 88);
            this.lblSearchByTypeKey.Size = new System.Drawing.Size(40, 20);
            this.lblSearchByTypeKey.Text = "名称:";
            // 
            // ckbSearchByID
            // 
            this.ckbSearchByID.Location = new System.Drawing.Point(4, 126);
            this.ckbSearchByID.Size = new System.Drawing.Size(70, 20);
            this.ckbSearchByID.Text = "精确搜索:";
            this.ckbSearchByID.CheckStateChanged += new System.EventHandler(ckbSearchByID_CheckStateChanged);
            // 
            // txtSearchByIDKey
            // 
            this.txtSearchByIDKey.Location = new System.Drawing.Point(104, 152);
            this.txtSearchByIDKey.Size = new System.Drawing.Size(122, 21);
            this.txtSearchByIDKey.MaxLength = 16;
            this.txtSearchByIDKey.GotFocus += new System.EventHandler(txtSearchByIDKey_GotFocus);
            this.txtSearchByIDKey.TextChanged += new System.EventHandler(this.txtSearchByIDKey_TextChanged);
            // 
            // lblSearchByIDKey
            // 
            this.lblSearchByIDKey.Location = new System.Drawing.Point(41, 154);
            this.lblSearchByIDKey.Size = new System.Drawing.Size(49, 20);
            this.lblSearchByIDKey.Text = "群组号:";
            // 
            // GroupSearching
            // 
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Menu = this.mmGroupSearching;
            this.Text = "搜索群组";
            this.Load += new System.EventHandler(this.GroupSearching_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.GroupSearching_Closing);

        }

        /// <summary>
        /// The connection check has no body, so closing is never cancelled here.
        /// </summary>
        private void GroupSearching_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (MainFormControlManager.IsConnecting)
            {
            }
        }

        private void GroupSearching_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Leaving with OK tells the caller the dialog closed normally, unlike the Cancel passed up
        /// from the result form in miSearch_Click.
        /// </summary>
        private void miReturn_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Validates the active mode, sends the search request, then shows the result form; with
        /// neither mode checked it does nothing.
        /// </summary>
        private void miSearch_Click(object sender, System.EventArgs e)
        {
            String categoryID = String.Empty;
            if (ckbSearchByID.Checked)
            {
                // An empty number and one shorter than 5 characters each show a message and stop
                // before any request is sent; the upper bound of 9 digits is enforced while
                // typing.
                if (txtSearchByIDKey.Text.Trim().Length == 0)
                {
                    MessageBox.Show("您未输入群组号码", StringTable.StringTable.MessageBox.InfoCaption);
                    return;
                }
                if (txtSearchByIDKey.Text.Trim().Length < 5)
                {
                    MessageBox.Show("输入的群组号不正确,请重新输入", StringTable.StringTable.MessageBox.InfoCaption);
                    return;
                }
                Common.GetPGGroupManager().SVC_PGSearchGroup(txtSearchByIDKey.Text.Trim());
            }
            else if (chkSearchByType.Checked)
            {
                // A minor selection other than the "0" placeholder wins; otherwise the major ID is
                // sent, which is itself "0" when the major list shows its placeholder.
                if ((cboMinorType.SelectedItem as ComboBoxItem).ID != "0")
                    categoryID = (cboMinorType.SelectedItem as ComboBoxItem).ID;
                else
                    categoryID = (cboMajorType.SelectedItem as ComboBoxItem).ID;

                Common.GetPGGroupManager().SVC_PGSearchGroup(categoryID, String.Empty, this.txtSearchByTypeKey.Text.Trim(), true, 0);
            }
            else
            {
                return;
            }
            //跳转到搜索结果窗口
            FormGroupSearchResult formSearchResult = new FormGroupSearchResult();

            //分类搜索关键字为ID，或名称
            if (chkSearchByType.Checked)
            {
                formSearchResult._sSearchCagetoryID = categoryID;
                formSearchResult._sSearchTypeKeyWord = txtSearchByTypeKey.Text.Trim();
            }
            // The result form is registered with ShowFormManager for the duration of the modal
            // call and removed afterwards, and the previous form is then brought to the front.
            ShowFormManager.AddShowedForm(formSearchResult);
            DialogResult dr = formSearchResult.ShowDialog();
            ShowFormManager.CloseShowedForm(formSearchResult);
            ShowFormManager.BringLastFormFront();
            if (dr == DialogResult.Cancel)
            {
                // Cancel from the result form closes this dialog too, with Cancel as its result.
                DialogResult = DialogResult.Cancel;
            }
            else
            {
                // Unchecking both boxes runs their CheckStateChanged handlers, which clear the
                // inputs and disable the search menu item.
                chkSearchByType.Checked = false;
                ckbSearchByID.Checked = false;
            }
        }

        /// <summary>
        /// Runs each time the group-number box gains focus, so the numeric input mode is re-applied
        /// on every visit.
        /// </summary>
        private void txtSearchByIDKey_GotFocus(object sender, System.EventArgs e)
        {
            IntPtr hWnd = GetFocus();
            SendMessage(hWnd, EM_SETINPUTMODE, EIM_SPELL, EIM_NUMBERS);
        }

        /// <summary>
        /// Checks only the newest character, so each keystroke is validated as it arrives; clearing
        /// the text raises this event again with length 0, which returns at once.
        /// </summary>
        private void txtSearchByIDKey_TextChanged(object sender, System.EventArgs e)
        {
            if (txtSearchByIDKey.Text.Length == 0)
                return;

            // Example: typing "12a" gives lastchar 'a', which is outside '0'..'9', so the box is
            // cleared.
            char lastchar = txtSearchByIDKey.Text[txtSearchByIDKey.Text.Length - 1];
            if (lastchar < '0' || lastchar > '9')
            {
                MessageBox.Show("输入的群组号中有0-9之外的字符", StringTable.StringTable.MessageBox.InfoCaption);
                txtSearchByIDKey.Text = string.Empty;
                // Moving focus to the form and back raises GotFocus again, restoring the numeric
                // input mode.
                this.Focus();
                txtSearchByIDKey.Focus();
            }
            else if (txtSearchByIDKey.Text.Length > 9)
            {
                MessageBox.Show("您输入的群组号不正确", StringTable.StringTable.MessageBox.InfoCaption);
                txtSearchByIDKey.Text = String.Empty;
            }
        }

        private void InitFont()
        {
            this.Font = StringTable.StringTable.CommonClass.systemFont;
            this.chkSearchByType.Font = StringTable.StringTable.CommonClass.systemFont;
            this.lblMajorType.Font = StringTable.StringTable.CommonClass.systemFont;
            this.cboMajorType.Font = StringTable.StringTable.CommonClass.systemFont;
            this.cboMinorType.Font = StringTable.StringTable.CommonClass.systemFont;
            this.lblMinorType.Font = StringTable.StringTable.CommonClass.systemFont;
            this.lblSearchByTypeKey.Font = StringTable.StringTable.CommonClass.systemFont;
            this.txtSearchByTypeKey.Font = StringTable.StringTable.CommonClass.systemFont;
            this.ckbSearchByID.Font = StringTable.StringTable.CommonClass.systemFont;
            this.txtSearchByIDKey.Font = StringTable.StringTable.CommonClass.systemFont;
            this.lblSearchByIDKey.Font = StringTable.StringTable.CommonClass.systemFont;
        }

        private void InitCaption()
        {
        }

        /// <summary>
        /// Rebuilds the major list with a "0" placeholder first; setting SelectedIndex fires
        /// cboMajorType_SelectedIndexChanged, which fills the minor list to match.
        /// </summary>
        private void InitMajorType()
        {
            this.cboMajorType.Items.Clear();
            this.cboMajorType.Items.Add(new ComboBoxItem("0", "不限"));
            this.cboMajorType.SelectedIndex = 0;

            // Without category data the list keeps only the placeholder.
            if (null == GroupCategoryUtility.GroupCategoryInfo)
            {
                return;
            }
            System.Collections.IDictionaryEnumerator enumerator;
            enumerator = GroupCategoryUtility.GroupCategoryInfo.Categorys.GetEnumerator();

            GroupCategory.Category cgy;
            string otherId = string.Empty;
            string otherName = string.Empty;
            // Dictionary keys are the major categories; the one whose name equals the literal
            // below is held back and appended last, after all others.
            while (enumerator.MoveNext())
            {
                cgy = (GroupCategory.Category)enumerator.Key;
                if (cgy.Name == "其他")
                {
                    otherId = cgy.Id;
                    otherName = cgy.Name;
                }
                else
                {
                    this.cboMajorType.Items.Add(new ComboBoxItem(cgy.Id, cgy.Name));
                }
            }
            // Appended only when that category was found, i.e. both captured fields are non-empty.
            if (otherId != "" && otherName != "")
            {
                this.cboMajorType.Items.Add(new ComboBoxItem(otherId, otherName));
            }
        }

        /// <summary>
        /// Unchecking both boxes and then calling both Disable methods leaves every input disabled
        /// and the search menu item off, whatever the initial checkbox events did.
        /// </summary>
        private void InitState()
        {
            InitMajorType();
            this.ckbSearchByID.Checked = false;
            this.chkSearchByType.Checked = false;
            DisableCheckByID();
            DisableCheckByType();
        }

        private void EnableCheckByType()
        {
            this.cboMajorType.Enabled = true;
            this.cboMinorType.Enabled = true;
            this.txtSearchByTypeKey.Enabled = true;
            this.miSearch.Enabled = true;
        }

        /// <summary>
        /// Clears the keyword and returns the major list to the placeholder, which also resets the
        /// minor list through its selection event.
        /// </summary>
        private void DisableCheckByType()
        {
            this.cboMajorType.Enabled = false;
            this.cboMinorType.Enabled = false;
            this.txtSearchByTypeKey.Enabled = false;
            this.txtSearchByTypeKey.Text = "";
            if (this.cboMajorType.Items.Count > 0)
            {
                this.cboMajorType.SelectedIndex = 0;
            }

            // Recomputed from both checkboxes rather than set false, because this runs while the
            // other mode may be the one being checked.
            this.miSearch.Enabled = ckbSearchByID.Checked || chkSearchByType.Checked;
        }

        private void EnableCheckByID()
        {
            this.txtSearchByIDKey.Enabled = true;
            this.miSearch.Enabled = true;
        }

        private void DisableCheckByID()
        {
            this.txtSearchByIDKey.Enabled = false;
            this.txtSearchByIDKey.Text = "";
            this.miSearch.Enabled = ckbSearchByID.Checked || chkSearchByType.Checked;
        }

        /// <summary>
        /// Unchecking the other box first runs its Disable method; since this box is already
        /// checked, that leaves the search item enabled.
        /// </summary>
        private void chkSearchByType_CheckStateChanged(object sender, System.EventArgs e)
        {
            if (chkSearchByType.Checked)
            {
                this.ckbSearchByID.Checked = false;
                EnableCheckByType();
            }
            else
            {
                DisableCheckByType();
            }
        }

        private void ckbSearchByID_CheckStateChanged(object sender, System.EventArgs e)
        {
            if (ckbSearchByID.Checked)
            {
                this.chkSearchByType.Checked = false;
                EnableCheckByID();
            }
            else
            {
                DisableCheckByID();
            }
        }

        /// <summary>
        /// Always starts the minor list with its own "0" placeholder; minor categories are only
        /// loaded for a real major selection (index above 0).
        /// </summary>
        private void cboMajorType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.cboMinorType.Items.Clear();
            this.cboMinorType.Items.Add(new ComboBoxItem("0", "不限"));
            if (this.cboMajorType.SelectedIndex > 0)
            {
                UpdateMinorType();
            }
            // The placeholder was just added, so the count is at least 1 and the first entry is
            // selected.
            if (this.cboMinorType.Items.Count > 0)
            {
                this.cboMinorType.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Finds the dictionary entry whose major key ID equals the selected major ID and adds each
        /// minor category from its ArrayList value; no match adds nothing.
        /// </summary>
        private void UpdateMinorType()
        {
            System.Collections.IDictionaryEnumerator enumerator;
            enumerator = GroupCategoryUtility.GroupCategoryInfo.Categorys.GetEnumerator();
            System.Collections.ArrayList categorys = null;
            GroupCategory.Category cgy;

            while (enumerator.MoveNext())
            {
                cgy = (GroupCategory.Category)enumerator.Key;
                if (cgy.Id == (this.cboMajorType.SelectedItem as ComboBoxItem).ID)
                {
                    categorys = enumerator.Value as System.Collections.ArrayList;
                    break;
                }
            }
            if (categorys != null)
            {
                int num = categorys.Count;
                for (int i = 0; i < num; i++)
                {
                    cgy = (GroupCategory.Category)categorys[i];
                    this.cboMinorType.Items.Add(new ComboBoxItem(cgy.Id, cgy.Name));
                }
            }
        }

        /// <summary>
        /// Scales each control's bounds from the 240 x 268 design layout to the current size with
        /// integer division.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            int newheight = this.Height;
            int dlType = this.Width * 50 / 240;
            // Above 480 pixels wide the height basis grows by 160 and the name label's X factor
            // drops from 50 to 45. Example: width 640 gives dlType 640*45/240 = 120 and a checkbox
            // X of 640*4/240 = 10.
            if (this.Width > 480)
            {
                newheight = this.Height + 160;
                dlType = this.Width * 45 / 240;
            }
            this.chkSearchByType.Bounds = new Rectangle(this.Width * 4 / 240, newheight * 4 / 268, this.Width * 80 / 240, newheight * 20 / 268);
            this.lblMajorType.Bounds = new Rectangle(this.Width * 27 / 240, newheight * 33 / 268, this.Width * 70 / 240, newheight * 20 / 268);
            this.cboMajorType.Bounds = new Rectangle(this.Width * 104 / 240, newheight * 30 / 268, this.Width * 122 / 240, newheight * 22 / 268);
            this.cboMinorType.Bounds = new Rectangle(this.Width * 104 / 240, newheight * 58 / 268, this.Width * 122 / 240, newheight * 22 / 268);
            this.lblMinorType.Bounds = new Rectangle(this.Width * 27 / 240, newheight * 61 / 268, this.Width * 70 / 240, newheight * 20 / 268);
            this.txtSearchByTypeKey.Bounds = new Rectangle(this.Width * 104 / 240, newheight * 86 / 268, this.Width * 122 / 240, newheight * 21 / 268);
            this.lblSearchByTypeKey.Bounds = new Rectangle(dlType, newheight * 88 / 268, this.Width * 40 / 240, newheight * 20 / 268);
            this.ckbSearchByID.Bounds = new Rectangle(this.Width * 4 / 240, newheight * 126 / 268, this.Width * 80 / 240, newheight * 20 / 268);
            this.txtSearchByIDKey.Bounds = new Rectangle(this.Width * 104 / 240, newheight * 152 / 268, this.Width * 122 / 240, newheight * 21 / 268);
            this.lblSearchByIDKey.Bounds = new Rectangle(this.Width * 36 / 240, newheight * 154 / 268, this.Width * 49 / 240, newheight * 20 / 268);

        }

        #region Method for form show in form list
        /// <summary>
        /// ToString and the static GetKeyToString return the same fixed key, so an instance and the
        /// type resolve to one form-list entry.
        /// </summary>
        public override String ToString()
        {
            return FormKey();
        }

        public static String GetKeyToString()
        {
            return FormKey();
        }

        private static String FormKey()
        {
            return "GroupSearchingFrm";
        }
        #endregion


		#region Reconnect methods
		/// <summary>
		/// While reconnecting, the search menu item is placed on the base class's disabled list and
		/// both mode checkboxes are locked, so no new search can be started.
		/// </summary>
		public override void SetReConnecttingControls()
		{
			base.SetReConnecttingControls();
			MenuItem[] menuitems = new MenuItem[1];
			menuitems[0] = this.miSearch;
			this.AddDisableMenuitems(menuitems);
			this.chkSearchByType.Enabled = false;
			this.ckbSearchByID.Enabled = false;			
		}

		/// <summary>
		/// After reconnecting, the menu items are reactivated, but the search item is then set
		/// again from the checkbox state, so it stays off if no mode is checked.
		/// </summary>
		public override void SetReConnectSuccessControls()
		{
			base.SetReConnectSuccessControls();
			this.ReActivateMenuItem();
			this.chkSearchByType.Enabled = true;
			this.ckbSearchByID.Enabled = true;
			miSearch.Enabled = ckbSearchByID.Checked || chkSearchByType.Checked;			
		}
		#endregion
	}
}
