namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// Fetion.config 中的开关（ApplicationConfiguration 读入）。
    /// </summary>
    public class AppConfig
    {
        /// <summary>显示 AMS 主界面</summary>
        public bool IsShowAms;

        private bool _isEngineerMode;

        public AppConfig()
        {
        }

        /// <summary>
        /// 工程模式。
        /// </summary>
        public bool IsEngineerMode
        {
            get { return _isEngineerMode; }
            set { _isEngineerMode = value; }
        }
    }
}
