/*
 * One help topic row: display text with null normalised to empty, plus a settable Tag object that
 * holds the topic's content.
 */
using System;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// 帮助主题列表的一行
    /// </summary>
    public class HelpListBoxItem
    {
        private string _text;
        private object _tag;

        public HelpListBoxItem(string text)
        {
            this._text = text == null ? string.Empty : text;
        }

        public string Text
        {
            get { return this._text; }
        }

        /// <summary>主题的内容</summary>
        public object Tag
        {
            get { return this._tag; }
            set { this._tag = value; }
        }
    }
}
