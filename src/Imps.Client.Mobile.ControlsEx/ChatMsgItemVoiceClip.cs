/*
 * Voice-clip chat entry that formats like a normal message but puts a fixed voice tag before the
 * message text.
 */
using System;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 聊天面板中的一条语音留言
    /// </summary>
    public class ChatMsgItemVoiceClip : ChatMsgItemNormal
    {
        public ChatMsgItemVoiceClip(string name, DateTime time, string msg, bool bSelf, ChatListBox owner)
            : base(name, time, msg, bSelf, owner)
        {
        }

        public override string ToString()
        {
            return this._name + this.TimeText + ": [语音] " + this._msg;
        }
    }
}
