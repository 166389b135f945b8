/*
 * Displays the general fee notes. On load it asks the HTTP manager for them and shows a loading
 * text until AysncUpdateFeeInfo delivers the result, and Return closes the form with OK.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Utility;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 帮助 - 资费说明：打开时向服务器读取资费说明并显示
    /// </summary>
    public class HelpFeeInfoFrm : frmScollingFormBase
    {
        private TextBox txtFeeInfo;
        private MainMenu mmHelpFee;
        private MenuItem miReturn;

        public HelpFeeInfoFrm()
        {
            this.InitializeComponent();
            base.AddLastControl(this.txtFeeInfo);
            this.miReturn.Text = StringTable.StringTable.DialogButton.Return;
            this.Text = StringTable.StringTable.Windows_Form_Title + StringTable.StringTable.Help.MainFeeInfo;
            base.NormalTitle = this.Text;
            this.txtFeeInfo.Font = StringTable.StringTable.CommonClass.systemFont;
            this.txtFeeInfo.Text = "读取中...";
        }

        #region 键值

        /// <summary>
        /// The static and instance forms return the same key, so a key looked up by type matches
        /// ToString on an open instance.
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
            return "HelpFeeInfoFrm";
        }

        #endregion

        private void InitializeComponent()
        {
            this.txtFeeInfo = new TextBox();
            this.mmHelpFee = new MainMenu();
            this.miReturn = new MenuItem();

            this.txtFeeInfo.Location = new System.Drawing.Point(2, 2);
            this.txtFeeInfo.Size = new System.Drawing.Size(172, 170);
            this.txtFeeInfo.Multiline = true;
            this.txtFeeInfo.ReadOnly = true;
            this.txtFeeInfo.ScrollBars = ScrollBars.Vertical;

            this.mmHelpFee.MenuItems.Add(this.miReturn);
            this.miReturn.Click += new EventHandler(this.miReturn_Click);

            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mmHelpFee;
            this.Load += new EventHandler(this.HelpFeeInfoFrm_Load);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Mirrors the 2-pixel left margin on the right side, so a 240-wide client area gives a
            // 236-wide box.
            this.txtFeeInfo.Width = this.ClientSize.Width - 4;
        }

        private void HelpFeeInfoFrm_Load(object sender, EventArgs e)
        {
            // Only issues the request; the box keeps its loading text until the result is passed
            // to AysncUpdateFeeInfo.
            Common.GetHttpManagerInstance().GeneralGetInfo(GeneralGetInfoType.GetFeeInfo, svc_code_value.generalfeenote, Size_value_type.Default);
        }

        /// <summary>
        /// 资费说明（或读取失败的说明）到达
        /// </summary>
        public void AysncUpdateFeeInfo(string text)
        {
            // Null, empty or whitespace-only text is treated as a failed read and replaced by a
            // fixed notice.
            if (text == null || text.Trim().Length == 0)
            {
                this.txtFeeInfo.Text = "暂时无法获取资费说明。";
            }
            else
            {
                this.txtFeeInfo.Text = text;
            }
        }

        private void miReturn_Click(object sender, EventArgs e)
        {
            this._IsConfirmOperator = true;
            this.DialogResult = DialogResult.OK;
        }
    }
}
