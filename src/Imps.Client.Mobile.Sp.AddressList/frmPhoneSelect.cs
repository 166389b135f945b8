/*
 * A dialog for picking one number from a label-to-number dictionary. RefreshPhones fills the combo
 * box from _phones: it trims each value, drops blanks, and, when IsSendSms is set, keeps only
 * numbers that ToolsUtility accepts as mobile. It also relabels and enables the OK item. The
 * caller sets IsSendSms (which refills the list), shows the dialog, and reads SelectedPhone after
 * DialogResult.OK.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp.AddressList
{
    /// <summary>
    /// 通讯录联系人有多个号码时选择一个（发短信时只列出手机号码）
    /// </summary>
    public class frmPhoneSelect : frmScollingFormBase
    {
        private Label lInfo;
        private ComboBox cmbPhones;
        private MainMenu mmPhoneSelect;
        private MenuItem miOK;
        private MenuItem miCancel;

        /// <summary>
        /// 号码种类 → 号码
        /// </summary>
        private HybridDictionary _phones;
        /// <summary>
        /// Because this starts false, the constructor's first fill lists every number. Setting
        /// IsSendSms afterwards runs RefreshPhones again.
        /// </summary>
        private bool _isSendSms = false;
        /// <summary>
        /// Stays empty unless OK is chosen while an item is selected.
        /// </summary>
        private string _selectedPhone = string.Empty;

        /// <summary>
        /// phones may be null; the list is then empty and OK is disabled. InitializeComponent runs
        /// first because RefreshPhones uses the combo box and the menu item.
        /// </summary>
        public frmPhoneSelect(HybridDictionary phones)
        {
            this._phones = phones;
            this.InitializeComponent();
            base.AddControl(this.lInfo);
            base.AddLastControl(this.cmbPhones);
            this.lInfo.Font = StringTable.StringTable.CommonClass.systemFont;
            this.cmbPhones.Font = StringTable.StringTable.CommonClass.systemFont;
            this.lInfo.Text = "请选择号码:";
            this.miCancel.Text = StringTable.StringTable.DialogButton.Cancel;
            this.Text = StringTable.StringTable.Windows_Form_Title + "选择号码";
            base.NormalTitle = this.Text;
            this.RefreshPhones();
        }

        #region 属性

        /// <summary>
        /// 是否用于发短信（只列出手机号码，左键为“发送”）
        /// </summary>
        public bool IsSendSms
        {
            set
            {
                this._isSendSms = value;
                this.RefreshPhones();
            }
        }

        /// <summary>
        /// 选中的号码
        /// </summary>
        public string SelectedPhone
        {
            get
            {
                return this._selectedPhone;
            }
        }

        #endregion

        private void InitializeComponent()
        {
            this.lInfo = new Label();
            this.cmbPhones = new ComboBox();
            this.mmPhoneSelect = new MainMenu();
            this.miOK = new MenuItem();
            this.miCancel = new MenuItem();

            this.lInfo.Location = new System.Drawing.Point(8, 8);
            this.lInfo.Size = new System.Drawing.Size(160, 16);
            this.cmbPhones.Location = new System.Drawing.Point(8, 28);
            this.cmbPhones.Size = new System.Drawing.Size(160, 20);
            this.cmbPhones.DropDownStyle = ComboBoxStyle.DropDownList;

            this.mmPhoneSelect.MenuItems.Add(this.miOK);
            this.mmPhoneSelect.MenuItems.Add(this.miCancel);
            this.miOK.Click += new EventHandler(this.miOK_Click);
            this.miCancel.Click += new EventHandler(this.miCancel_Click);

            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mmPhoneSelect;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Keeps the designed 160-of-176 proportion. For example, a width of 240 gives 240 *
            // 160 / 176 = 218 with integer division.
            this.cmbPhones.Width = this.Width * 160 / 176;
        }

        /// <summary>
        /// 列出“种类: 号码”
        /// </summary>
        private void RefreshPhones()
        {
            // The text is set on every refresh, so it follows the current IsSendSms value.
            this.miOK.Text = this._isSendSms ? StringTable.StringTable.CommonClass.MenuItem_Send_Text : StringTable.StringTable.DialogButton.OK;
            this.cmbPhones.Items.Clear();
            if (this._phones != null)
            {
                foreach (DictionaryEntry entry in this._phones)
                {
                    string label = entry.Key as string;
                    string number = entry.Value as string;
                    if (number == null || number.Trim().Length == 0)
                    {
                        continue;
                    }
                    number = number.Trim();
                    if (this._isSendSms && !ToolsUtility.IsValidMobileNumber(number))
                    {
                        continue;
                    }
                    // The item's ID is the bare trimmed number, and its display text is "label:
                    // number".
                    this.cmbPhones.Items.Add(new ComboBoxItem(number, label + ": " + number));
                }
            }
            if (this.cmbPhones.Items.Count > 0)
            {
                // The first entry is preselected, so OK works without the user moving the
                // selection.
                this.cmbPhones.SelectedIndex = 0;
            }
            // OK is disabled when no usable number remains.
            this.miOK.Enabled = this.cmbPhones.Items.Count > 0;
        }

        private void miOK_Click(object sender, EventArgs e)
        {
            ComboBoxItem item = this.cmbPhones.SelectedItem as ComboBoxItem;
            if (item == null)
            {
                return;
            }
            // Returns the number without its label.
            this._selectedPhone = item.ID;
            this._IsConfirmOperator = true;
            this.DialogResult = DialogResult.OK;
        }

        private void miCancel_Click(object sender, EventArgs e)
        {
            // Both menu paths set the base class's _IsConfirmOperator flag before closing.
            this._IsConfirmOperator = true;
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
