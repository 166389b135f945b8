/*
 * Static helpers that tie IMCore voice-chat calls to a ChattingSession. GetIVRSession creates the
 * call, stores it and its ID on the session, and sends the invite. GetIVRMessage builds the status
 * line for the chat, and SetDefaultIVRID resets the session's call ID once a call ends. They share
 * only those session fields and Common._IsIVREndInvited, which is cleared before each invite.
 */
using System;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Sp.Refactoring
{
    /// <summary>
    /// 手机语聊（IVR）的界面辅助方法：发起语聊、状态提示文字、语聊结束后复位会话的语聊号。
    /// 与 IMCore 的 Imps.Client.IMCore.IVRManager（一次语聊呼叫）不同。
    /// </summary>
    public static class IVRManager
    {
        /// <summary>
        /// 向 uris 发起手机语聊，把语聊呼叫和语聊号记到会话上
        /// </summary>
        public static void GetIVRSession(string[] uris, ChattingSession tag)
        {
            // Returns without changing the session for null or empty uris or a null session. It
            // also returns when IMCore gives back no manager.
            if (uris == null || uris.Length == 0 || tag == null)
            {
                return;
            }
            Imps.Client.IMCore.IVRManager ivrManager = Common.GetMessagerInstance().GetIVRManager(uris);
            if (ivrManager == null)
            {
                return;
            }
            // Creates a MessageBase when the session has none, so there is somewhere to store the
            // call.
            if (tag._MessageInstance == null)
            {
                tag._MessageInstance = new MessageBase();
            }
            tag._MessageInstance._IVRManager = ivrManager;
            tag._IVRCallId = ivrManager.IVRID;
            // The flag and both session fields are set before Invite is called.
            Common._IsIVREndInvited = false;
            ivrManager.Invite();
        }

        /// <summary>
        /// 语聊状态改变时在会话中显示的文字
        /// </summary>
        public static string GetIVRMessage(IMMessengerEventArgs args, IVRStatuType statuType, ChattingSession tag)
        {
            // The all-cancelled status returns fixed text with no name.
            if (statuType == IVRStatuType.IVR_ALLCANCLE)
            {
                return "手机语聊已结束。";
            }
            string nickName = string.Empty;
            // The name comes from the event's endpoints first, then from the session's _NickName.
            // If both are empty, the text starts directly with the verb phrase.
            if (args != null && args.endpoints != null && args.endpoints.Length > 0)
            {
                nickName = ContactsManager.GetUserNickName(args.endpoints);
            }
            if ((nickName == null || nickName.Length == 0) && tag != null)
            {
                nickName = tag._NickName;
            }
            switch (statuType)
            {
                case IVRStatuType.IVR_ACCEPT_ME:
                    return nickName + "接受了手机语聊邀请。";
                case IVRStatuType.IVR_REJECT:
                    return nickName + "拒绝了手机语聊邀请。";
                case IVRStatuType.IVR_TIMEOUT:
                    return nickName + "没有应答，手机语聊邀请已超时。";
                // Covers every status not listed above.
                default:
                    return nickName + "取消了手机语聊。";
            }
        }

        /// <summary>
        /// 语聊结束（取消、拒绝、超时、全部取消）后把会话的语聊号复位；接受时保留
        /// </summary>
        public static void SetDefaultIVRID(ChattingSession tag, IVRStatuType statuType)
        {
            // Leaves the ID unchanged for a null session or an accepted call; every other status
            // resets it to the default flag.
            if (tag == null || statuType == IVRStatuType.IVR_ACCEPT_ME)
            {
                return;
            }
            tag._IVRCallId = Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.Send_Msg_Default_Flag;
        }
    }
}
