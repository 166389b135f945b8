/*
 * Holds components in the order they were added, with at most one component per normalized name.
 * Lookups scan the list linearly and compare the trimmed, upper-cased name, so "fetion " finds
 * "FETION".
 */
using System;
using System.Collections;

namespace Imps.Client.Mobile.AutoUpdater.Common
{
    /// <summary>
    /// 按名称（大写）索引的组件表。
    /// </summary>
    public class ComponentCollection : IEnumerable
    {
        /// <summary>
        /// 名称 → Component，保持加入的顺序
        /// </summary>
        private ArrayList _list = new ArrayList();

        /// <summary>
        /// 按名称取组件，未知的名称返回 null
        /// </summary>
        public Component this[string name]
        {
            get
            {
                if (name == null)
                {
                    return null;
                }
                // The key is normalized the same way the Component constructor normalizes strName.
                // Without that, a lookup would miss entries that differ only in case or spacing.
                string key = name.Trim().ToUpper();
                foreach (Component c in _list)
                {
                    if (c.strName == key)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 加入组件（同名的替换旧的）
        /// </summary>
        public void Add(Component component)
        {
            // Adding a component whose name is already present removes the old one and appends the
            // new one. The replaced entry therefore moves to the end of the enumeration order.
            Component old = this[component.strName];
            if (old != null)
            {
                _list.Remove(old);
            }
            _list.Add(component);
        }

        /// <summary>
        /// 组件个数
        /// </summary>
        public int Count
        {
            get { return _list.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
}
