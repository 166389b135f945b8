/*
 * Keeps the user's groups in a URI-keyed table. Lookups, additions and removals each lock the
 * table's SyncRoot. A URI is unique: adding a group whose Uri is already present replaces the old
 * entry. GetPGGroupNickName builds on GetPGGroup, so an unknown or null URI yields an empty name
 * rather than null.
 */
using System.Collections;
using System.Collections.Specialized;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 我的飞信群（PGGroupManager._PGGroup）：群 URI → PGGroup。
    /// </summary>
    public class RspPGGroup
    {
        private HybridDictionary _groups = new HybridDictionary();

        public RspPGGroup()
        {
        }

        /// <summary>
        /// 按 URI 取群；没有返回 null。
        /// </summary>
        public PGGroup GetPGGroup(string uri)
        {
            // HybridDictionary's indexer rejects a null key with an exception, so a null URI is
            // answered as "not found" here instead.
            if (uri == null)
            {
                return null;
            }
            lock (this._groups.SyncRoot)
            {
                // The "as" cast gives null both for a missing key and for a value that is not a
                // PGGroup.
                return this._groups[uri] as PGGroup;
            }
        }

        public int GetPGGroupCount
        {
            get { return this._groups.Count; }
        }

        /// <summary>
        /// URI → PGGroup。
        /// </summary>
        public IDictionary GetPGGroupHash
        {
            // This hands out the live table itself, so entries added or removed later show up
            // through it.
            get { return this._groups; }
        }

        /// <summary>
        /// 群名称；不认识的群返回空串。
        /// </summary>
        public string GetPGGroupNickName(string uri)
        {
            PGGroup group = this.GetPGGroup(uri);
            return (group == null || group.Name == null) ? "" : group.Name;
        }

        /// <summary>
        /// 加入（或替换同一 URI 的）群。
        /// </summary>
        public void AddPGGroup(PGGroup group)
        {
            lock (this._groups.SyncRoot)
            {
                // Assigning through the indexer overwrites an existing entry for the same Uri,
                // where Add would throw on a duplicate.
                this._groups[group.Uri] = group;
            }
        }

        public void DelePGGroup(string uri)
        {
            lock (this._groups.SyncRoot)
            {
                this._groups.Remove(uri);
            }
        }
    }
}
