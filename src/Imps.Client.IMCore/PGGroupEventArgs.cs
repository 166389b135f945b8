/*
 * Carries one group event or reply: the status code, the kind of action, and the groups it
 * concerns, kept both by URI and in arrival order. PGGroupManager fills it through Add and then
 * raises it.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 飞信群的事件或请求应答。
    /// </summary>
    public class PGGroupEventArgs : EventArgs
    {
        private int _statusCode;
        private PGGroupAction _action;
        private HybridDictionary _pgGroupArr = new HybridDictionary();
        private ArrayList _pgGroupArrList = new ArrayList();

        public PGGroupEventArgs(int statusCode, PGGroupAction action)
        {
            this._statusCode = statusCode;
            this._action = action;
        }

        public int StatusCode
        {
            get { return this._statusCode; }
        }

        public PGGroupAction Action
        {
            get { return this._action; }
        }

        /// <summary>
        /// 群 URI → PGGroup。
        /// </summary>
        public HybridDictionary PGGroupArr
        {
            get { return this._pgGroupArr; }
        }

        /// <summary>
        /// 搜索结果（按顺序）。
        /// </summary>
        public ArrayList PGGroupArrList
        {
            get { return this._pgGroupArrList; }
        }

        /// <summary>
        /// 加入一个群（同时进 PGGroupArr 与 PGGroupArrList）。
        /// </summary>
        internal void Add(PGGroup group)
        {
            // Setting by key replaces an earlier group with the same URI, but the list keeps both.
            // Adding one URI twice leaves one dictionary entry and two list items.
            this._pgGroupArr[group.Uri] = group;
            this._pgGroupArrList.Add(group);
        }
    }
}
