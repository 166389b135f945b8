using System;

namespace Imps.Client.Mobile.Util
{
    /// <summary>
    /// 添加好友时用什么标识对方：飞信号（sip:）或手机号（tel:）。
    /// </summary>
    public enum AddBuddyType
    {
        /// <summary>
        /// 按飞信号添加
        /// </summary>
        Sid = 0,
        Fetion = Sid,
        Sip = Sid,
        ADD_ON_FETION_BUDDY = Sid,

        /// <summary>
        /// 按手机号添加
        /// </summary>
        MobileNo = 1,
        Mobile = MobileNo,
        Tel = MobileNo,
        ADD_BUTTON = MobileNo
    }
}
