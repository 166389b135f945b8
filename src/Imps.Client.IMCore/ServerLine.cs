/*
 * Turns one line from the server into either a reply (call id, status, fields) or a pushed event
 * (name, fields). Callers then read the fields strictly in order through the Next methods, which
 * share a single cursor that only moves forward. Reads past the end return empty or default values
 * and never throw. Failure builds a reply-shaped line locally, so code that handles connection
 * errors and code that handles real replies can treat both alike.
 */
using System;
using System.Collections;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 服务器发来的一行：应答（callId, status, 字段...）或推送（事件名, 字段...）。
    /// 字段按顺序用 Next... 方法读取。
    /// </summary>
    public class ServerLine
    {
        #region 成员

        private string _name = "";
        /// <summary>
        /// Remains 0 for pushed events; a reply's call id lets the caller match it to its request.
        /// </summary>
        private int _callId = 0;
        private int _status = 0;
        private string[] _fields = new string[0];
        /// <summary>
        /// Index of the next field to hand out; Next advances it and nothing resets it.
        /// </summary>
        private int _pos = 0;

        #endregion

        #region 构造

        /// <summary>
        /// 解析一行。
        /// </summary>
        public static ServerLine Parse(string line)
        {
            ServerLine result = new ServerLine();
            string[] parts = LineCodec.SplitLine(line);
            int callId;
            // A reply needs a numeric first part plus a status. For example, "12 200 a b" becomes
            // call id 12, status 200 and fields [a, b]. "BN x" becomes the event named BN with
            // fields [x].
            if (parts.Length >= 2 && int.TryParse(parts[0], out callId))
            {
                result._callId = callId;
                // A status that is not a number stays 0, which IsSuccess treats as a failure.
                int.TryParse(parts[1], out result._status);
                result._fields = new string[parts.Length - 2];
                Array.Copy(parts, 2, result._fields, 0, result._fields.Length);
            }
            else
            {
                // The event name goes into _name, so IsReply, which tests for an empty name, is
                // false for pushed events.
                result._name = parts[0];
                result._fields = new string[parts.Length - 1];
                Array.Copy(parts, 1, result._fields, 0, result._fields.Length);
            }
            return result;
        }

        /// <summary>
        /// 连接出错时代替应答（没有从服务器得到回答）。
        /// </summary>
        public static ServerLine Failure(int callId, int status, string text)
        {
            // The name stays empty, so the result counts as a reply. Its only field is the text,
            // which ErrorText returns whenever the status is outside 200 to 299.
            ServerLine result = new ServerLine();
            result._callId = callId;
            result._status = status;
            result._fields = new string[] { text };
            return result;
        }

        #endregion

        #region 属性

        /// <summary>
        /// 推送的事件名；应答时为空串。
        /// </summary>
        public string Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// 是否应答。
        /// </summary>
        public bool IsReply
        {
            get { return this._name.Length == 0; }
        }

        public int CallId
        {
            get { return this._callId; }
        }

        /// <summary>
        /// 应答状态码（HTTP 风格）。
        /// </summary>
        public int Status
        {
            get { return this._status; }
        }

        /// <summary>
        /// 2xx 成功。
        /// </summary>
        public bool IsSuccess
        {
            get { return this._status >= 200 && this._status < 300; }
        }

        /// <summary>
        /// 出错时的说明文字（出错应答的第一个字段）。
        /// </summary>
        public string ErrorText
        {
            // A successful reply gives "" even if it has fields, because its first field is data
            // rather than error text.
            get { return (!this.IsSuccess && this._fields.Length > 0) ? this._fields[0] : ""; }
        }

        public int FieldCount
        {
            get { return this._fields.Length; }
        }

        #endregion

        #region 读取字段

        /// <summary>
        /// 下一个字段；没有了返回空串。
        /// </summary>
        public string Next()
        {
            // When the fields are used up, the cursor still advances and "" is returned. Every
            // read therefore uses up one slot even past the end.
            if (this._pos < this._fields.Length)
            {
                return this._fields[this._pos++];
            }
            this._pos++;
            return "";
        }

        public int NextInt()
        {
            int value;
            // An empty, missing or non-numeric field gives 0.
            return int.TryParse(this.Next(), out value) ? value : 0;
        }

        public bool NextBool()
        {
            string text = this.Next();
            // Only "1" or "true" (any case) count as true; anything else, including a missing
            // field, is false.
            return text == "1" || string.Compare(text, "true", true) == 0;
        }

        public Hashtable NextRecord()
        {
            return LineCodec.DecodeRecord(this.Next());
        }

        /// <summary>
        /// 列表：个数字段后跟每条一个字段。
        /// </summary>
        public string[] NextList()
        {
            int count = this.NextInt();
            // The list is written as a count followed by that many fields. For example, "2", "a",
            // "b" gives [a, b]. A negative or unreadable count gives an empty list, and items
            // missing from the line come back as "".
            string[] list = new string[count < 0 ? 0 : count];
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = this.Next();
            }
            return list;
        }

        /// <summary>
        /// 记录列表。
        /// </summary>
        public Hashtable[] NextRecordList()
        {
            string[] list = this.NextList();
            Hashtable[] records = new Hashtable[list.Length];
            for (int i = 0; i < list.Length; i++)
            {
                // Each list item is one encoded record, decoded separately.
                records[i] = LineCodec.DecodeRecord(list[i]);
            }
            return records;
        }

        /// <summary>
        /// base64 字段的字节。
        /// </summary>
        public byte[] NextBytes()
        {
            string text = this.Next();
            // The result is never null: an empty field and text that is not valid base64 both give
            // an empty array.
            if (text.Length == 0)
            {
                return new byte[0];
            }
            try
            {
                return Convert.FromBase64String(text);
            }
            catch (FormatException)
            {
                return new byte[0];
            }
        }

        #endregion
    }
}
