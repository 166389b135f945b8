using System;
using System.Collections;

using Imps.Client.Mobile.Api.Poom;

namespace Imps.Client.Mobile.Utility.Poom
{
    /// <summary>
    /// 通讯录备份源: the phone's contacts, as they are when the backup starts, each as an IPhoneContactNV for the
    /// upload (AddressBookManager.SetAddressBook). Dispose closes the phone book.
    /// </summary>
    public class CPhoneContactBackup : IDisposable
    {
        private ArrayList _handles;
        private bool _open;

        /// <summary>
        /// Opens the phone book and takes the list of its contacts; throws when the phone book can not be opened.
        /// </summary>
        public CPhoneContactBackup()
        {
            if (!PoomApi.OpenPoom(IntPtr.Zero))
                throw new InvalidOperationException("The phone book can not be opened");
            _open = true;
            int count = PoomApi.GetContactsCount();
            _handles = new ArrayList(count);
            for (int i = 1; i <= count; i++)
            {
                IntPtr contact = PoomApi.GetContact(i);
                if (contact != IntPtr.Zero)
                    _handles.Add(contact);
            }
        }

        /// <summary>
        /// Number of contacts to back up.
        /// </summary>
        public int Count
        {
            get { return _handles.Count; }
        }

        /// <summary>
        /// The contact at index (0-based).
        /// </summary>
        public IPhoneContactNV GetContact(int index)
        {
            if (!_open)
                throw new ObjectDisposedException("CPhoneContactBackup");
            IntPtr contact = (IntPtr)_handles[index];
            if (Environment.OSVersion.Version.Major >= 5)
                return new PhoneContact5NV(contact);
            return new PhoneContact4NV(contact);
        }

        public void Dispose()
        {
            if (!_open)
                return;
            _open = false;
            foreach (IntPtr contact in _handles)
                PoomApi.ReleaseContact(contact);
            _handles.Clear();
            PoomApi.ClosePoom();
        }
    }
}
