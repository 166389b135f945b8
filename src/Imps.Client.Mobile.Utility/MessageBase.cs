using System.Collections;
using Imps.Client.IMCore;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 一个会话的消息和 IM 会话对象。
    /// </summary>
    public class MessageBase
    {
        /// <summary>发送消息用的 IM 会话</summary>
        public IMManager _IMSendManager;
        /// <summary>语音聊天</summary>
        public Imps.Client.IMCore.IVRManager _IVRManager;
        /// <summary>消息（MessageItemBase），用 SyncRoot 加锁</summary>
        public ArrayList _MessageList = new ArrayList();
        /// <summary>未传完的文件数</summary>
        public int _FileUnTransferedCount;
        /// <summary>已写入消息记录的参与者 URI</summary>
        public Hashtable _ReocrdHistoryParticipantFlagColl = new Hashtable();

        public MessageBase()
        {
        }
    }
}
