/*
 * Maps emoticon codes to display names and blank 16 by 16 images, built once from the static
 * _table inside a lazily created singleton. The constructor walks the table in row order, filling
 * the ordered Codes array and two Hashtables keyed by the same code strings. GetImage and GetName
 * look up a single code. MatchAt tests one text position against every code and returns the
 * longest one that starts there.
 */
using System;
using System.Collections;
using System.Drawing;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// 表情表：表情代码（如 ":)"）对应的图片（占位图）。输出面板用它在消息中画表情，
    /// 表情选择窗口用它列出表情。
    /// </summary>
    public class EmotionManager
    {
        #region Fields
        /// <summary>
        /// Created on the first CreateSingleton or GetEmotionManagerInstance call, then kept.
        /// </summary>
        private static EmotionManager _instance;

        /// <summary>表情代码和名称</summary>
        private static readonly string[,] _table = new string[,]
        {
            { ":)", "微笑" }, { ":D", "大笑" }, { ";)", "眨眼" }, { ":-O", "惊讶" },
            { ":P", "吐舌头" }, { "(H)", "酷" }, { ":@", "生气" }, { ":S", "困惑" },
            { ":$", "害羞" }, { ":(", "难过" }, { ":'(", "哭泣" }, { ":|", "无语" },
            { "(A)", "天使" }, { "8o|", "咬牙切齿" }, { "8-|", "书呆子" }, { "+o(", "生病" },
            { "*-)", "思考" }, { "^o)", "讽刺" }, { "|-)", "困" }, { "(L)", "爱心" },
            { "(U)", "心碎" }, { "(F)", "玫瑰" }, { "(W)", "凋谢" }, { "(K)", "吻" },
            { "(G)", "礼物" }, { "(^)", "蛋糕" }, { "(Y)", "好" }, { "(N)", "差" },
            { "(*)", "星星" }, { "(S)", "月亮" }, { "(#)", "太阳" }, { "(B)", "啤酒" }
        };

        /// <summary>
        /// Codes in table order; the Hashtables keep no order, so this array gives the listing
        /// order.
        /// </summary>
        private string[] _codes;
        private Hashtable _names = new Hashtable();
        private Hashtable _images = new Hashtable();
        /// <summary>
        /// Side length of every generated emoticon bitmap.
        /// </summary>
        private int _imageSize = 16;
        #endregion

        #region Singleton
        private EmotionManager()
        {
            // GetLength(0) is the number of rows, one per code: 32 in this table.
            int count = _table.GetLength(0);
            this._codes = new string[count];
            for (int i = 0; i < count; i++)
            {
                string code = _table[i, 0];
                this._codes[i] = code;
                // A code repeated in the table would overwrite its earlier name and image but
                // still appear twice in _codes.
                this._names[code] = _table[i, 1];
                this._images[code] = new Bitmap(this._imageSize, this._imageSize);
            }
        }

        /// <summary>
        /// 程序启动时载入表情表
        /// </summary>
        public static void CreateSingleton()
        {
            if (_instance == null)
                _instance = new EmotionManager();
        }

        public static EmotionManager GetEmotionManagerInstance()
        {
            // Creates the instance on first use, so callers need not call CreateSingleton first.
            CreateSingleton();
            return _instance;
        }
        #endregion

        #region Lookup
        /// <summary>所有表情代码，按表情选择窗口的顺序</summary>
        public string[] Codes
        {
            get { return this._codes; }
        }

        /// <summary>表情图片，不是表情代码时为 null</summary>
        public Image GetImage(string code)
        {
            if (code == null)
                return null;
            // Hashtable's indexer throws on a null key, hence the check above; an unknown code
            // yields null through the as cast.
            return this._images[code] as Image;
        }

        /// <summary>表情名称</summary>
        public string GetName(string code)
        {
            if (code == null)
                return null;
            return this._names[code] as string;
        }

        /// <summary>
        /// text 在 index 处开始的表情代码（取最长的），没有时为 null
        /// </summary>
        public string MatchAt(string text, int index)
        {
            string found = null;
            foreach (string code in this._codes)
            {
                // The length check keeps CompareOrdinal inside text, which must be non-null
                // because its Length is read. Example: MatchAt("ok :)", 3) returns ":)", while
                // index 4 returns null.
                if (index + code.Length <= text.Length
                    && string.CompareOrdinal(text, index, code, 0, code.Length) == 0
                    && (found == null || code.Length > found.Length))
                {
                    // Only a strictly longer match replaces the current one, so a longer code wins
                    // over a shorter code that is its prefix.
                    found = code;
                }
            }
            return found;
        }
        #endregion
    }
}
