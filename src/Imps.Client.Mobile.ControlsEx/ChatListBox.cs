/*
 * Chat message list built on MyListBoxBase, with a ShowTime flag that message items read when they
 * format their text. Changing the flag repaints, so existing rows are redrawn in the new format.
 */
using System;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 聊天面板的消息列表（ChatListBoxItem）；ShowTime 时消息前显示时间
    /// </summary>
    public class ChatListBox : MyListBoxBase
    {
        private bool _showTime = true;

        public ChatListBox()
        {
        }

        public bool ShowTime
        {
            get { return this._showTime; }
            set
            {
                this._showTime = value;
                this.Invalidate();
            }
        }

        /// <summary>加在最后并滚动到这一行</summary>
        public void Push_Back_UpdateScroll(ChatListBoxItem item)
        {
            this.Push_Back(item);
            // Selecting the last index, Count - 1, is the step that moves the list to the new row.
            this.SelectedIndex = this.Count - 1;
        }
    }
}
