using System;

namespace Imps.Client.Mobile.Utility.Poom
{
    /// <summary>
    /// 手机联系人字段: the fields of one phone contact as name/value pairs (what a backup uploads and a restore
    /// writes back).
    /// </summary>
    public interface IPhoneContactNV
    {
        /// <summary>The names of the contact's fields.</summary>
        string[] Names { get; }

        /// <summary>The value of a field (empty when unset).</summary>
        string GetValue(string name);

        /// <summary>Sets a field; a name that is not among Names is ignored.</summary>
        void SetValue(string name, string value);
    }
}
