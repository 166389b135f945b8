/*
 * Wraps a contact change pushed by the server, so handlers can read its user info through a
 * read-only property. A null argument stays null.
 */
using System;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 服务器主动通知的联系人变化（加好友申请、被加、被删等）。
    /// </summary>
    public class IMContactNotifyArgs : EventArgs
    {
        private ContactNotifyUserInfos _userInfos;

        public IMContactNotifyArgs(ContactNotifyUserInfos userInfos)
        {
            this._userInfos = userInfos;
        }

        public ContactNotifyUserInfos UserInfos
        {
            get { return this._userInfos; }
        }
    }
}
