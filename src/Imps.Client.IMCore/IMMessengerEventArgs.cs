using System;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 消息级事件（新消息、系统消息、多方会话通知、IVR、出错...）。
    /// </summary>
    public class IMMessengerEventArgs : EventArgs
    {
        /// <summary>
        /// 事件种类。
        /// </summary>
        public MessengerStatus Status;

        /// <summary>
        /// 会话的本地 ID（IMManager.ID）。
        /// </summary>
        public int ID;

        /// <summary>
        /// 发送者 URI；多方会话通知时 "1" = 加入，"0" = 离开。
        /// </summary>
        public string endpoints = "";

        public string Message = "";

        /// <summary>
        /// 发送者昵称（不是好友时用）。
        /// </summary>
        public string m_sNickName = "";

        public bool multiParty;

        public bool bIsPGGroupMsg;

        public string sPGGroupUrl = "";

        public int IVRID;

        public int ErrorCode;

        public IMMessengerEventArgs(MessengerStatus status, int id)
        {
            this.Status = status;
            this.ID = id;
        }
    }
}
