/*
 * Wraps several request kinds sent through NetClient: text documents, received-file and voice-clip
 * downloads, group categories, group portraits, uploading the user's own portrait, and fetching an
 * update package. Each public method passes Send a reply callback that decodes the reply, updates
 * shared state such as GroupCategoryUtility, the group list or the user's own config, writes files
 * where needed, and raises this class's event. File downloads report through the Messenger's share
 * event instead. Some failure paths in these callbacks raise no event at all.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 文本资料、文件下载、群分类、群头像、自己的头像和升级包。
    /// </summary>
    public class HttpManager
    {
        #region 成员

        private NetClient _client;

        /// <summary>
        /// 服务条款、资费说明。
        /// </summary>
        public event EventHandler<GeneralInfoArgs> OnGeneralInfo;

        /// <summary>
        /// 群分类已取得（同时已存入 GroupCategoryUtility.GroupCategoryInfo）。
        /// </summary>
        public event GroupCategoryEventHandler OnGroupCategory;

        /// <summary>
        /// 群头像已取得（_PGGroup 中那个群的 ThumbNail 已设置）。
        /// </summary>
        public event GroupPortraitEventHandler OnGroupPortrait;

        /// <summary>
        /// 自己的头像上传结果。
        /// </summary>
        public event EventHandler<ShareContentEventArgs> OnPortraitChanged;

        /// <summary>
        /// 升级包下载结束（参数为 UpdateOverEventArgs；在调用 GetAppUpdate 的线程的界面上下文中触发）。
        /// </summary>
        public event EventHandler OnAppUpdateOverEvent;

        internal HttpManager(NetClient client)
        {
            this._client = client;
        }

        #endregion

        #region 文本资料

        /// <summary>
        /// 取服务条款或资费说明。
        /// </summary>
        public void GeneralGetInfo(GeneralGetInfoType type, svc_code_value service, Size_value_type size)
        {
            this._client.Send(delegate(ServerLine reply)
            {
                GeneralInfoArgs args = new GeneralInfoArgs();
                args.Status = reply.Status;
                args.Type = type;
                args.Svc_type = service;
                // On failure this field carries the server's error text, so handlers must check
                // Status to tell content from an error.
                args.values = reply.IsSuccess ? reply.Next() : reply.ErrorText;
                EventHandler<GeneralInfoArgs> handler = this.OnGeneralInfo;
                if (handler != null)
                {
                    handler(this, args);
                }
            }, "GENERAL_INFO", type.ToString(), service.ToString(), size.ToString());
        }

        #endregion

        #region 文件

        /// <summary>
        /// 下载别人发来的文件。
        /// </summary>
        public void DownloadFile(string callId, string fileName, string url, string senderUri, int itemId)
        {
            this.Download(fileName, url, senderUri, itemId, false);
        }

        /// <summary>
        /// 下载别人发来的语音片段。
        /// </summary>
        public void DownloadVoiceClipFile(string callId, string fileName, string url, string senderUri, int itemId)
        {
            this.Download(fileName, url, senderUri, itemId, true);
        }

        /// <summary>
        /// Registers the transfer with the Messenger before sending, then reports the outcome
        /// through Messenger.RaiseShare instead of an event of this class.
        /// </summary>
        private void Download(string fileName, string url, string senderUri, int itemId, bool voiceClip)
        {
            Messenger messenger = this._client.GetMessenger();
            messenger.RememberTransfer(url, itemId, senderUri, fileName);
            this._client.Send(delegate(ServerLine reply)
            {
                ShareContentEventArgs args = new ShareContentEventArgs();
                args.type = voiceClip ? SendItemType.receiveShareVoiceClip : SendItemType.receiveShareFileItem;
                args.fileid = itemId;
                args.filename = fileName;
                args.url = url;
                args.uri = senderUri;
                if (reply.IsSuccess)
                {
                    // A non-empty name from the server replaces the requested one in the event
                    // arguments.
                    string name = reply.Next();
                    if (name.Length > 0)
                    {
                        args.filename = name;
                    }
                    args.filestream = reply.NextBytes();
                    args.size = args.filestream.Length.ToString();
                    args.StatusType = ShareContentEventType.downloadsucess;
                    // args.url is reused for the local path: the default folder plus the part of
                    // the requested name after its last \, / or :. For example, "C:\in\a.txt"
                    // gives "a.txt". With no separator, LastIndexOfAny returns -1, so the whole
                    // name is kept.
                    args.url = ToolsUtility.DefaultFolderPath + fileName.Substring(fileName.LastIndexOfAny(new char[] { '\\', '/', ':' }) + 1);
                    File.WriteAllBytes(args.url, args.filestream);
                }
                else
                {
                    args.StatusType = ShareContentEventType.downloadfailed;
                    args.ErrorCode = reply.Status;
                }
                messenger.RaiseShare(args);
            }, "FILE_GET", url);
        }

        #endregion

        #region 飞信群

        /// <summary>
        /// 取飞信群分类（id, name, parent 的记录列表；parent 为空或 "0" 的是大类）。
        /// </summary>
        public void GetGroupCategory()
        {
            this._client.Send(delegate(ServerLine reply)
            {
                if (!reply.IsSuccess)
                {
                    return;
                }
                GroupCategory category = new GroupCategory();
                // Two passes let a subcategory appear before its parent. Majors are collected
                // first, then each saved child is attached by its parent id, and a child whose
                // parent id matches no major is dropped.
                Hashtable majors = new Hashtable();
                ArrayList minors = new ArrayList();
                foreach (Hashtable rec in reply.NextRecordList())
                {
                    GroupCategory.Category item = new GroupCategory.Category();
                    item.Id = LineCodec.Get(rec, "id", "");
                    item.Name = LineCodec.Get(rec, "name", "");
                    string parent = LineCodec.Get(rec, "parent", "");
                    if (parent.Length == 0 || parent == "0")
                    {
                        category.Categorys[item] = new ArrayList();
                        majors[item.Id] = item;
                    }
                    else
                    {
                        minors.Add(new object[] { parent, item });
                    }
                }
                // For example, {id 5, parent 2} listed before {id 2, parent ""} still ends up
                // under 2.
                foreach (object[] pair in minors)
                {
                    object major = majors[(string)pair[0]];
                    if (major != null)
                    {
                        ((ArrayList)category.Categorys[major]).Add(pair[1]);
                    }
                }
                // The shared category data is replaced before handlers run, so handlers can read
                // it from GroupCategoryUtility as well as from the argument.
                GroupCategoryUtility.GroupCategoryInfo = category;
                GroupCategoryEventHandler handler = this.OnGroupCategory;
                if (handler != null)
                {
                    handler(this, category);
                }
            }, "PG_CATEGORIES");
        }

        /// <summary>
        /// 取群头像，设置 PGGroup.ThumbNail 并存为 pg&lt;群号&gt;.bmp。
        /// </summary>
        public void GetGroupPortrait(string groupUri, PortraitSize size)
        {
            this._client.Send(delegate(ServerLine reply)
            {
                // A failed reply, or bytes that don't decode as an image, ends the callback
                // without raising OnGroupPortrait.
                if (!reply.IsSuccess)
                {
                    return;
                }
                Image image = ToImage(reply.NextBytes());
                if (image == null)
                {
                    return;
                }
                // When the group isn't in the loaded list, a new PGGroup is built for the URI. It
                // is used here for saving but is not added to the list.
                PGGroup group = PGGroupManager._PGGroup == null ? null : PGGroupManager._PGGroup.GetPGGroup(groupUri);
                if (group == null)
                {
                    group = new PGGroup(groupUri);
                }
                if (size == PortraitSize.Large)
                {
                    group.ThumbNail = image;
                }
                else
                {
                    group.LargeThumbNail = image;
                }
                SavePortrait(group, image);
                GroupPortraitEventHandler handler = this.OnGroupPortrait;
                if (handler != null)
                {
                    handler(this, groupUri);
                }
            }, "PG_PORTRAIT", groupUri, size.ToString());
        }

        /// <summary>
        /// 取群头像（thumbCrc 为界面已有头像的校验码，不影响结果）。
        /// </summary>
        public void GetGroupPortrait(string groupUri, string thumbCrc, PortraitSize size)
        {
            this.GetGroupPortrait(groupUri, size);
        }

        private static void SavePortrait(PGGroup group, Image image)
        {
            // Groups without a Sid get no file, because the file name is built from it: Sid "123"
            // gives pg123.bmp in the portrait folder. Save errors are only logged.
            if (group.Sid == null || group.Sid.Length == 0)
            {
                return;
            }
            string folder = Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.Default_Directory_Portraint_Path;
            try
            {
                Directory.CreateDirectory(folder);
                image.Save(folder + "\\pg" + group.Sid + ".bmp", ImageFormat.Bmp);
            }
            catch (Exception ex)
            {
                ToolsUtility.LogWriter(ex.Message, "HttpManager.SavePortrait");
            }
        }

        private static Image ToImage(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            try
            {
                using (MemoryStream stream = new MemoryStream(data))
                {
                    // The decoded bitmap is copied into a second Bitmap because a Bitmap read from
                    // a stream depends on that stream, which the using block closes on return.
                    // Undecodable data throws ArgumentException and yields null.
                    return new Bitmap(new Bitmap(stream));
                }
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        #endregion

        #region 自己的头像

        /// <summary>
        /// 上传自己的头像。
        /// </summary>
        public void SetPortrait(string path, ImageType type)
        {
            // The same args object is filled here and completed by whichever path reports the
            // result.
            ShareContentEventArgs args = new ShareContentEventArgs();
            args.filename = path;
            args.uri = Messenger.MyUri;
            byte[] data;
            try
            {
                data = File.ReadAllBytes(path);
            }
            catch (Exception)
            {
                // An unreadable file is reported as a failure with code 404. The event is raised
                // from the thread pool, so it never fires inside this call.
                args.StatusType = ShareContentEventType.uploadfailed;
                args.ErrorCode = 404;
                ThreadPool.QueueUserWorkItem(delegate(object state)
                {
                    this.RaisePortraitChanged(args);
                });
                return;
            }
            args.size = data.Length.ToString();
            // The file's bytes are sent Base64-encoded along with the image type. On success, the
            // own profile records the local path and stops using the default photo.
            this._client.Send(delegate(ServerLine reply)
            {
                if (reply.IsSuccess)
                {
                    args.StatusType = ShareContentEventType.uploadsuccess;
                    if (AccountsManager._MyUserInfoConfig != null)
                    {
                        AccountsManager._MyUserInfoConfig.userInfo._Is_Photo_Default = false;
                        AccountsManager._MyUserInfoConfig.userInfo.Photo_Path = path;
                    }
                }
                else
                {
                    args.StatusType = ShareContentEventType.uploadfailed;
                    args.ErrorCode = reply.Status;
                }
                this.RaisePortraitChanged(args);
            }, "SET_PORTRAIT", type.ToString(), Convert.ToBase64String(data));
        }

        private void RaisePortraitChanged(ShareContentEventArgs args)
        {
            EventHandler<ShareContentEventArgs> handler = this.OnPortraitChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        #endregion

        #region 升级

        /// <summary>
        /// 下载升级包到 ToolsUtility.m_sCabFilePath；结束时触发 OnAppUpdateOverEvent。
        /// </summary>
        public void GetAppUpdate(string url)
        {
            // Captured on the calling thread so the completion event can be posted back to it. If
            // the caller had no context, the event is raised on the thread running the reply
            // callback.
            SynchronizationContext context = SynchronizationContext.Current;
            // A null URL is sent as an empty string, and the original value is passed on in the
            // completion arguments.
            this._client.Send(delegate(ServerLine reply)
            {
                bool success = false;
                if (reply.IsSuccess)
                {
                    try
                    {
                        string target = ToolsUtility.m_sCabFilePath;
                        // An existing directory, or a path ending in a separator, is treated as a
                        // folder and a fixed cab file name is appended; otherwise the path itself
                        // is the file name.
                        if (Directory.Exists(target) || target.EndsWith("\\") || target.EndsWith("/"))
                        {
                            target = Path.Combine(target, "Fetion.cab");
                        }
                        string folder = Path.GetDirectoryName(target);
                        // GetDirectoryName can return null or an empty string for a root or a bare
                        // name, so directory creation is skipped in that case.
                        if (folder != null && folder.Length > 0)
                        {
                            Directory.CreateDirectory(folder);
                        }
                        // Any write error is logged and leaves success false; the event is raised
                        // either way.
                        File.WriteAllBytes(target, reply.NextBytes());
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        ToolsUtility.LogWriter(ex.Message, "HttpManager.GetAppUpdate");
                    }
                }
                UpdateOverEventArgs args = new UpdateOverEventArgs(success, url);
                if (context != null)
                {
                    context.Post(delegate(object state)
                    {
                        this.RaiseAppUpdateOver(args);
                    }, null);
                }
                else
                {
                    this.RaiseAppUpdateOver(args);
                }
            }, "APP_UPDATE", url == null ? "" : url);
        }

        private void RaiseAppUpdateOver(UpdateOverEventArgs args)
        {
            EventHandler handler = this.OnAppUpdateOverEvent;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        #endregion
    }
}
