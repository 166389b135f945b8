/*
 * The values are 0, 1 and 2 in order, and GetMailName names each kind.
 */
using System;

namespace Imps.Client.Mobile.Util
{
    /// <summary>
    /// 电子邮件的种类（个人资料中的三个邮箱）。
    /// </summary>
    public enum MailType
    {
        PersonalMail = 0,
        WebMail,
        OtherMail
    }
}
