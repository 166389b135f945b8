/*
 * Two-section list of recent messages built on ControlBase. AddTexts rebuilds one flat list of
 * string rows: a title row, then the received texts, then a second title row, then the sent texts.
 * It also records the index of each title row. Those indices drive IsRowSelectable, so title rows
 * are drawn as grey headers and are never returned by SelectedText. DrawRow flattens line breaks
 * in message rows to spaces.
 */
using System;
using System.Collections;
using System.Drawing;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// 最近的话：两节（收到的、发出的），确定键或点击选中一句
    /// </summary>
    public class LastWordsListBox : ControlBase
    {
        private const string ReceivedTitle = "最近收到的消息";
        private const string SentTitle = "最近发出的消息";

        /// <summary>行：分节标题或一句话；分节标题所在的行号记在 _titleRows 中</summary>
        private ArrayList _rows = new ArrayList();
        private ArrayList _titleRows = new ArrayList();

        public LastWordsListBox()
        {
        }

        /// <summary>
        /// 填入收到的和发出的话
        /// </summary>
        public void AddTexts(ArrayList received, ArrayList sent)
        {
            this._rows.Clear();
            this._titleRows.Clear();
            this.AddSection(ReceivedTitle, received);
            this.AddSection(SentTitle, sent);
            // The selection is cleared before refreshing because the old index may now point at a
            // different row or past the end.
            this.SelectedRow = -1;
            this.RefreshRows();
        }

        private void AddSection(string title, ArrayList texts)
        {
            // The title's index is recorded before the title is added, e.g. with two received
            // texts the titles land at rows 0 and 3.
            this._titleRows.Add(this._rows.Count);
            this._rows.Add(title);
            if (texts == null)
                return;
            foreach (object text in texts)
            {
                // Null entries are skipped, and other objects are stored as their ToString text.
                if (text != null)
                    this._rows.Add(text.ToString());
            }
        }

        /// <summary>选中的话，没有时为空串</summary>
        public string SelectedText
        {
            get
            {
                int row = this.SelectedRow;
                if (row < 0 || !this.IsRowSelectable(row))
                    return string.Empty;
                return (string)this._rows[row];
            }
        }

        protected override int RowCount
        {
            get { return this._rows.Count; }
        }

        protected override bool IsRowSelectable(int row)
        {
            // Linear search over the recorded title indices; each AddTexts call records exactly
            // two.
            return !this._titleRows.Contains(row);
        }

        protected override void DrawRow(Graphics g, int row, Rectangle bounds, bool selected)
        {
            string text = (string)this._rows[row];
            if (!this.IsRowSelectable(row))
            {
                using (Brush back = new SolidBrush(Color.FromArgb(230, 230, 230)))
                {
                    g.FillRectangle(back, bounds);
                }
                // Title rows are always drawn as unselected, in dim grey on a light grey band.
                this.DrawRowText(g, text, new Rectangle(bounds.X + 2, bounds.Y, bounds.Width - 4, bounds.Height), false, Color.DimGray);
                return;
            }
            // Message rows are indented 8 pixels so they sit under their section title.
            this.DrawRowText(g, text.Replace("\r", " ").Replace("\n", " "), new Rectangle(bounds.X + 8, bounds.Y, bounds.Width - 10, bounds.Height), selected, this.ForeColor);
        }
    }
}
