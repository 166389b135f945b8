/*
 * Constant user-facing texts that the client core shows for connection, login, registration and
 * address-book progress. The two address-book texts are the BeginOp messages of upload and
 * download.
 */
namespace Imps.Client.IMCore
{
    /// <summary>
    /// 客户端核心自己给出的提示文字（服务器没有给出说明时使用）。
    /// </summary>
    internal static class CoreTexts
    {
        public const string NoConnection = "网络连接已断开，请稍后再试。";
        public const string ConnectFailed = "无法连接到飞信服务器，请检查网络设置。";
        public const string LoginFailed = "登录失败，请稍后再试。";
        public const string WrongPassword = "密码错误，请重新输入。";
        public const string UnknownAccount = "该手机号或飞信号尚未开通飞信服务。";
        public const string OtherLogin = "您的飞信帐号已在其他地方登录，您已被迫下线。";
        public const string RegisterExists = "该手机号已经开通了飞信。";
        public const string RegisterFailed = "开通飞信失败，请稍后再试。";
        public const string AddressBookUploading = "正在上传通讯录...";
        public const string AddressBookDownloading = "正在下载通讯录...";
        public const string SystemSender = "飞信";
    }
}
