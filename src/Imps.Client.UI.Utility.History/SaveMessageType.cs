using System;

namespace Imps.Client.UI.Utility.History
{
    /// <summary>
    /// 消息历史的种类（决定存放的文件夹）。
    /// 数值与消息历史树的分组键 "0"、"1"、"2" 一致。
    /// </summary>
    public enum SaveMessageType
    {
        /// <summary>
        /// 与飞信好友的会话（文件名为对方飞信号）
        /// </summary>
        FetionMessage = 0,
        Fetion = FetionMessage,
        AllFriends = FetionMessage,
        ADD = FetionMessage,

        /// <summary>
        /// 与通讯录联系人的短信（文件名为手机号）
        /// </summary>
        AddressListSms = 1,
        AddressList = AddressListSms,

        /// <summary>
        /// 与其他号码的短信（文件名为手机号）
        /// </summary>
        OtherSms = 2,
        S_IM = OtherSms,
        SmsContact = OtherSms,

        /// <summary>
        /// 系统消息（固定文件 \My Documents\Fetion\SystemMsg\systemmessage.txt）
        /// </summary>
        SYSTEM = 3,
        SystemMessage = SYSTEM,
        FileTransferMsg = SYSTEM
    }
}
