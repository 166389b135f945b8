/*
 * Prepares message text for the phone's notification bubble. It escapes the HTML special
 * characters and turns each line break into a <br> tag. The text is read one character at a time
 * into a StringBuilder, so the result is built in a single pass.
 */
using System;
using System.Text;

namespace Imps.Client.Mobile.Api.shnotify
{
    /// <summary>
    /// 通知气泡文字处理: turns a message into the HTML the phone's notification bubble shows.
    /// </summary>
    public static class shnotify_regex
    {
        /// <summary>
        /// Escapes &amp; &lt; &gt; " and turns line breaks into &lt;br&gt;.
        /// </summary>
        public static string ConvertToHtml(string text)
        {
            // Null gives an empty string, so callers always get a string back.
            if (text == null)
                return string.Empty;
            // The extra room covers a few escapes without reallocating; the builder grows if more
            // are needed.
            StringBuilder sb = new StringBuilder(text.Length + 16);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                switch (c)
                {
                    case '&':
                        sb.Append("&amp;");
                        break;
                    case '<':
                        sb.Append("&lt;");
                        break;
                    case '>':
                        sb.Append("&gt;");
                        break;
                    case '"':
                        sb.Append("&quot;");
                        break;
                    case '\r':
                        // A CR LF pair is skipped as one unit, so "a\r\nb" becomes "a<br>b". A
                        // lone CR or LF also gives one <br>.
                        if (i + 1 < text.Length && text[i + 1] == '\n')
                            i++;
                        sb.Append("<br>");
                        break;
                    case '\n':
                        sb.Append("<br>");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
