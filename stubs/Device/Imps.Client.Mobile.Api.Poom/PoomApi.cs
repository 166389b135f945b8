// Stand-in for the phone: the project's P/Invoke wrapper over POOM (Pocket Outlook Object Model), the phone's
// contacts. The contacts live in contacts.txt of the phone's folder:
//   id, FullName, Mobile, Home, Home2, Business, Business2, Company
// A contact is reached through a handle (an IntPtr kept in memory until ReleaseContact or ClosePoom); every
// change is written to the file at once.
using System;
using System.Collections;
using System.IO;

namespace Imps.Client.Mobile.Api.Poom
{
    /// <summary>
    /// The phone's contacts.
    /// </summary>
    public static class PoomApi
    {
        #region Fields

        private const string ContactsFile = "contacts.txt";
        private const string SimFile = "sim.txt";

        /// <summary>The columns of contacts.txt, in order.</summary>
        private static readonly string[] Columns =
            new string[] { "id", "FullName", "Mobile", "Home", "Home2", "Business", "Business2", "Company" };

        private static readonly object _sync = new object();
        private static ArrayList _rows;
        private static DateTime _stampTime;
        private static long _stampLength = -1;
        private static Hashtable _handles = new Hashtable();
        private static int _lastHandle;

        #endregion

        #region Session

        /// <summary>
        /// Opens the phone's contacts (loads the store); false when it can not be read.
        /// </summary>
        public static bool OpenPoom(IntPtr hwnd)
        {
            lock (_sync)
            {
                try
                {
                    Load();
                    return true;
                }
                catch (IOException)
                {
                    return false;
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Closes the phone's contacts: every change is already in the store; the handles are released.
        /// </summary>
        public static void ClosePoom()
        {
            lock (_sync)
            {
                _handles.Clear();
                _rows = null;
                _stampLength = -1;
            }
        }

        #endregion

        #region Contacts

        /// <summary>
        /// Number of contacts.
        /// </summary>
        public static int GetContactsCount()
        {
            lock (_sync)
            {
                return Load().Count;
            }
        }

        /// <summary>
        /// Handle of the contact at index (1-based, file order); Zero when there is none.
        /// </summary>
        public static IntPtr GetContact(int index)
        {
            lock (_sync)
            {
                ArrayList rows = Load();
                if (index < 1 || index > rows.Count)
                    return IntPtr.Zero;
                return NewHandle(PhoneStore.ParseInt((string[])rows[index - 1], 0));
            }
        }

        /// <summary>
        /// Handle of the contact with that id; Zero when there is none.
        /// </summary>
        public static IntPtr GetContact_ByID(int id)
        {
            lock (_sync)
            {
                if (FindRow(id) == null)
                    return IntPtr.Zero;
                return NewHandle(id);
            }
        }

        /// <summary>
        /// Id of the contact of a handle; 0 for an unknown handle.
        /// </summary>
        public static int GetContactID(IntPtr contact)
        {
            lock (_sync)
            {
                object id = _handles[contact];
                return id == null ? 0 : (int)id;
            }
        }

        /// <summary>
        /// A new empty contact (with a new id, distinct from the SIM card's ids too); its handle.
        /// </summary>
        public static IntPtr AddContact()
        {
            lock (_sync)
            {
                ArrayList rows = Load();
                int id = Math.Max(PhoneStore.NextId(rows), PhoneStore.NextId(PhoneStore.ReadRecords(SimFile)));
                string[] row = new string[Columns.Length];
                row[0] = id.ToString();
                for (int i = 1; i < row.Length; i++)
                    row[i] = string.Empty;
                rows.Add(row);
                Save();
                return NewHandle(id);
            }
        }

        /// <summary>
        /// Deletes the contact of a handle from the phone (the handle stays until released).
        /// </summary>
        public static void DeleteContact(IntPtr contact)
        {
            lock (_sync)
            {
                string[] row = FindRow(GetContactID(contact));
                if (row == null)
                    return;
                _rows.Remove(row);
                Save();
            }
        }

        /// <summary>
        /// Releases a handle.
        /// </summary>
        public static void ReleaseContact(IntPtr contact)
        {
            lock (_sync)
            {
                _handles.Remove(contact);
            }
        }

        /// <summary>
        /// A field of the contact (a column name of contacts.txt: FullName, Mobile, Home, Home2, Business,
        /// Business2, Company); empty when unset or the contact is gone.
        /// </summary>
        public static string GetProperty(IntPtr contact, string field)
        {
            int column = ColumnOf(field);
            lock (_sync)
            {
                string[] row = FindRow(GetContactID(contact));
                if (row == null)
                    return string.Empty;
                return PhoneStore.Field(row, column);
            }
        }

        /// <summary>
        /// Sets a field of the contact (see GetProperty) and writes the store.
        /// </summary>
        public static void SetProperty(IntPtr contact, string field, string value)
        {
            int column = ColumnOf(field);
            if (column == 0)
                throw new ArgumentException("The id of a contact can not be set", "field");
            lock (_sync)
            {
                int id = GetContactID(contact);
                string[] row = FindRow(id);
                if (row == null)
                    throw new ArgumentException("No such contact", "contact");
                if (row.Length < Columns.Length)
                {
                    string[] longer = new string[Columns.Length];
                    for (int i = 0; i < longer.Length; i++)
                        longer[i] = PhoneStore.Field(row, i);
                    _rows[_rows.IndexOf(row)] = longer;
                    row = longer;
                }
                row[column] = value == null ? string.Empty : value.Replace("\t", " ");
                Save();
            }
        }

        /// <summary>
        /// Id of a contact that has the number among its six numbers (+86, blanks and dashes ignored); 0 if none.
        /// </summary>
        public static int FindContactPhoneNumber(string number)
        {
            string wanted = PhoneStore.NormalizeNumber(number);
            if (wanted.Length == 0)
                return 0;
            lock (_sync)
            {
                foreach (string[] row in Load())
                {
                    for (int i = 2; i < Columns.Length; i++)
                    {
                        if (PhoneStore.NormalizeNumber(PhoneStore.Field(row, i)) == wanted)
                            return PhoneStore.ParseInt(row, 0);
                    }
                }
            }
            return 0;
        }

        #endregion

        #region Store

        /// <summary>
        /// The rows of contacts.txt, read again when the file changed since the last look.
        /// </summary>
        private static ArrayList Load()
        {
            string path = PhoneStore.GetPath(ContactsFile);
            DateTime time = DateTime.MinValue;
            long length = 0;
            if (File.Exists(path))
            {
                FileInfo info = new FileInfo(path);
                time = info.LastWriteTimeUtc;
                length = info.Length;
            }
            if (_rows == null || time != _stampTime || length != _stampLength)
            {
                _rows = PhoneStore.ReadRecords(ContactsFile);
                _stampTime = time;
                _stampLength = length;
            }
            return _rows;
        }

        private static void Save()
        {
            PhoneStore.WriteRecords(ContactsFile, string.Join("\t", Columns), _rows);
            FileInfo info = new FileInfo(PhoneStore.GetPath(ContactsFile));
            _stampTime = info.LastWriteTimeUtc;
            _stampLength = info.Length;
        }

        private static string[] FindRow(int id)
        {
            if (id <= 0)
                return null;
            foreach (string[] row in Load())
            {
                if (PhoneStore.ParseInt(row, 0) == id)
                    return row;
            }
            return null;
        }

        private static IntPtr NewHandle(int id)
        {
            _lastHandle++;
            IntPtr handle = new IntPtr(_lastHandle);
            _handles[handle] = id;
            return handle;
        }

        private static int ColumnOf(string field)
        {
            int column = Array.IndexOf(Columns, field);
            if (column < 0)
                throw new ArgumentException("Unknown contact field: " + field, "field");
            return column;
        }

        #endregion
    }
}
