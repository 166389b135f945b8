/*
 * Static helpers that turn a contact or a URI into a display string. GetNickName falls back to
 * GetFemooNumber when the nickname is empty. GetFemooNumber prefers the _Sid of a contact found in
 * ContactManager._Contacts, and otherwise parses the URI with GetFetionId. Each of these paths
 * returns an empty string for a null or empty input.
 */
using Imps.Client.IMCore;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// URI 和联系人名字的小工具。URI 的形式：sip:飞信号[@域][;p=…]，tel:手机号。
    /// </summary>
    public static class ContactsManagerEx
    {
        /// <summary>
        /// 联系人显示的名字：本地名，否则昵称，否则飞信号；联系人为 null 时返回 ""。
        /// </summary>
        public static string GetNickName(Contact c)
        {
            if (c == null)
            {
                return string.Empty;
            }
            string name = c.GetNickName;
            if (name == null || name.Length == 0)
            {
                name = GetFemooNumber(c._Uri);
            }
            return name == null ? string.Empty : name;
        }

        /// <summary>
        /// URI 的号码部分：sip: 为飞信号，tel: 为手机号。kind 只说明期望的是哪一种。
        /// </summary>
        public static string GetFetionId(string uri, FriendsType kind)
        {
            if (uri == null)
            {
                return string.Empty;
            }
            string id = uri.Trim();
            int colon = id.IndexOf(':');
            // Only a leading "sip:" or "tel:" is cut, and the match is case-sensitive; text in any
            // other scheme keeps its prefix. For example, "sip:123@domain;p=5" becomes
            // "123@domain;p=5" here.
            if (colon >= 0 && (id.StartsWith("sip:") || id.StartsWith("tel:")))
            {
                id = id.Substring(colon + 1);
            }
            // The string is cut at whichever of '@' or ';' comes first, so "123@domain;p=5"
            // becomes "123"; a bare "tel:123" has neither and stays "123".
            int end = id.IndexOfAny(new char[] { '@', ';' });
            if (end >= 0)
            {
                id = id.Substring(0, end);
            }
            return id;
        }

        /// <summary>
        /// URI 的飞信号；已知的联系人返回它的 _Sid。
        /// </summary>
        public static string GetFemooNumber(string uri)
        {
            if (uri == null || uri.Length == 0)
            {
                return string.Empty;
            }
            if (ContactManager._Contacts != null)
            {
                UserInfo ui = ContactManager._Contacts.GetUserInfo(uri);
                // _Sid is used only when it is non-empty; otherwise the URI itself is parsed.
                if (ui != null && ui.contact != null && ui.contact._Sid != null && ui.contact._Sid.Length > 0)
                {
                    return ui.contact._Sid;
                }
            }
            return GetFetionId(uri, FriendsType.Buddy);
        }
    }
}
