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
	}
	#endregion
}
