/*
 * Lazily creates one NetClient on first access under a lock, so every caller across threads
 * receives the same shared instance.
 */
namespace Imps.Client.IMCore
{
    /// <summary>
    /// 客户端核心的唯一实例。
    /// </summary>
    public static class ManagerInstance
    {
        private static NetClient _netClient = null;
        private static readonly object _lock = new object();

        /// <summary>
        /// 唯一的 NetClient，第一次使用时创建。
        /// </summary>
        public static NetClient IMCoreNetClient
        {
            get
            {
                lock (_lock)
                {
                    if (_netClient == null)
                    {
                        _netClient = new NetClient();
                    }
                    return _netClient;
                }
            }
        }
    }
}
