/*
 * Holds an ordered list of TreeNodeEx nodes: either the roots of a TreeViewEx or the children of
 * one node, depending on which constructor built it. Add and Insert store a node and then call
 * SetParent with this collection's parent node (null for roots) and the owning tree. Remove and
 * Clear call SetParent with a null parent and pass back each node's own Owner. After each change
 * the tree is notified, but only when this is the root collection. Indexing, Contains, IndexOf and
 * enumeration go straight to the inner ArrayList, so duplicates are kept and Remove takes the
 * first match.
 */
using System;
using System.Collections;

namespace Imps.Client.Mobile.Controls.TreeViewEx
{
    /// <summary>
    /// 树节点集合（树的根节点或一个节点的子节点）
    /// </summary>
    public class TreeNodeExCollection : IEnumerable
    {
        #region Fields
        /// <summary>
        /// Insertion-ordered store; ArrayList accepts the same node more than once.
        /// </summary>
        private ArrayList _nodes = new ArrayList();
        /// <summary>
        /// Set only for a child collection; null for the root collection.
        /// </summary>
        private TreeNodeEx _parentNode;
        /// <summary>
        /// Set only for the root collection; being non-null is what makes OnCountChanged notify the
        /// tree.
        /// </summary>
        private TreeViewEx _tree;
        #endregion

        #region Constructor
        internal TreeNodeExCollection(TreeNodeEx parentNode)
        {
            this._parentNode = parentNode;
        }

        internal TreeNodeExCollection(TreeViewEx tree)
        {
            this._tree = tree;
        }
        #endregion

        #region Properties
        public int Count
        {
            get { return this._nodes.Count; }
        }

        public TreeNodeEx this[int index]
        {
            // A bad index throws ArgumentOutOfRangeException from the ArrayList.
            get { return (TreeNodeEx)this._nodes[index]; }
        }

        /// <summary>
        /// 集合所在的树
        /// </summary>
        private TreeViewEx OwnerTree
        {
            get
            {
                if (this._tree != null)
                    return this._tree;
                // For a child collection the tree comes from the parent node, so it can be null
                // while that parent is not yet in a tree.
                if (this._parentNode != null)
                    return this._parentNode.Owner;
                return null;
            }
        }
        #endregion

        #region Methods
        public void Add(TreeNodeEx node)
        {
            if (node == null)
                return;
            this._nodes.Add(node);
            // OwnerTree is read at call time, so a node added under a parent that has no tree yet
            // gets a null owner here.
            node.SetParent(this._parentNode, this.OwnerTree);
            this.OnCountChanged();
        }

        public void Insert(int index, TreeNodeEx node)
        {
            if (node == null)
                return;
            // The index may equal Count to append; any other out-of-range index throws before
            // SetParent runs, leaving the node untouched.
            this._nodes.Insert(index, node);
            node.SetParent(this._parentNode, this.OwnerTree);
            this.OnCountChanged();
        }

        public void Remove(TreeNodeEx node)
        {
            // Null or absent nodes are ignored, and no count change is raised.
            if (node == null || !this._nodes.Contains(node))
                return;
            this._nodes.Remove(node);
            // Only the parent link is cleared; the node's Owner is passed back unchanged.
            node.SetParent(null, node.Owner);
            this.OnCountChanged();
        }

        public void RemoveAt(int index)
        {
            // The node is fetched first, so a bad index throws before anything changes.
            this.Remove(this[index]);
        }

        public bool Contains(TreeNodeEx node)
        {
            return this._nodes.Contains(node);
        }

        public int IndexOf(TreeNodeEx node)
        {
            return this._nodes.IndexOf(node);
        }

        public void Clear()
        {
            // Parent links are cleared while the list is still intact to enumerate; the count
            // change below is raised even when the list was already empty.
            foreach (TreeNodeEx node in this._nodes)
                node.SetParent(null, node.Owner);
            this._nodes.Clear();
            this.OnCountChanged();
        }

        public IEnumerator GetEnumerator()
        {
            return this._nodes.GetEnumerator();
        }

        /// <summary>
        /// 根节点数变化时通知树
        /// </summary>
        private void OnCountChanged()
        {
            // Child collections never notify; only changes to the root count reach the tree.
            if (this._tree != null)
                this._tree.OnRootCountChanged();
        }
        #endregion
    }
}
