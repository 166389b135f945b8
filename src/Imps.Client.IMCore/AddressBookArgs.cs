/*
 * Event arguments carrying an address-book stage and a progress or error text.
 */
using System;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 通讯录上传/下载的进度与结果。
    /// </summary>
    public class AddressBookArgs : EventArgs
    {
        public AddressBookStatus m_AddressBookStatus;

        /// <summary>
        /// 进度或状态说明。
        /// </summary>
        public string m_sMsg;

        public AddressBookArgs(AddressBookStatus status, string msg)
        {
            this.m_AddressBookStatus = status;
            // A null message becomes an empty string, so handlers never receive null here.
            this.m_sMsg = msg == null ? "" : msg;
        }
    }
}
