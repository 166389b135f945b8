/*
 * Carries file and voice-clip transfer events (ShareContentEventArgs) into two places: the
 * on-screen chat output panel and the in-memory message history of a ChattingSession.
 * FileTransferFromNetWork handles events while a panel is available. It looks up the panel item by
 * the event's fileid and either creates new incoming entries or updates an existing item and posts
 * a tip. FileTransferChatFormDispearFromNetWork handles the same events with no panel, writing
 * only to history. Both route each outcome through small helpers that build the tip text and call
 * AddMessageToMemoryAndSyncMessageHistoryStatus, which can append the tip, lower the
 * pending-transfer count, and update the matching FileMessageItem under the message list's
 * SyncRoot lock. FileTransferFromMemoryMessage redraws stored items on a panel, and
 * DisposeUnSaveVoiceClip deletes the local files of items not flagged for saving.
 */
using System;
using Imps.Client.Mobile.Controls.OutputPanel;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Utility;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Sp.ChatManage;
using System.IO;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp.Refactoring
{
    /// <summary>
    /// Holds no per-transfer state of its own; every panel, session and event is passed in by the
    /// caller, so one shared instance serves all chats.
    /// </summary>
    public class FileTransferControler
    {
        /// <summary>
        /// Stays null until the first call to GetFileTransferContrler creates the instance.
        /// </summary>
        static FileTransferControler _fileTransferControler = null;
        /// <summary>
        /// Private so that instances come only from GetFileTransferContrler.
        /// </summary>
        private FileTransferControler()
        {
 
        }

        /// <summary>
        /// Creates the instance on the first call; every later call returns that same object.
        /// </summary>
        public static FileTransferControler GetFileTransferContrler()
        {
            if (_fileTransferControler == null)
                _fileTransferControler = new FileTransferControler();
            return _fileTransferControler;
        }

        /// <summary>
        /// Redraws one stored history item on the panel. Sent items (memoryShare types) go through
        /// op.TransferFiles and received items (memoryReceive types) go through op.ReceiveFiles. On
        /// downloadinit the item's stored _transferStatus is kept, so an item saved as Failed is
        /// drawn as Failed. A success status forces Finished and a failure status forces Failed.
        /// Any other status draws nothing.
        /// </summary>
        public void FileTransferFromMemoryMessage(ShareContentEventArgs fileShareContentArgs, Imps.Client.Mobile.Controls.OutputPanel.OutputPanel op, FileMessageItem item, string userName, ChattingSession session)
        {
            // The panel button flag is true only for sent voice clips; sent files are drawn
            // without it.
            bool isShowButton = fileShareContentArgs.type ==SendItemType.memoryShareVoiceClip;
            if (fileShareContentArgs.type == SendItemType.memoryShareFileItem || fileShareContentArgs.type == SendItemType.memoryShareVoiceClip)
            {
                if (fileShareContentArgs.StatusType == ShareContentEventType.downloadinit)
                    op.TransferFiles(userName, item._FileLocationPath, fileShareContentArgs.fileid, item._transferStatus, isShowButton, item._Time.ToShortTimeString());
                else if (fileShareContentArgs.StatusType == ShareContentEventType.uploadsuccess)
                    op.TransferFiles(userName, item._FileLocationPath, fileShareContentArgs.fileid, TransmissionStatus.Finished, isShowButton, item._Time.ToShortTimeString());
                else if (fileShareContentArgs.StatusType == ShareContentEventType.uploadfailed)
                    op.TransferFiles(userName, item._FileLocationPath, fileShareContentArgs.fileid, TransmissionStatus.Failed, isShowButton, item._Time.ToShortTimeString());
                // Runs whether or not a status branch drew anything, attaching the event to
                // whatever op.SelectItems returns at this point.
                op.SelectItems.ShareEventArgs = fileShareContentArgs;
            }
            else if (fileShareContentArgs.type == SendItemType.memoryReceiveFileItem || fileShareContentArgs.type == SendItemType.memoryReceiveVoiceClip)
            {
                // The panel text prefers the stored _MessageContent and falls back to the event
                // filename only when that content is null; an empty string is kept as is.
                if (fileShareContentArgs.StatusType == ShareContentEventType.downloadinit)
                    op.ReceiveFiles(fileShareContentArgs.url, fileShareContentArgs.fileid, item._FileLocationPath, item._MessageContent==null?
                        fileShareContentArgs.filename:item._MessageContent, userName, item._transferStatus, item._MessageType);
                else if (fileShareContentArgs.StatusType == ShareContentEventType.downloadsucess)
                    op.ReceiveFiles(fileShareContentArgs.url, fileShareContentArgs.fileid, item._FileLocationPath,item._MessageContent == null ?
                        fileShareContentArgs.filename : item._MessageContent, userName, TransmissionStatus.Finished, item._MessageType);
                else if (fileShareContentArgs.StatusType == ShareContentEventType.downloadfailed)
                    op.ReceiveFiles(fileShareContentArgs.url, fileShareContentArgs.fileid, item._FileLocationPath, item._MessageContent == null ?
                        fileShareContentArgs.filename : item._MessageContent, userName, TransmissionStatus.Failed, item._MessageType);
                op.SelectItems.ShareEventArgs = fileShareContentArgs;
            }
        }

        /// <summary>
        /// Copies only the StatusType onto the first FileMessageItem whose event has the same
        /// fileid. The break means that if several items share a fileid, only the earliest one in
        /// the list is updated. A null or empty list is skipped before taking the lock.
        /// </summary>
        private void SyncFileTransferStatus(ShareContentEventArgs targetFileShareContentArgs, ChattingSession session)
        {
            if (session._MessageInstance._MessageList != null && session._MessageInstance._MessageList.Count > 0)
            {
                // Taking the list's SyncRoot keeps other code that locks the same root from
                // changing the list while it is enumerated.
                lock (session._MessageInstance._MessageList.SyncRoot)
                {
                    foreach (MessageItemBase item in session._MessageInstance._MessageList)
                    {
                        // Null slots and entries that are not FileMessageItem are passed over
                        // rather than stopping the scan.
                        if (item == null)
                            continue;
                        FileMessageItem fileItem = item as FileMessageItem;
                        if (fileItem == null)
                            continue;
                        if (fileItem._fileShareContentArgs.fileid == targetFileShareContentArgs.fileid)
                        {
                            fileItem._fileShareContentArgs.StatusType = targetFileShareContentArgs.StatusType;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the session's _FileUnTransferedCount of pending transfers. When add is true it
        /// increments; when false it decrements but never goes below zero, so 2 becomes 1 and 0
        /// stays 0. A null session or _MessageInstance makes this a no-op.
        /// </summary>
        private void SetFileUnTransferCompleteCount(ChattingSession session, bool add)
        {
            // The else pairs with the inner if (add), so this null check guards both the increment
            // and the decrement.
            if(session!=null && session._MessageInstance!=null)
            if (add)
                session._MessageInstance._FileUnTransferedCount++;
            else if (session._MessageInstance._FileUnTransferedCount > 0)
                session._MessageInstance._FileUnTransferedCount--;
        }

        /// <summary>
        /// Builds the upload-success text from the filename and marks the history item
        /// FinishSuccessed. With isAddMemory false, the tip is neither appended nor counted here,
        /// but the history item is still synced; the caller then posts the returned text itself.
        /// </summary>
        private string UploadFileOK(ShareContentEventArgs fileShareContentArgs, ChattingSession session, bool isAddMemory)
        { 
           string msg= string.Format(StringTable.StringTable.CommonClass.File_Upload_Success_Text, fileShareContentArgs.filename);
           AddMessageToMemoryAndSyncMessageHistoryStatus(session, msg, fileShareContentArgs, TransmissionStatus.FinishSuccessed, isAddMemory);
           return msg;
        }

        /// <summary>
        /// Always appends its tip to history (isAddToMemory is true) and marks the item
        /// FinishFailed.
        /// </summary>
        private string UploadFileFailed(ShareContentEventArgs fileShareContentArgs, ChattingSession session)
        {
            string msg = string.Empty;
            // Only this exact code selects the FileUsed wording; every other ErrorCode value,
            // including 0, gets the generic failure text.
            if (fileShareContentArgs.ErrorCode == 4342)
            {
                msg = string.Format(StringTable.StringTable.CommonClass.File_Upload_Failed_Text_FileUsed, fileShareContentArgs.filename);
            }
            else
            {
                msg = string.Format(StringTable.StringTable.CommonClass.File_Upload_Failed_Text, fileShareContentArgs.filename);
            }
            AddMessageToMemoryAndSyncMessageHistoryStatus(session, msg, fileShareContentArgs, TransmissionStatus.FinishFailed, true);
            return msg;
        }

        /// <summary>
        /// Uses a fixed literal text instead of a table string and records the MayNotSupport
        /// status.
        /// </summary>
        private string UploadFileOption(ShareContentEventArgs fileShareContentArgs, ChattingSession session)
        {
            string msg = "服务器不支持";
            AddMessageToMemoryAndSyncMessageHistoryStatus(session, msg, fileShareContentArgs, TransmissionStatus.MayNotSupport, true);
            return msg;
        }

        /// <summary>
        /// Shared tail of every outcome helper. When isAddToMemory is true it appends a Tips
        /// message to the session history and lowers the pending count by one. It then always
        /// updates the FileMessageItem whose _itemId equals args.fileid. session and its message
        /// list must be non-null, because the sync step locks on the list's SyncRoot.
        /// </summary>
        public void AddMessageToMemoryAndSyncMessageHistoryStatus( ChattingSession session, string tipMessage, ShareContentEventArgs args, TransmissionStatus transferStatus, bool isAddToMemory)
        {
            if (isAddToMemory)
            {
                ChatCommonMethod.AddMessageToMemory(session, StringTable.StringTable.MessageBox.InfoCaption, " ", MessageType.Tips
                    , tipMessage, true, StringTable.StringTable.MessageBox.InfoCaption);
                // Pairing the decrement with the tip makes each reported outcome lower the pending
                // count once. Callers that pass false must lower it themselves, as
                // FileTransferFromNetWork does before it branches.
                SetFileUnTransferCompleteCount(session, false);
            }
            // History items are matched on _itemId against the event's fileid; if none matches,
            // nothing changes.
            SyncMessageHistoryInfoByOpMessageItemId(session, args.fileid, transferStatus, args);
        }

        /// <summary>
        /// The text is the formatted success string followed by a literal and the event url with
        /// trailing backslashes removed. For example, a url of "\\Storage\\Recv\\" is appended as
        /// "\\Storage\\Recv".
        /// </summary>
        private string DownloadFileOK(ShareContentEventArgs fileShareContentArgs, ChattingSession session, bool isAddToMemory)
        {
            string msg = string.Format(
                StringTable.FileTransferText.DownloadShareContentSuccess, fileShareContentArgs.filename)
                        + "保存在" + fileShareContentArgs.url.TrimEnd('\\');
            AddMessageToMemoryAndSyncMessageHistoryStatus(session, msg, fileShareContentArgs, TransmissionStatus.FinishSuccessed, isAddToMemory);
            return msg;
        }

        /// <summary>
        /// Fixed literal text and FinishSuccessed status; isAddMemory decides whether the tip also
        /// goes into history.
        /// </summary>
        private string DownloadVoiceClipOK(ShareContentEventArgs fileShareContentArgs, ChattingSession session, bool isAddMemory)
        {
            string msg = "下载语音消息成功";
            AddMessageToMemoryAndSyncMessageHistoryStatus(session, msg, fileShareContentArgs, TransmissionStatus.FinishSuccessed, isAddMemory);
            return msg;
        }

        /// <summary>
        /// Fixed literal text; always adds the tip to history and marks the item FinishFailed.
        /// </summary>
        private string DownloadFileFailed(ShareContentEventArgs fileShareContentArgs, ChattingSession session)
        {
            string msg = "文件下载失败";
            AddMessageToMemoryAndSyncMessageHistoryStatus(session, msg, fileShareContentArgs, TransmissionStatus.FinishFailed, true);
            return msg;
        }

        /// <summary>
        /// Voice-clip counterpart of DownloadFileFailed, with its own literal text.
        /// </summary>
        private string DownloadVoiceClipFailed(ShareContentEventArgs fileShareContentArgs, ChattingSession session)
        {
            string msg = "下载语音消息失败";
            AddMessageToMemoryAndSyncMessageHistoryStatus(session, msg, fileShareContentArgs, TransmissionStatus.FinishFailed, true);
            return msg;
        }

        /// <summary>
        /// Voice-clip counterpart of UploadFileOK, with a fixed literal instead of a formatted
        /// filename.
        /// </summary>
        private string UploadVoiceClipOK(ShareContentEventArgs fileShareContentArgs, ChattingSession session, bool isAddMemory)
        {
            string msg = "上传语音消息成功";
            AddMessageToMemoryAndSyncMessageHistoryStatus(session, msg, fileShareContentArgs, TransmissionStatus.FinishSuccessed, isAddMemory);
            return msg;
        }

        /// <summary>
        /// Always adds to history and records FinishFailed for the sent clip.
        /// </summary>
        private string UploadVoiceClipFailed(ShareContentEventArgs fileShareContentArgs, ChattingSession session)
        {
            string msg = "上传语音消息失败";
            AddMessageToMemoryAndSyncMessageHistoryStatus(session, msg, fileShareContentArgs, TransmissionStatus.FinishFailed, true);
            return msg;
        }

        /// <summary>
        /// Records Cancelled and always adds the tip to history.
        /// </summary>
        private string CancelFileTransfer(ShareContentEventArgs args, ChattingSession session)
        {
            string msg = "取消本次文件传输";
            AddMessageToMemoryAndSyncMessageHistoryStatus(session, msg, args, TransmissionStatus.Cancelled, true);
            return msg;
        }

        /// <summary>
        /// Formats the timeout text with the filename and records Timeout.
        /// </summary>
        private string FileTransferTimeOut(ShareContentEventArgs args, ChattingSession session)
        {
            string msg = string.Format(StringTable.StringTable.CommonClass.Chat_Page_File_Share_TimeOut_String, args.filename);
            AddMessageToMemoryAndSyncMessageHistoryStatus(session, msg, args, TransmissionStatus.Timeout, true);
            return msg;
        }

        /// <summary>
        /// Formats the error text with the filename and records the Unknow status.
        /// </summary>
        private string FileTransferUnKnow(ShareContentEventArgs args, ChattingSession session)
        {
            string msg = string.Format(StringTable.StringTable.CommonClass.Chat_Page_File_Share_Error_String, args.filename);
            AddMessageToMemoryAndSyncMessageHistoryStatus(session, msg, args, TransmissionStatus.Unknow, true);
            return msg;
        }

        /// <summary>
        /// History-only handling used when no panel is given. The chain tests the event type first,
        /// so the cancel, timeout and unknow branches at the end are reached only when the type is
        /// none of the four transfer types. For example, a receiveShareFileItem event with status
        /// cancel enters the first branch, matches none of its statuses, and does nothing. For an
        /// incoming file, downloadinit either adds a size warning or creates a Processing history
        /// entry.
        /// </summary>
        public void FileTransferChatFormDispearFromNetWork(ShareContentEventArgs fileShareContentArgs, ChattingSession session)
        {
            string res = string.Empty;
            if(fileShareContentArgs.type==SendItemType.receiveShareFileItem)
            {
                if(fileShareContentArgs.StatusType==ShareContentEventType.downloadsucess)
                   DownloadFileOK(fileShareContentArgs, session, true);
                else if(fileShareContentArgs.StatusType==ShareContentEventType.downloadfailed)
                   DownloadFileFailed(fileShareContentArgs, session);
                else if (fileShareContentArgs.StatusType == ShareContentEventType.downloadinit)
                {
                    // int.Parse throws if size is null or not an integer, and the exception leaves
                    // this method. A size of "300000" exceeds 204800, so only a warning tip is
                    // stored and no transfer entry is created. A size of exactly "204800" is not
                    // greater, so it proceeds.
                    if (int.Parse(fileShareContentArgs.size) > 200 * 1024)
                        ChatCommonMethod.AddMessageToMemory(session, StringTable.StringTable.MessageBox.InfoCaption, string.Empty, MessageType.Tips,
                            fileShareContentArgs.filename + StringTable.StringTable.FileShare.DownloadSizeWarning, false, session._Uri);
                    else
                    {
                        // A fresh id from GetFileID is passed along with the event to the new
                        // history entry.
                        int fileId = ToolsUtility.GetFileID();
                        // The local path is DefaultFolderPath joined by plain concatenation with
                        // the last segment of the filename. For example, "C:\\in\\a.txt"
                        // contributes "a.txt"; no separator is inserted between the two.
                        string tempFilePath = ToolsUtility.DefaultFolderPath + GetLocalFileName(fileShareContentArgs.filename);
                        // The sender name comes from looking up the contact by the event's uri and
                        // taking its nickname.
                        ChatCommonMethod.AddFileTransferMessageToMemory(session, ContactsManagerEx.GetNickName(ContactsManager.GetContactByUri(fileShareContentArgs.uri)), " ",
                             StringTable.FileTransferText.OutputPanel_Send_File_NickName + fileShareContentArgs.filename, fileShareContentArgs.url, tempFilePath,
                             MessageType.ReceivedFile, fileShareContentArgs, fileId, TransmissionStatus.Processing);
                    }
                }
            }
            else if(fileShareContentArgs.type==SendItemType.receiveShareVoiceClip)
            {
                if(fileShareContentArgs.StatusType==ShareContentEventType.downloadsucess)
                   DownloadVoiceClipOK(fileShareContentArgs, session, true);
                else if(fileShareContentArgs.StatusType==ShareContentEventType.downloadfailed)
                   DownloadVoiceClipFailed(fileShareContentArgs, session);
                else if (fileShareContentArgs.StatusType == ShareContentEventType.downloadinit)
                {
                    // Incoming voice clips have no size check; every downloadinit creates a
                    // Processing entry of type ReceivedVoiceClip.
                    int fileId = ToolsUtility.GetFileID();
                    string tempFilePath = ToolsUtility.DefaultFolderPath + GetLocalFileName(fileShareContentArgs.filename);
                    ChatCommonMethod.AddFileTransferMessageToMemory(session, ContactsManagerEx.GetNickName(ContactsManager.GetContactByUri(fileShareContentArgs.uri)), " ", StringTable.FileTransferText.OutputPanel_Send_Voice_Clip_Text + fileShareContentArgs.filename, fileShareContentArgs.url, tempFilePath
                        , MessageType.ReceivedVoiceClip, fileShareContentArgs, fileId, TransmissionStatus.Processing);
                }
            }
            else if(fileShareContentArgs.type==SendItemType.shareFileItem)
            {
                // For sent files, uploadoption is handled as a third outcome and recorded as
                // MayNotSupport.
                if(fileShareContentArgs.StatusType==ShareContentEventType.uploadsuccess)
                   UploadFileOK(fileShareContentArgs, session, true);
                else if(fileShareContentArgs.StatusType==ShareContentEventType.uploadfailed)
                   UploadFileFailed(fileShareContentArgs, session);
                else if (fileShareContentArgs.StatusType == ShareContentEventType.uploadoption)
                    UploadFileOption(fileShareContentArgs, session);
            }
            else if(fileShareContentArgs.type==SendItemType.shareVoiceClip)
            {
                // Sent voice clips handle only success and failure; every other status is ignored
                // here.
                if(fileShareContentArgs.StatusType==ShareContentEventType.uploadsuccess)
                   UploadVoiceClipOK(fileShareContentArgs, session, true);
                else if(fileShareContentArgs.StatusType==ShareContentEventType.uploadfailed)
                   UploadVoiceClipFailed(fileShareContentArgs, session);
            }
            else if (fileShareContentArgs.StatusType == ShareContentEventType.cancel)
                CancelFileTransfer(fileShareContentArgs, session);
            else if (fileShareContentArgs.StatusType == ShareContentEventType.timeout)
                FileTransferTimeOut(fileShareContentArgs, session);
            else if (fileShareContentArgs.StatusType == ShareContentEventType.unknow)
                FileTransferUnKnow(fileShareContentArgs, session);
        }

        /// <summary>
        /// Panel-aware handling. op.GetByID(fileid) decides the path. With no panel item, only a
        /// downloadinit for an incoming file or clip creates a Processing entry on both the panel
        /// and history. With an existing item, the event is attached, the pending count is lowered,
        /// and the type and status pick an outcome. Failure, option, cancel, timeout and unknow
        /// outcomes post their tip and return early. Success paths fall through to the shared
        /// posting at the end.
        /// </summary>
        public void FileTransferFromNetWork(ShareContentEventArgs fileShareContentArgs, Imps.Client.Mobile.Controls.OutputPanel.OutputPanel op, string userName, ChattingSession session)
        {
            // A null event is ignored with no panel or history change.
            if (fileShareContentArgs == null)
                return;
            MessageItems item = op.GetByID(fileShareContentArgs.fileid);
            string res = string.Empty;
            // No on-screen item for this fileid yet: statuses other than downloadinit are dropped
            // here.
            if (item == null)
            {
                if (fileShareContentArgs.type == SendItemType.receiveShareFileItem)
                {
                    if (fileShareContentArgs.StatusType == ShareContentEventType.downloadinit)
                    {
                        // The same size rule as the history-only path applies, but here the
                        // warning goes only to the panel, not to history.
                        if (int.Parse(fileShareContentArgs.size) > 200 * 1024)
                        {
                            TabPageRefactor.OutputPanelManager.AddMessageToOutputPanel(StringTable.StringTable.MessageBox.InfoCaption,
                                fileShareContentArgs.filename + StringTable.StringTable.FileShare.DownloadSizeWarning, string.Empty, MessageType.Tips, op);
                        }
                        else
                        {
                            // One new fileId is given to both op.ReceiveFiles and the history
                            // entry, so the panel item and its history record share an id.
                            int fileId = ToolsUtility.GetFileID();
                            string tempFilePath = ToolsUtility.DefaultFolderPath + GetLocalFileName(fileShareContentArgs.filename);
                            // An empty userName is shown as the info caption; a null userName is
                            // passed through unchanged.
                            op.ReceiveFiles(fileShareContentArgs.url, fileId, tempFilePath, StringTable.FileTransferText.OutputPanel_Send_File_NickName + fileShareContentArgs.filename, userName == string.Empty ? StringTable.StringTable.MessageBox.InfoCaption : userName,
                                  TransmissionStatus.Processing, MessageType.ReceivedFile);
                            // The history entry goes to the chat manager's current
                            // _chattingContact rather than to the session argument.
                            ChatCommonMethod.AddFileTransferMessageToMemory(ChatFrmManager.GetChatFrmManagerInstance()._chattingContact, userName == string.Empty ? StringTable.StringTable.MessageBox.InfoCaption : userName, "", StringTable.FileTransferText.OutputPanel_Send_File_NickName + fileShareContentArgs.filename, fileShareContentArgs.url, tempFilePath
                                , MessageType.ReceivedFile, fileShareContentArgs, fileId, TransmissionStatus.Processing);
                            // Attaches the event to whatever op.SelectItems returns at this point.
                            op.SelectItems.ShareEventArgs = fileShareContentArgs;
                        }
                    }
                }
                else if (fileShareContentArgs.type == SendItemType.receiveShareVoiceClip)
                {
                    if (fileShareContentArgs.StatusType == ShareContentEventType.downloadinit)
                    {
                        int fileId = ToolsUtility.GetFileID();
                        string tempFilePath = ToolsUtility.DefaultFolderPath + GetLocalFileName(fileShareContentArgs.filename);
                        op.ReceiveFiles(fileShareContentArgs.url, fileId, tempFilePath, StringTable.FileTransferText.OutputPanel_Send_Voice_Clip_Text + fileShareContentArgs.filename, userName == string.Empty ? StringTable.StringTable.MessageBox.InfoCaption : userName,
                               TransmissionStatus.Processing, MessageType.ReceivedVoiceClip);
                        ChatCommonMethod.AddFileTransferMessageToMemory(ChatFrmManager.GetChatFrmManagerInstance()._chattingContact, userName == string.Empty ? StringTable.StringTable.MessageBox.InfoCaption : userName, "", StringTable.FileTransferText.OutputPanel_Send_Voice_Clip_Text + fileShareContentArgs.filename, fileShareContentArgs.url, tempFilePath
                            , MessageType.ReceivedVoiceClip, fileShareContentArgs, fileId, TransmissionStatus.Processing);
                        op.SelectItems.ShareEventArgs = fileShareContentArgs;
                    }
                }
            }
            else
            {
                // The event is attached and the pending count lowered before any branch is chosen,
                // so even a status that matches no branch still lowers the count.
                item.ShareEventArgs = fileShareContentArgs;
                SetFileUnTransferCompleteCount(session, false);
                    int fileId = ToolsUtility.GetFileID();
                    TransmissionStatus status = TransmissionStatus.Unknow;
                    MessageType msgType = MessageType.ReceivedFile;
                    // For incoming files, success and failure act only when the panel item's
                    // MsgType is ReceivedFile; other item types leave res empty.
                    if (fileShareContentArgs.type == SendItemType.receiveShareFileItem)
                    {
                        if (fileShareContentArgs.StatusType == ShareContentEventType.downloadsucess)
                        {
                            if (item.MsgType == MessageType.ReceivedFile)
                            {
                                status = TransmissionStatus.Finished;
                                msgType = MessageType.ReceivedFile;
                                item.TransferStatus = TransmissionStatus.Finished;
                                // Passing false stops the helper from appending its own tip; the
                                // tip is posted to the panel and history at the end of this method
                                // instead.
                                res = DownloadFileOK(fileShareContentArgs, ChatFrmManager.GetChatFrmManagerInstance()._chattingContact, false);
                            }
                        }
                        else if (fileShareContentArgs.StatusType == ShareContentEventType.downloadfailed)
                        {
                            if (item.MsgType == MessageType.ReceivedFile)
                            {
                                item.TransferStatus = TransmissionStatus.Failed;
                                status = TransmissionStatus.Failed;
                                msgType = MessageType.ReceivedFile;
                                res = DownloadFileFailed(fileShareContentArgs, ChatFrmManager.GetChatFrmManagerInstance()._chattingContact);
                                AddTipMessageToOutputPanel(op, res);
                                // The failure helper already appended the tip to history, so only
                                // the panel tip is added before returning, which skips the shared
                                // posting at the end.
                                return;
                            }
                        }
                    }
                    else if (fileShareContentArgs.type == SendItemType.receiveShareVoiceClip)
                    {
                        // For a finished incoming clip, the item's file is played at once when
                        // CommonManager.IsPlayVoiceClip allows it for this session uri and item
                        // id. Otherwise the item is set to Waiting, replacing the Finished value
                        // set just before.
                        if (fileShareContentArgs.StatusType == ShareContentEventType.downloadsucess)
                        {
                            status = TransmissionStatus.Finished;
                            res = DownloadVoiceClipOK(fileShareContentArgs, session, false);
                            item.TransferStatus = TransmissionStatus.Finished;
                            msgType = MessageType.ReceivedVoiceClip;
                            if (CommonManager.IsPlayVoiceClip(session._Uri, item.ID.ToString()))
                                NotifyManager.GetNotifyManagerInstance().PlaySound(item.FilePath);
                            else
                                item.TransferStatus = TransmissionStatus.Waiting;
                        }
                        else if (fileShareContentArgs.StatusType == ShareContentEventType.downloadfailed)
                        {
                            // The failure tip goes to the current chat contact's history, then to
                            // the panel, and the method returns.
                            res = DownloadVoiceClipFailed(fileShareContentArgs, ChatFrmManager.GetChatFrmManagerInstance()._chattingContact);
                            item.TransferStatus = TransmissionStatus.Failed;
                            status = TransmissionStatus.Failed;
                            msgType = MessageType.ReceivedVoiceClip;
                            AddTipMessageToOutputPanel(op, res);
                            return;
                        }
                    }
                    else if (fileShareContentArgs.type == SendItemType.shareFileItem)
                    {
                        // Upload success for a file marks the panel item Finished and leaves the
                        // tip for the shared posting at the end.
                        if (fileShareContentArgs.StatusType == ShareContentEventType.uploadsuccess)
                        {
                            item.TransferStatus = TransmissionStatus.Finished;
                            res = UploadFileOK(fileShareContentArgs, ChatFrmManager.GetChatFrmManagerInstance()._chattingContact, false);
                            status = TransmissionStatus.Finished;
                            msgType = MessageType.SharedFile;
                        }
                        else if (fileShareContentArgs.StatusType == ShareContentEventType.uploadfailed)
                        {
                            // Upload failure records Failed and returns after adding the panel
                            // tip; the helper has already stored the history tip.
                            item.TransferStatus = TransmissionStatus.Failed;
                            res = UploadFileFailed(fileShareContentArgs, ChatFrmManager.GetChatFrmManagerInstance()._chattingContact);
                            status = TransmissionStatus.Failed;
                            msgType = MessageType.SharedFile;
                            AddTipMessageToOutputPanel(op, res);
                            return;
                        }
                       else if (fileShareContentArgs.StatusType == ShareContentEventType.uploadoption)
                        {
                            // The panel item takes MayNotSupport to match the history status set
                            // by UploadFileOption.
                            item.TransferStatus = TransmissionStatus.MayNotSupport;
                            res = UploadFileOption(fileShareContentArgs, ChatFrmManager.GetChatFrmManagerInstance()._chattingContact);
                            status = TransmissionStatus.MayNotSupport;
                            msgType = MessageType.SharedFile;
                            AddTipMessageToOutputPanel(op, res);
                            return;
                        }
                    }
                    else if (fileShareContentArgs.type == SendItemType.shareVoiceClip)
                    {
                        // Sent voice-clip success follows the same path as file upload success and
                        // falls through to the shared posting.
                        if (fileShareContentArgs.StatusType == ShareContentEventType.uploadsuccess)
                        {
                            item.TransferStatus = TransmissionStatus.Finished;
                            res = UploadVoiceClipOK(fileShareContentArgs, ChatFrmManager.GetChatFrmManagerInstance()._chattingContact, false);
                            status = TransmissionStatus.Finished;
                            msgType = MessageType.SharedVoiceClip;
                        }
                        else if (fileShareContentArgs.StatusType == ShareContentEventType.uploadfailed)
                        {
                            item.TransferStatus = TransmissionStatus.Failed;
                            // This failure path syncs history on the session argument rather than
                            // the current chat contact.
                            res = UploadVoiceClipFailed(fileShareContentArgs, session);
                            status = TransmissionStatus.Failed;
                            msgType = MessageType.SharedVoiceClip;
                            AddTipMessageToOutputPanel(op, res);
                            return;
                        }
                    }
                    else if (fileShareContentArgs.StatusType == ShareContentEventType.cancel)
                    {
                        // Reached only when the event type is none of the four transfer types. The
                        // cancel, timeout and unknow outcomes act only while the item is
                        // Transfering; in any other state they fall through with res still empty.
                        if (item.TransferStatus == TransmissionStatus.Transfering)
                        {
                            item.TransferStatus = TransmissionStatus.Cancelled;
                            res = CancelFileTransfer(fileShareContentArgs, ChatFrmManager.GetChatFrmManagerInstance()._chattingContact);
                            status = TransmissionStatus.Cancelled;
                            msgType = MessageType.SharedFile;
                            AddTipMessageToOutputPanel(op, res);
                            return;
                        }
                    }
                    else if (fileShareContentArgs.StatusType == ShareContentEventType.timeout)
                    {
                        if (item.TransferStatus == TransmissionStatus.Transfering)
                        {
                            item.TransferStatus = TransmissionStatus.Timeout;
                            res = FileTransferTimeOut(fileShareContentArgs, ChatFrmManager.GetChatFrmManagerInstance()._chattingContact);
                            status = TransmissionStatus.Timeout;
                            msgType = MessageType.SharedFile;
                            AddTipMessageToOutputPanel(op, res);
                            return;
                        }
                    }
                    else if (fileShareContentArgs.StatusType == ShareContentEventType.unknow)
                    {
                        if (item.TransferStatus == TransmissionStatus.Transfering)
                        {
                            item.TransferStatus = TransmissionStatus.Unknow;
                            res = FileTransferUnKnow(fileShareContentArgs, ChatFrmManager.GetChatFrmManagerInstance()._chattingContact);
                            status = TransmissionStatus.Unknow;
                            msgType = MessageType.SharedFile;
                            AddTipMessageToOutputPanel(op, res);
                            return;
                        }
                    }
                    // The success paths end here. The tip is shown on the panel and appended to
                    // session history, with the event uri as the last argument. When no branch
                    // matched, res is still empty and an empty tip is posted the same way.
                    AddTipMessageToOutputPanel(op, res);
                    ChatCommonMethod.AddMessageToMemory(session, StringTable.StringTable.MessageBox.InfoCaption,string.Empty,MessageType.Tips,res,true, fileShareContentArgs.uri);
                }
            }

        /// <summary>
        /// Copies transfer status, file path, message type and event from res onto the panel's
        /// op.SelectItems and gives it itemId. It does nothing when SelectItems is null; res must
        /// be non-null.
        /// </summary>
        private void SetLastTipMessageProperty(Imps.Client.Mobile.Controls.OutputPanel.OutputPanel  op, MessageItems res, int itemId)
        {
            MessageItems item = op.SelectItems;
            if (item != null)
            {
                MessageItemsAssign(item, res);
                item.ID = itemId;
            }
        }

        /// <summary>
        /// Field-by-field copy of the transfer-related properties; both arguments must be non-null.
        /// </summary>
        private void MessageItemsAssign(MessageItems target, MessageItems res)
        {
            target.TransferStatus = res.TransferStatus;
            target.FilePath = res.FilePath;
            target.MsgType = res.MsgType;
            target.TransferStatus = res.TransferStatus;
            target.ShareEventArgs = res.ShareEventArgs;
        }

        /// <summary>
        /// Overwrites the display fields of a history item and marks it read.
        /// </summary>
        private void UpdateFileMessageItem(FileMessageItem item, string fromName, string toName, MessageType messageType, string msg)
        {
            item._IsReadedMessage = true;
            item._FromNickName = fromName;
            item._ToNickName = toName;
            item._MessageType = messageType;
            item._MessageContent = msg;
        }

        /// <summary>
        /// Applies the basic update first, then records the panel item id, local path and transfer
        /// status on the same item.
        /// </summary>
        private void UpdateFileMessageItem(FileMessageItem item, string fromName, string toName, MessageType messageType, string msg, int outputpanelMessageItemID, string localFileName, TransmissionStatus transferStatus)
        {
            UpdateFileMessageItem(item, fromName, toName, messageType, msg);
            item._itemId = outputpanelMessageItemID;
            item._FileLocationPath = localFileName;
            item._transferStatus = transferStatus;
        }

        /// <summary>
        /// Returns the part after the last '\\', '/' or ':'. For example, "dir/sub/a.amr" gives
        /// "a.amr" and "C:x.txt" gives "x.txt". A name with no separator is returned whole, a
        /// trailing separator gives "", and null returns null.
        /// </summary>
        private static string GetLocalFileName(string fileName)
        {
            if (fileName == null)
                return fileName;
            int index = fileName.LastIndexOfAny(new char[] { '\\', '/', ':' });
            return index >= 0 ? fileName.Substring(index + 1) : fileName;
        }
        /// <summary>
        /// Adds a Tips item to the panel, stamped with the current short time only when
        /// ChatCommonMethod.IsShowTime is true, otherwise with an empty time.
        /// </summary>
        public void AddTipMessageToOutputPanel(Imps.Client.Mobile.Controls.OutputPanel.OutputPanel op, string tipMesage)
        {
            TabPageRefactor.OutputPanelManager.AddMessageToOutputPanel(StringTable.StringTable.MessageBox.InfoCaption, tipMesage,
                ChatCommonMethod.IsShowTime() ? DateTime.Now.ToShortTimeString() : string.Empty, MessageType.Tips, op);

            // Forces a repaint so the new tip appears without waiting for another redraw.
            op.Invalidate();
        }

        /// <summary>
        /// Finds the first FileMessageItem whose _itemId equals itemId and sets its transfer
        /// status. When fileShareContentArgs is given, it also copies url, filestream and
        /// StatusType into the item's existing _fileShareContentArgs, which must be non-null. If no
        /// item matches, nothing changes.
        /// </summary>
        public void SyncMessageHistoryInfoByOpMessageItemId(ChattingSession contact, int itemId, TransmissionStatus transferStatus, ShareContentEventArgs fileShareContentArgs)
        {
            // Locks the list's SyncRoot for the whole scan so the list cannot change while items
            // are enumerated and updated.
            lock (contact._MessageInstance._MessageList.SyncRoot)
            {
                foreach (MessageItemBase item in contact._MessageInstance._MessageList)
                {
                    FileMessageItem fileItem = item as FileMessageItem;
                    if (fileItem != null && fileItem._itemId == itemId)
                    {
                        fileItem._transferStatus = transferStatus;
                        // A null event updates only the status and leaves the stored event fields
                        // as they were.
                        if (fileShareContentArgs != null)
                        {
                            fileItem._fileShareContentArgs.url = fileShareContentArgs.url;
                            fileItem._fileShareContentArgs.filestream = fileShareContentArgs.filestream;
                            fileItem._fileShareContentArgs.StatusType = fileShareContentArgs.StatusType;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same matching and copying as the four-argument overload, and additionally records bSave
        /// in m_bSave, the flag DisposeUnSaveVoiceClip reads.
        /// </summary>
        public void SyncMessageHistoryInfoByOpMessageItemId(ChattingSession contact, int itemId, TransmissionStatus transferStatus, ShareContentEventArgs fileShareContentArgs, bool bSave)
        {
            lock (contact._MessageInstance._MessageList.SyncRoot)
            {
                foreach (MessageItemBase item in contact._MessageInstance._MessageList)
                {
                    FileMessageItem fileItem = item as FileMessageItem;
                    if (fileItem != null && fileItem._itemId == itemId)
                    {
                        fileItem._transferStatus = transferStatus;
                        fileItem.m_bSave = bSave;
                        if (fileShareContentArgs != null)
                        {
                            fileItem._fileShareContentArgs.url = fileShareContentArgs.url;
                            fileItem._fileShareContentArgs.filestream = fileShareContentArgs.filestream;
                            fileItem._fileShareContentArgs.StatusType = fileShareContentArgs.StatusType;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the local file of every FileMessageItem whose m_bSave is false, not only voice
        /// clips, while holding the list lock. The items stay in the list with their paths
        /// unchanged. Only IOException is caught; any other exception from File.Delete leaves the
        /// loop and the method.
        /// </summary>
        public void DisposeUnSaveVoiceClip(ChattingSession contact)
        {
            lock (contact._MessageInstance._MessageList.SyncRoot)
            {
                foreach (MessageItemBase item in contact._MessageInstance._MessageList)
                {
                    FileMessageItem fileItem = item as FileMessageItem;
                    if ((fileItem != null) && (fileItem.m_bSave == false))
                    {
                        // Null or empty paths are skipped; File.Delete does not throw when the
                        // file is already gone.
                        if ((fileItem._FileLocationPath != null) && (fileItem._FileLocationPath != string.Empty))
                        {
                            try
                            {
                                System.IO.File.Delete(fileItem._FileLocationPath);
                            }
                            catch (System.IO.IOException)
                            {
                                // no need to do anything
                            }
                        }
                    }
                }
            }
        }
    }
}
