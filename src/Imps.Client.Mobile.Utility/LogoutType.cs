/*
 * Reasons for ending a session, numbered 0 to 6. ForceLogout equals ForceOffline, so the two
 * compare equal and a switch can list only one of them.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 注销的原因（Common._MyLogtouType）。
    /// </summary>
    public enum LogoutType
    {
        /// <summary>正常注销</summary>
        Normal = 0,
        /// <summary>重新登录</summary>
        ReLogin = 1,
        /// <summary>被迫下线</summary>
        ForceOffline = 2,
        ForceLogout = ForceOffline,
        /// <summary>转入短信模式</summary>
        SMS = 3,
        /// <summary>登录前退出</summary>
        UserLogoutBeforeLogin = 4,
        /// <summary>升级</summary>
        Update = 5,
        /// <summary>退出程序</summary>
        Exit = 6
    }
}
