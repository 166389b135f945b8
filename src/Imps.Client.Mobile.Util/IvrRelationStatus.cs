using System;

namespace Imps.Client.Mobile.Util
{
    /// <summary>
    /// 手机语聊（IVR）权限的取值。
    /// </summary>
    public enum IvrRelationStatus
    {
        /// <summary>
        /// 直接呼叫到手机
        /// </summary>
        ToMobile = 0,
        /// <summary>
        /// 直接呼叫到电脑
        /// </summary>
        ToPC,
        /// <summary>
        /// 同时呼叫手机和电脑
        /// </summary>
        All,
        /// <summary>
        /// 需要经过我同意
        /// </summary>
        Checking,
        /// <summary>
        /// 只接收语音留言
        /// </summary>
        OnlyRec,
        /// <summary>
        /// 全部拒绝
        /// </summary>
        Rejected
    }
}
