using System;

namespace Imps.Client.Mobile.Util
{
    /// <summary>
    /// 权限设置的种类（CommonLogicLayerMethod.Authorization）。
    /// </summary>
    public enum AuthorizationType
    {
        /// <summary>
        /// 个人授权（针对选中的联系人）
        /// </summary>
        RESPOND_AUTH = 0,

        /// <summary>
        /// 全局权限设置
        /// </summary>
        Global = 1,
        ADD_AUTHORIZE_GLOBAL = Global
    }
}
