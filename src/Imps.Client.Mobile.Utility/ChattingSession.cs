/*
 * Holds the state of one row in the session list: the peer's URI or numbers, the chat kind, call
 * ids, the unread count and pending input. The peer contact and the group are not stored; the
 * properties look them up from _Uri on each read.
 */
using System.Collections;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Sp;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 一个会话（会话列表中的一行）。
    /// </summary>
    public class ChattingSession : ChattingSessionBase
    {
        #region 字段

        /// <summary>对方的 URI（只发短信时为 ""）</summary>
        public string _Uri = string.Empty;
        /// <summary>会话的种类</summary>
        public ChatType _ChatType;
        /// <summary>发短信的号码</summary>
        public string _MobileNumber;
        /// <summary>收到的短信的发送号码</summary>
        public string _SmsNumber;
        /// <summary>多人会话的参与者 URI</summary>
        public ArrayList _UriList = new ArrayList();
        /// <summary>IM 会话编号；Send_Msg_Default_Flag 表示还没有</summary>
        public int _CallId = StringTable.StringTable.CommonClass.Send_Msg_Default_Flag;
        /// <summary>语音聊天编号</summary>
        public int _IVRCallId = StringTable.StringTable.CommonClass.Send_Msg_Default_Flag;
        /// <summary>未读消息数</summary>
        public int _UnReadMessageCount;
        /// <summary>以短信发送</summary>
        public bool _IsSendSms;
        /// <summary>在短信模式下打开的会话</summary>
        public bool _IsSmsModelOpenSession;
        /// <summary>切换时保留的未发送文字</summary>
        public string _InputtingMessage;

        /// <summary>
        /// Starts true, so a new session can send until something clears it.
        /// </summary>
        private bool _isEnableActive = true;

        #endregion

        public ChattingSession()
        {
        }

        #region 属性

        /// <summary>
        /// 会话还能发送消息。
        /// </summary>
        public bool IsEnableActive
        {
            get { return _isEnableActive; }
            set { _isEnableActive = value; }
        }

        /// <summary>
        /// 对方的联系人。
        /// </summary>
        public Contact GetContact
        {
            // Not cached; each read calls ContactsManager.GetContactByUri with the current _Uri.
            get { return ContactsManager.GetContactByUri(_Uri); }
        }

        /// <summary>
        /// 群会话所属的飞信群。
        /// </summary>
        public PGGroup GetPGGroup
        {
            get
            {
                // Returns null when group data is not loaded or _Uri was set to null; the initial
                // empty _Uri is passed on to the lookup.
                if (PGGroupManager._PGGroup == null || _Uri == null)
                {
                    return null;
                }
                return PGGroupManager._PGGroup.GetPGGroup(_Uri);
            }
        }

        #endregion
    }
}
