/*
 * Converts between string values and the tab-separated, backslash-escaped lines exchanged with the
 * server, plus a nested name=value record format carried inside single fields. Fields are escaped
 * by Escape and unescaped by Unescape; JoinLine and SplitLine apply these per field around the raw
 * tab separator. Records are built by EncodeRecord, whose output is then field-escaped again when
 * sent, and read back by DecodeRecord into a Hashtable queried with Get and GetInt. All members
 * are stateless and static.
 */
using System;
using System.Collections;
using System.Text;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 与服务器之间的行协议编解码：一行 = 以 TAB 分隔的字段（UTF-8，以 LF 结束）。
    /// 字段内 \ TAB LF CR 写作 \\ \t \n \r；记录（record）是以 ; 连接的 name=value 对，
    /// 其中 ; = \ 写作 \; \= \\（先做记录转义，再做字段转义）。
    /// </summary>
    public static class LineCodec
    {
        #region 字段

        /// <summary>
        /// 字段转义。
        /// </summary>
        public static string Escape(string text)
        {
            // A null field is sent as an empty field, so null and "" cannot be told apart after a
            // round trip.
            if (text == null)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder(text.Length + 8);
            foreach (char c in text)
            {
                // Only the four characters that could break a line or the escaping itself are
                // rewritten; everything else, including ';' and '=', passes through unchanged.
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 字段反转义。
        /// </summary>
        public static string Unescape(string text)
        {
            // Fast path: with no backslash there is nothing to undo, so the input is returned as
            // is (null becomes "").
            if (text == null || text.IndexOf('\\') < 0)
            {
                return text == null ? "" : text;
            }
            StringBuilder sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // A backslash as the very last character has no partner, fails this test and is
                // kept literally.
                if (c == '\\' && i + 1 < text.Length)
                {
                    i++;
                    switch (text[i])
                    {
                        case 't': sb.Append('\t'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        // Any other escaped character stands for itself, so "\\\\" gives one
                        // backslash and an unknown pair such as "\\x" gives "x".
                        default: sb.Append(text[i]); break;
                    }
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 把若干字段组成一行（不含行尾）。
        /// </summary>
        public static string JoinLine(string[] fields)
        {
            StringBuilder sb = new StringBuilder();
            // An empty array yields an empty string; a null array throws here.
            for (int i = 0; i < fields.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append('\t');
                }
                sb.Append(Escape(fields[i]));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 把一行拆成反转义后的字段。
        /// </summary>
        public static string[] SplitLine(string line)
        {
            // Splitting on raw tabs before unescaping is correct because Escape never leaves a
            // literal tab inside a field. An empty line gives one empty field.
            string[] parts = line.Split('\t');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = Unescape(parts[i]);
            }
            return parts;
        }

        #endregion

        #region 记录

        /// <summary>
        /// 编码一条记录；pairs 依次为 name, value, name, value ...；值为 null 的对被略去。
        /// </summary>
        public static string EncodeRecord(params string[] pairs)
        {
            StringBuilder sb = new StringBuilder();
            // The test i + 1 < Length drops a trailing name that has no value, so an odd-length
            // array loses its last element.
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                // Pairs with a null value are skipped entirely, not written as "name=".
                if (pairs[i + 1] == null)
                {
                    continue;
                }
                if (sb.Length > 0)
                {
                    sb.Append(';');
                }
                // Example: ("a", "1", "b", "x;y") gives "a=1;b=x\\;y"; JoinLine later doubles that
                // backslash again.
                sb.Append(EscapeRecordPart(pairs[i])).Append('=').Append(EscapeRecordPart(pairs[i + 1]));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 编码一条记录（Hashtable name → value）。
        /// </summary>
        public static string EncodeRecord(Hashtable record)
        {
            // Hashtable enumeration order is not fixed, so the order of pairs in the output can
            // vary between calls.
            ArrayList pairs = new ArrayList();
            foreach (DictionaryEntry entry in record)
            {
                pairs.Add(Convert.ToString(entry.Key));
                // Null values are kept as null so the params overload skips them.
                pairs.Add(entry.Value == null ? null : Convert.ToString(entry.Value));
            }
            return EncodeRecord((string[])pairs.ToArray(typeof(string)));
        }

        /// <summary>
        /// 解码一条记录为 Hashtable（name → value）；未出现的名字取不到（null）。
        /// </summary>
        public static Hashtable DecodeRecord(string text)
        {
            Hashtable record = new Hashtable();
            if (text == null || text.Length == 0)
            {
                return record;
            }
            StringBuilder name = new StringBuilder();
            StringBuilder value = new StringBuilder();
            bool inValue = false;
            // Single pass state machine: characters go into name until the first unescaped '=',
            // then into value until an unescaped ';'. Example: "a=1;b=x\\;y" yields a → "1" and b
            // → "x;y".
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // An escaped character is always appended literally, even '=' or ';'; a lone
                // trailing backslash fails this test and is appended as is by the last branch.
                if (c == '\\' && i + 1 < text.Length)
                {
                    i++;
                    (inValue ? value : name).Append(text[i]);
                }
                else if (c == '=' && !inValue)
                {
                    inValue = true;
                }
                else if (c == ';')
                {
                    // Pairs with an empty name are discarded; a repeated name overwrites the
                    // earlier value; a name with no '=' gets the value "".
                    if (name.Length > 0)
                    {
                        record[name.ToString()] = value.ToString();
                    }
                    name.Length = 0;
                    value.Length = 0;
                    inValue = false;
                }
                else
                {
                    (inValue ? value : name).Append(c);
                }
            }
            // The last pair has no closing ';', so it is stored here after the loop.
            if (name.Length > 0)
            {
                record[name.ToString()] = value.ToString();
            }
            return record;
        }

        /// <summary>
        /// 取记录中的字符串值，没有时返回 def。
        /// </summary>
        public static string Get(Hashtable record, string name, string def)
        {
            // The "as string" cast also turns a non-string entry into def, not just a missing one.
            string value = record[name] as string;
            return value == null ? def : value;
        }

        /// <summary>
        /// 取记录中的整数值，没有或不是数字时返回 def。
        /// </summary>
        public static int GetInt(Hashtable record, string name, int def)
        {
            int value;
            string text = record[name] as string;
            // Surrounding whitespace is ignored, so " 42 " gives 42, while "4x" or an out-of-range
            // number gives def.
            if (text != null && int.TryParse(text.Trim(), out value))
            {
                return value;
            }
            return def;
        }

        /// <summary>
        /// 布尔值写作 "1" / "0"。
        /// </summary>
        public static string FromBool(bool value)
        {
            return value ? "1" : "0";
        }

        private static string EscapeRecordPart(string text)
        {
            if (text == null)
            {
                return "";
            }
            // Backslashes must be doubled first; doing it after the other replacements would
            // double the backslashes they just added.
            return text.Replace("\\", "\\\\").Replace(";", "\\;").Replace("=", "\\=");
        }

        #endregion
    }
}
