/*
 * Base for the client's menu builders. Each holds a main menu with left and right soft-key items,
 * plus a Win32 popup for the right key, and a subclass fills the menu through CreateMainMenu(tag).
 * AppendPopupMenuItems copies a WinForms menu tree into a popup, giving each shown item a numeric
 * command id recorded in _popupMenuItems. menuSelect maps the id the popup reports back to that
 * item and clicks it, so both methods must use the same table.
 */
using System.Windows.Forms;
using Imps.Client.Mobile.Util;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
	#region 菜单抽象类
	public abstract class MenuBase
	{
		protected MainMenu _myMainMenu;
		protected MenuItemEx _myLeftMenuItem;
		protected MenuItem _myRightMenuItem;
		protected ContextMenu _myContextMenu;
		protected Imps.Client.Mobile.Controls.Win32PopupMenu _myRightPopupMenu;
		
		//抽象方法用于生成相对应的主菜单
		public abstract void CreateMainMenu(TabPageTag tag);

		//无TabPageTag时生成主菜单
		public virtual void CreateMainMenu()
		{
			// Subclasses must accept a null tag, since this overload passes one.
			CreateMainMenu(null);
		}

		public MenuBase()
		{
			_myMainMenu = new MainMenu();
			_myLeftMenuItem = new MenuItemEx();
			_myRightMenuItem = new MenuItem();
			_myRightPopupMenu = new Imps.Client.Mobile.Controls.Win32PopupMenu();
		}

		public virtual void CreateContextMenu(Utility.Contact tag)
		{
		}

		public virtual MainMenu GetMainMenu()
		{
			return _myMainMenu;
		}

		public virtual ContextMenu GetContextMenu()
		{
			return _myContextMenu;
		}

		//弹出菜单（Win32PopupMenu）的命令编号（从1起）对应的菜单项
		protected System.Collections.Hashtable _popupMenuItems = new System.Collections.Hashtable();

		//把菜单项（及其子菜单）放进弹出菜单
		protected void AppendPopupMenuItems(Imps.Client.Mobile.Controls.Win32PopupMenu popup, Menu.MenuItemCollection items)
		{
			foreach (MenuItem item in items)
			{
				// Separators and hidden items get no id and are left out of the popup.
				if (item.Text == "-" || !item.Visible)
					continue;
				// Ids start at 1 and run on through nested calls because the table is shared, so a
				// parent with two children gets 1, the children 2 and 3, and the next sibling 4.
				// The table is not cleared here, so a later call keeps counting after earlier
				// entries.
				int id = _popupMenuItems.Count + 1;
				_popupMenuItems[id] = item;
				if (item.MenuItems.Count > 0)
				{
					Imps.Client.Mobile.Controls.Win32PopupMenu subMenu = new Imps.Client.Mobile.Controls.Win32PopupMenu();
					AppendPopupMenuItems(subMenu, item.MenuItems);
					popup.AppendSubMenu(id, subMenu, item.Text);
				}
				else
				{
					popup.Append(id, item.Text);
				}
				if (!item.Enabled)
					popup.GrayedItem(id);
			}
		}

		//执行弹出菜单中选中的命令
		public void menuSelect(int cmd)
		{
			// An id not in the table gives null, and then nothing is clicked.
			MenuItem item = _popupMenuItems[cmd] as MenuItem;
			if (item != null)
				item.PerformClick();
		}
	}
	#endregion
}
