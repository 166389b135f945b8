/*
 * Collects common phrases from the user into an ArrayList that the caller reads back through
 * PhraseList. Every candidate goes through CheckInput, which trims it, enforces the 256-character
 * limit, removes CRLF pairs and rejects duplicates. "Continue add" stores the phrase and clears
 * the box for another one. OK, or closing the form without a menu choice, stores the current text
 * through Confirm and ends with DialogResult.OK. The list is capped at ten entries.
 */
#region

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Sp.ScrollingForm;
using Imps.Client.Mobile.Utility.StringTable;

#endregion

namespace Imps.Client.Mobile.Sp
{
    public class AddCommonPhraseForm : frmScollingFormBase
    {
        private TextBox txtPhrase;
        private MainMenu mmAddPhrase;
        private MenuItem miOK;
        private MenuItem miOperator;
        private MenuItem miAdd;
        private MenuItem miCancel;
        private Label lMsg;
        private Label lPhrase;
        private ArrayList _phraseList; //SMS MsgCache list
        private string _Phrase;

        public AddCommonPhraseForm()
        {
            _fltBasicUIWidth = 240f;
            InitializeComponent();
            AddControl(lMsg); //for reconnecting 
            AddControl(txtPhrase);
            AddLastControl(lPhrase); //Last control

            lPhrase.Text = StringTable.Owner.CommonPhrase; //"常用语:";
            miOK.Text = StringTable.DialogButton.OK;
            miOperator.Text = StringTable.DialogButton.Operator;
            miAdd.Text = StringTable.DialogButton.ContinueAdd;
            miCancel.Text = StringTable.DialogButton.Return;
            Text = StringTable.Windows_Form_Title + StringTable.Owner.AddCommonPhrase;
            NormalTitle = StringTable.Windows_Form_Title + StringTable.Owner.AddCommonPhrase;
            // Callers may replace this list through PhraseList, even with null; Confirm and
            // miAdd_Click create a new list when they find null.
            _phraseList = new ArrayList();
            InitFont();
        }

        public ArrayList PhraseList
        {
            get { return _phraseList; }
            set { _phraseList = value; }
        }

        private void InitFont()
        {
            lMsg.Font = StringTable.CommonClass.systemFont;
            lPhrase.Font = StringTable.CommonClass.systemFont;
            txtPhrase.Font = StringTable.CommonClass.systemFont;
        }

        private bool CheckInput()
        {
            _Phrase = txtPhrase.Text.Trim();
            if (_Phrase == "")
            {
                MessageBox.Show(StringTable.CommonClass.Phorase_Add_Is_Null_String, StringTable.CommonClass.Warn_Caption);
                return false;
            }
            if (_Phrase.Length > 256)
            {
                MessageBox.Show(string.Format(StringTable.CommonClass.Phrase_Max_Length_String, 256), StringTable.CommonClass.Warn_Caption);
                return false;
            }
            // The length check runs before CRLF pairs are removed, so those characters count
            // toward the 256 limit.
            _Phrase=_Phrase.Replace("\r\n", "");
            if (_phraseList != null && _phraseList.Contains(_Phrase))
            {
                MessageBox.Show(StringTable.CommonClass.Phrase_Is_Already_String, StringTable.CommonClass.Warn_Caption);
                return false;
            }
            return true;
        }

       
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

       

        private void InitializeComponent()
        {
            lPhrase = new Label();
            txtPhrase = new TextBox();
            mmAddPhrase = new MainMenu();
            miOK = new MenuItem();
            miOperator = new MenuItem();
            miAdd = new MenuItem();
            miCancel = new MenuItem();
            lMsg = new Label();
            lPhrase.Location = new Point(8, 8);
            lPhrase.Size = new Size(152, 15);
            txtPhrase.Location = new Point(8, 26);
            txtPhrase.Multiline = false;
            txtPhrase.Size = new Size(160, 26);
            txtPhrase.MaxLength = 256;
            mmAddPhrase.MenuItems.Add(miOK);
            mmAddPhrase.MenuItems.Add(miOperator);
            miOK.Text = "";
            miOK.Click += new EventHandler(miOK_Click);
            miOperator.MenuItems.Add(miAdd);
            miOperator.MenuItems.Add(miCancel);
            miOperator.Text = "";
            miAdd.Text = "";
            miAdd.Click += new EventHandler(miAdd_Click);
            miCancel.Text = "";
            miCancel.Click += new EventHandler(miCancel_Click);
            lMsg.Location = new Point(0, 158);
            lMsg.Size = new Size(176, 24);
            ClientSize = new Size(240, 268);
            Menu = mmAddPhrase;
            Closing += new System.ComponentModel.CancelEventHandler(AddCommonPhrase_Closing);
        }

        private void AddCommonPhrase_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //防止网络异常造成所有按钮都失效
            if (MainFormControlManager.IsConnecting)
                return;
            // The menu handlers set this flag, so closing after OK or Return does not run Confirm
            // again. For example, after Return the typed phrase is not stored.
            if (!_IsConfirmOperator)
                Confirm();
        }

        private void miOK_Click(object sender, EventArgs e)
        {
            // The flag is set before Confirm because setting DialogResult closes the form, and the
            // Closing handler must not confirm a second time.
            _IsConfirmOperator = true;
            Confirm();
        }

        private void Confirm()
        {
            // The text box is disabled only by miAdd_Click once ten phrases exist. In that state
            // Confirm skips validation and just closes with OK.
            if (txtPhrase.Enabled)
            {
                if (!CheckInput())
                    return;
                if (_phraseList == null)
                    _phraseList = new ArrayList();
                // With ten or more stored entries the phrase is not added, yet the dialog still
                // returns OK.
                if (_phraseList.Count < 10)
                    _phraseList.Add(_Phrase);
            }
            DialogResult = DialogResult.OK;
        }

        private void miCancel_Click(object sender, EventArgs e)
        {
            _IsConfirmOperator = true;
            DialogResult = DialogResult.Cancel;
        }

        private void miAdd_Click(object sender, EventArgs e)
        {
            if (!CheckInput())
                return;
            if (_phraseList != null)
            {
                // The cap is checked after validation. With ten stored phrases, a valid eleventh
                // shows the warning, locks the box and the Add item, and is not stored.
                if (_phraseList.Count >= 10)
                {
                    miAdd.Enabled = false;
                    txtPhrase.Enabled = false;
                    MessageBox.Show(StringTable.CommonClass.Phrase_Over_Max_Count_String, StringTable.CommonClass.Warn_Caption);
                    return;
                }
            }
            else
                _phraseList = new ArrayList();
            _phraseList.Add(_Phrase);
            txtPhrase.Text = "";
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Integer arithmetic keeps the box at 200/240 of the form width. A width of 240 gives
            // 200, and 176 gives 146.
            txtPhrase.Width = Width*200/240;
        }

        #region 重连方法重写

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
            ReActivateMenuItem();
        }

        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();
            // While reconnecting, Add and OK are disabled, so no phrase can be stored until
            // SetReConnectSuccessControls reactivates them.
            AddDisableMenuitems(miAdd, miOK);
        }

        #endregion
    }
}
