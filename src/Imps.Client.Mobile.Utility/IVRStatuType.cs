namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 语音聊天邀请的结果。
    /// </summary>
    public enum IVRStatuType
    {
        /// <summary>取消</summary>
        IVR_CANCLE = 0,
        /// <summary>拒绝</summary>
        IVR_REJECT = 1,
        /// <summary>超时</summary>
        IVR_TIMEOUT = 2,
        /// <summary>全部取消</summary>
        IVR_ALLCANCLE = 3,
        /// <summary>接受</summary>
        IVR_ACCEPT_ME = 4
    }
}
