/*
 * Static helpers that check user-entered profile text and split delimited lists. Each Check method
 * tests in a fixed order (emptiness, then length, then forbidden characters) and returns at the
 * first failure, so err carries a single message. On success err is never written, so it keeps
 * whatever the caller passed in. CheckBirthday runs IsNumberic before it parses anything, and
 * CheckEmail builds its message through GetMailName.
 */
using System;
using System.Collections;
using Imps.Client.Mobile.Util;

namespace Imps.Client.Mobile.Util.CommonUtil
{
    /// <summary>
    /// 输入内容的检查与字符串工具。
    /// 各 Check 方法不合格时返回 false，并把中文提示放进 err。
    /// </summary>
    public static class MobileString
    {
        #region Constants

        /// <summary>
        /// 名称中不允许出现的字符（会破坏协议中的记录）
        /// </summary>
        private static readonly char[] _invalidChars = new char[] { '<', '>', '&', '"', '\'' };

        /// <summary>
        /// Limits are compared with string.Length, which counts UTF-16 code units, so each Chinese
        /// character counts as one.
        /// </summary>
        private const int MaxGroupNameLength = 32;
        private const int MaxNickNameLength = 20;
        private const int MaxImpresaLength = 32;
        private const int MaxNameLength = 32;

        #endregion

        #region String tools

        /// <summary>
        /// 按分隔符拆分列表，去掉空项；输入为 null 或空时返回 null。
        /// </summary>
        public static string[] ParseUri(string list, char sep)
        {
            if (list == null || list.Length == 0)
            {
                return null;
            }
            // Pieces are trimmed and empty ones dropped, so "a; b;;c" with ';' gives
            // ["a","b","c"], while ",," gives an empty array rather than null.
            string[] parts = list.Split(sep);
            ArrayList result = new ArrayList();
            foreach (string part in parts)
            {
                string p = part.Trim();
                if (p.Length > 0)
                {
                    result.Add(p);
                }
            }
            return (string[])result.ToArray(typeof(string));
        }

        /// <summary>
        /// 是否全部由数字组成（空串不算）。
        /// </summary>
        public static bool IsNumberic(string text)
        {
            if (text == null || text.Length == 0)
            {
                return false;
            }
            foreach (char c in text)
            {
                // Only ASCII digits pass, so signs, spaces and full-width digits make the result
                // false.
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region Checks

        /// <summary>
        /// 分组名称：不能为空，不超过 32 个字，不含 &lt;&gt;&amp;"'。
        /// </summary>
        public static bool CheckGroupName(string name, ref string err)
        {
            if (name == null || name.Trim().Length == 0)
            {
                err = "分组名称不能为空。";
                return false;
            }
            // The length test uses the untrimmed name, so surrounding spaces count toward the 32,
            // although a whitespace-only name was already rejected as empty.
            if (name.Length > MaxGroupNameLength)
            {
                err = "分组名称不能超过" + MaxGroupNameLength + "个字。";
                return false;
            }
            if (name.IndexOfAny(_invalidChars) >= 0)
            {
                err = "分组名称不能包含 < > & \" ' 等字符。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 昵称：allowEmpty 为 false 时不能为空；不超过 20 个字，不含 &lt;&gt;&amp;"'。
        /// </summary>
        public static bool CheckNickName(string nick, ref string err, bool allowEmpty)
        {
            if (nick == null || nick.Trim().Length == 0)
            {
                // With allowEmpty the method returns true at once, so the length and character
                // checks never run and err is not set.
                if (allowEmpty)
                {
                    return true;
                }
                err = Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.NickName_Is_Not_Null_String;
                return false;
            }
            if (nick.Length > MaxNickNameLength)
            {
                err = "昵称不能超过" + MaxNickNameLength + "个字。";
                return false;
            }
            if (nick.IndexOfAny(_invalidChars) >= 0)
            {
                err = "昵称不能包含 < > & \" ' 等字符。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 心情短语：不超过 32 个字。
        /// </summary>
        public static bool CheckImpresa(string text, ref string err)
        {
            // Null and empty text pass, because only the length is limited.
            if (text != null && text.Length > MaxImpresaLength)
            {
                err = "心情短语不能超过" + MaxImpresaLength + "个字。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 生日：年月日全空，或是一个不晚于今天、不早于 1900 年的真实日期。
        /// </summary>
        public static bool CheckBirthday(string year, string month, string day, ref string err)
        {
            // Null parts become "" so that the all-empty test and IsNumberic can run without null
            // checks.
            year = (year == null) ? "" : year.Trim();
            month = (month == null) ? "" : month.Trim();
            day = (day == null) ? "" : day.Trim();
            if (year.Length == 0 && month.Length == 0 && day.Length == 0)
            {
                return true;
            }
            // A partly filled date fails here because IsNumberic rejects "", and the length limits
            // keep int.Parse within int range: for example "01990" is rejected for having five
            // digits.
            if (!IsNumberic(year) || !IsNumberic(month) || !IsNumberic(day)
                || year.Length > 4 || month.Length > 2 || day.Length > 2)
            {
                err = "请输入完整的生日（年、月、日都必须是数字）。";
                return false;
            }
            int y = int.Parse(year);
            int m = int.Parse(month);
            int d = int.Parse(day);
            // The year test runs first, so DaysInMonth never receives year 0; "2023","2","29"
            // fails because DaysInMonth(2023, 2) is 28.
            if (y < 1900 || m < 1 || m > 12 || d < 1 || d > DateTime.DaysInMonth(y, m))
            {
                err = "生日不是一个有效的日期。";
                return false;
            }
            // The date is compared with DateTime.Today at midnight local time, so a birthday of
            // today passes.
            if (new DateTime(y, m, d) > DateTime.Today)
            {
                err = "生日不能晚于今天。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 姓名：为空时 err 正是 StringTable.CommonClass.NickName_Is_Not_Null_String（调用方据此放行），
        /// 否则不超过 32 个字，不含 &lt;&gt;&amp;"'。
        /// </summary>
        public static bool CheckName(string name, ref string err)
        {
            if (name == null || name.Trim().Length == 0)
            {
                err = Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.NickName_Is_Not_Null_String;
                return false;
            }
            if (name.Length > MaxNameLength)
            {
                err = "姓名不能超过" + MaxNameLength + "个字。";
                return false;
            }
            if (name.IndexOfAny(_invalidChars) >= 0)
            {
                err = "姓名不能包含 < > & \" ' 等字符。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 电子邮件：可以为空，否则须为 x@y.z 的形式。
        /// </summary>
        public static bool CheckEmail(string mail, MailType kind, ref string err)
        {
            // An empty address counts as valid, so the mail kind matters only for the error text.
            if (mail == null || mail.Trim().Length == 0)
            {
                return true;
            }
            string m = mail.Trim();
            int at = m.IndexOf('@');
            int dot = m.LastIndexOf('.');
            bool ok = at > 0 && at == m.LastIndexOf('@') && dot > at + 1 && dot < m.Length - 1
                && m.IndexOf(' ') < 0 && m.IndexOfAny(_invalidChars) < 0;
            if (!ok)
            {
                err = GetMailName(kind) + "格式不正确，请输入如 name@example.com 的地址。";
                return false;
            }
            return true;
        }

        private static string GetMailName(MailType kind)
        {
            // OtherMail and any value without a case of its own fall to the default label.
            switch (kind)
            {
                case MailType.PersonalMail:
                    return "个人邮箱";
                case MailType.WebMail:
                    return "工作邮箱";
                default:
                    return "其他邮箱";
            }
        }

        #endregion
    }
}
