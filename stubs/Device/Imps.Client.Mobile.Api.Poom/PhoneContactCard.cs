// Stand-in for the phone: the phone's own contact card editor (the Contacts application of Windows Mobile),
// which Fetion opens to add or edit a phone-book contact: the name and the six numbers.
// When card.txt exists in the phone's folder, its first line (FullName, Mobile, Home, Home2, Business, Business2,
// Company, TAB-separated; or the word cancel) is the answer of the next card, which then does not show itself.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Api.Poom
{
    /// <summary>
    /// The phone's contact card.
    /// </summary>
    public class PhoneContactCard : Form
    {
        #region Fields

        /// <summary>Labels of the card's fields, in the order of the values.</summary>
        private static readonly string[] Labels =
            new string[] { "姓名", "移动电话", "住宅电话", "住宅电话2", "办公电话", "办公电话2", "公司电话" };

        private TextBox[] _boxes;
        private string[] _values;

        #endregion

        /// <summary>
        /// A card showing values (FullName, Mobile, Home, Home2, Business, Business2, Company; missing ones empty).
        /// </summary>
        public PhoneContactCard(string title, string[] values)
        {
            _values = new string[Labels.Length];
            for (int i = 0; i < _values.Length; i++)
                _values[i] = values != null && i < values.Length && values[i] != null ? values[i] : string.Empty;

            this.Text = title;
            this.ClientSize = new Size(PhoneStore.ScreenWidth, 294);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            _boxes = new TextBox[Labels.Length];
            for (int i = 0; i < Labels.Length; i++)
            {
                Label label = new Label();
                label.Text = Labels[i];
                label.SetBounds(4, 6 + i * 34, 76, 20);
                _boxes[i] = new TextBox();
                _boxes[i].Text = _values[i];
                _boxes[i].SetBounds(82, 4 + i * 34, 152, 22);
                this.Controls.Add(label);
                this.Controls.Add(_boxes[i]);
            }
            Button ok = new Button();
            ok.Text = "完成";
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(82, 4 + Labels.Length * 34, 70, 24);
            Button cancel = new Button();
            cancel.Text = "取消";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(164, 4 + Labels.Length * 34, 70, 24);
            this.Controls.Add(ok);
            this.Controls.Add(cancel);
            this.AcceptButton = ok;
            this.CancelButton = cancel;
        }

        /// <summary>
        /// The card's values after Edit (FullName, Mobile, Home, Home2, Business, Business2, Company).
        /// </summary>
        public string[] Values
        {
            get { return _values; }
        }

        /// <summary>
        /// Lets the user fill the card (or takes the answer from card.txt); true when the user saved it.
        /// </summary>
        public bool Edit()
        {
            string script = PhoneStore.GetPath("card.txt");
            if (File.Exists(script))
            {
                string[] lines = File.ReadAllLines(script);
                File.Delete(script);
                if (lines.Length == 0 || lines[0].Trim() == "cancel")
                    return false;
                string[] fields = PhoneStore.ParseLine(lines[0]);
                if (fields == null)
                    return false;
                for (int i = 0; i < _values.Length; i++)
                    _values[i] = PhoneStore.Field(fields, i).Trim();
                return true;
            }
            if (ShowDialog() != DialogResult.OK)
                return false;
            for (int i = 0; i < _values.Length; i++)
                _values[i] = _boxes[i].Text.Trim();
            return true;
        }
    }
}
