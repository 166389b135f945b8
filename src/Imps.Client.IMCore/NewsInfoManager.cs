/*
 * Fetches news catalogs and articles with NEWS_GET, builds catalog or article entries from the
 * reply, and raises OnNewsInfo with them. It then requests each entry's icon with NEWS_ICON and
 * raises one more event for each image that decodes. _positions remembers the selected index and
 * scroll offset passed when an item is opened from a catalog. Those values are restored onto that
 * catalog the next time it is fetched.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 资讯：栏目（目录）与文章，以及它们的图标。
    /// </summary>
    public class NewsInfoManager
    {
        private NetClient _client;

        /// <summary>
        /// 栏目 ID → 打开其中一项时的 { 选中项, 滚动位置 }。
        /// </summary>
        private Hashtable _positions = new Hashtable();

        /// <summary>
        /// 栏目、文章、图标，或失败。
        /// </summary>
        public event EventHandler<NewsInfoEventArgs> OnNewsInfo;

        internal NewsInfoManager(NetClient client)
        {
            this._client = client;
        }

        /// <summary>
        /// 取栏目或文章（"0" = 根栏目）；pid 是打开这一项的栏目，其选中项和滚动位置被记住。
        /// NEWS_GET 应答：种类（catalog / article），本项记录（id, pid, title, type, icon, time），子项记录列表
        /// （栏目：同样的记录，type 0 栏目 / 1 文章；文章：kind=text;text=... 段落，或 kind=pic;url;width;height 图片）。
        /// </summary>
        public void GetDetails(string id, string pid, int selectedIndex, int startY)
        {
            // The position is stored under pid, the catalog being left. It is read back when a
            // catalog whose id equals that pid is loaded. Both sides lock the same SyncRoot.
            if (pid != null)
            {
                lock (this._positions.SyncRoot)
                {
                    this._positions[pid] = new int[] { selectedIndex, startY };
                }
            }
            this._client.Send(delegate(ServerLine reply)
            {
                // A failed reply raises the failure event with null details and requests no icons.
                if (!reply.IsSuccess)
                {
                    this.Raise(HttpEventType.Failed_HttpEventHandle, null);
                    return;
                }
                string kind = reply.Next();
                Hashtable self = reply.NextRecord();
                Hashtable[] children = reply.NextRecordList();
                ArrayList icons = new ArrayList();
                // Any kind other than "article" is treated as a catalog.
                if (kind == "article")
                {
                    NewsInfoContentEntry content = new NewsInfoContentEntry();
                    Fill(content, self, 1);
                    foreach (Hashtable rec in children)
                    {
                        // Children not marked "pic" are treated as text paragraphs, so BodyArr
                        // mixes strings and image entries in reply order. Every picture is queued
                        // for download, even one whose url is empty.
                        if (LineCodec.Get(rec, "kind", "") == "pic")
                        {
                            NewsInfoImageEntry image = new NewsInfoImageEntry();
                            image.sPid = content.sID;
                            image.sIconUrl = LineCodec.Get(rec, "url", "");
                            image.nWidth = LineCodec.GetInt(rec, "width", 0);
                            image.nHeight = LineCodec.GetInt(rec, "height", 0);
                            content.BodyArr.Add(image);
                            icons.Add(image);
                        }
                        else
                        {
                            content.BodyArr.Add(LineCodec.Get(rec, "text", ""));
                        }
                    }
                    this.Raise(HttpEventType.NewsEntryType_Content, content);
                }
                else
                {
                    NewsInfoCatalogEntry catalog = new NewsInfoCatalogEntry();
                    Fill(catalog, self, 0);
                    bool subCatalogs = false;
                    foreach (Hashtable rec in children)
                    {
                        NewsInfoEntryBase entry = new NewsInfoEntryBase();
                        Fill(entry, rec, 1);
                        // The child's parent id is always set to this catalog's id, whatever the
                        // record says.
                        entry.sPid = catalog.sID;
                        catalog.oSubCatalogsArr.Add(entry);
                        // The event kind is SubCatalog if any child has type 0, and Title
                        // otherwise. For example, children of types 1, 1 and 0 give SubCatalog.
                        if (entry.nType == 0)
                        {
                            subCatalogs = true;
                        }
                        // Catalog children without an icon url are not fetched.
                        if (entry.sIconUrl.Length > 0)
                        {
                            icons.Add(entry);
                        }
                    }
                    lock (this._positions.SyncRoot)
                    {
                        int[] position = this._positions[catalog.sID] as int[];
                        if (position != null)
                        {
                            catalog.m_nSelectIndex = position[0];
                            catalog.m_nStartY = position[1];
                        }
                    }
                    this.Raise(subCatalogs ? HttpEventType.NewsEntryType_SubCatalog : HttpEventType.NewsEntryType_Title, catalog);
                }
                // Icons are requested only after the entry event, so handlers already hold the
                // entries when the images arrive.
                foreach (NewsInfoEntryBase entry in icons)
                {
                    this.GetIcon(entry);
                }
            }, "NEWS_GET", (id == null || id.Length == 0) ? "0" : id);
        }

        /// <summary>
        /// 取一项的图标（NEWS_ICON），取得后触发 NewsEntryType_Icon。
        /// </summary>
        private void GetIcon(NewsInfoEntryBase entry)
        {
            this._client.Send(delegate(ServerLine reply)
            {
                if (!reply.IsSuccess)
                {
                    return;
                }
                byte[] data = reply.NextBytes();
                try
                {
                    using (MemoryStream stream = new MemoryStream(data))
                    {
                        // The bitmap is copied so the result does not depend on the stream, which
                        // is disposed on leaving the using block. Data that is not a valid image
                        // throws ArgumentException, which ends the handler without raising an
                        // event.
                        entry.LogoImg = new Bitmap(new Bitmap(stream));
                    }
                }
                catch (ArgumentException)
                {
                    return;
                }
                this.Raise(HttpEventType.NewsEntryType_Icon, entry);
            }, "NEWS_ICON", entry.sIconUrl);
        }

        private static void Fill(NewsInfoEntryBase entry, Hashtable rec, int defaultType)
        {
            entry.sID = LineCodec.Get(rec, "id", "");
            // A record without pid falls back to the entry's own id, and a missing type falls back
            // to defaultType.
            entry.sPid = LineCodec.Get(rec, "pid", entry.sID);
            entry.sTitle = LineCodec.Get(rec, "title", "");
            entry.sIconUrl = LineCodec.Get(rec, "icon", "");
            entry.sTimeStamp = LineCodec.Get(rec, "time", "");
            entry.nType = LineCodec.GetInt(rec, "type", defaultType);
        }

        private void Raise(HttpEventType type, NewsInfoEntryBase details)
        {
            // The handler is copied to a local before the null check, and nothing is built when no
            // one is subscribed.
            EventHandler<NewsInfoEventArgs> handler = this.OnNewsInfo;
            if (handler != null)
            {
                NewsInfoEventArgs args = new NewsInfoEventArgs();
                args.httpEventType = type;
                args.Details = details;
                handler(this, args);
            }
        }
    }
}
