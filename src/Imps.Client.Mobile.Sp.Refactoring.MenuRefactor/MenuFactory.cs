/*
 * Static entry points that map a menu kind to a new menu object. Contact context menus are
 * delegated to ContactPageContextMenuManager. The news menu is built for a NewsInfoMenuType. Main
 * menus come from creating the MenuBase subclass matching a MenuTypes value and asking it for its
 * MainMenu. Each call creates a new menu object.
 */
using System.Windows.Forms;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Controls.CollectionView;
using Imps.Client.Mobile.Sp.Managers;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    public class MenuFactory
    {
        public MenuFactory()
        {
        }

        public static ContextMenu GetContextMenu(Contact tag)
        {
            return ContactPageContextMenuManager.GetContextMenuByNode(tag);
        }

        public static MainMenu GetNewInfoMenu(NewsInfoMenuType menuType)
        {
            NewsInfoMenu newInfoMenu = new NewsInfoMenu();
            // The news menu is built for the given type before its MainMenu is read.
            newInfoMenu.CreateMainMenu(menuType);
            return newInfoMenu.GetMainMenu();
        }

        public static MainMenu GetMainMenu(MenuTypes menuType)
        {
            MenuBase menu = null;
            // Nine MenuTypes values map to menu classes. For example, GroupMenu yields a new
            // GroupMenu, whose GetMainMenu rebuilds its items before returning.
            switch (menuType)
            {
                case MenuTypes.BuddyMenu:
                    menu = new ContactsMenu();
                    break;
                case MenuTypes.ContactsChat:
                    menu = new ContactsChatMenu();
                    break;
                case MenuTypes.GroupMenu:
                    menu = new GroupMenu();
                    break;
                case MenuTypes.OfflineMenu:
                    menu = new OfflineMenu();
                    break;
                case MenuTypes.GroupChat:
                    menu = new GroupChatMenu();
                    break;
                case MenuTypes.AddressListContact:
                    menu = new AddressListContactMenu();
                    break;
                case MenuTypes.ChattingForm:
                    menu = new ChattingMenu();
                    break;
                case MenuTypes.PhoneHistoryForm:
                    menu = new PhoneHistoryMenu();
                    break;
                case MenuTypes.MessageHistoryForm:
                    menu = new MessageHistoryMenu();
                    break;
            }
            return menu.GetMainMenu();
        }
    }
}
