/*
 * Text helper shared by the list controls. It wraps text by inserting CRLF, so that each line
 * measured with the given font fits within a pixel width.
 */
using System;
using System.Drawing;
using System.Text;

namespace Imps.Client.Mobile.Controls.ListControl
{
    /// <summary>
    /// 列表控件共用的文字处理
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// 在文字中插入换行，使每一行用 font 画出时不超过 width
        /// </summary>
        public static string FormatMultiLineString(Graphics g, string text, int width, Font font)
        {
            // Null or empty text gives an empty string; a width of 0 or less returns the text
            // unwrapped.
            if (text == null || text.Length == 0)
                return string.Empty;
            if (width <= 0)
                return text;

            StringBuilder result = new StringBuilder();
            // CRLF is turned into LF first so both break styles split into paragraphs, which are
            // then rejoined with CRLF.
            string[] paragraphs = text.Replace("\r\n", "\n").Split('\n');
            for (int p = 0; p < paragraphs.Length; p++)
            {
                if (p > 0)
                    result.Append("\r\n");
                string paragraph = paragraphs[p];
                StringBuilder line = new StringBuilder();
                for (int i = 0; i < paragraph.Length; i++)
                {
                    line.Append(paragraph[i]);
                    // The text breaks per character: when adding one character makes the line too
                    // wide, that character starts the next line. The Length > 1 check keeps at
                    // least one character per line, even one that is wider than width on its own.
                    if (line.Length > 1 && g.MeasureString(line.ToString(), font).Width > width)
                    {
                        line.Length = line.Length - 1;
                        result.Append(line.ToString());
                        result.Append("\r\n");
                        line.Length = 0;
                        line.Append(paragraph[i]);
                    }
                }
                result.Append(line.ToString());
            }
            return result.ToString();
        }
    }
}
