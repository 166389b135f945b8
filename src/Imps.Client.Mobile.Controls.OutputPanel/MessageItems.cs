/*
 * Model of one OutputPanel row: a message, a system note, or a file or voice transfer with its
 * status. The owning panel sets Owner and, after layout, stores the row rectangle through
 * SetBounds. Items only notify their owner. Changing Text calls OnItemChanged, while changing
 * TransferStatus clears ProgressText and invalidates the panel. The other setters only store their
 * value.
 */
using System;
using System.Drawing;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Controls.OutputPanel
{
    /// <summary>
    /// 输出面板的一行：一条消息、一条系统提示，或一次文件/语音消息传输及其状态。
    /// </summary>
    public class MessageItems
    {
        #region Fields
        /// <summary>语音消息已保存</summary>
        public bool m_bSave;

        /// <summary>
        /// Transfer id; 0 until set.
        /// </summary>
        private int _id;
        private MessageType _msgType;
        private TransmissionStatus _transferStatus;
        /// <summary>
        /// URL, FilePath and ShareEventArgs are stored as given, with no checks or owner
        /// notification.
        /// </summary>
        private string _url;
        private string _filePath;
        private object _shareEventArgs;
        /// <summary>
        /// Text, Name and Time start empty, and their setters turn null into empty.
        /// </summary>
        private string _text = string.Empty;
        private string _name = string.Empty;
        private string _time = string.Empty;
        private bool _isTransfer;
        private bool _isVoiceClip;
        private bool _isSystem;
        /// <summary>
        /// Empty until the owner calls SetBounds.
        /// </summary>
        private Rectangle _bounds = Rectangle.Empty;
        private OutputPanel _owner;
        private string _progressText;
        #endregion

        public MessageItems()
        {
        }

        #region Properties
        /// <summary>文件传输的编号</summary>
        public int ID
        {
            get { return this._id; }
            set { this._id = value; }
        }

        public MessageType MsgType
        {
            get { return this._msgType; }
            set { this._msgType = value; }
        }

        /// <summary>传输状态；设置后重画该行</summary>
        public TransmissionStatus TransferStatus
        {
            get { return this._transferStatus; }
            set
            {
                this._transferStatus = value;
                // A new status drops any progress text, so the row falls back to showing the
                // status.
                this._progressText = null;
                if (this._owner != null)
                    this._owner.Invalidate();
            }
        }

        /// <summary>下载地址</summary>
        public string URL
        {
            get { return this._url; }
            set { this._url = value; }
        }

        /// <summary>本地文件</summary>
        public string FilePath
        {
            get { return this._filePath; }
            set { this._filePath = value; }
        }

        /// <summary>传输的 ShareContentEventArgs</summary>
        public object ShareEventArgs
        {
            get { return this._shareEventArgs; }
            set { this._shareEventArgs = value; }
        }

        /// <summary>行文字（消息内容或文件名）</summary>
        public string Text
        {
            get { return this._text; }
            set
            {
                // Null becomes empty before the owner is told, and with no owner the new text is
                // only stored.
                this._text = value == null ? string.Empty : value;
                if (this._owner != null)
                    this._owner.OnItemChanged();
            }
        }

        /// <summary>该行在面板中的位置</summary>
        public Rectangle Bounds
        {
            // Read-only; only SetBounds changes it, so it holds the rectangle from the last
            // layout.
            get { return this._bounds; }
        }

        /// <summary>发送人</summary>
        internal string Name
        {
            get { return this._name; }
            set { this._name = value == null ? string.Empty : value; }
        }

        /// <summary>时间</summary>
        internal string Time
        {
            get { return this._time; }
            set { this._time = value == null ? string.Empty : value; }
        }

        /// <summary>文件或语音传输行</summary>
        internal bool IsTransfer
        {
            get { return this._isTransfer; }
            set { this._isTransfer = value; }
        }

        internal bool IsVoiceClip
        {
            get { return this._isVoiceClip; }
            set { this._isVoiceClip = value; }
        }

        /// <summary>系统提示行</summary>
        internal bool IsSystem
        {
            get { return this._isSystem; }
            set { this._isSystem = value; }
        }

        /// <summary>正在下载/重新发送时显示的文字，null 时按 TransferStatus 显示</summary>
        internal string ProgressText
        {
            get { return this._progressText; }
            // The setter only stores the value and triggers no repaint; something else has to
            // invalidate the panel before it shows.
            set { this._progressText = value; }
        }

        internal OutputPanel Owner
        {
            get { return this._owner; }
            set { this._owner = value; }
        }
        #endregion

        /// <summary>
        /// Stores the rectangle as given, without repainting or calling the owner.
        /// </summary>
        internal void SetBounds(Rectangle bounds)
        {
            this._bounds = bounds;
        }
    }
}
