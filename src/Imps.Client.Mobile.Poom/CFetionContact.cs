using System;

namespace Imps.Client.Mobile.Poom
{
    /// <summary>
    /// 手机通讯录联系人: a contact of the phone book as Fetion's address-book tree holds it.
    /// </summary>
    public class CFetionContact : AddressListContactBase
    {
        private string _fullName;

        /// <summary>
        /// A contact whose phone-book name is fullName (also the name shown until it is set otherwise).
        /// </summary>
        public CFetionContact(string fullName)
        {
            _fullName = fullName == null ? string.Empty : fullName;
            name = _fullName;
        }

        /// <summary>Id of the contact.</summary>
        public int Id
        {
            get { return _id; }
        }

        /// <summary>The name in the phone book.</summary>
        public string FullName
        {
            get { return _fullName; }
        }
    }
}
