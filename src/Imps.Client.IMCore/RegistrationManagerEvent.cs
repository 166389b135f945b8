/*
 * Stages and outcomes that RegistrationManager reports for connecting, logging in, reconnecting,
 * and subscribing to or closing the service.
 */
namespace Imps.Client.IMCore
{
    /// <summary>
    /// 连接与登录阶段。
    /// </summary>
    public enum RegistrationManagerEvent
    {
        Error,
        Connected,
        Disconnected,
        Reconnecting,
        Closed,
        UnKnowClosed,
        OtherLogin,
        OtherStatus,
        NavigateSuccess,
        NavigateFailure,
        EVENT_SUBSCRIBE_IIC_SUCCESS,
        EVENT_SUBSCRIBE_IIC_FAILED,
        EVENT_FORBIDDEN_MESSAGE_INFO
    }
}
