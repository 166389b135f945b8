/*
 * One row of the chat list. It wraps a ChatMsgItemBase, whose ToString supplies the row text, and
 * has public fields a caller can fill for file or voice rows: a Tag, a numeric id and a local file
 * path.
 */
using System;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 聊天面板消息列表的一行；文件和语音留言行带传输参数（Tag）、编号和本地文件
    /// </summary>
    public class ChatListBoxItem
    {
        /// <summary>这一行的消息</summary>
        public ChatMsgItemBase MsgItem;

        /// <summary>文件或语音留言的 ShareContentEventArgs</summary>
        public object Tag;

        /// <summary>消息行的编号</summary>
        public int m_nID;

        /// <summary>本地文件</summary>
        public string m_sSendFilePath;

        public ChatListBoxItem(ChatMsgItemBase msgItem)
        {
            this.MsgItem = msgItem;
        }

        public override string ToString()
        {
            return this.MsgItem.ToString();
        }
    }
}
