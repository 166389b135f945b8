/*
 * Sends permission requests through NetClient and reports every reply on OnPermissionChanged, with
 * the reply's call id, its status and any Authorization records read. RecordMapper encodes and
 * decodes the records. A successful global get or set also replaces
 * ToolsUtility._globalAuthorization, so later readers of that static see the newest global
 * settings.
 */
using System;
using System.Collections;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 全局权限与对单个联系人的权限。
    /// </summary>
    public class PermissionManager
    {
        private NetClient _client;

        /// <summary>
        /// 权限请求的应答。
        /// </summary>
        public event EventHandler<IMPermissionEventArgs> OnPermissionChanged;

        internal PermissionManager(NetClient client)
        {
            this._client = client;
        }

        /// <summary>
        /// 取全局权限；结果同时存入 ToolsUtility._globalAuthorization。
        /// </summary>
        public object GetGlobalPermission(string version)
        {
            // On failure the event gets a null result; on success, a one-element array. A null
            // version is sent as "0".
            return this._client.Send(delegate(ServerLine reply)
            {
                Authorization[] result = null;
                if (reply.IsSuccess)
                {
                    Authorization global = RecordMapper.ToAuthorization(reply.NextRecord());
                    ToolsUtility._globalAuthorization = global;
                    result = new Authorization[] { global };
                }
                this.Raise(reply, result);
            }, "PERM_GLOBAL_GET", version == null ? "0" : version);
        }

        /// <summary>
        /// 设置全局权限。
        /// </summary>
        public object SetGlobalPermission(Authorization a)
        {
            // The record is encoded before sending, so changes made to a after this call are not
            // sent. On success that same object is stored globally.
            string record = RecordMapper.FromAuthorization(a);
            return this._client.Send(delegate(ServerLine reply)
            {
                if (reply.IsSuccess)
                {
                    string version = reply.Next();
                    // An empty version field keeps a's own version.
                    if (version.Length > 0)
                    {
                        a.version = version;
                    }
                    ToolsUtility._globalAuthorization = a;
                }
                // The event carries no Authorization here, even on success.
                this.Raise(reply, null);
            }, "PERM_GLOBAL_SET", record);
        }

        /// <summary>
        /// 取对若干联系人的权限（每个 URI 一条）。
        /// </summary>
        public object GetContactPermission(string[] uris)
        {
            // Wire fields are the count followed by each URI: {"a","b"} gives {"2","a","b"}.
            string[] fields = new string[uris.Length + 1];
            fields[0] = uris.Length.ToString();
            uris.CopyTo(fields, 1);
            return this._client.Send(delegate(ServerLine reply)
            {
                ArrayList result = new ArrayList();
                if (reply.IsSuccess)
                {
                    foreach (Hashtable rec in reply.NextRecordList())
                    {
                        result.Add(RecordMapper.ToAuthorization(rec));
                    }
                }
                // A failed reply yields an empty array rather than null, unlike
                // GetGlobalPermission.
                this.Raise(reply, (Authorization[])result.ToArray(typeof(Authorization)));
            }, "PERM_CONTACT_GET", fields);
        }

        /// <summary>
        /// 设置对若干联系人的权限（Authorization.uri 指明联系人）。
        /// </summary>
        public object SetContactPermission(Authorization[] list)
        {
            // Same count-first layout as GetContactPermission, with one encoded AUTH record per
            // entry.
            string[] fields = new string[list.Length + 1];
            fields[0] = list.Length.ToString();
            for (int i = 0; i < list.Length; i++)
            {
                fields[i + 1] = RecordMapper.FromAuthorization(list[i]);
            }
            return this._client.Send(delegate(ServerLine reply)
            {
                this.Raise(reply, null);
            }, "PERM_CONTACT_SET", fields);
        }

        private void Raise(ServerLine reply, Authorization[] result)
        {
            EventHandler<IMPermissionEventArgs> handler = this.OnPermissionChanged;
            if (handler != null)
            {
                // The reply's CallId goes with the event, letting a handler tell which request it
                // answers.
                handler(this, new IMPermissionEventArgs(reply.CallId, reply.Status, result));
            }
        }
    }
}
