/*
 * A lazily created single holder of the last login phone number. IOManager.LoadLoginInfo fills it
 * and DeleteLoginInfo clears it.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 上次登录的信息（IOManager.LoadLoginInfo 填充）。
    /// </summary>
    public class LoginInfoConfig
    {
        private static LoginInfoConfig _instance;
        private static readonly object _lock = new object();

        /// <summary>上次登录的手机号</summary>
        public string phoneNumber = string.Empty;

        private LoginInfoConfig()
        {
        }

        /// <summary>
        /// 唯一的实例。
        /// </summary>
        public static LoginInfoConfig GetLoginInfoConfigInstance()
        {
            // Creation is locked so that threads racing on first use all get the same instance.
            // phoneNumber itself is read and written without this lock.
            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = new LoginInfoConfig();
                }
                return _instance;
            }
        }
    }
}
