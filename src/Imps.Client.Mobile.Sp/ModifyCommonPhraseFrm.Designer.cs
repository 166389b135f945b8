using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Sp.Refactoring;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 此处增加相关部分类属性
    /// </summary>
    /// 
    public class ModifyCommonPhraseFrm : frmScollingFormBase
    {
        #region control variable
        private TextBox txtPhrase;
        MainMenu mmModifyPhrase;
        MenuItem miOK;
        MenuItem miCancel;
        Label lInfo;
        #endregion control variable

        private string _commonPhrase;
        private System.Collections.ArrayList _phraseList;
          
        #region Initialization Definition
        public ModifyCommonPhraseFrm()
        {
            InitializeComponent();
            //在父类中添加不想滚动的控件
            AddControl(txtPhrase);
            this.AddLastControl(lInfo);
            lInfo.Text = StringTable.Owner.CommonPhrase;

            miOK.Text = StringTable.DialogButton.OK;
            miCancel.Text = StringTable.DialogButton.Cancel;
            Text = StringTable.Windows_Form_Title + StringTable.Owner.ModifyCommonPhrase;
            this.NormalTitle = StringTable.Windows_Form_Title + StringTable.Owner.ModifyCommonPhrase;
            _phraseList = new System.Collections.ArrayList();
            InitFont();
        }
        #endregion
        #region public
        public string CommonPhrase
        {
            get
            {
                return _commonPhrase;
            }
            set
            {
                _commonPhrase = value;
                if (value != null)
                    txtPhrase.Text = value;
            }
        }
        public System.Collections.ArrayList PhraseList
        {
            set
            {
                _phraseList = value;
            }
        }
        #endregion
        #region private methods
        private void InitFont()
        {
            lInfo.Font = StringTable.CommonClass.systemFont;
            txtPhrase.Font = StringTable.CommonClass.systemFont;
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        ///// <summary>
        ///// Required method for Designer support - do not modify
        ///// the contents of this method with the code editor.
        ///// </summary>
        private void InitializeComponent()
        {
            this.lInfo = new System.Windows.Forms.Label();
            this.txtPhrase = new System.Windows.Forms.TextBox();
            this.mmModifyPhrase = new System.Windows.Forms.MainMenu();
            this.miOK = new System.Windows.Forms.MenuItem();
            this.miCancel = new System.Windows.Forms.MenuItem();
            // 
            // Label
            //
            this.lInfo.Font = new System.Drawing.Font("Nina", 11, System.Drawing.FontStyle.Regular);
            this.lInfo.Location = new System.Drawing.Point(8, 0);
            this.lInfo.Size = new System.Drawing.Size(152, 22);
            // 
            // phrase
            //
            this.txtPhrase.Location = new System.Drawing.Point(8, 24);
            this.txtPhrase.Multiline = false;
            this.txtPhrase.Size = new System.Drawing.Size(160, 26);
            this.txtPhrase.Text = "";
            this.txtPhrase.MaxLength = 256;
            // 
            // mmModifyPhrase
            //
            this.mmModifyPhrase.MenuItems.Add(this.miOK);
            this.mmModifyPhrase.MenuItems.Add(this.miCancel);
            // 
            // miOK
            //
            this.miOK.Click += new System.EventHandler(this.miOK_Click); 
            //
            // miCancel
            //
            this.miCancel.Click += new System.EventHandler(this.miCancel_Click);
            this.Menu = this.mmModifyPhrase;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ModifyCommonPhraseFrm_Closing);
        }
        #endregion

        private void ModifyCommonPhraseFrm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (MainFormControlManager.IsConnecting)
                return;
            if (!_IsConfirmOperator
                && !MainFormControlManager.IsConnecting)
            {
                if (Confirm())
                {
                    this.DialogResult = DialogResult.OK;
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }
        #region Windows Events
        private void miOK_Click(object sender, EventArgs e)
        {
            if (Confirm())
            {
                _IsConfirmOperator = true;
                this.DialogResult = DialogResult.OK;
            }
        }
        #endregion

        #region public methods
        //为了保持OK和Close点击时逻辑一致
        private bool Confirm()
        {
            if (txtPhrase.Text.Trim() == "")
            {
                MessageBox.Show(StringTable.CommonClass.Phorase_Add_Is_Null_String, StringTable.CommonClass.Warn_Caption);
                return false;
            }
            else if (txtPhrase.Text.Length > 256)
            {
                MessageBox.Show(string.Format(StringTable.CommonClass.Phrase_Max_Length_String, 256), StringTable.CommonClass.Warn_Caption);
                return false;
            }
            else if (txtPhrase.Text.Replace("\r\n", "") != _commonPhrase && _phraseList.Contains(txtPhrase.Text.Replace("\r\n", "")))
            {
                MessageBox.Show(StringTable.CommonClass.Phrase_Is_Already_String, StringTable.CommonClass.Warn_Caption);
                return false;
            }
            else
            {
                _commonPhrase = this.txtPhrase.Text.Trim();
                _commonPhrase = _commonPhrase.Replace("\r\n", "");
                return true;
            }
        }
        #endregion
        private void miCancel_Click(object sender, EventArgs e)
        {
            _IsConfirmOperator = true;
            this.DialogResult = DialogResult.Cancel;
        }
       
        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
            this.ReActivateMenuItem();            
        }

        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();
            this.AddDisableMenuitems(new MenuItem[] { this.miOK });
        }
    }
}
