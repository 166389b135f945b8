/*
 * Backs the phone's contacts up to the server and restores them, raising a progress event at each
 * stage. Upload reads every contact on a background thread, encodes each one as a flattened
 * name/value record, and sends them with their count. Download sends a request whose reply
 * callback starts a second background thread, which writes the returned records through an
 * IRestore target. One volatile stop flag serves both directions: each start clears it,
 * StopAddressBookOperation sets it, and it is checked before each contact and again when the
 * upload reply arrives.
 */
using System;
using System.Collections;
using System.Threading;
using Imps.Client.Mobile.Sp.ContactBackup;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.Poom;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 把手机通讯录备份到服务器，或从服务器恢复。每个联系人是一条 name=value 记录。
    /// </summary>
    public class AddressBookManager
    {
        private NetClient _client;
        /// <summary>
        /// Volatile because the caller's thread writes it and the worker threads read it.
        /// </summary>
        private volatile bool _stop = false;

        /// <summary>
        /// 上传进度与结果。
        /// </summary>
        public event OnUploadAddressBookNotify UploadAddressBookNotify;

        /// <summary>
        /// 下载进度与结果。
        /// </summary>
        public event OnDownLoadAddressBookNotify DownLoadAddressBookNotify;

        internal AddressBookManager(NetClient client)
        {
            this._client = client;
        }

        #region 上传

        /// <summary>
        /// 读出手机通讯录并上传（在后台线程上进行）。
        /// </summary>
        public void SetAddressBook(CPhoneContactBackup source)
        {
            this._stop = false;
            Thread thread = new Thread(new ParameterizedThreadStart(this.Upload));
            thread.IsBackground = true;
            thread.Start(source);
        }

        /// <summary>
        /// Progress goes BeginOp, then one ContinueOp per contact with text like "3/10". It ends
        /// either with Cancel or Failed and a return, or with a send whose reply ends in EndOp,
        /// Cancel or Failed.
        /// </summary>
        private void Upload(object state)
        {
            CPhoneContactBackup source = (CPhoneContactBackup)state;
            ArrayList records = new ArrayList();
            try
            {
                this.RaiseUpload(AddressBookStatus.BeginOp, CoreTexts.AddressBookUploading);
                int count = source.Count;
                for (int i = 0; i < count; i++)
                {
                    if (this._stop)
                    {
                        this.RaiseUpload(AddressBookStatus.Cancel, "");
                        return;
                    }
                    records.Add(ToRecord(source.GetContact(i)));
                    this.RaiseUpload(AddressBookStatus.ContinueOp, string.Format("{0}/{1}", i + 1, count));
                }
            }
            catch (Exception ex)
            {
                ToolsUtility.LogWriter(ex.Message, "AddressBookManager.Upload");
                this.RaiseUpload(AddressBookStatus.Failed, ex.Message);
                return;
            }
            finally
            {
                // The source is disposed on every path out of the reading loop, including cancel
                // and failure, before any network work starts.
                IDisposable disposable = source as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // The request is the record count followed by the records. Two contacts give {"2",
            // rec1, rec2}, and zero contacts still send {"0"}.
            string[] fields = new string[records.Count + 1];
            fields[0] = records.Count.ToString();
            records.CopyTo(fields, 1);
            this._client.Send(delegate(ServerLine reply)
            {
                // A stop requested while waiting for the reply is reported as Cancel, even when
                // the server accepted the upload.
                if (this._stop)
                {
                    this.RaiseUpload(AddressBookStatus.Cancel, "");
                }
                else if (reply.IsSuccess)
                {
                    this.RaiseUpload(AddressBookStatus.EndOp, reply.Next());
                }
                else
                {
                    this.RaiseUpload(AddressBookStatus.Failed, reply.ErrorText);
                }
            }, "ABOOK_UPLOAD", fields);
        }

        /// <summary>
        /// Only names with a non-empty value are kept, flattened as name, value, name, value. A
        /// contact whose values are all empty yields the encoding of an empty array.
        /// </summary>
        private static string ToRecord(IPhoneContactNV contact)
        {
            ArrayList pairs = new ArrayList();
            foreach (string name in contact.Names)
            {
                string value = contact.GetValue(name);
                if (value != null && value.Length > 0)
                {
                    pairs.Add(name);
                    pairs.Add(value);
                }
            }
            return LineCodec.EncodeRecord((string[])pairs.ToArray(typeof(string)));
        }

        #endregion

        #region 下载

        /// <summary>
        /// 下载服务器上的通讯录，写入手机（替换原有的联系人）。
        /// </summary>
        public void GetAddressBook(IRestore target)
        {
            this._stop = false;
            this._client.Send(delegate(ServerLine reply)
            {
                // 404 is checked before the general failure test, so a missing backup is reported
                // as NotFound rather than Failed.
                if (reply.Status == 404)
                {
                    this.RaiseDownload(AddressBookStatus.NotFound, reply.ErrorText);
                    return;
                }
                if (!reply.IsSuccess)
                {
                    this.RaiseDownload(AddressBookStatus.Failed, reply.ErrorText);
                    return;
                }
                // Writing contacts runs on its own background thread, so the reply callback
                // returns as soon as the records are parsed.
                Thread thread = new Thread(new ParameterizedThreadStart(this.Restore));
                thread.IsBackground = true;
                thread.Start(new object[] { target, reply.NextRecordList() });
            }, "ABOOK_GET");
        }

        private void Restore(object state)
        {
            object[] args = (object[])state;
            IRestore target = (IRestore)args[0];
            Hashtable[] entries = (Hashtable[])args[1];
            // Records whether BeginRestore succeeded, so the catch block calls EndRestore(false)
            // only on a restore that actually began.
            bool begun = false;
            try
            {
                this.RaiseDownload(AddressBookStatus.BeginOp, CoreTexts.AddressBookDownloading);
                if (!target.BeginRestore())
                {
                    this.RaiseDownload(AddressBookStatus.Failed, "");
                    return;
                }
                begun = true;
                for (int i = 0; i < entries.Length; i++)
                {
                    if (this._stop)
                    {
                        target.EndRestore(false);
                        this.RaiseDownload(AddressBookStatus.Cancel, "");
                        return;
                    }
                    IPhoneContactNV contact = target.CreateEmptyContact();
                    // Every name/value pair of the record is set on the new contact. Keys and
                    // values are cast to string, so a non-string entry throws and ends the whole
                    // restore as Failed.
                    foreach (DictionaryEntry pair in entries[i])
                    {
                        contact.SetValue((string)pair.Key, (string)pair.Value);
                    }
                    this.RaiseDownload(AddressBookStatus.ContinueOp, string.Format("{0}/{1}", i + 1, entries.Length));
                }
                // With no records the loop is skipped, the restore is committed with
                // EndRestore(true), and EndOp reports "0".
                target.EndRestore(true);
                this.RaiseDownload(AddressBookStatus.EndOp, entries.Length.ToString());
            }
            catch (Exception ex)
            {
                ToolsUtility.LogWriter(ex.Message, "AddressBookManager.Restore");
                if (begun)
                {
                    try
                    {
                        // Errors from the rollback are swallowed so the Failed event below is
                        // still raised.
                        target.EndRestore(false);
                    }
                    catch (Exception)
                    {
                    }
                }
                this.RaiseDownload(AddressBookStatus.Failed, ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// 取消正在进行的上传或下载。
        /// </summary>
        public void StopAddressBookOperation()
        {
            // Takes effect only at the next check: the current contact finishes, and a request
            // already sent is not withdrawn.
            this._stop = true;
        }

        private void RaiseUpload(AddressBookStatus status, string text)
        {
            OnUploadAddressBookNotify handler = this.UploadAddressBookNotify;
            if (handler != null)
            {
                handler(this, new AddressBookArgs(status, text));
            }
        }

        private void RaiseDownload(AddressBookStatus status, string text)
        {
            OnDownLoadAddressBookNotify handler = this.DownLoadAddressBookNotify;
            if (handler != null)
            {
                handler(this, new AddressBookArgs(status, text));
            }
        }
    }
}
