/*
 * Sends group requests (search, apply, quit) through NetClient and turns each reply into a
 * PGGroupEventArgs raised on OnPGGroupChanged. On the PG_LIST reply, ListFromReply returns a
 * GetList event and stores the raw records. RaiseListInfo later replays those records as one
 * GetInfo event, so it must run after ListFromReply. Server pushes come in through HandlePush.
 * Apply replies and ApplyResult pushes are each followed by an extra GetInfo event, so listeners
 * refresh group details the same way as after the list. The static _PGGroup holding my groups is
 * shared by every instance.
 */
using System;
using System.Collections;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 飞信群（PG 群）：列表、搜索、申请加入、退出和群事件。
    /// _PGGroup 由界面根据 GetList / Apply 事件填写。
    /// </summary>
    public class PGGroupManager
    {
        /// <summary>
        /// Static, so one list of my groups is shared by every manager instance.
        /// </summary>
        private static RspPGGroup _pgGroup = null;

        private NetClient _client;

        /// <summary>
        /// 最近一次 PG_LIST 应答的群记录（登录完成时作为 GetInfo 再发一次）。
        /// </summary>
        private ArrayList _listRecords = new ArrayList();

        /// <summary>
        /// 飞信群的事件与请求应答。
        /// </summary>
        public event EventHandler<PGGroupEventArgs> OnPGGroupChanged;

        internal PGGroupManager(NetClient client)
        {
            this._client = client;
        }

        /// <summary>
        /// 我的飞信群；登录完成时清为空表，由界面根据 GetList / Apply 事件填写；登录之前为 null。
        /// </summary>
        public static RspPGGroup _PGGroup
        {
            get { return _pgGroup; }
            set { _pgGroup = value; }
        }

        #region 请求

        /// <summary>
        /// 按群号搜索。
        /// </summary>
        public void SVC_PGSearchGroup(string groupNumber)
        {
            // A null number becomes an empty string and the number is trimmed. Category,
            // subcategory and keyword stay empty, and the first page is always asked for.
            this.Search(groupNumber == null ? "" : groupNumber.Trim(), "", "", "", 1);
        }

        /// <summary>
        /// 按分类和关键字搜索（每页 10 个）。pageNo 从 0 数起（FormGroupSearchResult 的“继续搜索”第一次传 1 = 第二页）；
        /// firstSearch 为第一页。
        /// </summary>
        public void SVC_PGSearchGroup(string categoryId, string subCategoryId, string keyword, bool firstSearch, int pageNo)
        {
            // Turns the caller's page index into the server's 1-based page: firstSearch gives 1,
            // otherwise pageNo + 1, so pageNo 1 asks for page 2. A "0" category means no category
            // filter.
            this.Search("", AnyCategory(categoryId), AnyCategory(subCategoryId), keyword, firstSearch ? 1 : pageNo + 1);
        }

        /// <summary>
        /// 分类 "0"（界面的“不限”）即不按分类搜索。
        /// </summary>
        private static string AnyCategory(string categoryId)
        {
            // Null passes through here and becomes an empty string in Search.
            return categoryId == "0" ? "" : categoryId;
        }

        /// <summary>
        /// PG_SEARCH：群号, 大类, 小类, 关键字, 页号（每页 10 个）。
        /// </summary>
        private void Search(string number, string categoryId, string subCategoryId, string keyword, int pageNo)
        {
            // Fields go out as number, category, subcategory, keyword, page. Nulls become empty
            // strings, and a page below 1 is sent as "1" (0 and -3 both give "1"). A failed reply
            // still raises a Search event, with its status and no groups.
            this._client.Send(delegate(ServerLine reply)
            {
                PGGroupEventArgs args = new PGGroupEventArgs(reply.Status, PGGroupAction.Search);
                if (reply.IsSuccess)
                {
                    // Each record becomes one group, added in server order, so PGGroupArrList
                    // keeps the result order.
                    foreach (Hashtable rec in reply.NextRecordList())
                    {
                        args.Add(RecordMapper.ToPGGroup(rec));
                    }
                }
                this.Raise(args);
            }, "PG_SEARCH", number, categoryId == null ? "" : categoryId, subCategoryId == null ? "" : subCategoryId,
                keyword == null ? "" : keyword, (pageNo < 1 ? 1 : pageNo).ToString());
        }

        /// <summary>
        /// 申请加入群。
        /// </summary>
        public void SVC_PGApplyGroup(string groupUri, string myLocalName, string description)
        {
            // Only a successful reply carries a group record. On failure the Apply event has the
            // status and no group, and no GetInfo event follows.
            this._client.Send(delegate(ServerLine reply)
            {
                PGGroupEventArgs args = new PGGroupEventArgs(reply.Status, PGGroupAction.Apply);
                Hashtable rec = null;
                if (reply.IsSuccess)
                {
                    rec = reply.NextRecord();
                    PGGroup group = RecordMapper.ToPGGroup(rec);
                    // The Apply event gets crc "0". The real crc appears only in the GetInfo event
                    // below, which maps the same record again into a separate PGGroup.
                    group.ThumbCRC = "0";
                    args.Add(group);
                }
                this.Raise(args);
                if (rec != null)
                {
                    // 加入（或申请）之后如同登录时一样再给群信息：名称、人数或“等待验证”、头像
                    PGGroupEventArgs info = new PGGroupEventArgs(200, PGGroupAction.GetInfo);
                    // The GetInfo event carries a fixed status of 200, not the reply's status.
                    info.Add(RecordMapper.ToPGGroup(rec));
                    this.Raise(info);
                }
            }, "PG_APPLY", groupUri, myLocalName == null ? "" : myLocalName, description == null ? "" : description);
        }

        /// <summary>
        /// 退出群。
        /// </summary>
        public void SVC_PGQuitGroup(string groupUri)
        {
            // Even on failure the QuitResp event names the group, through a PGGroup built from the
            // requested URI, so a handler can tell which quit failed.
            this._client.Send(delegate(ServerLine reply)
            {
                PGGroupEventArgs args = new PGGroupEventArgs(reply.Status, PGGroupAction.QuitResp);
                if (reply.IsSuccess)
                {
                    args.Add(RecordMapper.ToPGGroup(reply.NextRecord()));
                }
                else
                {
                    args.Add(new PGGroup(groupUri));
                }
                this.Raise(args);
            }, "PG_QUIT", groupUri);
        }

        #endregion

        #region 登录与推送

        /// <summary>
        /// 由 PG_LIST 应答得到的我的群（不放入 _PGGroup）。
        /// </summary>
        internal PGGroupEventArgs ListFromReply(ServerLine reply)
        {
            // Builds the GetList event but does not raise it; the caller does.
            PGGroupEventArgs args = new PGGroupEventArgs(reply.Status, PGGroupAction.GetList);
            // Replaced before the status check, so a failed list also discards older records and a
            // later RaiseListInfo does nothing.
            this._listRecords = new ArrayList();
            if (reply.IsSuccess)
            {
                foreach (Hashtable rec in reply.NextRecordList())
                {
                    PGGroup group = RecordMapper.ToPGGroup(rec);
                    // List entries get crc "0", while the stored raw record keeps the real crc for
                    // RaiseListInfo.
                    group.ThumbCRC = "0";
                    args.Add(group);
                    this._listRecords.Add(rec);
                }
            }
            return args;
        }

        /// <summary>
        /// GetList 之后的 GetInfo（如同真服务器先给列表再给群信息）：每个群的名称、人数、简介、公告和头像校验码
        /// （列表中的校验码为 "0"，界面见到不同的校验码就取群头像）。
        /// </summary>
        internal void RaiseListInfo()
        {
            // Nothing to replay when no list was received or it was already replayed.
            if (this._listRecords.Count == 0)
            {
                return;
            }
            PGGroupEventArgs args = new PGGroupEventArgs(200, PGGroupAction.GetInfo);
            foreach (Hashtable rec in this._listRecords)
            {
                args.Add(RecordMapper.ToPGGroup(rec));
            }
            // Cleared before raising, so a second call, even one made from inside a handler,
            // raises nothing.
            this._listRecords = new ArrayList();
            this.Raise(args);
        }

        /// <summary>
        /// PG_EVENT：动作名, PGGROUP 记录, 涉及的成员 URI。
        /// </summary>
        internal void HandlePush(ServerLine line)
        {
            // The push is read in order: action name, group record, member URI. Next and
            // NextRecord consume fields one after another, so this order must match the line's
            // layout.
            string action = line.Next();
            PGGroupAction kind;
            try
            {
                // Ignores case, so "applyresult" gives ApplyResult. An unrecognised name throws
                // ArgumentException, and the push is dropped without an event.
                kind = (PGGroupAction)Enum.Parse(typeof(PGGroupAction), action, true);
            }
            catch (ArgumentException)
            {
                return;
            }
            PGGroup group = RecordMapper.ToPGGroup(line.NextRecord());
            string member = line.Next();
            // An empty member field keeps the member the record already gave.
            if (member.Length > 0)
            {
                group.MemberUri = member;
            }
            PGGroupEventArgs args = new PGGroupEventArgs(200, kind);
            args.Add(group);
            this.Raise(args);
            // Unlike Apply, the follow-up GetInfo reuses the same PGGroup instance, so both events
            // share one object.
            if (kind == PGGroupAction.ApplyResult)
            {
                // 群主决定之后如同申请之后一样再给群信息：批准时的人数
                PGGroupEventArgs info = new PGGroupEventArgs(200, PGGroupAction.GetInfo);
                info.Add(group);
                this.Raise(info);
            }
        }

        internal void Raise(PGGroupEventArgs args)
        {
            // Read once into a local, so an unsubscribe between the null check and the call cannot
            // leave a null delegate.
            EventHandler<PGGroupEventArgs> handler = this.OnPGGroupChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        #endregion
    }
}
