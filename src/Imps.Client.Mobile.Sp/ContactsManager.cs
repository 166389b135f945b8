/*
 * Answers contact-list questions for the UI from the shared ContactManager._Contacts data: lookups
 * by uri, sid or phone number, group-count checks, and the sorted name lists used to build the
 * contact tree. Every member is static and reads the same global group and user dictionaries,
 * several of them under ToolsUtility._lockobj4ContactList so enumeration does not run while the
 * list is changed elsewhere. Lookups return a default (null, "", FriendsType.None,
 * StatusType.Unknow) for an empty or unknown uri, and name lookups fall back to the number
 * returned by ContactsManagerEx. GetFemooBySms also writes a derived service number back into the
 * shared system configuration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;
using System.Windows.Forms;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Util.CommonUtil;
using Imps.Client.Mobile.Poom;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Utility.Protocol2005;
using Imps.Client.Mobile.Api.Poom;
using Imps.Client.Mobile.Controls.OutputPanel;
using Imps.Client.Mobile.Controls.TreeViewEx;
using System.Collections.Specialized;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// Holds no instance state, so creating an instance gives access to nothing beyond the static
    /// members.
    /// </summary>
    public class ContactsManager
    {
        public ContactsManager()
        {
        }

        /// <summary>联系人数和在线联系人数（联系人列表初始化时记下）</summary>
        public static int _totalContactCount;
        public static int _onlineContactCount;

        /// <summary>
        /// Stores both counts as given, without checks, replacing whatever was recorded before.
        /// </summary>
        public static void AssignContactCount(int totalCount, int onlineCount)
        {
            _totalContactCount = totalCount;
            _onlineContactCount = onlineCount;
        }
        /// <summary>
        /// 是否只有一个组,可以用来隐藏组节点
        /// </summary>
        /// <returns></returns>
        public static bool CheckGroupLastOne()
        {
            // A missing or empty group list counts as "only one group". More than three groups
            // returns false at once. Otherwise the groups are counted while skipping ids "-1",
            // "-3" and ToolsUtility._NotInGroupIdentity, and the result is true when at most one
            // remains. For example, groups "-1", "-3" and "7" leave a count of 1, so the result is
            // true.
            if (ContactManager._Contacts == null || ContactManager._Contacts.GroupList == null || ContactManager._Contacts.GroupList.Count == 0)
            {
                return true;
            }
            else
            {
                // The null and count checks above run before the lock is taken; only the
                // enumeration below runs under the shared contact-list lock.
                lock (ToolsUtility._lockobj4ContactList)
                {
                    if (ContactManager._Contacts.GroupList.Count > 3)
                    {
                        return false;
                    }
                    int count = 0;
                    foreach (Group g in ContactManager._Contacts.GroupList.Values)
                    {
                        // 去掉手机通讯录等特殊组和未分组
                        if (g.id != "-1" && g.id != "-3" && g.id != ToolsUtility._NotInGroupIdentity)
                        {
                            count++;
                        }
                    }
                    if (count > 1)
                    {
                        return false;
                    }

                    return true;
                }

            }
        }
        /// <summary>
        /// 判断是否没有组（除了未分组）
        /// </summary>
        /// <returns></returns>
        public static bool CheckNoGroup()
        {
            // Returns true for a missing or empty group list. Only a list of one or two groups is
            // inspected, and it counts as "no group" when every entry has id "-1" or "-3". Three
            // or more groups always give false. Unlike CheckGroupLastOne, the
            // ToolsUtility._NotInGroupIdentity group is not skipped here.
            if (ContactManager._Contacts == null || ContactManager._Contacts.GroupList == null || ContactManager._Contacts.GroupList.Count == 0)
            {
                return true;
            }
            else if (ContactManager._Contacts.GroupList.Count == 1 || ContactManager._Contacts.GroupList.Count == 2)
            {
                lock (ToolsUtility._lockobj4ContactList)
                {
                    foreach (Group g in ContactManager._Contacts.GroupList.Values)
                    {
                        if (g.id != "-1" && g.id != "-3")
                        {
                            return false;
                        }
                    }
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Resolves through ContactManager._Contacts.GetUserInfo, and a uri that is not in the list
        /// gives null.
        /// </summary>
        public static Contact GetContactByUri(string uri)
        {
            UserInfo ui = ContactManager._Contacts.GetUserInfo(uri);
            if (ui != null)
            {
                return ui.contact;
            }
            return null;
        }

        public static string GetUserNickName(string uri)
        {
            // An empty or null uri gives the default buddy nickname. A uri not in the contact list
            // gives its number from GetFemooNumber instead of a name.
            if (uri == null || uri == "")
            {
                return StringTable.CommonClass.Buddy_Default_NickName_String;
            }
            UserInfo ui = ContactManager._Contacts.GetUserInfo(uri);
            if (ui != null)
            {
                return ui.contact.GetNickName;
            }
            else
            {
                return GetFemooNumber(uri);
            }
        }

        /// <summary>
        /// 获取联系人飞信号码
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static string GetFemooNumber(string uri)
        {
            return ContactsManagerEx.GetFemooNumber(uri);
        }

        public static string GetFemooBySms(string smsBuddyNumber)
        {
            // Turns an SMS sender address into the number shown for it. Without a configured
            // sms_service_no the result is "". A number that starts with the group service number
            // is returned unchanged. Otherwise every occurrence of sms_service_no is removed, a
            // remainder longer than four characters loses one leading "0", and a remainder of one
            // to four characters is replaced by the whole extracted number.
            if (smsBuddyNumber == null || smsBuddyNumber == "")
            {
                return "";
            }
            // Extraction happens only when '<' appears after the first character; for example,
            // "Ann<12345678>" becomes "12345678".
            if (smsBuddyNumber.IndexOf('<') > 0)
            {
                smsBuddyNumber = smsBuddyNumber.Substring(smsBuddyNumber.IndexOf('<') + 1, smsBuddyNumber.IndexOf('>') - smsBuddyNumber.IndexOf('<') - 1);
            }

            if (ToolsUtility._systemConfig != null && ToolsUtility._systemConfig.ServiceNo != null && ToolsUtility._systemConfig.ServiceNo.sms_service_no != null && ToolsUtility._systemConfig.ServiceNo.sms_service_no != "")
            {
                // PGGroup_Service_No is filled lazily on the shared configuration as
                // sms_service_no followed by PGGroupNumber, so later calls and any other reader of
                // the configuration see the derived value.
                if (ToolsUtility._systemConfig.ServiceNo.PGGroup_Service_No == null || ToolsUtility._systemConfig.ServiceNo.PGGroup_Service_No == "")
                {
                    ToolsUtility._systemConfig.ServiceNo.PGGroup_Service_No = ToolsUtility._systemConfig.ServiceNo.sms_service_no + PGGroupNumber;
                }
                if (smsBuddyNumber.StartsWith(ToolsUtility._systemConfig.ServiceNo.PGGroup_Service_No))
                {
                    return smsBuddyNumber;
                }
                else
                {
                    // Worked example with sms_service_no "10". "1012345678" becomes "12345678",
                    // which is longer than four characters and has no leading "0", so it is
                    // returned. "101234" becomes "1234", which is too short, so "101234" is
                    // returned as is. Replace removes every occurrence of the service number, not
                    // only a leading one.
                    string number = smsBuddyNumber.Replace(ToolsUtility._systemConfig.ServiceNo.sms_service_no, "");
                    if (number != null && number != "")
                    {
                        if (number.Length > 4)
                        {
                            if (number.StartsWith("0"))
                            {
                                return (number.Remove(0, 1));
                            }
                            else
                            {
                                return number;
                            }
                        }
                        else
                        {
                            number = smsBuddyNumber;
                        }
                    }

                    // An input that consisted only of service-number text leaves an empty
                    // remainder, which is returned here as "".
                    return number;
                }
            }
            else
            {
                return "";
            }

        }

        /// <summary>
        /// 获取联系人飞信号码
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="friendType"></param>
        /// <returns></returns>
        public static string GetFemooNumber(string uri, FriendsType friendType)
        {
            // Same lookup as GetFemooNumber(uri), but it passes the relationship type on to
            // ContactsManagerEx.GetFetionId.
            return ContactsManagerEx.GetFetionId(uri, friendType);
        }

        public static string GetNickNamesByUris(ArrayList uriList)
        {
            // Builds a comma-separated list of display names for the given uris and skips the
            // logged-in user's own uri. A known contact contributes its nickname, and any other
            // uri contributes ContactsManagerEx.GetFetionId. For ["a", own uri, "b"] with only "a"
            // known, the result is "NickOfA,IdOfB".
            StringBuilder sb = new StringBuilder(15);
            if (uriList == null)
            {
                return "";
            }
            bool isHaveOtherUris = false;
            UserInfo uInfo = null;
            // Locks the ArrayList's own SyncRoot, not the contact-list lock, so this only excludes
            // code that also locks this list's SyncRoot.
            lock (uriList.SyncRoot)
            {
                foreach (string uri in uriList)
                {
                    if (uri == AccountsManager._MyUserInfoConfig.userInfo.contact._Uri)
                    {
                        continue;
                    }
                    uInfo = ContactManager._Contacts.GetUserInfo(uri);
                    if (uInfo != null)
                    {
                        sb.Append(ContactsManagerEx.GetNickName(uInfo.contact));
                        sb.Append(",");
                        isHaveOtherUris = true;
                    }
                    else
                    {
                        sb.Append(ContactsManagerEx.GetFetionId(uri, FriendsType.Friend));
                        sb.Append(",");
                        isHaveOtherUris = true;
                    }
                }
            }
            // Each appended entry ends with a comma, so the last character is removed. When only
            // the own uri was present, or the list was empty, the result is "".
            if (isHaveOtherUris)
            {
                return sb.ToString().Remove(sb.Length - 1, 1);
            }
            return "";
        }

        public static UserInfo GetUserDetailsByUri(string uri)
        {
            // An empty or null uri gives null without consulting the contact list.
            if (uri == "" || uri == null)
            {
                return null;
            }
            return ContactManager._Contacts.GetUserInfo(uri);
        }
        
        public static string GetNickNameAndSidByUri(string uri, out string sid)
        {
            // sid is cleared first, so it is assigned on every path, including the null returns
            // for an empty or unknown uri.
            sid = "";
            if (uri == null || uri == "")
            {
                return null;
            }
            UserInfo ui = ContactManager._Contacts.GetUserInfo(uri);
            if (ui != null)
            {
                if (ui.contact._Sid == "")
                {
                    //如果新生或者从客户端屏蔽来的联系人注册了飞信帐号，需要处理这种情况
                    sid = GetFemooNumber(uri);
                }
                else
                {
                    sid = ui.contact._Sid;
                }
                return ContactsManagerEx.GetNickName(ui.contact);
            }
            return null;
        }

        /// <summary>
        /// 通过飞信号码获取联系人uri
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        public static string GetUriBySid(string sid)
        {
            // Goes through GetContactBySid, so a value of 11 or more characters is matched as a
            // mobile number rather than a sid.
            Contact contact = GetContactBySid(sid);
            if (contact != null)
            {
                return contact._Uri;
            }

            return null;
        }

        public static Contact GetContactBySid(string sid)
        {
            // Scans every user under the contact-list lock. A sid of 11 or more characters is
            // compared with MobileNo, and a shorter one with _Sid. The first match in the
            // dictionary's enumeration order is returned, and null is returned when nothing
            // matches or the list is missing.
            if (sid == null || sid == "")
            {
                return null;
            }

            if (ContactManager._Contacts != null && ContactManager._Contacts.UserInfoList != null)
            {
                lock (ToolsUtility._lockobj4ContactList)
                {
                    foreach (UserInfo objUserInfo in ContactManager._Contacts.UserInfoList.Values)
                    {
                        if (sid.Length >= 11)
                        {
                            if (objUserInfo.contact.MobileNo == sid)
                            {                                
                                return objUserInfo.contact;
                            }
                        }
                        else
                        {
                            if (objUserInfo.contact._Sid == sid)
                            {                                
                                return objUserInfo.contact;
                            }
                        }
                    }
                }
            }
            return null;
        }

        public static FriendsType GetFriendType(string uri)
        {
            // An empty uri and a uri not in the contact list both give FriendsType.None, so a
            // caller cannot tell the two apart.
            if (uri == null || uri == "")
            {
                return FriendsType.None;
            }

            UserInfo ui = ContactManager._Contacts.GetUserInfo(uri);
            if (ui != null)
            {
                return ui.contact._friendsType;
            }

            return FriendsType.None;
        }

        public static StatusType GetStatuType(string uri)
        {
            // As with GetFriendType, empty and unknown uris both give StatusType.Unknow.
            if (uri == null || uri == "")
            {
                return StatusType.Unknow;
            }
            UserInfo ui = ContactManager._Contacts.GetUserInfo(uri);
            if (ui != null)
            {
                return ui.contact._statuType;
            }

            return StatusType.Unknow;
        }

        public static bool IsHaveSubBuddy(string groupId, RspContacts contactsListInfo)
        {
            // Works on the contact-list response passed in, not on the global list. Returns true
            // when any user's _parentContactListId, parsed by MobileString.ParseUri with a space
            // separator, contains groupId. A null response, or one with no groups or no users,
            // gives false.
            if (contactsListInfo == null || contactsListInfo.GroupList.Count == 0 || contactsListInfo.UserInfoList.Count == 0)
            {
                return false;
            }
            foreach (UserInfo ui in contactsListInfo.UserInfoList.Values)
            {
                string[] parentListIds = MobileString.ParseUri(ui.contact._parentContactListId, ' ');
                // A user whose parent list cannot be parsed is skipped, not treated as a match.
                if (parentListIds == null)
                {
                    continue;
                }
                foreach (string id in parentListIds)
                {
                    if (groupId == id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #region 生成树菜单的数据

        /// <summary>
        /// 返回组的列表和好友排过序的列表
        /// </summary>
        /// <param name="isGroups"></param>
        /// <returns></returns>
        public static ArrayList GroupSort(bool isGroups)
        {
            // With isGroups true, the result holds the group names sorted by ArrayList.Sort.
            // Otherwise it holds one string per user, the nickname immediately followed by the
            // uri, in four blocks: other contacts, then offline mobile or nonexistent users, then
            // strangers, then offline users with SMS closed. Each block is sorted with
            // BuddyCompareEx separately, so entries never move between blocks.
            ArrayList _list = new ArrayList();
            if (isGroups)
            {
                //组名按字母排序，新组排在最后面
                bool isContainNewGroup = false;
                Group newGroup = null;
                foreach (Group objGroup in ContactManager._Contacts.GroupList.Values)
                {
                    if (objGroup.id == "-1")
                    {
                        isContainNewGroup = true;
                        newGroup = objGroup;
                    }
                    else
                    {
                        _list.Add(objGroup.name);
                    }
                }
                if (isContainNewGroup)
                {
                    _list.Add(newGroup.name);
                }
                _list.Sort();
            }
            else
            {
                ArrayList _StrangerOrder = new ArrayList();     //未认证联系人
                ArrayList _BuddyOrder = new ArrayList();      //其他好友
                ArrayList _MobileUserOrder = new ArrayList();     //离线的手机用户
                ArrayList _OtherUserOrder = new ArrayList();      //离线且关闭了短信接收的联系人

                foreach (UserInfo objUserInfo in ContactManager._Contacts.UserInfoList.Values)
                {
                    // Stranger is tested before presence, so a stranger goes into its block
                    // whether online or offline.
                    if (objUserInfo.contact._friendsType == FriendsType.Stranger)  //非好友排序
                    {
                        // Appending the uri keeps entries distinct when nicknames are equal, and
                        // orders such entries by uri.
                        _StrangerOrder.Add(objUserInfo.contact.GetNickName + objUserInfo.contact._Uri);
                        continue;
                    }
                    // An offline or unknown contact whose AcceptSMS is none of MobileUser,
                    // NonexistentUser or Closed falls through to the buddy block together with
                    // online contacts.
                    if (objUserInfo.contact._statuType == StatusType.Offline || objUserInfo.contact._statuType == StatusType.Unknow)	//离线
                    {
                        if (objUserInfo.contact.AcceptSMS == RelationStatus.MobileUser || objUserInfo.contact.AcceptSMS == RelationStatus.NonexistentUser)
                        {
                            _MobileUserOrder.Add(objUserInfo.contact.GetNickName + objUserInfo.contact._Uri);
                            continue;
                        }
                        if (objUserInfo.contact.AcceptSMS == RelationStatus.Closed)
                        {
                            _OtherUserOrder.Add(objUserInfo.contact.GetNickName + objUserInfo.contact._Uri);
                            continue;
                        }
                    }

                    _BuddyOrder.Add(objUserInfo.contact.GetNickName + objUserInfo.contact._Uri);
                }

                IComparer myComparer = new BuddyCompareEx();
                _BuddyOrder.Sort(myComparer);
                _MobileUserOrder.Sort(myComparer);
                _StrangerOrder.Sort(myComparer);
                _OtherUserOrder.Sort(myComparer);


                _list.AddRange(_BuddyOrder);
                _list.AddRange(_MobileUserOrder);
                _list.AddRange(_StrangerOrder);
                _list.AddRange(_OtherUserOrder);
            }
            return _list;
        }

        internal class BuddyCompareEx : IComparer
        {
            /// <summary>
            /// Compares the items as strings with String.Compare(string, string), which is
            /// culture-sensitive. An item that is not a string becomes null, and null sorts before
            /// any string.
            /// </summary>
            public int Compare(Object s1, Object s2)
            {
                string strA = s1 as string;
                string strB = s2 as string;
                return String.Compare(strA, strB);
            }
        }

        #endregion

        #region UI操作用到的方法

        public static bool CheckContactListDate()
        {
            // Returns true only when both the group list and the user list exist and are
            // non-empty.
            if (ContactManager._Contacts.GroupList == null || ContactManager._Contacts.GroupList.Count == 0
                ||
                ContactManager._Contacts.UserInfoList == null || ContactManager._Contacts.UserInfoList.Count == 0)
            {
                return false;
            }
            return true;
        }

        public static bool IsFetionBuddy(HybridDictionary _addressListPhoneColl)
        {
            // Treats each value of the dictionary as a phone number and ignores the keys. Returns
            // true at the first value that equals some contact's MobileNo, and false for a null or
            // empty dictionary.
            if (_addressListPhoneColl == null || _addressListPhoneColl.Count == 0)
            {
                return false;
            }
            foreach (DictionaryEntry l_address in _addressListPhoneColl)
            {
                if (ContactsManager.IsFetionBuddyByPhoneNumber(l_address.Value as string)) return true;
            }
            return false;
        }

        public static bool IsFetionBuddyByPhoneNumber(string phoneNumber)
        {
            // Uses exact string equality with MobileNo, with no normalisation of number formats.
            if (ContactManager._Contacts != null && ContactManager._Contacts.UserInfoList != null && ContactManager._Contacts.UserInfoList.Count != 0)
            {
                foreach (DictionaryEntry _userInfo in ContactManager._Contacts.UserInfoList)
                {
                    UserInfo userInfo = _userInfo.Value as UserInfo;
                    if (userInfo != null && phoneNumber == userInfo.contact.MobileNo)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool CheckEqualSmsNumber(string resSmsNumber, string tergSmsNumber)
        {
            // Two numbers count as equal when either one ends with the other. For example,
            // "0012345" and "12345" match. An empty or null argument never matches.
            if (resSmsNumber == null || resSmsNumber.Length == 0)
            {
                return false;
            }
            if (tergSmsNumber == null || tergSmsNumber.Length == 0)
            {
                return false;
            }

            if (resSmsNumber == tergSmsNumber || resSmsNumber.EndsWith(tergSmsNumber) || tergSmsNumber.EndsWith(resSmsNumber))
            {
                return true;
            }

            return false;
        }

        #endregion


        #region 属性区

        /// <summary>
        /// Suffix that GetFemooBySms appends to sms_service_no when it fills an empty
        /// PGGroup_Service_No.
        /// </summary>
        private static string PGGroupNumber = "055";
        #endregion
    }
}
