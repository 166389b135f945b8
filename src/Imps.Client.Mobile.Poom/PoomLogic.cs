using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;

using Imps.Client.Mobile.Api;
using Imps.Client.Mobile.Api.Poom;
using Imps.Client.Mobile.Utility;
using frmPhoneSelectText = Imps.Client.Mobile.Utility.StringTable.frmPhoneSelectText;

namespace Imps.Client.Mobile.Poom
{
    /// <summary>
    /// 手机通讯录逻辑: the phone book as Fetion uses it — the contacts of the phone's memory (through PoomApi) and
    /// of the SIM card (sim.txt of the phone's folder: id, name, number). Numbers are handed out as label → number
    /// dictionaries; the mobile number's label is frmPhoneSelectText.Combox_Mobile_Telephone_Number, a SIM entry's
    /// frmPhoneSelectText.Combox_Sim_Phone_Number.
    /// </summary>
    public class PoomLogic
    {
        #region 字段

        private const string SimFile = "sim.txt";
        private const string SimHeader = "id\tname\tnumber";

        /// <summary>The number fields of a phone contact (PoomApi columns), in the order of NumberLabels.</summary>
        private static readonly string[] NumberFields =
            new string[] { "Mobile", "Home", "Home2", "Business", "Business2", "Company" };

        /// <summary>The labels of the numbers in the dictionaries.</summary>
        private static readonly string[] NumberLabels = new string[]
            {
                frmPhoneSelectText.Combox_Mobile_Telephone_Number, "住宅电话", "住宅电话2", "办公电话", "办公电话2", "公司电话"
            };

        private static PoomLogic _instance;

        #endregion

        private PoomLogic()
        {
        }

        public static PoomLogic GetPoomLogicInstance()
        {
            if (_instance == null)
                _instance = new PoomLogic();
            return _instance;
        }

        #region 读取

        /// <summary>
        /// 通讯录联系人数: contacts in the phone's memory and on the SIM card.
        /// </summary>
        public int GetAddressListCount
        {
            get { return PoomApi.GetContactsCount() + PhoneStore.ReadRecords(SimFile).Count; }
        }

        /// <summary>
        /// 通讯录联系人集合: id → CFetionContact, the phone's memory (type OutlookContact) then the SIM card
        /// (type Sim).
        /// </summary>
        public HybridDictionary CreateAddressListContactColl()
        {
            HybridDictionary coll = new HybridDictionary();
            int count = PoomApi.GetContactsCount();
            for (int i = 1; i <= count; i++)
            {
                IntPtr handle = PoomApi.GetContact(i);
                if (handle == IntPtr.Zero)
                    continue;
                try
                {
                    CFetionContact contact = CreatePhoneContact(PoomApi.GetContactID(handle), ReadValues(handle));
                    if (!coll.Contains(contact.Id.ToString()))
                        coll.Add(contact.Id.ToString(), contact);
                }
                finally
                {
                    PoomApi.ReleaseContact(handle);
                }
            }
            foreach (string[] row in PhoneStore.ReadRecords(SimFile))
            {
                CFetionContact contact = CreateSimContact(row);
                if (contact._id > 0 && !coll.Contains(contact._id.ToString()))
                    coll.Add(contact._id.ToString(), contact);
            }
            return coll;
        }

        /// <summary>
        /// 通讯录条目集合: id → AddressBookInfo of the contacts in the phone's memory.
        /// </summary>
        public HybridDictionary CreateAddressBookListColl()
        {
            HybridDictionary coll = new HybridDictionary();
            int count = PoomApi.GetContactsCount();
            for (int i = 1; i <= count; i++)
            {
                IntPtr handle = PoomApi.GetContact(i);
                if (handle == IntPtr.Zero)
                    continue;
                try
                {
                    int id = PoomApi.GetContactID(handle);
                    string[] values = ReadValues(handle);
                    if (!coll.Contains(id.ToString()))
                        coll.Add(id.ToString(), new AddressBookInfo(id, values[0], PhonesOf(values)));
                }
                finally
                {
                    PoomApi.ReleaseContact(handle);
                }
            }
            return coll;
        }

        /// <summary>
        /// All numbers of the contact of that id (label → number, only those that are set); empty when there is
        /// no such contact.
        /// </summary>
        public HybridDictionary GetContactAllPhoneNumberById(string id)
        {
            AddressListContactBase contact = FindContact(id);
            if (contact == null)
                return new HybridDictionary();
            return contact._PhoneColl;
        }

        /// <summary>
        /// Whether the contact of that id has a number.
        /// </summary>
        public bool IsHadPhoneNumberById(string id)
        {
            return GetContactAllPhoneNumberById(id).Count > 0;
        }

        /// <summary>
        /// Whether the contact of that id has a mobile number (a SIM entry's number counts as one).
        /// </summary>
        public bool IsHadMobileNumberById(string id)
        {
            AddressListContactBase contact = FindContact(id);
            if (contact == null)
                return false;
            if (contact._type == AddressListType.Sim)
                return contact.phoneNumber.Length > 0;
            object mobile = contact._PhoneColl[frmPhoneSelectText.Combox_Mobile_Telephone_Number];
            return mobile != null && mobile.ToString().Length > 0;
        }

        /// <summary>
        /// Name of the contact (phone memory, then SIM card) that has the number (+86 ignored); null if none.
        /// </summary>
        public string GetAddressListNameByPhoneNumber(string number)
        {
            string wanted = PhoneStore.NormalizeNumber(number);
            if (wanted.Length == 0)
                return null;
            int id = PoomApi.FindContactPhoneNumber(wanted);
            if (id != 0)
            {
                IntPtr handle = PoomApi.GetContact_ByID(id);
                if (handle != IntPtr.Zero)
                {
                    try
                    {
                        return PoomApi.GetProperty(handle, "FullName");
                    }
                    finally
                    {
                        PoomApi.ReleaseContact(handle);
                    }
                }
            }
            foreach (string[] row in PhoneStore.ReadRecords(SimFile))
            {
                if (PhoneStore.NormalizeNumber(PhoneStore.Field(row, 2)) == wanted)
                    return PhoneStore.Field(row, 1);
            }
            return null;
        }

        /// <summary>
        /// The phone-book row behind an address-book tree node (its _Uri is the id); null when it is gone.
        /// </summary>
        public AddressListContactBase GetAddressListInfoByNodeContactTag(Contact c)
        {
            if (c == null)
                return null;
            return FindContact(c._Uri);
        }

        #endregion

        #region 添加

        /// <summary>
        /// 添加到通讯录: a new phone contact with a mobile number (named by the number when name is empty); null
        /// on failure.
        /// </summary>
        public CFetionContact AddContactToAddressList(string name, string number)
        {
            string[] values = NewValues(name, number);
            if (values == null)
                return null;
            int id = SaveNewContact(values);
            if (id == 0)
                return null;
            return CreatePhoneContact(id, values);
        }

        /// <summary>
        /// The same as AddContactToAddressList, as an address-book list entry.
        /// </summary>
        public AddressBookInfo AddAddressListBook(string name, string number)
        {
            string[] values = NewValues(name, number);
            if (values == null)
                return null;
            int id = SaveNewContact(values);
            if (id == 0)
                return null;
            return new AddressBookInfo(id, values[0], PhonesOf(values));
        }

        /// <summary>
        /// 新建联系人: opens the phone's contact card empty; the new contact, or null when the user cancelled or
        /// left the card empty. (The one caller passes false; the flag changes nothing.)
        /// </summary>
        public CFetionContact AddContactAddressList(bool x)
        {
            PhoneContactCard card = new PhoneContactCard("新建联系人", null);
            try
            {
                if (!card.Edit())
                    return null;
                string[] values = card.Values;
                if (string.Join("", values).Trim().Length == 0)
                    return null;
                if (values[0].Length == 0)
                    values[0] = FirstNumber(values);
                int id = SaveNewContact(values);
                if (id == 0)
                    return null;
                return CreatePhoneContact(id, values);
            }
            finally
            {
                card.Dispose();
            }
        }

        #endregion

        #region 编辑与删除

        /// <summary>
        /// 编辑联系人: opens the phone's contact card on the contact of that id and saves the changes. phones
        /// receives the contact's numbers as they are after the edit (the caller's tree node takes it as its
        /// number list). Returns the new name, or null when cancelled or there is no such contact.
        /// </summary>
        public string DisplayAddressListEdit(string id, HybridDictionary phones)
        {
            AddressListContactBase contact = FindContact(id);
            if (contact == null)
                return null;
            if (contact._type == AddressListType.Sim)
                return EditSimContact(contact, phones);

            IntPtr handle = PoomApi.GetContact_ByID(contact._id);
            if (handle == IntPtr.Zero)
                return null;
            try
            {
                PhoneContactCard card = new PhoneContactCard("编辑联系人", ReadValues(handle));
                try
                {
                    if (!card.Edit())
                        return null;
                    string[] values = card.Values;
                    if (values[0].Length == 0)
                        values[0] = FirstNumber(values);
                    PoomApi.SetProperty(handle, "FullName", values[0]);
                    for (int i = 0; i < NumberFields.Length; i++)
                        PoomApi.SetProperty(handle, NumberFields[i], values[i + 1]);
                    FillPhones(phones, PhonesOf(values));
                    return values[0];
                }
                finally
                {
                    card.Dispose();
                }
            }
            finally
            {
                PoomApi.ReleaseContact(handle);
            }
        }

        /// <summary>
        /// 删除联系人: deletes the row c._id from the SIM card (c._type Sim/UIM) or from the phone's memory; true
        /// when a row was deleted.
        /// </summary>
        public bool DeleteContactFromAddressList(AddressListContactBase c)
        {
            if (c == null)
                return false;
            if (c._type == AddressListType.Sim)
            {
                ArrayList rows = PhoneStore.ReadRecords(SimFile);
                ArrayList kept = new ArrayList();
                foreach (string[] row in rows)
                {
                    if (PhoneStore.ParseInt(row, 0) != c._id)
                        kept.Add(row);
                }
                if (kept.Count == rows.Count)
                    return false;
                PhoneStore.WriteRecords(SimFile, SimHeader, kept);
                return true;
            }
            IntPtr handle = PoomApi.GetContact_ByID(c._id);
            if (handle == IntPtr.Zero)
                return false;
            try
            {
                PoomApi.DeleteContact(handle);
            }
            finally
            {
                PoomApi.ReleaseContact(handle);
            }
            return PoomApi.GetContact_ByID(c._id) == IntPtr.Zero;
        }

        #endregion

        #region 内部

        /// <summary>
        /// The contact of that id: the phone's memory first, then the SIM card; null when the id is none of them.
        /// </summary>
        private AddressListContactBase FindContact(string id)
        {
            int value;
            if (id == null || !int.TryParse(id, out value) || value <= 0)
                return null;
            IntPtr handle = PoomApi.GetContact_ByID(value);
            if (handle != IntPtr.Zero)
            {
                try
                {
                    return CreatePhoneContact(value, ReadValues(handle));
                }
                finally
                {
                    PoomApi.ReleaseContact(handle);
                }
            }
            foreach (string[] row in PhoneStore.ReadRecords(SimFile))
            {
                if (PhoneStore.ParseInt(row, 0) == value)
                    return CreateSimContact(row);
            }
            return null;
        }

        /// <summary>
        /// FullName and the six numbers of a phone contact.
        /// </summary>
        private static string[] ReadValues(IntPtr handle)
        {
            string[] values = new string[NumberFields.Length + 1];
            values[0] = PoomApi.GetProperty(handle, "FullName");
            for (int i = 0; i < NumberFields.Length; i++)
                values[i + 1] = PoomApi.GetProperty(handle, NumberFields[i]);
            return values;
        }

        /// <summary>
        /// Label → number of the numbers that are set (values: FullName and the six numbers).
        /// </summary>
        private static HybridDictionary PhonesOf(string[] values)
        {
            HybridDictionary phones = new HybridDictionary();
            for (int i = 0; i < NumberLabels.Length; i++)
            {
                string number = values[i + 1];
                if (number != null && number.Trim().Length > 0)
                    phones.Add(NumberLabels[i], number.Trim());
            }
            return phones;
        }

        private static string FirstNumber(string[] values)
        {
            for (int i = 1; i < values.Length; i++)
            {
                if (values[i] != null && values[i].Length > 0)
                    return values[i];
            }
            return string.Empty;
        }

        private static void FillPhones(HybridDictionary target, HybridDictionary source)
        {
            if (target == null)
                return;
            target.Clear();
            foreach (DictionaryEntry de in source)
                target.Add(de.Key, de.Value);
        }

        private static CFetionContact CreatePhoneContact(int id, string[] values)
        {
            CFetionContact contact = new CFetionContact(values[0]);
            contact._id = id;
            contact._type = AddressListType.OutlookContact;
            contact._PhoneColl = PhonesOf(values);
            object mobile = contact._PhoneColl[frmPhoneSelectText.Combox_Mobile_Telephone_Number];
            contact.phoneNumber = mobile != null ? mobile.ToString() : FirstNumber(values);
            return contact;
        }

        private static CFetionContact CreateSimContact(string[] row)
        {
            CFetionContact contact = new CFetionContact(PhoneStore.Field(row, 1));
            contact._id = PhoneStore.ParseInt(row, 0);
            contact._type = AddressListType.Sim;
            contact.phoneNumber = PhoneStore.Field(row, 2).Trim();
            if (contact.phoneNumber.Length > 0)
                contact._PhoneColl.Add(frmPhoneSelectText.Combox_Sim_Phone_Number, contact.phoneNumber);
            return contact;
        }

        /// <summary>
        /// FullName and numbers of a new contact with a mobile number; null when there is no number.
        /// </summary>
        private static string[] NewValues(string name, string number)
        {
            if (number == null || number.Trim().Length == 0)
                return null;
            string[] values = new string[NumberFields.Length + 1];
            for (int i = 0; i < values.Length; i++)
                values[i] = string.Empty;
            values[0] = name == null || name.Trim().Length == 0 ? number.Trim() : name.Trim();
            values[1] = number.Trim();
            return values;
        }

        /// <summary>
        /// Writes a new phone contact; its id, or 0 when the phone book could not be written.
        /// </summary>
        private static int SaveNewContact(string[] values)
        {
            try
            {
                IntPtr handle = PoomApi.AddContact();
                try
                {
                    PoomApi.SetProperty(handle, "FullName", values[0]);
                    for (int i = 0; i < NumberFields.Length; i++)
                    {
                        if (values[i + 1].Length > 0)
                            PoomApi.SetProperty(handle, NumberFields[i], values[i + 1]);
                    }
                    return PoomApi.GetContactID(handle);
                }
                finally
                {
                    PoomApi.ReleaseContact(handle);
                }
            }
            catch (IOException)
            {
                return 0;
            }
            catch (UnauthorizedAccessException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Edits a SIM entry on the contact card (name and the number in the first number field).
        /// </summary>
        private static string EditSimContact(AddressListContactBase contact, HybridDictionary phones)
        {
            PhoneContactCard card = new PhoneContactCard("编辑联系人",
                new string[] { contact.name, contact.phoneNumber });
            try
            {
                if (!card.Edit())
                    return null;
                string name = card.Values[0];
                string number = FirstNumber(card.Values);
                if (name.Length == 0)
                    name = number;
                ArrayList rows = PhoneStore.ReadRecords(SimFile);
                for (int i = 0; i < rows.Count; i++)
                {
                    if (PhoneStore.ParseInt((string[])rows[i], 0) == contact._id)
                        rows[i] = new string[] { contact._id.ToString(), name, number };
                }
                PhoneStore.WriteRecords(SimFile, SimHeader, rows);
                HybridDictionary simPhones = new HybridDictionary();
                if (number.Length > 0)
                    simPhones.Add(frmPhoneSelectText.Combox_Sim_Phone_Number, number);
                FillPhones(phones, simPhones);
                return name;
            }
            finally
            {
                card.Dispose();
            }
        }

        #endregion
    }
}
