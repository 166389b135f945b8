using System;

using Imps.Client.Mobile.Api.Poom;

namespace Imps.Client.Mobile.Utility.Poom
{
    /// <summary>
    /// 手机联系人 (Windows Mobile 2003): a phone contact with the older field set — the name and the mobile, home,
    /// business and company numbers — read and written through a PoomApi handle.
    /// </summary>
    public class PhoneContact4NV : IPhoneContactNV
    {
        private static readonly string[] FieldNames =
            new string[] { "FullName", "Mobile", "Home", "Business", "Company" };

        private IntPtr _contact;

        public PhoneContact4NV(IntPtr contact)
        {
            _contact = contact;
        }

        public string[] Names
        {
            get { return (string[])FieldNames.Clone(); }
        }

        public string GetValue(string name)
        {
            if (Array.IndexOf(FieldNames, name) < 0)
                return string.Empty;
            return PoomApi.GetProperty(_contact, name);
        }

        public void SetValue(string name, string value)
        {
            if (Array.IndexOf(FieldNames, name) < 0)
                return;
            PoomApi.SetProperty(_contact, name, value);
        }
    }
}
