/*
 * File-transfer chat entry whose text is the sender name, the optional time, a fixed file tag and
 * the message, which carries the file name.
 */
using System;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 聊天面板中的一次文件传输（内容为文件名）
    /// </summary>
    public class ChatMsgItemFile : ChatMsgItemNormal
    {
        public ChatMsgItemFile(string name, DateTime time, string msg, bool bSelf, ChatListBox owner)
            : base(name, time, msg, bSelf, owner)
        {
        }

        public override string ToString()
        {
            return this._name + this.TimeText + ": [文件] " + this._msg;
        }
    }
}
