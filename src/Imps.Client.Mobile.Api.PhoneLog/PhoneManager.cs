using System;
using System.Collections;

using Imps.Client.Mobile.Poom;

namespace Imps.Client.Mobile.Api.PhoneLog
{
    /// <summary>
    /// 手机通话记录管理: reads and edits the phone's call log (calllog.txt of the phone's folder:
    /// id, number, name, kind I/O/U, start, end, connected 0/1).
    /// </summary>
    public class PhoneManager
    {
        #region 字段

        private const string CallLogFile = "calllog.txt";
        private const string CallLogHeader = "id\tnumber\tname\tkind (I/O/U)\tstart\tend\tconnected (0/1)";

        private static PhoneManager _instance;

        #endregion

        private PhoneManager()
        {
        }

        public static PhoneManager GetPhoneManagerInstance()
        {
            if (_instance == null)
                _instance = new PhoneManager();
            return _instance;
        }

        #region 读取

        /// <summary>
        /// All calls, newest first.
        /// </summary>
        public ArrayList GetPhoneLogColl()
        {
            return GetPhoneLogColl(-1);
        }

        /// <summary>
        /// The count newest calls, newest first (-1: all). A call whose row has no name gets the name of its
        /// number in the phone book.
        /// </summary>
        public ArrayList GetPhoneLogColl(int count)
        {
            ArrayList entries = new ArrayList();
            foreach (string[] fields in PhoneStore.ReadRecords(CallLogFile))
            {
                CallLogEntry entry = CreateEntry(fields);
                if (entry != null)
                    entries.Add(entry);
            }
            entries.Sort(new NewestFirst());
            if (count >= 0 && entries.Count > count)
                entries.RemoveRange(count, entries.Count - count);

            PoomLogic poom = PoomLogic.GetPoomLogicInstance();
            foreach (CallLogEntry entry in entries)
            {
                if (entry.Name == null || entry.Name.Length == 0)
                    entry.Name = poom.GetAddressListNameByPhoneNumber(entry.Number);
            }
            return entries;
        }

        private static CallLogEntry CreateEntry(string[] fields)
        {
            int id = PhoneStore.ParseInt(fields, 0);
            if (id <= 0)
                return null;
            CallLogEntry.enumIOM iom;
            switch (PhoneStore.Field(fields, 3).Trim().ToUpper())
            {
                case "I":
                    iom = CallLogEntry.enumIOM.I;
                    break;
                case "O":
                    iom = CallLogEntry.enumIOM.O;
                    break;
                case "U":
                    iom = CallLogEntry.enumIOM.U;
                    break;
                default:
                    return null;
            }
            string name = PhoneStore.Field(fields, 2);
            DateTime start = PhoneStore.ParseTime(PhoneStore.Field(fields, 4));
            DateTime end = PhoneStore.ParseTime(PhoneStore.Field(fields, 5));
            if (end < start)
                end = start;
            return new CallLogEntry(id, PhoneStore.Field(fields, 1), name.Length == 0 ? null : name, iom,
                start, end, PhoneStore.Field(fields, 6).Trim() == "1");
        }

        /// <summary>
        /// Orders calls by start time, newest first.
        /// </summary>
        private class NewestFirst : IComparer
        {
            public int Compare(object x, object y)
            {
                return ((CallLogEntry)y).StartTime.CompareTo(((CallLogEntry)x).StartTime);
            }
        }

        #endregion

        #region 删除

        /// <summary>
        /// Removes the call of that id from the phone's call log; true when a row was removed.
        /// </summary>
        public bool DeletePhoneLogById(int id)
        {
            ArrayList records = PhoneStore.ReadRecords(CallLogFile);
            ArrayList kept = new ArrayList();
            foreach (string[] fields in records)
            {
                if (PhoneStore.ParseInt(fields, 0) != id)
                    kept.Add(fields);
            }
            if (kept.Count == records.Count)
                return false;
            PhoneStore.WriteRecords(CallLogFile, CallLogHeader, kept);
            return true;
        }

        /// <summary>
        /// Empties the phone's call log; true when it is empty afterwards.
        /// </summary>
        public bool DeleteAllPhoneLog()
        {
            try
            {
                PhoneStore.WriteRecords(CallLogFile, CallLogHeader, new ArrayList());
                return true;
            }
            catch (System.IO.IOException)
            {
                return false;
            }
        }

        #endregion
    }
}
