namespace Imps.Client.IMCore
{
    /// <summary>
    /// 群头像尺寸。
    /// </summary>
    public enum PortraitSize
    {
        /// <summary>
        /// The values are implicitly 0 and 1, so reordering the members changes them.
        /// </summary>
        Large,
        Middle
    }
}
