/*
 * A dialog for picking one of the last received or sent messages. The Select soft key, the OK key
 * and a tap on the list all store the list's selected text and set DialogResult to OK. Cancel sets
 * DialogResult to Cancel and leaves the text unset. Callers read m_sSelectedText after getting OK.
 * ToString and GetKeyToString both return the same fixed key, so the form can be found the same
 * way from an instance or the type.
 */
using System;
using System.Drawing;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.ControlsEx;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.IMCore;

namespace Imps.Client.Mobile.Sp
{
    public class LastMessageFrm : FormWithTitle
    {
        private LastWordsListBox lastWordsListBox1;
        private string _sSelectedText;
        /// <summary>
        /// Returns an empty string rather than null when nothing has been chosen, for example after
        /// Cancel.
        /// </summary>
        public string m_sSelectedText
        {
            get
            {
                if(_sSelectedText != null)
                {
                    return _sSelectedText;
                }

                return string.Empty;
            }
        }
        public LastMessageFrm()
            :base(StringTable.LastMessageSelect_Form_Title)
        {
            lastWordsListBox1 = new LastWordsListBox();
            // The OK key and a list tap both go through OKKey_Click, so both ways of choosing
            // behave the same.
            lastWordsListBox1.OKKeyEvent += new Controls.ControlBase.OKKeyHandler(OKKey_Click);
            lastWordsListBox1.ClickEvent += new Controls.ControlBase.ClickHandler(OnListClick);
            // The list is filled from the last received and last sent messages.
            lastWordsListBox1.AddTexts(AccountsManager._fastInputMessage.GetLastRecvMsg,
                AccountsManager._fastInputMessage.GetLastSendMsg);

            this.SetControl(lastWordsListBox1);
            this.CreateDefaultMenu(StringTable.DialogButton.Select, StringTable.DialogButton.Cancel);
            menuItemLeft.Click += new EventHandler(OnLeftMenu_Click);
            menuItemRight.Click += new EventHandler(onRightMenu_Click);

            this.Text = StringTable.LastMessageSelect_Form_Title;
        }
        private void OKKey_Click()
        {
            // The text is stored before DialogResult is set, so it is already there when the
            // caller sees OK.
            _sSelectedText = lastWordsListBox1.SelectedText;
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void OnListClick(Point ptInControl, bool bClickAgain)
        {
            OKKey_Click();
        }

        private void OnLeftMenu_Click(object sender, EventArgs e)
        {
            OKKey_Click();
        }

        private void onRightMenu_Click(object sender, EventArgs e)
        {
            // _sSelectedText is left untouched, so m_sSelectedText stays empty for a freshly
            // opened form.
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }
        public override string ToString()
        {
            return FormKey();
        }
        /// <summary>
        /// Gives the key without needing an instance, matching what ToString returns.
        /// </summary>
        public static string GetKeyToString()
        {
            return FormKey();
        }
        static string FormKey()
        {
            return "LastMessageFrm";
        }
    }
}
