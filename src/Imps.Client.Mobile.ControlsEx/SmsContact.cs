/*
 * One SMS correspondent: a number, a display name and a growable list of their messages. Null
 * inputs are normalised, so the getters never return null. A null or empty name falls back to the
 * number, e.g. number 123456 with no name gives Name 123456.
 */
using System;
using System.Collections;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 短信的一个联系人（号码、名字）和他的短信（SmsInfo）
    /// </summary>
    public class SmsContact
    {
        private string _phoneNumber;
        private string _name;
        private ArrayList _smsList = new ArrayList();

        public SmsContact(string phoneNumber, string name)
        {
            this._phoneNumber = phoneNumber == null ? string.Empty : phoneNumber;
            this._name = name == null || name.Length == 0 ? this._phoneNumber : name;
        }

        public string PhoneNumber
        {
            get { return this._phoneNumber; }
        }

        public string Name
        {
            get { return this._name; }
        }

        /// <summary>短信（SmsInfo），新的在前</summary>
        public ArrayList SmsList
        {
            // Returns the live list, so callers add or remove messages on it directly.
            get { return this._smsList; }
        }
    }
}
