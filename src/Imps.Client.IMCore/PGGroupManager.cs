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
        private static RspPGGroup _pgGroup = null;

        private NetClient _client;

        /// <summary>
        /// 飞信群的事件与请求应答。
        /// </summary>
        public event EventHandler<PGGroupEventArgs> OnPGGroupChanged;

        internal PGGroupManager(NetClient client)
        {
            this._client = client;
        }

        /// <summary>
        /// 我的飞信群；第一次 GetList 之前为 null（由界面建立）。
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
            this.Search(groupNumber == null ? "" : groupNumber.Trim(), "", "", "", 1);
        }

        /// <summary>
        /// 按分类和关键字搜索（每页 10 个）。
        /// </summary>
        public void SVC_PGSearchGroup(string categoryId, string subCategoryId, string keyword, bool firstSearch, int pageNo)
        {
            this.Search("", categoryId, subCategoryId, keyword, firstSearch ? 1 : pageNo);
        }

        /// <summary>
        /// PG_SEARCH：群号, 大类, 小类, 关键字, 页号（每页 10 个）。
        /// </summary>
        private void Search(string number, string categoryId, string subCategoryId, string keyword, int pageNo)
        {
            this._client.Send(delegate(ServerLine reply)
            {
                PGGroupEventArgs args = new PGGroupEventArgs(reply.Status, PGGroupAction.Search);
                if (reply.IsSuccess)
                {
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
            this._client.Send(delegate(ServerLine reply)
            {
                PGGroupEventArgs args = new PGGroupEventArgs(reply.Status, PGGroupAction.Apply);
                if (reply.IsSuccess)
                {
                    args.Add(RecordMapper.ToPGGroup(reply.NextRecord()));
                }
                this.Raise(args);
            }, "PG_APPLY", groupUri, myLocalName == null ? "" : myLocalName, description == null ? "" : description);
        }

        /// <summary>
        /// 退出群。
        /// </summary>
        public void SVC_PGQuitGroup(string groupUri)
        {
            this._client.Send(delegate(ServerLine reply)
            {
                PGGroupEventArgs args = new PGGroupEventArgs(reply.Status, PGGroupAction.QuitResp);
                if (reply.IsSuccess)
                {
                    args.Add(RecordMapper.ToPGGroup(reply.NextRecord()));
                }
                else
                {
                    PGGroup group = new PGGroup(groupUri);
                    args.Add(group);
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
            PGGroupEventArgs args = new PGGroupEventArgs(reply.Status, PGGroupAction.GetList);
            if (reply.IsSuccess)
            {
                foreach (Hashtable rec in reply.NextRecordList())
                {
                    args.Add(RecordMapper.ToPGGroup(rec));
                }
            }
            return args;
        }

        /// <summary>
        /// PG_EVENT：动作名, PGGROUP 记录, 涉及的成员 URI。
        /// </summary>
        internal void HandlePush(ServerLine line)
        {
            string action = line.Next();
            PGGroupAction kind;
            try
            {
                kind = (PGGroupAction)Enum.Parse(typeof(PGGroupAction), action, true);
            }
            catch (ArgumentException)
            {
                return;
            }
            PGGroup group = RecordMapper.ToPGGroup(line.NextRecord());
            string member = line.Next();
            if (member.Length > 0)
            {
                group.MemberUri = member;
            }
            PGGroupEventArgs args = new PGGroupEventArgs(200, kind);
            args.Add(group);
            this.Raise(args);
        }

        internal void Raise(PGGroupEventArgs args)
        {
            EventHandler<PGGroupEventArgs> handler = this.OnPGGroupChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        #endregion
    }
}
