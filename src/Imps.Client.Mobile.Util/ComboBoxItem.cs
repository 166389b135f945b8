/*
 * Holds an item's id, display text and optional tag, all fixed at construction. ToString returns
 * the text so that a list control shows it, and CompareTo sorts items by that text alone.
 */
using System;

namespace Imps.Client.Mobile.Util
{
    /// <summary>
    /// 下拉框中的一项：标识、显示文字和附带的数据。
    /// </summary>
    public class ComboBoxItem : IComparable
    {
        private string _id;
        private string _text;
        private object _tag;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ComboBoxItem(string id, string text)
            : this(id, text, null)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ComboBoxItem(string id, string text, object tag)
        {
            _id = id;
            // Null text becomes "", so ToString and CompareTo never see null.
            _text = (text == null) ? "" : text;
            _tag = tag;
        }

        /// <summary>
        /// 标识
        /// </summary>
        public string ID
        {
            get
            {
                return _id;
            }
        }

        /// <summary>
        /// 显示文字
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _text;
            }
        }

        /// <summary>
        /// 附带的数据
        /// </summary>
        public object Tag
        {
            get
            {
                return _tag;
            }
        }

        /// <summary>
        /// 下拉框显示的文字
        /// </summary>
        public override string ToString()
        {
            return _text;
        }

        /// <summary>
        /// 按显示文字排序
        /// </summary>
        public int CompareTo(object obj)
        {
            ComboBoxItem other = obj as ComboBoxItem;
            if (other == null)
            {
                // Null or a non-item compares as smaller, so such entries sort ahead of this item.
                return 1;
            }
            // The comparison uses the current culture and ignores ID, so two items with equal text
            // compare as 0.
            return string.Compare(_text, other._text, StringComparison.CurrentCulture);
        }
    }
}
