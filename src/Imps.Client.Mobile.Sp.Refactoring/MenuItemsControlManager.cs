/*
 * Small helpers over menu items and display settings. The helpers pick the tree node display mode
 * from the configuration, hold the chat send item, and find a MenuItemEx by Id among a menu's
 * direct children. They also pass the last typed message to the item with id 300 inside item 301
 * of both the group and one-to-one chat menus. Reading those menus through MainFormControlManager
 * builds them if they do not exist yet.
 */
using System.Windows.Forms;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Controls.OutputPanel;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Sp.Refactoring
{
	public class MenuItemsControlManager
	{
		#region IsDisplayDouble
		public MenuItemsControlManager()
		{
		}
		/// <summary>
		/// A true IsDisplayDoubleMode setting selects ShowMobile; otherwise ShowName.
		/// </summary>
		public static TreeNodeShowMode IsDisplayDouble
		{
			get
			{
				if(ToolsUtility._Configure.IsDisplayDoubleMode)
					return TreeNodeShowMode.ShowMobile;
				else
					return TreeNodeShowMode.ShowName;
			}
		}
		#endregion

		#region CHATSEND MenuItem
		private static MenuItem _miChatSend;

		public static MenuItem ChatSend
		{
			get
			{
				return _miChatSend;
			}
			set
			{
				_miChatSend = value;
			}
		}
		#endregion

		#region GetTargetMenuItem
		/// <summary>
		/// Searches only the direct children, not deeper levels. It returns the first MenuItemEx
		/// whose Id matches, or null when the base item is null, nothing matches, or the matching
		/// item is a plain MenuItem.
		/// </summary>
		public static MenuItem GetTargetMenuItem(int itemId,MenuItem baseMenuItem)
		{
			if(baseMenuItem == null)
				return null;
			
			foreach( MenuItem m in baseMenuItem.MenuItems)
			{
				MenuItemEx ex = m as MenuItemEx;
				if ( ex!= null && ex.Id == itemId)
				{
					return ex;
				}
			}
			return null;
		}
		#endregion

		#region 设置最近输入值
		public static void SetLastInputMessage(string message)
		{
			// Both chat menus are updated so the value is the same whichever chat window is used
			// next.
			SetLastInputMessageByType(message, true);
			SetLastInputMessageByType(message, false);
		}

		private static void SetLastInputMessageByType(string message, bool isGroupChat)
		{
			MenuItem item = null;

			if(isGroupChat)
				item = GetTargetMenuItem(301, MainFormControlManager.GetPGGroupChatMainMenu .MenuItems[1]);
			else
				item = GetTargetMenuItem(301, MainFormControlManager.GetChatMainMenu.MenuItems[1]);

			if(item!=null )
			{
				// Item 300 is looked up inside item 301. If either is missing, the message is
				// dropped without error.
				MenuItem lastInput = GetTargetMenuItem(300,item); //获取输入下一个ReplayMessage编号

				if(lastInput!=null)
					MenuManager.LastMenuItem(message, lastInput);
			}
		}
		#endregion

		public static void SetDisplayImpresa()
		{
			// Copies the configuration flag onto the contacts tree, building the tree first if it
			// does not exist yet.
			MainFormControlManager.GetContactsTreeView.ShowPresence = ToolsUtility._Configure.IsShowImpresa; 
		}

	}

}
