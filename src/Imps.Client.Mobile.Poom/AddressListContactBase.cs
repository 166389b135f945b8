using System;
using System.Collections.Specialized;

using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Poom
{
    /// <summary>
    /// 通讯录联系人: a row of the phone book (phone memory or SIM card).
    /// </summary>
    public class AddressListContactBase
    {
        /// <summary>Id of the row (phone memory: contacts.txt, SIM: sim.txt).</summary>
        public int _id;

        /// <summary>Where the row lives.</summary>
        public AddressListType _type;

        /// <summary>Name shown.</summary>
        public string name;

        /// <summary>The contact's main number (mobile, else the first one).</summary>
        public string phoneNumber;

        /// <summary>Label → number, only the numbers that are set.</summary>
        public HybridDictionary _PhoneColl;

        public AddressListContactBase()
        {
            _PhoneColl = new HybridDictionary();
            name = string.Empty;
            phoneNumber = string.Empty;
        }
    }
}
