/*
 * Fills a CallHistoryList with one item for each cached call-log entry and keeps that list and the
 * cache in step. InitCallHistory runs first. It caches the phone-log collection from PhoneManager,
 * stores the list and shows every entry. FilterCalledItem clears the displayed items, leaves the
 * cache alone, and refills the list from the cache for one call type. Deletion, lookup and
 * renaming act on the CallHistoryList held by UIHistoryManager, which GetPhoneHistoryPage sets to
 * the same list it passes in here. The class is a lazily created singleton whose Dispose only
 * drops the static reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Imps.Client.Mobile.Api.PhoneLog;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.Status;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp.History
{
    public class PhoneHistoryControlManager
    {
        private static PhoneHistoryControlManager _phoneHistoryManager;
        /// <summary>
        /// Cached call-log entries that every filter pass reads from. DeleteNodeByEntry shrinks it,
        /// so a later filter does not bring back a deleted call.
        /// </summary>
        private ArrayList _myCallHistoryColl;
        public CallHistoryList _callHistory;

        private PhoneHistoryControlManager() { }

        public static PhoneHistoryControlManager GetPhoneHistoryControlManagerInstance()
        {
            if (_phoneHistoryManager == null)
                _phoneHistoryManager = new PhoneHistoryControlManager();
            return _phoneHistoryManager;
        }

        public void Dispose()
        {
            _phoneHistoryManager = null;
        }

        public void InitCallHistory(CallHistoryList callHistory)
        {
            _myCallHistoryColl = PhoneManager.GetPhoneManagerInstance().GetPhoneLogColl();
            _callHistory = callHistory;
            InitCalledHistoryByType(CalledType.all);
        }


        /// <summary>
        /// Direction is tested through iom. "accepted" also requires Connected, so an incoming call
        /// that never connected appears only under "all". A missing or empty cache shows a single
        /// placeholder item instead. When the cache has entries but none match the filter, no
        /// placeholder is added.
        /// </summary>
        private void InitCalledHistoryByType(CalledType type)
        {
            if (_myCallHistoryColl != null && _myCallHistoryColl.Count != 0)
            {
                foreach (CallLogEntry entry in _myCallHistoryColl)
                {
                    if (entry == null)
                        continue;
                    if (type == CalledType.all)
                        _callHistory.ListControlItems.Add(CreateCallHistoryItem(entry));
                    else if (type == CalledType.accepted && entry.iom == CallLogEntry.enumIOM.InCall && entry.Connected)
                        _callHistory.ListControlItems.Add(CreateCallHistoryItem(entry));
                    else if (type == CalledType.called && entry.iom == CallLogEntry.enumIOM.OutCall)
                        _callHistory.ListControlItems.Add(CreateCallHistoryItem(entry));
                    else if (type == CalledType.unAccepted && entry.iom == CallLogEntry.enumIOM.MissedCall)
                        _callHistory.ListControlItems.Add(CreateCallHistoryItem(entry));
                }
                _callHistory.SelectedIndex = 0;
            }
            else
            {
                InitEmptyCallHistory();
                return;
            }
            _callHistory.Invalidate();
        }

        /// <summary>
        /// The entry is stored in tag so that ID lookups and GetCurrentCallLogEntry can read it
        /// back from the list item.
        /// </summary>
        private CallHistoryListItem CreateCallHistoryItem(CallLogEntry entry)
        {
            CallHistoryListItem item = new CallHistoryListItem();
            item.Text = ParseName(entry);
            item.DateTime = entry.StartTime.ToString();
            item.DueTime = ParseDuration(entry);
            item.PhoneNumber = entry.Number;
            item.PrefixImage = GetCallImage(entry);
            item.tag = entry;
            return item;
        }

        /// <summary>
        /// An entry whose direction is none of the three cases gets a null prefix image.
        /// </summary>
        private Image GetCallImage(CallLogEntry entry)
        {
            Image value = null;
            switch (entry.iom)
            {
                case CallLogEntry.enumIOM.InCall:
                    value = ToolsUtility.GetResourceImage("CH_In");
                    break;
                case CallLogEntry.enumIOM.OutCall:
                    value=ToolsUtility.GetResourceImage("CH_Out");
                    break;
                case CallLogEntry.enumIOM.MissedCall:
                    value=ToolsUtility.GetResourceImage("CH_Un");
                    break;
            }
            return value;
        }

        private void InitEmptyCallHistory()
        {
            _callHistory.ListControlItems.Add(CreateEmptyHistoryItem());
            _callHistory.Invalidate();
        }

        /// <summary>
        /// The placeholder has only text and the IsEmptyHistory flag. It has no CallLogEntry tag,
        /// so ID lookups pass over it.
        /// </summary>
        private CallHistoryListItem CreateEmptyHistoryItem()
        {
            CallHistoryListItem item = new CallHistoryListItem();
            item.IsEmptyHistory = true;
            item.Text = StringTable.HistoryText.Panel_No_Call_To_Display;
            return item;
        }

        /// <summary>
        /// Falls back from name to number. When both are empty, or the entry is null, a fixed
        /// placeholder text is returned, so the result is never null or empty.
        /// </summary>
        public String ParseName(CallLogEntry entry)
        {
            String name = null;
            if (entry != null)
            {
                if (entry.Name == null || entry.Name == "")
                    name = entry.Number;
                else
                    name = entry.Name;
            }
            if (name == null || name == "")
                name = "未知";
            return name;
        }

        /// <summary>
        /// Duration is EndTime minus StartTime, formatted by TimeSpan.ToString. For example, a
        /// start of 10:00:00 and an end of 10:02:05 give "00:02:05".
        /// </summary>
        private String ParseDuration(CallLogEntry entry)
        {
            String due = String.Empty;
            if (entry != null)
                due = entry.EndTime.Subtract(entry.StartTime).ToString();
            if (due == null || due == "")
                due = "0:00:00";
            return due;
        }

        /// <summary>
        /// The item is found by ID among the displayed items. If the entry is not currently shown,
        /// for example because it is filtered out, neither the list nor the cache changes. The
        /// cache removal uses ArrayList.Remove, which matches by Equals.
        /// </summary>
        public void DeleteNodeByEntry(CallLogEntry entry)
        {
            CallHistoryListItem removeItem = GetCallHistoryItemById(entry.ID);
            if (removeItem != null)
            {
                UIHistoryManager.GetHistoryManagerInstance()._callHistory.ListControlItems.Remove(removeItem);
                _myCallHistoryColl.Remove(entry);
                UIHistoryManager.GetHistoryManagerInstance()._callHistory.Invalidate();
            }
        }

        /// <summary>
        /// Does nothing when the list has no items, so the cache is not cleared in that case
        /// either. With isClearCache false, as used by filtering, the cache is kept for refilling.
        /// With true, the cache is emptied and the placeholder item is shown.
        /// </summary>
        public void DeleteAllNode(Boolean isClearCache)
        {
            CallHistoryList callHistory = UIHistoryManager.GetHistoryManagerInstance()._callHistory;
            if (callHistory != null && callHistory.ListControlItems != null && callHistory.ListControlItems.Count != 0)
            {
                callHistory.ListControlItems.Clear();
                if (isClearCache)
                {
                    _myCallHistoryColl.Clear();
                    InitEmptyCallHistory();
                }
                callHistory.Invalidate();
            }
        }

        /// <summary>
        /// Clearing first is needed because InitCalledHistoryByType only appends items.
        /// </summary>
        public void FilterCalledItem(CalledType type)
        {
            DeleteAllNode(false);
            InitCalledHistoryByType(type);
        }

        /// <summary>
        /// Delegates to UIHistoryManager, which renames every displayed item whose phone number
        /// matches the entry.
        /// </summary>
        public void UpdateNodeInfo(CallLogEntry entry)
        {
            UIHistoryManager.GetHistoryManagerInstance().UpdateCallHistoryItems(entry);
        }

        /// <summary>
        /// Returns the first displayed item whose tagged entry has this ID, or null. Null items and
        /// placeholder items are skipped.
        /// </summary>
        private CallHistoryListItem GetCallHistoryItemById(int id)
        {
            CallHistoryList callHistory = UIHistoryManager.GetHistoryManagerInstance()._callHistory;
            if (callHistory != null && callHistory.ListControlItems != null && callHistory.ListControlItems.Count != 0)
            {
                foreach (CallHistoryListItem item in callHistory.ListControlItems)
                {
                    if (item == null)
                        continue;
                    CallLogEntry entry = item.tag as CallLogEntry;
                    if (entry == null)
                        continue;
                    if (entry.ID == id)
                        return item;
                }
            }
            return null;
        }
    }
}
