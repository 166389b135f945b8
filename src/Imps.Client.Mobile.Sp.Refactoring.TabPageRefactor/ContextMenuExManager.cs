/*
 * Builds and shows the context menus for file-transfer and voice-clip rows in the chat output
 * panel, and runs the commands picked from them. InitContextMenu maps a chat row's status type to
 * one of four builders. Each builder adds MenuFileTransferContextItemEx entries tagged with the
 * MessageItems and shows the menu at the point from SetContextMenuLocation. Click handlers get the
 * item back from the sender's Tag through GetMessageItems and work through the ChatFrmManager
 * singleton's output panel and current contact: HTTP downloads, IMSendManager sends or cancels,
 * sound playback, and history updates through FileTransferControler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Controls.OutputPanel;
using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Controls.ListBoxEx;
using Imps.Client.Mobile.Api.Proc;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor
{
    /// <summary>
    /// Has no fields; every handler looks up ChatFrmManager at click time, so a command acts on
    /// whichever contact is chatting when the item is clicked, not when the menu was built.
    /// </summary>
    public class ContextMenuExManager
    {
        public ContextMenuExManager()
        {
        }


        #region 初始化语音文件下载ContextMenu
        /// <summary>
        /// Menu for a received voice clip: Interrupted, Failed and Inform give save, play and
        /// cancel; Success gives save and play; Saved gives play; Waiting gives cancel; any other
        /// status shows nothing.
        /// </summary>
        public void InitDownVoiceClipContextMenu(MessageItems item, TransmissionStatus status)
        {
            ContextMenu contextMenu = new ContextMenu();
            int itemCount = 0;
            if (status == TransmissionStatus.Interrupted || status == TransmissionStatus.Failed || status == TransmissionStatus.Inform)
            {
                // When offline, this branch returns before any menu is built or shown, so no
                // entries appear at all.
                if (Common._loginStatu == LoginModel.FetionOffline) return;
                MenuFileTransferContextItemEx save = new MenuFileTransferContextItemEx();
                save.Tag = item;
                save.Text = StringTable.FileTransferText.VoiceClip_Save_Text;
                save.Click += new EventHandler(this.saveVoiceClip_Click);
                contextMenu.MenuItems.Add(save);

                MenuFileTransferContextItemEx play = new MenuFileTransferContextItemEx();
                play.Tag = item;
                play.Text = StringTable.FileTransferText.VoiceClip_Play_Text;
                play.Click += new EventHandler(this.downloadPlayVoiceClip_Click);
                contextMenu.MenuItems.Add(play);
                MenuFileTransferContextItemEx reDown = new MenuFileTransferContextItemEx();
                reDown.Tag = item;
                // This entry carries the cancel text and is wired to the cancel handler, not to a
                // new download.
                reDown.Text = StringTable.FileTransferText.Download_Failed_Cancel_Text;
                reDown.Click += new EventHandler(this.downloadCancelVoiceClipMenuItem_Click);
                contextMenu.MenuItems.Add(reDown);
                // itemCount must match the number of entries added, because SetContextMenuLocation
                // raises the menu 20 pixels per entry near the bottom of the panel.
                itemCount = 3;
            }
            else if (status == TransmissionStatus.Success)
            {
                MenuFileTransferContextItemEx save = new MenuFileTransferContextItemEx();
                save.Tag = item;
                save.Text = StringTable.FileTransferText.VoiceClip_Save_Text;
                save.Click += new EventHandler(this.saveVoiceClip_Click);
                contextMenu.MenuItems.Add(save);

                MenuFileTransferContextItemEx play = new MenuFileTransferContextItemEx();
                play.Tag = item;
                play.Text = StringTable.FileTransferText.VoiceClip_Play_Text;
                play.Click += new EventHandler(this.downloadPlayVoiceClip_Click);
                contextMenu.MenuItems.Add(play);
                itemCount = 2;
            }
            else if (status == TransmissionStatus.Saved)
            {
                MenuFileTransferContextItemEx play = new MenuFileTransferContextItemEx();
                play.Tag = item;
                play.Text = StringTable.FileTransferText.VoiceClip_Play_Text;
                play.Click += new EventHandler(this.downloadPlayVoiceClip_Click);
                contextMenu.MenuItems.Add(play);

                itemCount = 1;
            }
            else if (status == TransmissionStatus.Waiting)
            {
                // Cancelling a clip that is still arriving needs a connection, so offline shows no
                // menu.
                if (Common._loginStatu == LoginModel.FetionOffline) return;
                MenuFileTransferContextItemEx reDown = new MenuFileTransferContextItemEx();
                reDown.Tag = item;
                reDown.Text = StringTable.FileTransferText.Download_Failed_Cancel_Text;
                reDown.Click += new EventHandler(this.downloadCancelVoiceClipMenuItem_Click);
                contextMenu.MenuItems.Add(reDown);

                itemCount = 1;
            }
            else
            {
                // Statuses with no entries return here, so an empty menu is never shown.
                return;
            }

            contextMenu.Show(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel, SetContextMenuLocation(item, itemCount));
        }

        /// <summary>
        /// Cancels a voice clip download: marks the item Canceled, cancels by ID and URL, stops the
        /// panel's progress display, then posts a tip and writes a Canceled record to history.
        /// </summary>
        private void downloadCancelVoiceClipMenuItem_Click(object sender, EventArgs e)
        {
            MessageItems item = this.GetMessageItems(sender);
            if (item != null)
            {
                // The status is changed before the cancel call, so the item already reads Canceled
                // while CancelFile runs.
                item.TransferStatus = TransmissionStatus.Canceled;
                ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._MessageInstance._IMSendManager.CancelFile(item.ID, item.URL);
                string Text = "语音消息已经取消";
                ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.StopProgress();
                FileTransferControler.GetFileTransferContrler().AddTipMessageToOutputPanel(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel, Text);
                FileTransferControler.GetFileTransferContrler().AddMessageToMemoryAndSyncMessageHistoryStatus
                    (ChatFrmManager.GetChatFrmManagerInstance()._chattingContact, Text, item.ShareEventArgs as ShareContentEventArgs, TransmissionStatus.Canceled, true);
            }
        }

        /// <summary>
        /// Plays the clip if it is already on disk; otherwise starts a download, marks the history
        /// entry Waiting and registers the clip with CommonManager.AddPlayVoiceClip.
        /// </summary>
        private void downloadPlayVoiceClip_Click(object sender, EventArgs e)
        {
            MessageItems item = this.GetMessageItems(sender);
            if (item != null)
            {
                // Success and Saved mean the file is at FilePath, so it is played and nothing is
                // downloaded.
                if (item.TransferStatus == TransmissionStatus.Success || item.TransferStatus == TransmissionStatus.Saved)
                {
                    NotifyManager.GetNotifyManagerInstance().PlaySound(item.FilePath);
                    return;
                }
                ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.DownloadFileProcess(item);

                ShareContentEventArgs args = item.ShareEventArgs as ShareContentEventArgs;
                // Without ShareContentEventArgs no download request is sent, but the progress
                // display and the Waiting history update still happen.
                if (args != null)
                    Common.GetHttpManagerInstance().DownloadVoiceClipFile(ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._CallId.ToString(), args.filename, args.url, args.uri, item.ID);
                FileTransferControler.GetFileTransferContrler().SyncMessageHistoryInfoByOpMessageItemId
                    (ChatFrmManager.GetChatFrmManagerInstance()._chattingContact, item.ID, TransmissionStatus.Waiting, null);

            // Runs only on the download path, because the already-downloaded path returned above.
            CommonManager.AddPlayVoiceClip(ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._Uri, item.ID.ToString());
            }
        }

        /// <summary>
        /// Save command: downloads the clip if it is not yet received, or marks a received clip
        /// Saved; m_bSave is set in both cases.
        /// </summary>
        private void saveVoiceClip_Click(object sender, EventArgs e)
        {
            MessageItems item = this.GetMessageItems(sender);
            if (item != null)
            {
                // Every status other than Success goes down the download path.
                if (item.TransferStatus != TransmissionStatus.Success)
                {
                    ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.DownloadFileProcess(item);
                    ShareContentEventArgs args = item.ShareEventArgs as ShareContentEventArgs;
                    if (args != null)
                        Common.GetHttpManagerInstance().DownloadVoiceClipFile(ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._CallId.ToString(),
                            args.filename, args.url, args.uri, item.ID);
                    // Unlike the play handler, this history call passes an extra true argument.
                    FileTransferControler.GetFileTransferContrler().SyncMessageHistoryInfoByOpMessageItemId
                        (ChatFrmManager.GetChatFrmManagerInstance()._chattingContact, item.ID, TransmissionStatus.Waiting, null, true);
                }
                else
                {
                    // The item and its history entry are both moved to Saved, so both agree.
                    item.TransferStatus = TransmissionStatus.Saved;
                    FileTransferControler.GetFileTransferContrler().SyncMessageHistoryInfoByOpMessageItemId
                       (ChatFrmManager.GetChatFrmManagerInstance()._chattingContact, item.ID, TransmissionStatus.Saved, null, true);

                }
                item.m_bSave = true;
            }
        }
        #endregion


        /// <summary>
        /// Menu for a voice clip being sent: Failed gives resend (online only) and play; Success
        /// gives play and resend (online only); Waiting gives cancel (online only); other statuses
        /// show nothing.
        /// </summary>
        public void InitVoiceClipContextMenu2(MessageItems item, TransmissionStatus status)
        {
            ContextMenu contextMenu = new ContextMenu();
            int itemCount = 0;
            if (status == TransmissionStatus.Failed)
            {
                if (Common._loginStatu != LoginModel.FetionOffline)
                {
                    // itemCount grows with each entry added, so the offline case counts 1 and the
                    // online case counts 2.
                    itemCount += 1;
                    MenuFileTransferContextItemEx playVoiceClip = new MenuFileTransferContextItemEx();
                    playVoiceClip.Tag = item;
                    playVoiceClip.Text = StringTable.FileTransferText.Transfer_ReSend_Text;
                    playVoiceClip.Click += new EventHandler(this.voiceResend_Click);
                    contextMenu.MenuItems.Add(playVoiceClip);

                }
                // Despite the variable name, this entry plays the local clip; it is added even
                // when offline.
                MenuFileTransferContextItemEx reDown = new MenuFileTransferContextItemEx();
                reDown.Tag = item;
                reDown.Text = StringTable.FileTransferText.VoiceClip_Play_Text;
                reDown.Click += new EventHandler(this.playVoiceClip_Click);
                contextMenu.MenuItems.Add(reDown);
                itemCount += 1;
            }
            else if (status == TransmissionStatus.Success)
            {
                MenuFileTransferContextItemEx play = new MenuFileTransferContextItemEx();
                play.Tag = item;
                play.Text = StringTable.FileTransferText.VoiceClip_Play_Text;
                play.Click += new EventHandler(this.playVoiceClip_Click);

                itemCount += 1;
                contextMenu.MenuItems.Add(play);

                if (Common._loginStatu != LoginModel.FetionOffline)
                {
                    MenuFileTransferContextItemEx resend = new MenuFileTransferContextItemEx();
                    resend.Tag = item;
                    resend.Text = StringTable.FileTransferText.Transfer_ReSend_Text;
                    resend.Click += new EventHandler(this.voiceResend_Click);
                    itemCount += 1;
                    contextMenu.MenuItems.Add(resend);
                }
            }
            else if (status == TransmissionStatus.Waiting)
            {
                // A Waiting send offers only cancel, through the same handler used for downloads.
                if (Common._loginStatu == LoginModel.FetionOffline) return;
                MenuFileTransferContextItemEx stopReceive = new MenuFileTransferContextItemEx();
                stopReceive.Tag = item;
                stopReceive.Text = StringTable.FileTransferText.Download_Failed_Cancel_Text;
                stopReceive.Click += new EventHandler(this.downloadCancelVoiceClipMenuItem_Click);
                contextMenu.MenuItems.Add(stopReceive);
                itemCount = 1;
            }
            else
            {
                return;
            }

            contextMenu.Show(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel, SetContextMenuLocation(item, itemCount));
        }
        /// <summary>
        /// Plays the clip at FilePath; does nothing if the sender carries no MessageItems.
        /// </summary>
        private void playVoiceClip_Click(object sender, EventArgs e)
        {

            MessageItems item = this.GetMessageItems(sender);
            if (item != null)
                NotifyManager.GetNotifyManagerInstance().PlaySound(item.FilePath);
            return;
        }

        /// <summary>
        /// Sends the clip again from FilePath using the existing item.ID and the file's current
        /// length.
        /// </summary>
        private void voiceResend_Click(object sender, EventArgs e)
        {
            MessageItems item = this.GetMessageItems(sender);
            if (item == null)
                return;
            // A missing source file ends the handler with no message to the user.
            if (!System.IO.File.Exists(item.FilePath))
                return;
            ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.FielTransferContinuePrecessing(item);
            // Invalidate makes the panel repaint so the processing state set above shows.
            ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.Invalidate();
            System.IO.FileInfo finfo = new System.IO.FileInfo(item.FilePath);
            ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._MessageInstance._IMSendManager.SendFile_VoiceClip(ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._Uri,
                "", item.FilePath, item.FilePath, finfo.Length, item.ID);

        }

        /// <summary>
        /// 初始化Message的ContextMenu信息;
        /// </summary>
        /// <param name="item">当前选中的项;</param>
        /// <param name="isCancelSendTransfer">如果是上传文件则该值为true;</param>
        public void InitTransferContextMenu2(MessageItems item, bool isCancelSendTransfer)
        {
            ContextMenu contextMenu = new ContextMenu();
            int itemCount;
            // Both branches add one entry, so itemCount is always 1 here.
            if (isCancelSendTransfer)
            {
                MenuFileTransferContextItemEx cancel = new MenuFileTransferContextItemEx();
                cancel.Text = StringTable.FileTransferText.Transfer_Cancel_Text;
                cancel.Tag = item;
                cancel.Click += new EventHandler(this.cancelTransferMenuItem_Click);

                itemCount = 1;
                contextMenu.MenuItems.Add(cancel);
            }
            else
            {
                MenuFileTransferContextItemEx reSend = new MenuFileTransferContextItemEx();
                reSend.Text = StringTable.FileTransferText.Transfer_ReSend_Text;
                reSend.Tag = item;
                reSend.Click += new EventHandler(this.ResendFileMenuItem_Click);

                itemCount = 1;
                contextMenu.MenuItems.Add(reSend);
            }
            contextMenu.Show(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel, SetContextMenuLocation(item, itemCount));

        }



        /// <summary>
        /// Resends a file; if the source file is gone it posts a tip and records a Failed history
        /// entry instead of sending.
        /// </summary>
        private void ResendFileMenuItem_Click(object sender, EventArgs e)
        {

            // Any exception in this handler is caught and ignored, so a failure ends the command
            // with no message.
            try
            {
                MessageItems item = this.GetMessageItems(sender);
                if (item == null)
                    return;
                ShareContentEventArgs scArgs = item.ShareEventArgs as ShareContentEventArgs;
                string filename = string.Empty;
                // The name sent is the original shared name if there is one; otherwise it falls
                // back to the local path.
                if (scArgs != null)
                    filename = scArgs.filename;
                else
                    filename = item.FilePath;
                // Existence is checked on item.FilePath, the path that is actually read, not on
                // the display name.
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(item.FilePath);
                if (!fileInfo.Exists)
                {
                    string Text = "没有找到源文件，文件传输失败";
                    FileTransferControler.GetFileTransferContrler().AddTipMessageToOutputPanel(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel, Text);
                    FileTransferControler.GetFileTransferContrler().AddMessageToMemoryAndSyncMessageHistoryStatus
                        (ChatFrmManager.GetChatFrmManagerInstance()._chattingContact, Text, scArgs, TransmissionStatus.Failed, true);
                    return;
                }

                // The panel is put back into progress state before SendFile, using the same
                // item.ID.
                ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.FielTransferContinuePrecessing(item);
                ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._MessageInstance._IMSendManager.SendFile(ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._Uri,
                    filename, item.FilePath, fileInfo.Length, item.ID);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Cancels an outgoing transfer that has not finished; Success, Failed and Satisfy items
        /// are left alone with no tip or history change.
        /// </summary>
        private void cancelTransferMenuItem_Click(object sender, EventArgs e)
        {
            MessageItems item = this.GetMessageItems(sender);

            if (item == null) return;

            // For example, a Waiting item becomes Canceled and goes on to CancelFile, while a
            // Success item returns here unchanged.
            if (item.TransferStatus != TransmissionStatus.Success && item.TransferStatus != TransmissionStatus.Failed && item.TransferStatus != TransmissionStatus.Satisfy)
                item.TransferStatus = TransmissionStatus.Canceled;
            else
                return;

            ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._MessageInstance._IMSendManager.CancelFile(item.ID);
            string Text = "您取消了文件传输";
            FileTransferControler.GetFileTransferContrler().AddTipMessageToOutputPanel(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel, Text);
            FileTransferControler.GetFileTransferContrler().AddMessageToMemoryAndSyncMessageHistoryStatus
                (ChatFrmManager.GetChatFrmManagerInstance()._chattingContact, Text, item.ShareEventArgs as ShareContentEventArgs, TransmissionStatus.Canceled, true);
        }


        /// <summary>
        /// Menu for a received file: Notified gives accept and reject, Failed gives re-download,
        /// Cancel gives cancel, and any other status, such as Completed, gives open.
        /// </summary>
        public void InitDownloadContectMenu2(MessageItems item, fileDownloadStatus status)
        {
            ContextMenu contextMenu = new ContextMenu();
            int itemCount;
            if (status == fileDownloadStatus.Notified)
            {
                MenuFileTransferContextItemEx accept = new MenuFileTransferContextItemEx();
                accept.Text = StringTable.FileTransferText.Download_Accept_Text;
                accept.Tag = item;
                accept.Click += new System.EventHandler(this.acceptMenuItem_Click);
                MenuFileTransferContextItemEx reject = new MenuFileTransferContextItemEx();
                reject.Tag = item;
                reject.Text = StringTable.FileTransferText.Download_Reject_Text;
                reject.Click += new EventHandler(this.downloadRejectMenuItem_Click);
                contextMenu.MenuItems.Add(accept);
                contextMenu.MenuItems.Add(reject);
                itemCount = 2;
            }
            else if (status == fileDownloadStatus.Failed)
            {
                MenuFileTransferContextItemEx redown = new MenuFileTransferContextItemEx();
                redown.Text = StringTable.FileTransferText.Download_Failed_ReDownload_Text;
                redown.Tag = item;
                // Re-download uses the accept handler, so it starts the download the same way a
                // first accept does.
                redown.Click += new EventHandler(this.acceptMenuItem_Click);
                contextMenu.MenuItems.Add(redown);

                itemCount = 1;
            }
            else if (status == fileDownloadStatus.Cancel)
            {
                MenuFileTransferContextItemEx cancel = new MenuFileTransferContextItemEx();
                cancel.Text = StringTable.FileTransferText.Download_Failed_Cancel_Text;
                cancel.Tag = item;
                cancel.Click += new EventHandler(this.cancelMenuItem_Click);
                contextMenu.MenuItems.Add(cancel);
                itemCount = 1;
            }
            else
            {
                MenuFileTransferContextItemEx open = new MenuFileTransferContextItemEx();
                open.Text = StringTable.FileTransferText.Download_Completed_Text;
                open.Tag = item;
                open.Click += new EventHandler(this.openMenuItem_Click);
                contextMenu.MenuItems.Add(open);
                itemCount = 1;
            }

            contextMenu.Show(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel, SetContextMenuLocation(item, itemCount));
        }


        /// <summary>
        /// Writes the received bytes held in ShareContentEventArgs.filestream to the default folder
        /// and opens the file with the shell.
        /// </summary>
        private void openMenuItem_Click(object sender, EventArgs e)
        {

            MessageItems item = this.GetMessageItems(sender);

            // Needs ShareContentEventArgs, which holds both the bytes and the file name.
            if (item == null || item.ShareEventArgs == null || !(item.ShareEventArgs is ShareContentEventArgs)) return;


            // Writes only when free space is greater than the byte count; otherwise the command
            // does nothing.
            if (Imps.Client.Mobile.Utility.PInvokeLib.GetDiskFreeSpace(ToolsUtility.DefaultFolderPath).FreeBytesAvailable
                > (item.ShareEventArgs as ShareContentEventArgs).filestream.Length)
            {
                string name = (item.ShareEventArgs as ShareContentEventArgs).filename;
                // Only the last part of the name is kept: "docs/a.txt" becomes "docs\a.txt" and
                // then "a.txt", so the file is always written directly in the default folder.
                name = (name == null) ? string.Empty : System.IO.Path.GetFileName(name.Replace('/', '\\'));
                // Empty, "." and ".." are refused, since they do not name a file.
                if (name.Length == 0 || name == "." || name == "..") return;
                string path = ToolsUtility.DefaultFolderPath + name;

                byte[] bt = (item.ShareEventArgs as ShareContentEventArgs).filestream;
                // Any old file is deleted first, because FileMode.CreateNew throws if the path
                // already exists.
                System.IO.File.Delete(path);
                using (System.IO.FileStream portStream
                    = new System.IO.FileStream(path, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write, System.IO.FileShare.Write, 2058, true))
                {
                    portStream.Write(bt, 0, bt.Length);
                }



                // Errors from opening the file are caught, so the handler still returns normally
                // after the file is written.
                try
                {
                    Imps.Client.Mobile.Api.Proc.ProcApi.ShellOpenFile(path);
                }
                catch (Exception ex)
                {
                    string text = ex.Message; 
                }
            }
        }

        /// <summary>
        /// Cancels a download in progress by item.ID, marks it Canceled and records a tip that
        /// includes item.Text.
        /// </summary>
        private void cancelMenuItem_Click(object sender, EventArgs e)
        {

            MessageItems item = this.GetMessageItems(sender);
            if (item == null) return;
            ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._MessageInstance._IMSendManager.CancelFile(item.ID);
            string Text = "您取消了文件(" + item.Text + ")下载";
            item.TransferStatus = TransmissionStatus.Canceled;
            FileTransferControler.GetFileTransferContrler().AddTipMessageToOutputPanel(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel, Text);
            FileTransferControler.GetFileTransferContrler().AddMessageToMemoryAndSyncMessageHistoryStatus
                (ChatFrmManager.GetChatFrmManagerInstance()._chattingContact, Text, item.ShareEventArgs as ShareContentEventArgs, TransmissionStatus.Canceled, true);
        }

        /// <summary>
        /// Returns null if the sender is null, is not a MenuFileTransferContextItemEx, or its Tag
        /// is not a MessageItems; every handler depends on this.
        /// </summary>
        private MessageItems GetMessageItems(object sender)
        {
            if (sender == null) return null;

            MenuFileTransferContextItemEx menuItem = sender as MenuFileTransferContextItemEx;
            if (menuItem == null) return null;

            return menuItem.Tag as MessageItems;
        }

        /// <summary>
        /// Rejects an offered file by cancelling it with both ID and URL, then records a Canceled
        /// tip and history entry.
        /// </summary>
        private void downloadRejectMenuItem_Click(object sender, EventArgs e)
        {

            MessageItems item = this.GetMessageItems(sender);
            if (item != null)
            {
                ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._MessageInstance._IMSendManager.CancelFile(item.ID, item.URL);
                string Text = "您拒绝了文件下载";
                item.TransferStatus = TransmissionStatus.Canceled;
                FileTransferControler.GetFileTransferContrler().AddTipMessageToOutputPanel(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel, Text);
                FileTransferControler.GetFileTransferContrler().AddMessageToMemoryAndSyncMessageHistoryStatus
                    (ChatFrmManager.GetChatFrmManagerInstance()._chattingContact, Text, item.ShareEventArgs as ShareContentEventArgs, TransmissionStatus.Canceled, true);
            }
        }

        /// <summary>
        /// Starts a file download: shows progress, increments the contact's _FileUnTransferedCount,
        /// requests the file if ShareContentEventArgs is present, and marks history Waiting.
        /// </summary>
        private void acceptMenuItem_Click(object sender, EventArgs e)
        {
            MessageItems item = this.GetMessageItems(sender);
            if (item != null)
            {
                ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.DownloadFileProcess(item);
                ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._MessageInstance._FileUnTransferedCount++;
                ShareContentEventArgs args = item.ShareEventArgs as ShareContentEventArgs;
                if(args!=null)
                    Common.GetHttpManagerInstance().DownloadFile(ChatFrmManager.GetChatFrmManagerInstance()._chattingContact._CallId.ToString(), args.filename, args.url, args.uri, item.ID);
                // args is passed even when null, so history is updated whether or not a request
                // was sent.
                FileTransferControler.GetFileTransferContrler().SyncMessageHistoryInfoByOpMessageItemId
                    (ChatFrmManager.GetChatFrmManagerInstance()._chattingContact, item.ID, TransmissionStatus.Waiting, args);
            }
        }

        #region ChatPanel消息行的ContextMenu
        /// <summary>
        /// Builds a MessageItems from a chat list row and opens the menu that matches the row's
        /// status type.
        /// </summary>
        public void InitContextMenu(Imps.Client.Mobile.ControlsEx.ChatListBoxItem item)
        {
            if (item == null)
                return;
            // Only ID, FilePath, ShareEventArgs and Text are copied; other MessageItems fields,
            // such as TransferStatus and Bounds, keep the values the constructor gives them.
            MessageItems msgItem = new MessageItems();
            msgItem.ID = item.m_nID;
            msgItem.FilePath = item.m_sSendFilePath;
            msgItem.ShareEventArgs = item.Tag;
            msgItem.Text = item.ToString();
            // Status types not listed here show no menu.
            switch (item.MsgItem.m_ItemStatusType)
            {
                case ChatMsgItemType.NORMAL_FILE_MESSAGE_SEND_TYPE:
                case ChatMsgItemType.NORMAL_FILE_MESSAGE_SEND_TYPE_GROUP:
                    InitTransferContextMenu2(msgItem, true);
                    break;
                case ChatMsgItemType.NORMAL_FILE_MESSAGE_SENDED_TYPE:
                case ChatMsgItemType.NORMAL_FILE_MESSAGE_SENDED_TYPE_GROUP:
                    InitTransferContextMenu2(msgItem, false);
                    break;
                // A new file offer has no group case here; it opens the accept and reject menu.
                case ChatMsgItemType.NORMAL_FILE_MESSAGE_NEW_TYPE:
                    InitDownloadContectMenu2(msgItem, fileDownloadStatus.Notified);
                    break;
                case ChatMsgItemType.NORMAL_FILE_MESSAGE_DOWNLOAD_TYPE:
                case ChatMsgItemType.NORMAL_FILE_MESSAGE_DOWNLOAD_TYPE_GROUP:
                    InitDownloadContectMenu2(msgItem, fileDownloadStatus.Cancel);
                    break;
                case ChatMsgItemType.NORMAL_FILE_MESSAGE_DOWNLOADED_TYPE:
                case ChatMsgItemType.NORMAL_FILE_MESSAGE_DOWNLOADED_TYPE_GROUP:
                    InitDownloadContectMenu2(msgItem, fileDownloadStatus.Completed);
                    break;
                // A new voice clip maps to Inform, which shares the save, play and cancel branch
                // with Interrupted and Failed.
                case ChatMsgItemType.NORMAL_VOICECLIP_MESSAGE_NEW_TYPE:
                case ChatMsgItemType.GROUP_VOICECLIP_MESSAGE_NEW_TYPE:
                    InitDownVoiceClipContextMenu(msgItem, TransmissionStatus.Inform);
                    break;
                case ChatMsgItemType.NORMAL_VOICECLIP_MESSAGE_RECVING_TYPE:
                case ChatMsgItemType.GROUP_VOICECLIP_MESSAGE_RECVING_TYPE:
                    InitDownVoiceClipContextMenu(msgItem, TransmissionStatus.Waiting);
                    break;
                case ChatMsgItemType.NORMAL_VOICECLIP_MESSAGE_RECVED_TYPE:
                case ChatMsgItemType.GROUP_VOICECLIP_MESSAGE_RECVED_TYPE:
                    InitDownVoiceClipContextMenu(msgItem, TransmissionStatus.Success);
                    break;
                case ChatMsgItemType.NORMAL_VOICECLIP_MESSAGE_SENDING_TYPE:
                case ChatMsgItemType.GROUP_VOICECLIP_MESSAGE_SENDING_TYPE:
                    InitVoiceClipContextMenu2(msgItem, TransmissionStatus.Waiting);
                    break;
                case ChatMsgItemType.NORMAL_VOICECLIP_MESSAGE_SENDED_TYPE:
                case ChatMsgItemType.GROUP_VOICECLIP_MESSAGE_SENDED_TYPE:
                    InitVoiceClipContextMenu2(msgItem, TransmissionStatus.Success);
                    break;
            }
        }
        #endregion

        #region 设置上下文菜单显示的位置

        /// <summary>
        /// Puts the menu under the row's top edge, or raises it by 20 pixels per entry when the row
        /// is in the lower half of the panel.
        /// </summary>
        private Point SetContextMenuLocation(MessageItems item, int count)
        {
            // Example: panel height 300, Bounds.Y 200 and 3 entries gives Y = 200 - 60 = 140; with
            // width 240, X = (240 - 50) / 2 = 95.
            if (item.Bounds.Y > ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.Height / 2)
            {
                int Y = item.Bounds.Y - 20 * count;
                return new Point((item.Bounds.Width - 50) / 2, Y);
            }
            return new Point((item.Bounds.Width - 50) / 2, item.Bounds.Y);
        }
        #endregion
    }
}
