// Stand-in for the Fetion servers (stubs/FetionServer): encoding of the wire form and of the data files.
using System;
using System.Collections;
using System.Text;

namespace FetionServer
{
    /// <summary>
    /// 行与记录的编码：字段用 TAB 分隔（\\ \t \n \r 转义），记录为 name=value 以 ; 连接（\ ; = 用 \ 转义）。
    /// </summary>
    public static class Wire
    {
        #region Fields

        /// <summary>Escapes one field of a line.</summary>
        public static string EscapeField(string s)
        {
            if (s == null)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder(s.Length + 8);
            foreach (char c in s)
            {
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

        /// <summary>Splits a line into its unescaped fields.</summary>
        public static string[] SplitLine(string line)
        {
            string[] parts = line.Split('\t');
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = UnescapeField(parts[i]);
            }
            return parts;
        }

        /// <summary>Undoes EscapeField.</summary>
        public static string UnescapeField(string s)
        {
            if (s.IndexOf('\\') < 0)
            {
                return s;
            }
            StringBuilder sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    i++;
                    char n = s[i];
                    if (n == 't') sb.Append('\t');
                    else if (n == 'n') sb.Append('\n');
                    else if (n == 'r') sb.Append('\r');
                    else sb.Append(n);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>Joins fields into one line (without the line end).</summary>
        public static string JoinLine(IList fields)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < fields.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append('\t');
                }
                sb.Append(EscapeField(Convert.ToString(fields[i])));
            }
            return sb.ToString();
        }

        #endregion

        #region Records

        /// <summary>Encodes a record (name=value pairs joined by ';'), keys sorted so the files stay stable.</summary>
        public static string EncodeRecord(Hashtable rec)
        {
            ArrayList keys = new ArrayList(rec.Keys);
            keys.Sort();
            StringBuilder sb = new StringBuilder();
            foreach (string key in keys)
            {
                if (sb.Length > 0)
                {
                    sb.Append(';');
                }
                sb.Append(EscapeRecordPart(key)).Append('=').Append(EscapeRecordPart(Convert.ToString(rec[key])));
            }
            return sb.ToString();
        }

        private static string EscapeRecordPart(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                if (c == '\\' || c == ';' || c == '=')
                {
                    sb.Append('\\');
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>Decodes a record; unknown or missing names simply are absent.</summary>
        public static Hashtable DecodeRecord(string s)
        {
            Hashtable rec = new Hashtable();
            StringBuilder key = new StringBuilder();
            StringBuilder val = new StringBuilder();
            bool inValue = false;
            for (int i = 0; i <= s.Length; i++)
            {
                if (i == s.Length || (s[i] == ';'))
                {
                    if (key.Length > 0 || inValue)
                    {
                        rec[key.ToString()] = val.ToString();
                    }
                    key.Length = 0;
                    val.Length = 0;
                    inValue = false;
                    continue;
                }
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    i++;
                    c = s[i];
                }
                else if (c == '=' && !inValue)
                {
                    inValue = true;
                    continue;
                }
                if (inValue)
                {
                    val.Append(c);
                }
                else
                {
                    key.Append(c);
                }
            }
            return rec;
        }

        /// <summary>A record's value, "" when absent.</summary>
        public static string Get(Hashtable rec, string key)
        {
            if (rec == null)
            {
                return "";
            }
            object o = rec[key];
            return o == null ? "" : o.ToString();
        }

        /// <summary>A record's value as a number, def when absent or not a number.</summary>
        public static int GetInt(Hashtable rec, string key, int def)
        {
            int n;
            if (int.TryParse(Get(rec, key), out n))
            {
                return n;
            }
            return def;
        }

        #endregion

        #region Images

        /// <summary>
        /// A blank 24-bit BMP of one colour (portraits and news icons are placeholders made in code).
        /// </summary>
        public static byte[] BlankBitmap(int width, int height, int rgb)
        {
            if (width <= 0) width = 16;
            if (height <= 0) height = 16;
            int row = (width * 3 + 3) & ~3;
            int size = 54 + row * height;
            byte[] b = new byte[size];
            b[0] = (byte)'B';
            b[1] = (byte)'M';
            PutInt(b, 2, size);
            PutInt(b, 10, 54);
            PutInt(b, 14, 40);
            PutInt(b, 18, width);
            PutInt(b, 22, height);
            b[26] = 1;
            b[28] = 24;
            PutInt(b, 34, row * height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int p = 54 + y * row + x * 3;
                    b[p] = (byte)(rgb & 0xff);
                    b[p + 1] = (byte)((rgb >> 8) & 0xff);
                    b[p + 2] = (byte)((rgb >> 16) & 0xff);
                }
            }
            return b;
        }

        private static void PutInt(byte[] b, int at, int v)
        {
            b[at] = (byte)v;
            b[at + 1] = (byte)(v >> 8);
            b[at + 2] = (byte)(v >> 16);
            b[at + 3] = (byte)(v >> 24);
        }

        /// <summary>A simple checksum used as portrait crc.</summary>
        public static string Crc(byte[] data)
        {
            uint h = 2166136261;
            foreach (byte x in data)
            {
                h = (h ^ x) * 16777619;
            }
            return h.ToString();
        }

        #endregion
    }
}
