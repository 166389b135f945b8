/*
 * Returns one ready-made menu item for embedding in other menus. ContactsChat gives a new
 * ContactsChatMenu's right base item, ContactPageVoiceClip gives the voice-clip base item, and any
 * other type gives null, so callers must check the result.
 */
using System.Windows.Forms;
using Imps.Client.Mobile.Util;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    public class MenuItemFactory
    {
        public MenuItemFactory()
        {
        }

        public static MenuItem GetMenuItem(MenuTypes type)
        {
            switch (type)
            {
                case MenuTypes.ContactsChat:
                    ContactsChatMenu newMenu = new ContactsChatMenu();
                    return newMenu.GetRightBaseMenuItem();
                case MenuTypes.ContactPageVoiceClip:
                    ContactChatVoiceClipBaseMenuItem voiceClipMenuItemBase = new ContactChatVoiceClipBaseMenuItem();
                    return voiceClipMenuItemBase.GetVoiceClipBaseItem();
            }
            return null;
        }
    }
}
