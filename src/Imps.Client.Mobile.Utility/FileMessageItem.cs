/*
 * Extends a message with what a file or voice-clip transfer needs: the server address, the local
 * path, the transfer arguments and status, the row number, and a saved flag.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 一条文件或语音留言消息。
    /// </summary>
    public class FileMessageItem : MessageItemBase
    {
        /// <summary>文件在服务器上的地址</summary>
        public string _FileUrl;
        /// <summary>文件在本机的路径</summary>
        public string _FileLocationPath;
        /// <summary>传输的参数</summary>
        public ShareContentEventArgs _fileShareContentArgs;
        /// <summary>消息行的编号</summary>
        public int _itemId;
        /// <summary>传输状态</summary>
        public TransmissionStatus _transferStatus;
        /// <summary>文件已保存</summary>
        public bool m_bSave;

        public FileMessageItem()
        {
        }
    }
}
