/*
 * Keeps one shared ContextMenu for the call-history list and fills it lazily the first time it
 * pops up. GetPhoneHistoryContextMenuControler creates the single controller on first use.
 * GetDefaultPhoneHistoryContextMenu creates the menu and hooks Popup, and the first Popup builds
 * the items through a new PhoneHistoryContextMenu. Later popups only refresh whether the
 * save-to-address-list item is enabled.
 */
using System;

using System.Windows.Forms;
using Imps.Client.Mobile.Sp.History;
using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;
using Imps.Client.Mobile.Api.PhoneLog;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    public class PhoneHistoryContextMenuControler
    {
        private ContextMenu _myContextMenu;
        /// <summary>
        /// This field lets each popup re-check the save item's Enabled state. It is assigned only
        /// when the menu is first filled.
        /// </summary>
        private MenuItem miSaveAsToAddressList;

        private static PhoneHistoryContextMenuControler  _contextMenuControler;

        private PhoneHistoryContextMenuControler()
        { 
        }


        public static PhoneHistoryContextMenuControler GetPhoneHistoryContextMenuControler()
        {
            if (_contextMenuControler == null)
                _contextMenuControler = new PhoneHistoryContextMenuControler();
            return _contextMenuControler;
        }

        public ContextMenu GetDefaultPhoneHistoryContextMenu()
        {
            if (_myContextMenu == null)
            {
                _myContextMenu = new ContextMenu();
                _myContextMenu.Popup += new EventHandler(_myContextMenu_Popup);
            }
            return _myContextMenu;
        }

        /// <summary>
        /// An empty item collection marks the first popup, when the items are built. The else
        /// branch runs only on later popups.
        /// </summary>
        private void _myContextMenu_Popup(object sender, EventArgs e)
        {
            if (_myContextMenu.MenuItems.Count == 0)
                InitPhoneHistoryContextMenu();
            else
                SetSaveAsAddressMenuItemEnable();
        }

        private void InitPhoneHistoryContextMenu()
        {
            PhoneHistoryContextMenu contextmenu = new PhoneHistoryContextMenu();

            _myContextMenu.MenuItems.Add(contextmenu.CreateMIMakeCall());
            _myContextMenu.MenuItems.Add(contextmenu.CreateMISendSms());

            miSaveAsToAddressList = contextmenu.CreateSaveAsToAddressMenuItem();
            // The state is set before the item is added, so the first popup already shows it
            // correctly.
            SetSaveAsAddressMenuItemEnable();

            _myContextMenu.MenuItems.Add(miSaveAsToAddressList);
            _myContextMenu.MenuItems.Add(contextmenu.CreateMIDeleteLog());
            
        }

        /// <summary>
        /// A named entry is already in the address list, so saving is disabled; an unnamed entry
        /// enables it. With no current entry, the previous Enabled state is left unchanged.
        /// </summary>
        private void SetSaveAsAddressMenuItemEnable()
        { 
            CallLogEntry entry = UIHistoryManager.GetHistoryManagerInstance().GetCurrentCallLogEntry();
            if (entry != null)
                if (entry.Name != null && entry.Name.Length > 0)
                    miSaveAsToAddressList.Enabled = false;
                else
                    miSaveAsToAddressList.Enabled = true;
            
        }
    }
}
