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
		
		//抽象方法用于生成相对应的主菜单
		public abstract void CreateMainMenu(TabPageTag tag);

		public MenuBase()
		{
			_myMainMenu = new MainMenu();
			_myLeftMenuItem = new MenuItemEx();
			_myRightMenuItem = new MenuItem();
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
