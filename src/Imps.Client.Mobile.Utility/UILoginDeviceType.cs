/*
 * Names the device groups of the contact tree. Each of the six values 0 to 5 also carries two or
 * three alias names, such as PCNode and IMPC for PC, so code written with any alias selects the
 * same group.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 联系人树按终端分组时的组。
    /// </summary>
    public enum UILoginDeviceType
    {
        /// <summary>电脑</summary>
        PC = 0,
        Pc = PC,
        PCNode = PC,
        IMPC = PC,
        /// <summary>智能手机</summary>
        SmartPhone = 1,
        SmartPhoneNode = SmartPhone,
        IMTouch = SmartPhone,
        /// <summary>WAP</summary>
        Wap = 2,
        WapNode = Wap,
        IMWEB = Wap,
        /// <summary>短信</summary>
        Sms = 3,
        SmsNode = Sms,
        IMSMS = Sms,
        /// <summary>手机好友</summary>
        AddressList = 4,
        MobileBuddy = AddressList,
        IMAndroid = AddressList,
        /// <summary>离线</summary>
        Offline = 5,
        OfflineNode = Offline,
        IMOffline = Offline
    }
}
