/*
 * Kinds of messenger events carried by IMMessengerEventArgs; Messenger picks one per push, such as
 * MessageNotify, SystemNotify, MuiliPartyNotify or the IVR states.
 */
namespace Imps.Client.IMCore
{
    /// <summary>
    /// 消息级事件的种类。
    /// </summary>
    public enum MessengerStatus
    {
        NetError,
        Warning,
        MessageNotify,
        SystemNotify,
        MuiliPartyNotify,
        IVRAutoAccept,
        IVRInvite,
        IVRAllCancel,
        IVRAccept,
        IVRReject,
        IVRTimeout,
        IVRCancel,
        IVRFinishCall,
        VoiceClipOption,
        SharedMsgNotify,
        GetStatusCodeNotity
    }
}
