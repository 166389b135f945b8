// Stand-in for the phone: the project's wrapper object over one POOM contact (read through PoomApi).
using System;

namespace Imps.Client.Mobile.Api.Poom
{
    /// <summary>
    /// One contact of the phone, read by id.
    /// </summary>
    public class CPhoneContact : IDisposable
    {
        private IntPtr _handle;

        private CPhoneContact(IntPtr handle)
        {
            _handle = handle;
        }

        /// <summary>
        /// The contact with that id; null when there is none.
        /// </summary>
        public static CPhoneContact GetContactById(string id)
        {
            int value;
            if (id == null || !int.TryParse(id, out value))
                return null;
            IntPtr handle = PoomApi.GetContact_ByID(value);
            if (handle == IntPtr.Zero)
                return null;
            return new CPhoneContact(handle);
        }

        #region Numbers (empty when unset; may start with +86)

        public string MobileTelephoneNumber
        {
            get { return Get("Mobile"); }
        }

        public string HomeTelephoneNumber
        {
            get { return Get("Home"); }
        }

        public string Home2TelephoneNumber
        {
            get { return Get("Home2"); }
        }

        public string BusinessTelephoneNumber
        {
            get { return Get("Business"); }
        }

        public string Business2TelephoneNumber
        {
            get { return Get("Business2"); }
        }

        public string CompanyTelephoneNumber
        {
            get { return Get("Company"); }
        }

        #endregion

        private string Get(string field)
        {
            if (_handle == IntPtr.Zero)
                throw new ObjectDisposedException("CPhoneContact");
            return PoomApi.GetProperty(_handle, field);
        }

        /// <summary>
        /// Releases the contact's handle.
        /// </summary>
        public void Dispose()
        {
            if (_handle != IntPtr.Zero)
            {
                PoomApi.ReleaseContact(_handle);
                _handle = IntPtr.Zero;
            }
        }
    }
}
