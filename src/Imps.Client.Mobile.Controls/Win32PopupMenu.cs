/*
 * Builds a tree of menu entries identified by integer command ids and shows it as a modal pop-up,
 * returning the chosen id or 0 on cancel. Append, AppendSubMenu and InsertItem add MenuEntry
 * records to one list. GrayedItem, EnableItem and GetText find entries through Find, which also
 * searches submenus. Each Show method works out a screen position from GetPopupSize and calls
 * ShowAt, which runs a PopupForm dialog over the entries. Choosing an entry that has a submenu
 * opens that submenu's own PopupForm beside the item, nesting a second modal loop. Because 0 means
 * cancel, an entry with id 0 cannot be told apart from cancelling.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// 命令编号式的弹出菜单。Show 系列方法是模式的：返回选中的命令编号，取消时返回 0。
    /// </summary>
    public class Win32PopupMenu
    {
        #region MyCommand
        /// <summary>
        /// 短信页用的命令编号
        /// </summary>
        public enum MyCommand
        {
            /// <summary>
            /// These command ids are all non-zero, so a chosen one is never confused with the 0
            /// cancel result.
            /// </summary>
            PMCmd_OpenZoomWindows = 0x6001,
            PMCmd_GroupAll = 0x6002,
            PMCmd_GroupNoMsg = 0x6003
        }
        #endregion

        #region Fields
        /// <summary>菜单项（MenuEntry）</summary>
        private ArrayList _entries = new ArrayList();
        #endregion

        public Win32PopupMenu()
        {
        }

        #region Building
        public void Append(int id, string text)
        {
            // Duplicate ids are accepted, and Find then returns the first match.
            this._entries.Add(new MenuEntry(id, text, null));
        }

        public void AppendSubMenu(int id, Win32PopupMenu sub, string text)
        {
            // The submenu is stored by reference, so later changes to it appear the next time it
            // is opened.
            this._entries.Add(new MenuEntry(id, text, sub));
        }

        public void InsertItem(int position, int id, string text)
        {
            // Out-of-range positions are clamped, e.g. -3 inserts at the front and 99 in a 4-entry
            // menu appends at index 4.
            position = Math.Max(0, Math.Min(position, this._entries.Count));
            this._entries.Insert(position, new MenuEntry(id, text, null));
        }

        public void RemoveItem(int id)
        {
            // The loop walks backwards so RemoveAt does not shift entries not yet visited. It
            // removes every top-level entry with the id but does not search submenus.
            for (int i = this._entries.Count - 1; i >= 0; i--)
            {
                if (((MenuEntry)this._entries[i]).Id == id)
                    this._entries.RemoveAt(i);
            }
        }

        /// <summary>禁用（子菜单中的也算）</summary>
        public void GrayedItem(int id)
        {
            // Only the first match found by Find is changed; an unknown id is ignored.
            MenuEntry entry = this.Find(id);
            if (entry != null)
                entry.Enabled = false;
        }

        /// <summary>启用（子菜单中的也算）</summary>
        public void EnableItem(int id)
        {
            MenuEntry entry = this.Find(id);
            if (entry != null)
                entry.Enabled = true;
        }

        public string GetText(int id)
        {
            MenuEntry entry = this.Find(id);
            // An unknown id gives an empty string rather than null.
            return entry == null ? string.Empty : entry.Text;
        }

        private MenuEntry Find(int id)
        {
            // Depth-first search: each entry is checked before its submenu, so an earlier match
            // anywhere in the list wins over later top-level entries.
            foreach (MenuEntry entry in this._entries)
            {
                if (entry.Id == id)
                    return entry;
                if (entry.SubMenu != null)
                {
                    MenuEntry found = entry.SubMenu.Find(id);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }
        #endregion

        #region Showing
        /// <summary>在屏幕中间弹出</summary>
        public int ShowPopup_ScreenCenter()
        {
            Rectangle screen = Screen.PrimaryScreen.WorkingArea;
            Size size = this.GetPopupSize();
            // The popup is centred in the primary screen's working area, e.g. a 240x294 area at
            // 0,0 and a 100x90 popup give a top-left corner of (70, 102).
            return this.ShowAt(new Point(screen.X + (screen.Width - size.Width) / 2, screen.Y + (screen.Height - size.Height) / 2));
        }

        /// <summary>在左软键处（左下角为 x, y）弹出</summary>
        public int ShowLeft(int x, int y)
        {
            Size size = this.GetPopupSize();
            // The popup's bottom-right corner is placed at (x, y): its top-left is x minus width
            // and y minus height, each clamped at 0.
            return this.ShowAt(new Point(Math.Max(0, x - size.Width), Math.Max(0, y - size.Height)));
        }

        /// <summary>在右软键处（窗口右下角）弹出</summary>
        public int ShowRight()
        {
            Form active = Form.ActiveForm;
            // With no active form the primary screen's working area is used. Either way, the popup
            // opens against that rectangle's bottom-right corner.
            Rectangle area = active != null ? active.RectangleToScreen(active.ClientRectangle) : Screen.PrimaryScreen.WorkingArea;
            return this.ShowRight(area.Right, area.Bottom);
        }

        /// <summary>在右软键处（右下角为 x, y）弹出</summary>
        public int ShowRight(int x, int y)
        {
            Size size = this.GetPopupSize();
            // Clamping at 0 keeps the popup from starting off the top-left of the screen, e.g. a
            // 120-wide popup at x 100 starts at 0, not -20.
            return this.ShowAt(new Point(Math.Max(0, x - size.Width), Math.Max(0, y - size.Height)));
        }

        private Size GetPopupSize()
        {
            Font font = Control.DefaultFont;
            // The width is the widest entry text measured with the submenu arrow suffix, plus 16
            // pixels, and never less than 80.
            int width = 80;
            using (Bitmap bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                foreach (MenuEntry entry in this._entries)
                    width = Math.Max(width, (int)g.MeasureString(entry.Text + "  >", font).Width + 16);
            }
            // Each row gets the font height plus 6, and 4 is added overall. An empty menu still
            // reserves one row, e.g. 3 entries with a 13-pixel font give 3 * 19 + 4 = 61.
            return new Size(width, Math.Max(1, this._entries.Count) * (font.Height + 6) + 4);
        }

        private int ShowAt(Point location)
        {
            // An empty menu shows nothing and returns 0, the same as a cancel.
            if (this._entries.Count == 0)
                return 0;
            using (PopupForm form = new PopupForm(this, location, this.GetPopupSize()))
            {
                // ShowDialog blocks until the form sets DialogResult. SelectedId is read before
                // the using block disposes the form.
                form.ShowDialog();
                return form.SelectedId;
            }
        }
        #endregion

        #region MenuEntry
        /// <summary>
        /// Plain record for one menu item. Enabled starts true and is changed only through
        /// GrayedItem and EnableItem.
        /// </summary>
        private class MenuEntry
        {
            public int Id;
            public string Text;
            public Win32PopupMenu SubMenu;
            public bool Enabled = true;

            public MenuEntry(int id, string text, Win32PopupMenu subMenu)
            {
                this.Id = id;
                // Null text is stored as empty, so measuring and drawing always get a string.
                this.Text = text == null ? string.Empty : text;
                this.SubMenu = subMenu;
            }
        }
        #endregion

        #region PopupForm
        /// <summary>
        /// 显示菜单的无边框模式窗口
        /// </summary>
        private class PopupForm : Form
        {
            private ListBox _list;
            private int _selectedId;
            /// <summary>
            /// True while a submenu's modal form is open, so the Deactivate handler does not cancel
            /// this form when the child takes focus.
            /// </summary>
            private bool _inSubMenu;

            public PopupForm(Win32PopupMenu menu, Point location, Size size)
            {
                this.FormBorderStyle = FormBorderStyle.None;
                this.StartPosition = FormStartPosition.Manual;
                this.ShowInTaskbar = false;
                // KeyPreview lets OnKeyDown see keys before the ListBox handles them.
                this.KeyPreview = true;
                this.Location = location;
                this.ClientSize = size;

                this._list = new ListBox();
                this._list.Dock = DockStyle.Fill;
                this._list.IntegralHeight = false;
                this._list.DrawMode = DrawMode.OwnerDrawFixed;
                // Rows use the font height plus 6, the same per-row formula that GetPopupSize uses
                // for the form height.
                this._list.ItemHeight = this._list.Font.Height + 6;
                this._list.DrawItem += new DrawItemEventHandler(this.List_DrawItem);
                this._list.MouseUp += new MouseEventHandler(this.List_MouseUp);
                // The MenuEntry objects themselves are the list items, so Enabled and SubMenu are
                // read directly when drawing and choosing.
                foreach (MenuEntry entry in menu._entries)
                    this._list.Items.Add(entry);
                this.Controls.Add(this._list);
                // The first enabled entry is selected at the start. If none is enabled, nothing is
                // selected and Choose does nothing until an item is tapped.
                for (int i = 0; i < menu._entries.Count; i++)
                {
                    if (((MenuEntry)menu._entries[i]).Enabled)
                    {
                        this._list.SelectedIndex = i;
                        break;
                    }
                }
                // Losing activation, e.g. through a tap outside, closes the popup as cancelled,
                // subject to the checks in the handler.
                this.Deactivate += new EventHandler(this.PopupForm_Deactivate);
            }

            /// <summary>选中的命令编号，取消为 0</summary>
            public int SelectedId
            {
                get { return this._selectedId; }
            }

            private void List_DrawItem(object sender, DrawItemEventArgs e)
            {
                // A negative index has no entry to draw.
                if (e.Index < 0)
                    return;
                MenuEntry entry = (MenuEntry)this._list.Items[e.Index];
                bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
                using (Brush back = new SolidBrush(selected ? Color.FromArgb(51, 153, 255) : Color.White))
                {
                    e.Graphics.FillRectangle(back, e.Bounds);
                }
                // Disabled entries stay grey even when selected; enabled ones are white on the
                // highlight and black otherwise.
                Color color = !entry.Enabled ? Color.Gray : (selected ? Color.White : Color.Black);
                using (Brush fore = new SolidBrush(color))
                {
                    string text = entry.SubMenu != null ? entry.Text + "  >" : entry.Text;
                    e.Graphics.DrawString(text, this._list.Font, fore, e.Bounds.X + 4, e.Bounds.Y + 3);
                }
            }

            private void Choose()
            {
                int index = this._list.SelectedIndex;
                if (index < 0)
                    return;
                MenuEntry entry = (MenuEntry)this._list.Items[index];
                // Choosing a disabled entry does nothing, and the popup stays open.
                if (!entry.Enabled)
                    return;
                if (entry.SubMenu != null)
                {
                    // The submenu opens with its top-left at the chosen item's top-right corner,
                    // converted to screen coordinates.
                    Rectangle item = this._list.GetItemRectangle(index);
                    Point at = this._list.PointToScreen(new Point(item.Right, item.Top));
                    // The flag is set only around the nested modal call so that this form's
                    // Deactivate handler ignores the focus change.
                    this._inSubMenu = true;
                    int id = entry.SubMenu.ShowAt(at);
                    this._inSubMenu = false;
                    // Cancelling the submenu returns to this menu instead of closing it.
                    if (id == 0)
                        return;
                    this._selectedId = id;
                }
                else
                {
                    this._selectedId = entry.Id;
                }
                // Setting DialogResult ends ShowDialog in ShowAt, which then reads SelectedId.
                this.DialogResult = DialogResult.OK;
            }

            private void List_MouseUp(object sender, MouseEventArgs e)
            {
                // Releases outside any item are ignored.
                int index = this._list.IndexFromPoint(e.X, e.Y);
                if (index >= 0)
                {
                    this._list.SelectedIndex = index;
                    this.Choose();
                }
            }

            protected override void OnKeyDown(KeyEventArgs e)
            {
                base.OnKeyDown(e);
                // Enter or Right chooses, so Right also opens submenus. Escape, Left or Back
                // cancel and leave SelectedId at 0.
                if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Right)
                {
                    this.Choose();
                    e.Handled = true;
                }
                else if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Left || e.KeyCode == Keys.Back)
                {
                    this.DialogResult = DialogResult.Cancel;
                    e.Handled = true;
                }
            }

            private void PopupForm_Deactivate(object sender, EventArgs e)
            {
                // Only a visible form that no choice has closed yet is cancelled, so losing focus
                // after DialogResult is set to OK does not override the choice.
                if (this.Visible && !this._inSubMenu && this.DialogResult == DialogResult.None)
                    this.DialogResult = DialogResult.Cancel;
            }
        }
        #endregion
    }
}
