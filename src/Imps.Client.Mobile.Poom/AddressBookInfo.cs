using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;

using frmPhoneSelectText = Imps.Client.Mobile.Utility.StringTable.frmPhoneSelectText;

namespace Imps.Client.Mobile.Poom
{
    /// <summary>
    /// 通讯录条目: a phone-book contact as the address-book list box shows it.
    /// </summary>
    public class AddressBookInfo
    {
        #region 字段

        private int _id;
        private string _fullName;
        private string _phoneNumber;
        private string _uri;

        /// <summary>Name given locally (after an edit).</summary>
        public string _LocalName;

        /// <summary>Label → number, only the numbers that are set.</summary>
        public HybridDictionary _AddressListPhoneColl;

        /// <summary>Small picture shown when the contact is a Fetion buddy.</summary>
        public Image fetionGdbThumbNail;

        #endregion

        public AddressBookInfo(int id, string fullName, HybridDictionary phones)
        {
            _id = id;
            _fullName = fullName == null ? string.Empty : fullName;
            _LocalName = _fullName;
            _AddressListPhoneColl = phones == null ? new HybridDictionary() : phones;
            _phoneNumber = GetPhoneNumber;
        }

        #region 属性

        public int Id
        {
            get { return _id; }
        }

        /// <summary>The name in the phone book.</summary>
        public string FullName
        {
            get { return _fullName; }
        }

        /// <summary>The number shown.</summary>
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set { _phoneNumber = value; }
        }

        /// <summary>
        /// The mobile number, else the first number; empty when there is none.
        /// </summary>
        public string GetPhoneNumber
        {
            get
            {
                if (_AddressListPhoneColl == null || _AddressListPhoneColl.Count == 0)
                    return string.Empty;
                object mobile = _AddressListPhoneColl[frmPhoneSelectText.Combox_Mobile_Telephone_Number];
                if (mobile != null && mobile.ToString().Length > 0)
                    return mobile.ToString();
                foreach (DictionaryEntry de in _AddressListPhoneColl)
                {
                    if (de.Value != null && de.Value.ToString().Length > 0)
                        return de.Value.ToString();
                }
                return string.Empty;
            }
        }

        /// <summary>Uri of the Fetion buddy with one of the numbers (set by the caller).</summary>
        public string GetUri
        {
            get { return _uri; }
            set { _uri = value; }
        }

        #endregion
    }
}
