/*
 * Loads the phone's call log through PhoneManager into a cached ArrayList. It sorts each entry by
 * call direction into one of three list boxes on frmPhoneHistory, after matching the entry's
 * number against the accepted, non-hidden contacts in ContactManager. A single lazily created
 * instance holds that cache, so the cache should be loaded before DeleteNodeByEntry or
 * DeleteAllNode(true) run, because they call Remove and Clear on it directly. Deletions and
 * renames act on the list box held by PhoneUIHistoryManager, where items are found by log entry
 * ID. GetPhoneLogEntry reloads the cache and converts it into TAMSContactLog records.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Imps.Client.Mobile.Api.PhoneLog;
using Imps.Client.Mobile.Controls;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Utility;
using System.Collections.Generic;
using Imps.Client.Mobile.CoreInterface;

namespace Imps.Client.Mobile.Sp.PhoneHistory
{
    /// <summary>
    /// 手机记录控制管理器
    /// </summary>
    public class PhoneHistoryControlManager
    {
        /// <summary>
        /// Shared instance, created on the first GetPhoneHistoryControlManagerInstance call and
        /// dropped by Dispose.
        /// </summary>
        private static PhoneHistoryControlManager _phoneHistoryManager;

        /// <summary>
        /// Log entries from the most recent load; each InitCallHistory or GetPhoneLogEntry call
        /// replaces the whole collection.
        /// </summary>
        private System.Collections.ArrayList _myCallHistoryColl;
        /// <summary>
        /// Written by InitCalledHistoryByType with the category of the last entry it placed in a
        /// list box.
        /// </summary>
        private CalledType _callType;

        /// <summary>
        /// Working copy of the current entry's number with any "+86" prefix removed, used for
        /// contact comparison.
        /// </summary>
        string m_FetionNumber = string.Empty;

        /// <summary>
        /// Private, so instances come only from the factory method below.
        /// </summary>
        private PhoneHistoryControlManager()
        {
        }

        /// <summary>
        ///获取记录管理器实例
        /// </summary>
        /// <returns></returns>
        public static PhoneHistoryControlManager GetPhoneHistoryControlManagerInstance()
        {
            // The first call builds the instance; later calls return the same one until Dispose
            // clears the reference.
            if (_phoneHistoryManager == null)
            {
                _phoneHistoryManager = new PhoneHistoryControlManager();
            }
            return _phoneHistoryManager;
        }

        public void Dispose()
        {
            // Clearing the static reference makes the next factory call build a fresh manager with
            // no cached log.
            _phoneHistoryManager = null;
        }

        /// <summary>
        /// 初始化通话记录
        /// </summary>
        public void InitCallHistory()
        {
            // Reloads the cache and then fills the three list boxes from it; this method does not
            // clear those boxes first.
            _myCallHistoryColl = PhoneManager.GetPhoneManagerInstance().GetPhoneLogColl(-1);
            InitCalledHistoryByType();
        }

        /// <summary>
        /// 初始化通话记录
        /// </summary>
        public void InitCallHistory(Imps.Client.Mobile.Controls.CallListBox callHistory,CalledType myCallType)
        {
            _myCallHistoryColl = PhoneManager.GetPhoneManagerInstance().GetPhoneLogColl(-1);

            InitCalledHistoryByType();
        }

        /// <summary>
        /// 获取通话记录
        /// </summary>
        /// <returns></returns>
        public System.Collections.ArrayList GetPhoneLogEntry()
        {
            // Both the result list and the cache are rebuilt on every call, so the output reflects
            // the log as it is now.
            ArrayList tmp = new ArrayList();
            _myCallHistoryColl = PhoneManager.GetPhoneManagerInstance().GetPhoneLogColl(-1);

            // A null log yields null rather than an empty list, so callers have to check for both.
            if (_myCallHistoryColl == null) { return null; }


            foreach (Imps.Client.Mobile.Api.PhoneLog.CallLogEntry entry in _myCallHistoryColl)
            {
                // Null slots in the log are skipped, so the result can be shorter than the log.
                if (entry != null)
                {
                    tmp.Add(CreatePhoneLogHistoryEntry(entry));
                }
            }
            return tmp;
        }

        /// <summary>
        /// Maps one log entry to a TAMSContactLog: the ID and start time become strings via
        /// ToString, and the direction enum is stored as its integer value.
        /// </summary>
        private Imps.Client.Mobile.CoreInterface.TAMSContactLog CreatePhoneLogHistoryEntry(Imps.Client.Mobile.Api.PhoneLog.CallLogEntry entry)
        {
            TAMSContactLog tmp = new TAMSContactLog();

            tmp.id =entry.ID.ToString();
            tmp.name = entry.Name;
            tmp.time = entry.StartTime.ToString();
            tmp.type = (int)entry.iom;

            return tmp;
        }

        /// <summary>
        /// Builds a path under the application's callState image folder and appends a stem chosen
        /// by direction; for example, an incoming entry gives the folder path plus "CH_In". No
        /// extension is added, any other direction value leaves just the folder path, and a null
        /// entry gives an empty string.
        /// </summary>
        private string GetCallImagePaht(CallLogEntry entry)
        {
            if (entry == null) { return string.Empty; }
            String tmp = String.Empty;
            tmp = ToolsUtility.GetApplicationPath("\\Fetion\\Images\\callState\\");
            switch (entry.iom)//I 表示Incoming —— 来电 O 表示Outgoing —— 去电 U 表示Unknown未知
            {
                case CallLogEntry.enumIOM.I:
                    tmp += "CH_In";
                    break;
                case CallLogEntry.enumIOM.O:
                    tmp += "CH_Out";
                    break;
                case CallLogEntry.enumIOM.U:
                    tmp += "CH_Un";
                    break;
                default:
                    break;
            }
            return tmp;
        }

        /// <summary>
        /// For each non-null entry, first looks for a matching contact, then appends the entry to a
        /// frmPhoneHistory list box: incoming and connected calls go to getCallListbox, outgoing
        /// calls to dailCallListbox, unknown calls to noCallListbox. Incoming calls that did not
        /// connect match none of the branches and are not added anywhere.
        /// </summary>
        private void InitCalledHistoryByType()
        {
            if (_myCallHistoryColl != null && _myCallHistoryColl.Count > 0)
            {
                foreach (Imps.Client.Mobile.Api.PhoneLog.CallLogEntry entry in _myCallHistoryColl)
                {
                    bool isFriend = false;
                    if (entry != null)
                    {
                        isFriend = false;
                        // Contact matching is skipped when there is no contact store or the
                        // entry's number is empty.
                        if (ContactManager._Contacts != null && entry.Number != string.Empty)
                        {
                            foreach (UserInfo info in ContactManager._Contacts.UserInfoList.Values)
                            {
                                // Strips the "+86" country prefix, so "+8612345678901" compares
                                // equal to a stored mobile number "12345678901".
                                if (entry.Number.StartsWith("+86"))
                                {
                                    m_FetionNumber = entry.Number.Substring(3);
                                }
                                else
                                {
                                    m_FetionNumber = entry.Number;
                                }

                                // A contact matches only on an exact mobile number, not hidden,
                                // with an accepted relation. The first match copies its URI,
                                // nickname and Sid onto the entry and ends the search.
                                if (info.contact.MobileNo == m_FetionNumber && info.contact._friendsType != FriendsType.HiddenBuddies && info.contact._relation_status == RelationStatus.Accept)
                                {
                                    entry.GetUri = info.contact._Uri;
                                    entry.GetFetionName = info.contact._nickName;
                                    entry.GetFetionNumber = info.contact._Sid;

                                    isFriend = true;
                                    break;
                                }
                            }
                        }
                        // The buddy flag is only ever set here, never cleared, so an entry matched
                        // on an earlier load keeps it.
                        if (isFriend)
                        {
                            entry.isFetionBuddy = true;
                        }

                        // The three checks are separate ifs, but the direction values differ, so
                        // each entry lands in at most one box.
                        if (entry.iom == CallLogEntry.enumIOM.I && entry.Connected)
                        {
                            _callType = CalledType.accepted;
                            frmPhoneHistory.getCallListbox.Push_Back(CreateCallHistoryItem(entry));
                        }

                        if (entry.iom == CallLogEntry.enumIOM.O)
                        {
                            _callType = CalledType.called;
                            frmPhoneHistory.dailCallListbox.Push_Back(CreateCallHistoryItem(entry));
                        }

                        if (entry.iom == CallLogEntry.enumIOM.U)
                        {
                            _callType = CalledType.unAccepted;
                            frmPhoneHistory.noCallListbox.Push_Back(CreateCallHistoryItem(entry));
                        }
                    }
                }
            }
        }

        private void InitCalledHistoryByType(CalledType type)
        {
            if (_myCallHistoryColl != null && _myCallHistoryColl.Count > 0)
            {
                foreach (Imps.Client.Mobile.Api.PhoneLog.CallLogEntry entry in _myCallHistoryColl)
                {
                    if (entry != null)
                    {
                        if (type == CalledType.all)
                        {
                        }

                        if (type == CalledType.accepted && entry.iom == CallLogEntry.enumIOM.I && entry.Connected)
                        {
                        }

                        if (type == CalledType.called && entry.iom == CallLogEntry.enumIOM.O)
                        {
                        }

                        if (type == CalledType.unAccepted && entry.iom == CallLogEntry.enumIOM.U)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each call creates a new item, so an entry pushed twice appears twice.
        /// </summary>
        private Imps.Client.Mobile.Controls.CallListBoxItem CreateCallHistoryItem(Imps.Client.Mobile.Api.PhoneLog.CallLogEntry entry)
        {
            Imps.Client.Mobile.Controls.CallListBoxItem tmp = new CallListBoxItem(entry);
            return tmp;
        }

        /// <summary>
        /// Display name with fallbacks: the entry's Name, else its Number, else "未知", which also
        /// covers a null entry. For example, Name "" and Number "10086" gives "10086".
        /// </summary>
        public string ParseName(Imps.Client.Mobile.Api.PhoneLog.CallLogEntry entry)
        {
            string tmp = null;

            if (entry != null)
            {
                if (entry.Name == null || entry.Name == "")
                {
                    tmp = entry.Number;
                }
                else
                {
                    tmp = entry.Name;
                }
            }

            if (tmp == null || tmp == "")
            {
                tmp = "未知";
            }

            return tmp;
        }

        /// <summary>
        /// Call length is EndTime minus StartTime in TimeSpan.ToString form; for example, a
        /// 95-second call gives "00:01:35". A null entry falls back to "0:00:00".
        /// </summary>
        private string ParseDuration(Imps.Client.Mobile.Api.PhoneLog.CallLogEntry entry)
        {
            string tmp = String.Empty;

            if (entry != null)
            {
                tmp = ((TimeSpan)(entry.EndTime - entry.StartTime)).ToString();
            }

            if (tmp == null || tmp == "")
            {
                tmp = "0:00:00";
            }

            return tmp;
        }

        /// <summary>
        /// 依据记录信息删除结点
        /// </summary>
        /// <param name="entry">电话记录项</param>
        public void DeleteNodeByEntry(Imps.Client.Mobile.Api.PhoneLog.CallLogEntry entry)
        {
        
            // Finds the visible item by log ID; entry must not be null, because its ID is read
            // straight away.
            CallListBoxItem tmpItem = GetCallHistoryItemById(entry.ID);

            // The entry leaves the cache only when a visible item was found; an entry with no
            // visible item stays cached.
            if (tmpItem != null)
            {
                // Removes the row from the PhoneUIHistoryManager list box, then Invalidate
                // repaints it so the row disappears.
                PhoneUIHistoryManager.GetHistoryManagerInstance()._callListBox.Remove(tmpItem);

                _myCallHistoryColl.Remove(entry);
                PhoneUIHistoryManager.GetHistoryManagerInstance()._callListBox.Invalidate();
            }

        }

        /// <summary>
        /// 全部删除结点
        /// </summary>
        public void DeleteAllNode(bool isClearCache)
        {
         
            // Targets the list box held by PhoneUIHistoryManager; a missing or empty box leaves
            // everything, the cache included, untouched.
            Imps.Client.Mobile.Controls.CallListBox history = PhoneUIHistoryManager.GetHistoryManagerInstance()._callListBox;

            if (history != null && history.Count > 0)
            {
                history.Clear();
                // With false, the entries stay cached and the list can be refilled from them
                // without reloading the phone log.
                if (isClearCache)
                {
                    _myCallHistoryColl.Clear();
                }
                history.Invalidate();
            }
        }

        /// <summary>
        /// Clears the visible list but keeps the cached entries.
        /// </summary>
        public void FilterCalledItem(CalledType type)
        {
            DeleteAllNode(false);
        }

        /// <summary>
        /// 更新结点信息
        /// </summary>
        /// <param name="entry"></param>
        public void UpdateNodeInfo(Imps.Client.Mobile.Api.PhoneLog.CallLogEntry entry)
        {
           // Passes the entry to PhoneUIHistoryManager, which renames every visible item that has
           // the same number.
           PhoneUIHistoryManager.GetHistoryManagerInstance().UpdateCallHistoryItems(entry);
        }

        /// <summary>
        /// 获取结点位置项
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private Imps.Client.Mobile.Controls.CallListBoxItem GetCallHistoryItemById(int id)
        {
            // Linear scan of the list box that returns the first item whose entry ID equals id, or
            // null when none matches or the box is missing or empty.
            Imps.Client.Mobile.Controls.CallListBox history = PhoneUIHistoryManager.GetHistoryManagerInstance()._callListBox;
            if (history != null && history.Count > 0)
            {
                for (int index = 0; index < history.Count; index++)
                {
                    CallListBoxItem tmpItem = (Imps.Client.Mobile.Controls.CallListBoxItem)history.GetItem(index);

                    if (tmpItem != null)
                    {
                        Imps.Client.Mobile.Api.PhoneLog.CallLogEntry tmpEntry = tmpItem.CallLogEntry;
                        if (tmpEntry != null && tmpEntry.ID == id)
                        {
                            return tmpItem;
                        }
                    }
                }
            }
            return null;
        }
    }
}
