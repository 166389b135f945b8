namespace Imps.Client.IMCore
{
    /// <summary>
    /// 新版本的升级方式。
    /// </summary>
    public enum UpdateType
    {
        /// <summary>可选升级。</summary>
        UPDATE_TYPE_NORMAL,

        /// <summary>必须升级。</summary>
        UPDATE_TYPE_FORCE
    }
}
