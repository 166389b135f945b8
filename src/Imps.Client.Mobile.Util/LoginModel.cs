using System;

namespace Imps.Client.Mobile.Util
{
    /// <summary>
    /// 登录状态（Common._loginStatu、ToolsUtility._loginStatu）。
    /// 数值与 AMS 登录状态码一致（TAMSUserLogonStatus：0 nocache、2 online、3 smsonline、4 reconnect、5 testconnect），
    /// AMSInterfaceImpl 直接把状态码强制转换成本枚举。
    /// </summary>
    public enum LoginModel
    {
        /// <summary>
        /// 启动后尚未登录（初始值）
        /// </summary>
        Bustline = 0,
        /// <summary>
        /// 正在登录，与初始值相同
        /// </summary>
        Logging = Bustline,

        /// <summary>
        /// 已通过 TCP 登录飞信服务器（在线）
        /// </summary>
        Online = 2,
        Login = Online,
        TcpLogin = Online,

        /// <summary>
        /// 短信模式（未连上飞信服务器，只能发短信）
        /// </summary>
        Sms = 3,
        SmsMode = Sms,
        SmsModle = Sms,
        SmsLogin = Sms,
        iMode = Sms,
        FetionOffline = Sms,
        OfflineTempMode = Sms,
        StateTemporaryOffline = Sms,
        ArtOfWar = Sms,

        /// <summary>
        /// 正在重新连接（AMS 状态码 4）
        /// </summary>
        Logining_Reconnecting = 4,
        /// <summary>
        /// 正在测试连接（AMS 状态码 5）
        /// </summary>
        Logining_Tested = 5
    }
}
