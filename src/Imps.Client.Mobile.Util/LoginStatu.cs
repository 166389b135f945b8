using System;

namespace Imps.Client.Mobile.Util
{
    /// <summary>
    /// 登录窗口的结果（Common._MyLoginStatus、NewLoginfrm.MyLoginStatu）。
    /// 0 为中性值：登录成功时不设置该字段，ProgramManager.CheckLoginStatus 仍会读取它。
    /// </summary>
    public enum LoginStatu
    {
        /// <summary>
        /// 正在登录 / 无结果
        /// </summary>
        StatuLogining = 0,
        /// <summary>
        /// 退出并安装升级
        /// </summary>
        Logout,
        /// <summary>
        /// 手机号码错误
        /// </summary>
        MobileErr,
        /// <summary>
        /// 登录失败
        /// </summary>
        LoginFail,
        /// <summary>
        /// 登录超时
        /// </summary>
        LoginTimeOut,
        /// <summary>
        /// 连接失败
        /// </summary>
        ConnectFail,
        /// <summary>
        /// 用户取消
        /// </summary>
        StatuCancel,
        /// <summary>
        /// 被禁止（服务器给出禁止原因）
        /// </summary>
        StatuForbiddenMessage
    }
}
