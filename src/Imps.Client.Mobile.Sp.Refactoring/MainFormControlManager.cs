/*
 * Static hub for the main form's shared UI pieces: tab pages, tree views, main menus and a few
 * chat menu items. Most getters build their object on first read through TabPageFactory,
 * MenuFactory, MenuItemFactory or TreeViewManager and cache it in a static field, so every caller
 * gets the same instance. Other members are plain slots that stay null until some other code
 * assigns them: the main form, tab container, main-form menu, fee form and group chat menu. The
 * one-to-one chat menu keeps two interchangeable right-key items that can be swapped into its
 * second slot. The chatting list only exists after the chatting tab page has been read once.
 */
using System.Windows.Forms;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;
using TabControlEx;
using TabPage = TabControlEx.TabPage;
using TabControl = TabControlEx.TabControl;

namespace Imps.Client.Mobile.Sp.Refactoring
{
	public class MainFormControlManager
	{
		#region Field Definition
		private static MainForm _myMainForm;
		private static TabPage _ContactTabPage;
		/// <summary>
		/// Public and also settable through GetChatMainMenu. A menu assigned this way skips the
		/// capture of its right item that the lazy build does.
		/// </summary>
		public static MainMenu _chatMainMenu;
		private static MainMenu _chattingMainMenu;
		private static MainMenu _mainformMainMenu;
		private static MainMenu _contactsMainMenu;
		private static MainMenu _groupMainMenu;
		private static MainMenu _pgGroupMainMenu;
		private static MainMenu _addressListMainMenu;
		private static MainMenu _newsInfoMainMenu;
		private static MainMenu _newsInfoMainMenu_Open;
		private static MainMenu _newsInfoMainMenu_Return;
		/// <summary>
		/// The chat menu's original right item, kept so it can be put back after the voice-clip
		/// item has replaced it.
		/// </summary>
		private static MenuItem _contactChatRightBaseMenuItem;
		private static MenuItem _contactChatVoiceClipBaseMenuItem;
		private static TreeViewEx _contactsTreeView;
		private static TabControl _tabPageContainer;
		private static TreeNodeEx _selectedTreeNode;
		private static TabPage _GroupTabPage;
		private static TabPage _NewsInfoTabPage;
		private static TabPage _ChattingTabPage;
		private static Imps.Client.Mobile.Controls.ListControl.ChatList _ChattingList;
		private static GroupChatMenu _PGGroupChatMenu;
		private static MainMenu _offlineMenu;
		private static TreeViewEx _PGGroupTreeView;
		/// <summary>
		/// A plain flag that other code sets and reads; nothing here acts on it.
		/// </summary>
		private static bool _isConnecting = false;
		private static TabPage _LocalMessageTabPage;
		/// <summary>
		/// Created once when the type is first used and shared by all callers.
		/// </summary>
		public static MenuItemEx _myLeftMenuItem = new MenuItemEx();
		public static MenuItem _myRightMenuItem = new MenuItem();

		#endregion

		public static bool IsConnecting
		{
			get
			{
				return _isConnecting;
			}
			set
			{
				_isConnecting = value;
			}
		}

		public MainFormControlManager()
		{
		}

		#region TabPageContainer
		public static TabControl TabPageContainer
		{
			get
			{
				return _tabPageContainer;
			}
			set
			{
				_tabPageContainer = value;
			}
		}
		#endregion

		#region FoData Access Serivce For FoMainForm Access

		public static MainForm MyMainForm
		{
			get
			{
				return MainFormControlManager._myMainForm;
			}
			set
			{
				_myMainForm = value;
			}
		}
		#endregion

		#region Get Contact TabPage
		public static TabPage GetContactPage
		{
			get
			{
				// Built by the factory on first read, then reused for every later read.
				if (MainFormControlManager._ContactTabPage == null)
				{
					_ContactTabPage = TabPageFactory.GetTabPage(new CreateTabPageFlag(TabPageType.ContactPage));
				}
				return _ContactTabPage;
			}
		}
		#endregion

		#region Get Contact TreeView
		public static TreeViewEx GetContactsTreeView
		{
			get
			{
				if( _contactsTreeView == null)
				{
					// Taken from TreeViewManager once and cached. The SelectedTreeNode and
					// SetDisplayImpresa code relies on this field being filled.
					_contactsTreeView = TreeViewManager.GetContactTreeView;
				}
				return _contactsTreeView;
			}
		}

		public static TreeViewEx GetPGGroupTreeView
		{
			get
			{
				if( _PGGroupTreeView == null)
				{
					_PGGroupTreeView = TreeViewManager.GetGroupTreeView;
				}
				return _PGGroupTreeView;
			}
		}
		#endregion

		#region MainMenu Getter

		public static MainMenu GetChatMainMenu
		{
			get
			{
				if ( _chatMainMenu == null )
				{
					_chatMainMenu = MenuFactory.GetMainMenu(MenuTypes.ChatMenu);

					// Index 1 is taken as the normal right item, which needs the built menu to
					// have at least two top-level items.
					if(_chatMainMenu!=null)
						_contactChatRightBaseMenuItem = _chatMainMenu.MenuItems[1];

				}
				return _chatMainMenu;
			}	
			set
			{
				_chatMainMenu = value;
			}
		}

		/// <summary>
		/// Swaps the chat menu's second item between the normal and voice-clip versions. For
		/// example, [left, right] becomes [left] after RemoveAt(1), and Add puts the chosen item at
		/// the end, so it is back at index 1 only while the menu has exactly two items. It does
		/// nothing until the chat menu exists. The null checks on the two getters also build those
		/// items if they are missing.
		/// </summary>
		public static void SetChatMenuRightBaseMenuItem(bool isNormalDisplay)
		{
			if(_chatMainMenu==null || GetContactChatRightBaseMenuItem==null || GetContactChatVoiceClipBaseMenuItem==null)
				return;

			_chatMainMenu.MenuItems.RemoveAt(1);
			
			if(isNormalDisplay)
				_chatMainMenu.MenuItems.Add(GetContactChatRightBaseMenuItem);
			else
				_chatMainMenu.MenuItems.Add(GetContactChatVoiceClipBaseMenuItem);
		}

		public static MenuItem GetContactChatRightBaseMenuItem
		{
			get
			{
				// Used when the item was not captured from a built chat menu: a fresh one comes
				// from MenuItemFactory.
				if(_contactChatRightBaseMenuItem==null)
				{
					_contactChatRightBaseMenuItem = MenuItemFactory.GetMenuItem(MenuTypes.ChatMenu);
				}
				return _contactChatRightBaseMenuItem;
			}
		}

		public static MenuItem GetContactChatVoiceClipBaseMenuItem
		{
			get
			{
				if(_contactChatVoiceClipBaseMenuItem==null)
				{
					_contactChatVoiceClipBaseMenuItem = MenuItemFactory.GetMenuItem(MenuTypes.ChatVoiceCLipMenu);
				}
				return _contactChatVoiceClipBaseMenuItem;
			}
		}

		public static MainMenu GetChattingMainMenu
		{
			get
			{
				if ( _chattingMainMenu == null )
				{
					_chattingMainMenu = MenuFactory.GetMainMenu(MenuTypes.ChattingMenu);
				}
				return _chattingMainMenu;
			}	
		}

		public static MainMenu GetPGGroupChatMainMenu
		{
			get
			{
				if ( _pgGroupMainMenu == null )
				{
					_pgGroupMainMenu = MenuFactory.GetMainMenu(MenuTypes.PGGroupChatMenu);
				}
				return _pgGroupMainMenu;
			}	
			set
			{
				_pgGroupMainMenu = value;
			}
		}

		public static MainMenu GetAddressListMainMenu
		{
			get
			{
				if ( _addressListMainMenu == null )
				{
					_addressListMainMenu = MenuFactory.GetMainMenu(MenuTypes.AddressListMenu);
				}
				return _addressListMainMenu;
			}		
		}
		public static MainMenu GetContactsMainMenu
		{
			get
			{
				if( _contactsMainMenu == null )
				{
					_contactsMainMenu = MenuFactory.GetMainMenu(MenuTypes.ContactMenu);
				}
				return _contactsMainMenu;
			}
		}

		public static MainMenu GetNewsInfoMainMenu
		{
			get
			{
				if( _newsInfoMainMenu == null )
				{
					// The title menu. The _Return menu is built from the content type and the
					// _Open menu from the catalog type.
					_newsInfoMainMenu = MenuFactory.GetNewInfoMenu( NewsInfoMenuType.NewsInfoTitle);
				}
				return _newsInfoMainMenu;
			}
		}

		public static MainMenu GetNewsInfoMainMenu_Return
		{
			get
			{
				if( _newsInfoMainMenu_Return == null )
				{
					_newsInfoMainMenu_Return = MenuFactory.GetNewInfoMenu( NewsInfoMenuType.NewsInfoContent );
				}
				return _newsInfoMainMenu_Return;
			}
		}

		public static MainMenu GetNewsInfoMainMenu_Open
		{
			get
			{
				if( _newsInfoMainMenu_Open == null )
				{
					_newsInfoMainMenu_Open = MenuFactory.GetNewInfoMenu( NewsInfoMenuType.NewsInfoCatalog );
				}
				return _newsInfoMainMenu_Open;
			}
		}

		public static MainMenu GetGroupsMainMenu
		{
			get
			{
				if( _groupMainMenu == null )
				{
					_groupMainMenu = MenuFactory.GetMainMenu(MenuTypes.GroupsMenu);
				}
				return _groupMainMenu;
			}
		}

		/// <summary>
		/// Never built here; it is null until assigned.
		/// </summary>
		public static MainMenu GetMainformMainMenu
		{
			get
			{
				return _mainformMainMenu;
			}
			set
			{
				_mainformMainMenu = value;
			}
		}

		public static MainMenu GetOfflineMainMenu
		{
			get
			{
				if( _offlineMenu == null )
				{
					_offlineMenu = MenuFactory.GetMainMenu(MenuTypes.OfflineMenu);
				}
				return _offlineMenu;
			}
		}
		#endregion

				#region 获取当前被选节点，组件外部使用
		/// <summary>
		/// The getter returns the contacts tree's live selection, not a stored value. It needs
		/// GetContactsTreeView to have been read first, or _contactsTreeView is null. The setter
		/// stores into _selectedTreeNode, which the getter does not use.
		/// </summary>
		public static TreeNodeEx SelectedTreeNode
		{
			get
			{
				return _contactsTreeView.SelectedNode;
			}
			set
			{
				_selectedTreeNode = value;
			}
		}
		#endregion

		#region 在线支付窗体
		private static ConfirmFeeInfoFrm _frmConfirmFeeInfo;

		public static ConfirmFeeInfoFrm  FrmConfirmFeeInfo
		{
			get
			{
				return _frmConfirmFeeInfo;
			}
			set
			{
				_frmConfirmFeeInfo = value;
			}
		}
		#endregion

		#region GroupTabPage
		public static TabPage GetGroupTabPage
		{
			get
			{
				if (MainFormControlManager._GroupTabPage == null)
				{
					_GroupTabPage = TabPageFactory.GetTabPage(new CreateTabPageFlag(TabPageType.GroupPage));
				}
				return _GroupTabPage;
			}
		}
		#endregion

		#region Chatting_TabPage
		public	static TabPage GetChattingTabPage
		{
			get
			{
				if (MainFormControlManager._ChattingTabPage == null)
				{
					_ChattingTabPage = TabPageFactory.GetTabPage(new CreateTabPageFlag(TabPageType.ChattingPage));
					// The page's first control is taken as the chat list. The as-cast leaves null
					// if it is something else. The setter below does not refresh this field.
					_ChattingList = _ChattingTabPage.Controls[0] as Imps.Client.Mobile.Controls.ListControl.ChatList;
				}
				return _ChattingTabPage;
			}
			set
			{
				_ChattingTabPage = value;
			}
		}
		#endregion
		#region 聊天消息的ChaiList
		/// <summary>
		/// Null until GetChattingTabPage has been read once.
		/// </summary>
		public	static Imps.Client.Mobile.Controls.ListControl.ChatList GetChattingList
		{
			get
			{
				return _ChattingList;
			}
		}
		#endregion

		#region 获取NewsInfoTabPage
		public static TabPage GetNewsInfoTabPage
		{
			get
			{
				if(_NewsInfoTabPage == null)
				{
					_NewsInfoTabPage = TabPageFactory.GetTabPage(new CreateTabPageFlag(TabPageType.NewsInfoPage));
				}
				return _NewsInfoTabPage;
			}
		}
		#endregion

		#region 获取本机短信TabPage
		public static TabPage GetLocalMessageTabPage
		{
			get
			{
				if(_LocalMessageTabPage == null)
				{
					// Built directly rather than through TabPageFactory, but still only once.
					_LocalMessageTabPage = new Imps.Client.Mobile.Sms.SMSTabPageFinal();
				}
				return _LocalMessageTabPage;
			}
		}
		#endregion

		#region 其他版本的联系人列表、飞信群列表和手机通讯录列表
		private static Imps.Client.Mobile.ControlsEx.ContactTabPage _contactsListTabPage;
		private static object _selectedContactsItem;
		private static Imps.Client.Mobile.ControlsEx.GroupTabPage _groupListBoxTabPage;
		private static Imps.Client.Mobile.ControlsEx.AddressListPage _addressListTabPage;

		public static Imps.Client.Mobile.ControlsEx.DerivedContactsList GetContactsList
		{
			get
			{
				if (_contactsListTabPage == null)
				{
					_contactsListTabPage = new Imps.Client.Mobile.ControlsEx.ContactTabPage();
				}
				// Hands out the page's list member; the page itself is created once and kept.
				return _contactsListTabPage.m_contactlist;
			}
		}

		public static object SelectedContactsItem
		{
			get
			{
				return _selectedContactsItem;
			}
			set
			{
				_selectedContactsItem = value;
			}
		}

		public static Imps.Client.Mobile.ControlsEx.GroupTabPage GetGroupListBoxPage
		{
			get
			{
				if (_groupListBoxTabPage == null)
				{
					_groupListBoxTabPage = new Imps.Client.Mobile.ControlsEx.GroupTabPage();
				}
				return _groupListBoxTabPage;
			}
		}

		public static Imps.Client.Mobile.ControlsEx.AddressListPage GetAddressListTabPage
		{
			get
			{
				if (_addressListTabPage == null)
				{
					_addressListTabPage = new Imps.Client.Mobile.ControlsEx.AddressListPage();
				}
				return _addressListTabPage;
			}
		}
		#endregion

		#region 获取飞信会话的Menu
		/// <summary>
		/// A slot only; it is null until assigned.
		/// </summary>
		public static GroupChatMenu GetChatMenuInstance
		{
			get
			{
				return _PGGroupChatMenu;
			}
			set
			{
				_PGGroupChatMenu = value;
			}
		}
		#endregion
	}
}
