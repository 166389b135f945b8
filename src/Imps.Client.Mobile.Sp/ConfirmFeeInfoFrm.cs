/*
 * Shows the terms and fee notes for one of two services, chosen by the constructor flag. The flag
 * also picks the title, the service code requested on load and the service opened on agreement.
 * The text arrives in two parts through MyServiceAgreeMsg and AsyncUpdateServiceFeeStatement, and
 * each update rebuilds the text box from both stored parts. Agree opens the chosen service on the
 * work thread and closes with OK; cancel closes with Cancel.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Sp.Refactoring;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 开通好友搜索（或同步通讯录）前的服务条款与资费说明；“同意”即开通服务
    /// </summary>
    public class ConfirmFeeInfoFrm : frmScollingFormBase
    {
        #region 成员

        private TextBox txtInfo;
        private MainMenu mmConfirm;
        private MenuItem miAgree;
        private MenuItem miCancel;

        /// <summary>
        /// true：同步通讯录服务；false：好友搜索服务
        /// </summary>
        private bool _isAddressBook;
        /// <summary>
        /// Both parts start empty, and the setters keep them non-null, so RefreshText can join them
        /// without null checks.
        /// </summary>
        private string _serviceAgreeMsg = string.Empty;
        private string _serviceFeeMsg = string.Empty;

        #endregion

        #region 构造

        public ConfirmFeeInfoFrm()
            : this(false)
        {
        }

        public ConfirmFeeInfoFrm(bool isAddressBook)
        {
            this._isAddressBook = isAddressBook;
            this.InitializeComponent();
            base.AddLastControl(this.txtInfo);
            this.miAgree.Text = "同意";
            this.miCancel.Text = StringTable.StringTable.DialogButton.Cancel;
            this.Text = StringTable.StringTable.Windows_Form_Title + (isAddressBook ? "同步通讯录" : "好友搜索");
            base.NormalTitle = this.Text;
            this.txtInfo.Font = StringTable.StringTable.CommonClass.systemFont;
            // Stays until the first part arrives, since nothing calls RefreshText before then.
            this.txtInfo.Text = "读取中...";
        }

        #endregion

        #region 键值

        /// <summary>
        /// The static and instance forms return the same key, so lookups by type and by instance
        /// agree.
        /// </summary>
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
            return "ConfirmFeeInfoFrm";
        }

        #endregion

        #region 界面

        private void InitializeComponent()
        {
            this.txtInfo = new TextBox();
            this.mmConfirm = new MainMenu();
            this.miAgree = new MenuItem();
            this.miCancel = new MenuItem();

            this.txtInfo.Location = new System.Drawing.Point(2, 2);
            this.txtInfo.Size = new System.Drawing.Size(172, 170);
            this.txtInfo.Multiline = true;
            this.txtInfo.ReadOnly = true;
            this.txtInfo.ScrollBars = ScrollBars.Vertical;

            this.mmConfirm.MenuItems.Add(this.miAgree);
            this.mmConfirm.MenuItems.Add(this.miCancel);
            this.miAgree.Click += new EventHandler(this.miAgree_Click);
            this.miCancel.Click += new EventHandler(this.miCancel_Click);

            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mmConfirm;
            this.Load += new EventHandler(this.ConfirmFeeInfoFrm_Load);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Keeps a 2-pixel margin on both sides; a 240-wide client area gives a 236-wide box.
            this.txtInfo.Width = this.ClientSize.Width - 4;
        }

        private void RefreshText()
        {
            // With terms "A" and fees "F" the box shows "A", a blank line and then "F"; if only
            // one part is non-empty, it shows that part alone.
            string text = this._serviceAgreeMsg;
            if (this._serviceFeeMsg.Length > 0)
            {
                text = text.Length > 0 ? text + "\r\n\r\n" + this._serviceFeeMsg : this._serviceFeeMsg;
            }
            this.txtInfo.Text = text;
        }

        #endregion

        #region 读取

        /// <summary>
        /// 打开时读取服务条款（读到后 HttpGeneralInfoHandler 再读资费）
        /// </summary>
        private void ConfirmFeeInfoFrm_Load(object sender, EventArgs e)
        {
            Common.GetHttpManagerInstance().GeneralGetInfo(GeneralGetInfoType.GetSvcClause,
                this._isAddressBook ? svc_code_value.AddressBook : svc_code_value.BuddyMatching,
                Size_value_type.Default);
        }

        /// <summary>
        /// 服务条款
        /// </summary>
        public string MyServiceAgreeMsg
        {
            set
            {
                this._serviceAgreeMsg = value == null ? string.Empty : value;
                this.RefreshText();
            }
        }

        /// <summary>
        /// 资费说明；读取失败时显示提示
        /// </summary>
        public void AsyncUpdateServiceFeeStatement(string text, bool isSuccess)
        {
            // Whitespace-only text counts as a failure, so the fallback notice is shown instead of
            // an empty block.
            if (isSuccess && text != null && text.Trim().Length > 0)
            {
                this._serviceFeeMsg = text;
            }
            else
            {
                this._serviceFeeMsg = "暂时无法获取资费说明。";
            }
            this.RefreshText();
        }

        #endregion

        #region 按键

        private void miAgree_Click(object sender, EventArgs e)
        {
            this._IsConfirmOperator = true;
            // Only the service named by the constructor flag is opened; the form returns OK either
            // way.
            if (this._isAddressBook)
            {
                WorkThread.GetFunctionWorkInstance().WorkThreadOpenAddressBookService();
            }
            else
            {
                WorkThread.GetFunctionWorkInstance().WorkThreadOpenSearchService();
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
            // Only Agree is disabled while reconnecting because it starts a server request; Cancel
            // stays usable.
            base.AddDisableMenuitems(this.miAgree);
        }

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
            base.ReActivateMenuItem();
        }

        #endregion
    }
}
