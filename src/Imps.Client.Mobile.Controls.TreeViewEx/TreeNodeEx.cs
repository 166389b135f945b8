/*
 * Base node of TreeViewEx. It holds a Contact, its children, its parent, the owner tree and
 * display flags, and it draws its own row. Property changes that affect appearance call Repaint,
 * which invalidates the owner tree if there is one. SetParent sets the parent, the level and the
 * owner, and Owner is pushed down through all children. Subclasses override IsGroup, GetLineCount,
 * GetSecondText, GetStatusColor, Matches and Draw, and call the shared painters DrawContactRow and
 * DrawGroupRow.
 */
using System;
using System.Drawing;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Controls.TreeViewEx
{
    /// <summary>
    /// TreeViewEx 的节点：带一个 Contact，由树画出（子类决定一行的画法）。
    /// </summary>
    public class TreeNodeEx
    {
        #region Fields
        /// <summary>
        /// May be null; each member here that reads it checks for null first.
        /// </summary>
        private Contact _contact;
        private TreeNodeExCollection _treeNodes;
        /// <summary>
        /// Set only by SetParent; null for a root node.
        /// </summary>
        private TreeNodeEx _parent;
        private TreeViewEx _owner;
        private bool _isExpand;
        /// <summary>
        /// Nodes start visible and collapsed.
        /// </summary>
        private bool _visible = true;
        /// <summary>
        /// Empty means "use the contact's name"; see GetDisplayName.
        /// </summary>
        private string _text = string.Empty;
        private object _tag;
        private string _sid = string.Empty;
        private bool _notInGroup;
        /// <summary>
        /// 0 by default; SetParent sets it to the parent's level + 1.
        /// </summary>
        private int _treeLevel;
        private string _groupFriendCountText = string.Empty;
        #endregion

        #region Constructor
        public TreeNodeEx()
        {
            // Every node has a child collection from construction on, so TreeNodes is never null.
            this._treeNodes = new TreeNodeExCollection(this);
        }

        public TreeNodeEx(TreeViewEx owner)
            : this()
        {
            // Sets only this node's owner; the child collection is still empty at this point.
            this._owner = owner;
        }
        #endregion

        #region Properties
        /// <summary>节点的联系人（分组节点为分组的伪联系人）</summary>
        public Contact Contact
        {
            get { return this._contact; }
            set
            {
                this._contact = value;
                this.Repaint();
            }
        }

        /// <summary>子节点</summary>
        public TreeNodeExCollection TreeNodes
        {
            get { return this._treeNodes; }
        }

        /// <summary>子节点数</summary>
        public int Count
        {
            get { return this._treeNodes.Count; }
        }

        /// <summary>父节点，根节点为 null</summary>
        public TreeNodeEx Parent
        {
            get { return this._parent; }
        }

        /// <summary>所在的树</summary>
        public TreeViewEx Owner
        {
            get { return this._owner; }
            set
            {
                // Recurses through the whole subtree, so every descendant points at the same tree.
                this._owner = value;
                foreach (TreeNodeEx child in this._treeNodes)
                    child.Owner = value;
            }
        }

        /// <summary>是否展开</summary>
        public bool IsExpand
        {
            get { return this._isExpand; }
            set
            {
                this._isExpand = value;
                this.Repaint();
            }
        }

        /// <summary>是否显示</summary>
        public bool Visible
        {
            get { return this._visible; }
            set
            {
                this._visible = value;
                this.Repaint();
            }
        }

        /// <summary>显示的文字，未设时为联系人的名字（分组节点即组名，调用方据此取组名）</summary>
        public string Text
        {
            // Returns GetDisplayName, not the stored text, so with Text left empty it yields the
            // contact's name.
            get { return this.GetDisplayName(); }
            set
            {
                // Null is stored as empty, which GetDisplayName treats as unset.
                this._text = value == null ? string.Empty : value;
                this.Repaint();
            }
        }

        public object Tag
        {
            get { return this._tag; }
            set { this._tag = value; }
        }

        public string Sid
        {
            get { return this._sid; }
            set { this._sid = value; }
        }

        /// <summary>不在任何分组中（直接挂在根上的好友或群）</summary>
        public bool NotInGroup
        {
            get { return this._notInGroup; }
            // Only stored and returned here; nothing in these files reads it.
            set { this._notInGroup = value; }
        }

        /// <summary>层次，0 为根</summary>
        public int TreeLevel
        {
            get { return this._treeLevel; }
            set { this._treeLevel = value; }
        }

        /// <summary>画在组名后的计数，如 "(3/20)"</summary>
        public string GroupFriendCountText
        {
            get { return this._groupFriendCountText; }
            set
            {
                this._groupFriendCountText = value == null ? string.Empty : value;
                this.Repaint();
            }
        }

        /// <summary>
        /// 是否是分组节点（可以展开、画展开标记）
        /// </summary>
        protected internal virtual bool IsGroup
        {
            // False here; group subclasses return true.
            get { return false; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// 联系人信息（名字、状态、头像）变了：重画这一行
        /// </summary>
        public void UpdateContactInfo()
        {
            // Only invalidates the tree; the row picks up new contact data when it is next drawn.
            this.Repaint();
        }

        internal void SetParent(TreeNodeEx parent, TreeViewEx owner)
        {
            // The parent and level are set before Owner, so the new owner then reaches all
            // descendants.
            this._parent = parent;
            // A null parent leaves the old level unchanged.
            if (parent != null)
                this._treeLevel = parent.TreeLevel + 1;
            this.Owner = owner;
        }

        private void Repaint()
        {
            // Nothing happens until the node has an owner.
            if (this._owner != null)
                this._owner.Invalidate();
        }

        /// <summary>
        /// 显示的名字：Text，否则联系人的名字
        /// </summary>
        protected internal virtual string GetDisplayName()
        {
            // Fallback order is Text, the contact's GetNickName, _locationName, _nickName, then
            // _Sid. The first non-empty one wins; otherwise the result is empty.
            if (this._text != null && this._text.Length > 0)
                return this._text;
            if (this._contact == null)
                return string.Empty;
            string name = this._contact.GetNickName;
            if (name == null || name.Length == 0)
                name = this._contact._locationName;
            if (name == null || name.Length == 0)
                name = this._contact._nickName;
            if (name == null || name.Length == 0)
                name = this._contact._Sid;
            return name == null ? string.Empty : name;
        }

        /// <summary>
        /// 第二行（双行模式）或名字后面（显示心情时）的文字
        /// </summary>
        protected internal virtual string GetSecondText(bool showPresence)
        {
            if (this._contact == null)
                return string.Empty;
            // Presence is used only when showPresence is true and the presence is non-empty;
            // otherwise the mobile number, or empty.
            if (showPresence && this._contact._presence != null && this._contact._presence.Length > 0)
                return this._contact._presence;
            string mobile = this._contact.MobileNo;
            return mobile == null ? string.Empty : mobile;
        }

        /// <summary>
        /// 搜索时该节点是否匹配
        /// </summary>
        protected internal virtual bool Matches(string key)
        {
            // Group nodes never match, and neither does a null or empty key.
            if (this.IsGroup || key == null || key.Length == 0)
                return false;
            // The lowered key is compared with the lowered name, but it is searched in MobileNo
            // and _Sid as is, so key "AB" looks for "ab" there.
            string k = key.ToLower();
            if (this.GetDisplayName().ToLower().IndexOf(k) >= 0)
                return true;
            if (this._contact != null)
            {
                if (this._contact.MobileNo != null && this._contact.MobileNo.IndexOf(k) >= 0)
                    return true;
                if (this._contact._Sid != null && this._contact._Sid.IndexOf(k) >= 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 在该模式下占几行
        /// </summary>
        protected internal virtual int GetLineCount(TreeNodeShowMode mode)
        {
            // Contacts take two lines in TypeDoubleLine mode; groups, and every other mode, take
            // one.
            if (!this.IsGroup && mode == TreeNodeShowMode.TypeDoubleLine)
                return 2;
            return 1;
        }

        /// <summary>
        /// 画一行；默认画联系人：头像、状态点、名字、心情或号码
        /// </summary>
        protected internal virtual void Draw(Graphics g, Rectangle row, bool selected, TreeViewEx tree)
        {
            this.DrawContactRow(g, row, selected, tree, this.GetStatusColor());
        }

        /// <summary>
        /// 状态点的颜色（在线绿色，离线灰色）
        /// </summary>
        protected virtual Color GetStatusColor()
        {
            if (this._contact == null)
                return Color.Gray;
            // With no contact the dot is grey.
            return this._contact.IsOnline ? Color.LimeGreen : Color.Gray;
        }

        /// <summary>
        /// 画联系人行
        /// </summary>
        protected void DrawContactRow(Graphics g, Rectangle row, bool selected, TreeViewEx tree, Color statusColor)
        {
            Font font = tree.Font;
            int lineHeight = tree.ItemHeight;
            // The portrait side is the row height capped at one or two line heights, minus 4, and
            // at least 4. With ItemHeight 20 and a 40-pixel row this gives min(40, 40) - 4 = 36;
            // with a 20-pixel row it gives 16.
            int side = Math.Max(4, Math.Min(row.Height, lineHeight * (row.Height > lineHeight ? 2 : 1)) - 4);
            Rectangle portrait = new Rectangle(row.X + 2, row.Y + (row.Height - side) / 2, side, side);
            Image face = this._contact == null ? null : this._contact._userFace;
            if (face != null)
                g.DrawImage(face, portrait);
            else
                g.DrawRectangle(Pens.LightGray, portrait.X, portrait.Y, portrait.Width - 1, portrait.Height - 1);
            // Color.Empty means no dot; subclasses return it to hide status.
            if (statusColor != Color.Empty)
            {
                // The dot is a third of the portrait, at least 4 pixels, in its lower right
                // corner: side 36 gives 12.
                int d = Math.Max(4, side / 3);
                using (Brush status = new SolidBrush(statusColor))
                {
                    g.FillEllipse(status, portrait.Right - d, portrait.Bottom - d, d, d);
                }
            }

            int x = portrait.Right + 4;
            // Text runs from 4 pixels after the portrait to 2 pixels before the row end, with a
            // width of at least 1.
            int width = Math.Max(1, row.Right - x - 2);
            string name = this.GetDisplayName();
            string second = this.GetSecondText(tree.ShowPresence);
            using (Brush brush = new SolidBrush(selected ? Color.White : tree.ForeColor))
            using (Brush grey = new SolidBrush(selected ? Color.White : Color.Gray))
            {
                // A row taller than one line is drawn as two: the name, then the grey second text,
                // each centred in its own ItemHeight band.
                if (row.Height > lineHeight)
                {
                    g.DrawString(name, font, brush, new RectangleF(x, row.Y + (lineHeight - font.Height) / 2, width, font.Height));
                    g.DrawString(second, font, grey, new RectangleF(x, row.Y + lineHeight + (lineHeight - font.Height) / 2, width, font.Height));
                }
                else
                {
                    float y = row.Y + (row.Height - font.Height) / 2;
                    SizeF nameSize = g.MeasureString(name, font);
                    g.DrawString(name, font, brush, new RectangleF(x, y, width, font.Height));
                    // On a single line, the presence follows the name in brackets only if presence
                    // is shown, non-empty, and the name leaves room.
                    if (tree.ShowPresence && this._contact != null && this._contact._presence != null && this._contact._presence.Length > 0 && nameSize.Width < width)
                    {
                        // Starts right after the measured name; anything that does not fit is
                        // clipped by the rectangle.
                        g.DrawString("(" + this._contact._presence + ")", font, grey, new RectangleF(x + nameSize.Width, y, width - nameSize.Width, font.Height));
                    }
                }
            }
        }

        /// <summary>
        /// 画分组行：展开标记、组名、计数
        /// </summary>
        protected void DrawGroupRow(Graphics g, Rectangle row, bool selected, TreeViewEx tree, string countText)
        {
            Font font = tree.Font;
            int x = row.X + 2;
            using (Brush brush = new SolidBrush(selected ? Color.White : tree.ForeColor))
            using (Pen pen = new Pen(selected ? Color.White : Color.DimGray))
            {
                if (tree.ShowPlusMinus)
                {
                    // The plus/minus box is 5 to 9 pixels. It always has the horizontal bar, and
                    // it gets a vertical bar when collapsed.
                    int box = Math.Max(5, Math.Min(9, row.Height - 6));
                    Rectangle r = new Rectangle(x, row.Y + (row.Height - box) / 2, box, box);
                    g.DrawRectangle(pen, r);
                    g.DrawLine(pen, r.X + 2, r.Y + box / 2, r.Right - 2, r.Y + box / 2);
                    if (!this._isExpand)
                        g.DrawLine(pen, r.X + box / 2, r.Y + 2, r.X + box / 2, r.Bottom - 2);
                    x = r.Right + 4;
                }
                // 分组图标随分组方式：按状态为状态点，按终端为手机框，按用户分组为文件夹框
                int icon = Math.Max(6, Math.Min(10, row.Height - 6));
                Rectangle iconRect = new Rectangle(x, row.Y + (row.Height - icon) / 2, icon, icon);
                // Status grouping draws a filled dot, green when the group's contact is online and
                // grey otherwise or without a contact.
                if (tree.GroupSortType == GroupSortType.Status)
                {
                    Color statusColor = this._contact != null && this._contact.IsOnline ? Color.LimeGreen : Color.Gray;
                    using (Brush status = new SolidBrush(statusColor))
                    {
                        g.FillEllipse(status, iconRect);
                    }
                }
                else if (tree.GroupSortType == GroupSortType.Device)
                {
                    // Device grouping draws a narrow upright rectangle, half the icon wide.
                    g.DrawRectangle(pen, iconRect.X + icon / 4, iconRect.Y, Math.Max(1, icon / 2), icon - 1);
                }
                else
                {
                    // Any other sort type draws a wide rectangle in the lower three quarters of
                    // the icon.
                    g.DrawRectangle(pen, iconRect.X, iconRect.Y + icon / 4, icon - 1, Math.Max(1, icon * 3 / 4 - 1));
                }
                x = iconRect.Right + 3;
                string text = this.GetDisplayName();
                // The count is appended directly, e.g. "Friends" + "(3/20)".
                if (countText != null && countText.Length > 0)
                    text = text + countText;
                g.DrawString(text, font, brush, new RectangleF(x, row.Y + (row.Height - font.Height) / 2, Math.Max(1, row.Right - x - 2), font.Height));
            }
        }

        /// <summary>
        /// 分组计数：GroupFriendCountText，否则 "(在线/总数)"
        /// </summary>
        protected string GetGroupCountText()
        {
            // A set text wins. Otherwise the online count comes from the contact (0 without one)
            // and sits over the child count, so 3 online of 20 children gives "(3/20)".
            if (this._groupFriendCountText != null && this._groupFriendCountText.Length > 0)
                return this._groupFriendCountText;
            int online = this._contact == null ? 0 : this._contact._onlineCount;
            // The total counts every child, whatever its Visible flag.
            return "(" + online.ToString() + "/" + this._treeNodes.Count.ToString() + ")";
        }
        #endregion
    }
}
