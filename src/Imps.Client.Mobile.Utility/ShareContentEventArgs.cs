/*
 * Carries the state of one file or voice-clip transfer to event handlers, as public fields plus
 * three properties over private fields. A handler reads type for the direction and kind,
 * StatusType for the outcome and, where set, url or filestream for the content.
 */
using System;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 文件或语音留言传输的事件参数。
    /// </summary>
    public class ShareContentEventArgs : EventArgs
    {
        /// <summary>界面给的消息行编号</summary>
        public int fileid;
        /// <summary>传输的方向和种类</summary>
        public SendItemType type;
        /// <summary>文件名</summary>
        public string filename;
        /// <summary>文件大小（十进制字符串）</summary>
        public string size;
        /// <summary>对方的 URI</summary>
        public string uri;
        /// <summary>错误码</summary>
        public int ErrorCode;

        private ShareContentEventType _statusType;
        private string _url;
        private byte[] _filestream;

        /// <summary>
        /// Every member starts at its default: null for the strings and the array, zero for the
        /// numbers, memoryShareFileItem for type and downloadinit for StatusType.
        /// </summary>
        public ShareContentEventArgs()
        {
        }

        /// <summary>
        /// 传输的状态。
        /// </summary>
        public ShareContentEventType StatusType
        {
            get { return _statusType; }
            set { _statusType = value; }
        }

        /// <summary>
        /// 文件在服务器上的地址。
        /// </summary>
        public string url
        {
            get { return _url; }
            set { _url = value; }
        }

        /// <summary>
        /// 收到的文件内容。
        /// </summary>
        public byte[] filestream
        {
            get { return _filestream; }
            set { _filestream = value; }
        }
    }
}
