/*
 * Enables or disables contact-menu entries and updates the main form's status display when the
 * connection drops or comes back. Callers get the single shared instance from
 * GetReConnectingControlerInstance. ContactListMenuConnectting passes the first two top-level menu
 * entries to the recursive SetContactListMenuEnable. MainFormReConnect then takes either the
 * success path or the disconnect path for the status line.
 */
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Sp.Refactoring.NetCallBackRefactor;
using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Controls.TreeViewEx;

namespace Imps.Client.Mobile.Sp.ReConnecting
{
    public class ReConnectingControler
    {
        private static ReConnectingControler _ReConnectingControler;

        private ReConnectingControler()
        {}

        /// <summary>
        /// Creates the instance on the first call and returns that same object on later calls; the
        /// private constructor leaves this as the only way to obtain one.
        /// </summary>
        public static ReConnectingControler GetReConnectingControlerInstance()
        {
            if (_ReConnectingControler == null)
                _ReConnectingControler = new ReConnectingControler();

            return _ReConnectingControler;
        }

        /// <summary>
        /// Does nothing when the contacts menu is absent; otherwise it expects at least two
        /// top-level entries, and those two roots keep their own Enabled state while only their
        /// descendants change.
        /// </summary>
        public void ContactListMenuConnectting(bool isReconnected)
        {
            if(MainFormControlManager.GetContactsMainMenu != null)
            {
                System.Windows.Forms.MenuItem rootMenuItem = 
                    MainFormControlManager.GetContactsMainMenu.MenuItems[0];

                SetContactListMenuEnable(isReconnected,rootMenuItem);

                System.Windows.Forms.MenuItem subRootMenuItem =
                    MainFormControlManager.GetContactsMainMenu.MenuItems[1];

                SetContactListMenuEnable(isReconnected,subRootMenuItem);                
            }
        }

        /// <summary>
        /// Entries that are not MenuItemEx are skipped, and so are their children.
        /// </summary>
        private void SetContactListMenuEnable(bool isReConnected,System.Windows.Forms.MenuItem rootMenuItem)
        {
            foreach (System.Windows.Forms.MenuItem loopMenuItem in rootMenuItem.MenuItems)
            {
                if(loopMenuItem != null && loopMenuItem is MenuItemEx)
                {
                    MenuItemEx menuItemEx = loopMenuItem as MenuItemEx;
                    if (menuItemEx != null)
                    {
                        // Entries with one of these seven Ids are not toggled themselves but
                        // recursed into, so their children follow the state. Every other entry
                        // gets Enabled equal to isReConnected, for example false while
                        // reconnecting and true once reconnected.
                        if (menuItemEx.Id == (int)MenuIdTable.QueryDetail ||
                            menuItemEx.Id == (int)MenuIdTable.MoveToGroup ||
                            menuItemEx.Id == (int)MenuIdTable.DeleteGroup ||
                            menuItemEx.Id == (int)MenuIdTable.SendSms ||
                            menuItemEx.Id == (int)MenuIdTable.ShareStatus ||
                            menuItemEx.Id == (int)MenuIdTable.SendSns ||
                            menuItemEx.Id == (int)MenuIdTable.PhoneContactsCollection)
                        {
                            SetContactListMenuEnable(isReConnected,menuItemEx);
                        }
                        else
                        {
                            if (!isReConnected)  menuItemEx.Enabled = false;
                            else menuItemEx.Enabled = true;
                        } 
                    }
                }
            }//end foreach
        }

        /// <summary>
        /// Both branches pass the same Reconnecting string, and the flag only chooses which
        /// NewsInfoItemManager call receives it. On success the nickname and status are reapplied
        /// to the contact and group tab pages; on failure the reconnecting tip is shown instead.
        /// </summary>
        public void MainFormReConnect(bool isReconnectSuccess)
        {
            if(isReconnectSuccess)
            {
                NewsInfoItemManager.ChangeStatusWithReConnect(StringTable.MainForm.Reconnecting);
                AccountInfoHandler.SetNickNameAndStatus(
                    new TabControlEx.TabPage[2]
                        {
                            MainFormControlManager.GetContactPage,
                            MainFormControlManager.GetGroupTabPage
                        });
            } 
            else
            {
                NewsInfoItemManager.ChangeStatusWithDisconnect(StringTable.MainForm.Reconnecting);
          

                AccountInfoHandler.MainFormTipByReconnecting();
            }
        }
    }
}
