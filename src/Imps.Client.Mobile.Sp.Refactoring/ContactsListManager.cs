/*
 * Static glue between the contact tree control and the main form. CreateContactsTreeViewControl
 * stores the control and sets its font. It subscribes handlers to the control's selection,
 * activation, gesture and list-leave events, and to the activation and gesture events of the
 * search list on the same ContactTabPage. Selection handlers record the selected item in
 * MainFormControlManager and relabel the left soft menu; activation opens a chat, and a gesture
 * opens a context menu for the chosen contact. While the tab's search text is non-empty, the
 * contact is read from the search list instead of the main list. CreateContactsTreeViewControl has
 * to run before any handler fires, since they read the stored control or its parent.
 */
using System.Windows.Forms;

using Imps.Client.Mobile.ControlsEx;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using StringTable = Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;
using System.Drawing;

namespace Imps.Client.Mobile.Sp.Refactoring
{
    /// <summary>
    /// 联系人List组敞益
    /// 功能：唉ContactList.Refactor联系人List后後構製5唉制
    /// </summary>
    public class ContactsListManager
    {
        /// <summary>
        /// ContactTreeView
        /// </summary>
        private static DerivedContactsList _ContactsTreeView;
        /// <summary>
        /// ContactsListManager
        /// </summary>
        public ContactsListManager()
        {
        }

        /// <summary>
        /// ContactTreeView
        /// </summary>
        public static DerivedContactsList GetContactTreeView
        {
            get { return _ContactsTreeView; }
        }

        /// <summary>
        /// 尘身ContacsListControl
        /// </summary>
        public static void CreateContactsTreeViewControl(DerivedContactsList dc)
        {
            _ContactsTreeView = dc;
            _ContactsTreeView.Font = StringTable.StringTable.CommonClass.systemFont;

            // Both selection events end in AdjustSelectedNode, which keeps
            // MainFormControlManager.SelectedContactsItem in step with the highlighted row.
            _ContactsTreeView.SelectedContactsChange += new ContactsList.OnSelectedContactsChangeHandler(ContactsTreeView_SelectedIndexChange);
            _ContactsTreeView.SelectedGroupChange += new ContactsList.OnSelectedGroupChangeHandler(ContactsTreeView_SelectedGroupIndexChange);
            // Activation on either the main list or the search list goes to
            // ContactTreeView_AfterSelect, which uses the search text to decide which list to
            // read.
            _ContactsTreeView.SelectContacts += new ContactsList.OnSelectContactsHandler(ContactTreeView_AfterSelect);
            _ContactsTreeView.GestureEvent += new ControlBase.GestureHandler(ContactTreeView_GestureEvent);
            _ContactsTreeView.ListLeaveReturn += new DerivedContactsList.OnListLeaveReturnHandler(_ContactsTreeView_ListLeaveReturn);
            ((ContactsList)((ContactTabPage)(MainFormControlManager.GetContactsList.Parent)).m_searchlist).SelectContacts += new ContactsList.OnSelectContactsHandler(ContactTreeView_AfterSelect);
            ((ContactsList)((ContactTabPage)(MainFormControlManager.GetContactsList.Parent)).m_searchlist).GestureEvent += new ControlBase.GestureHandler(ContactTreeView_GestureEvent);
        }
        /// <summary>
        /// 绍People列熙諾
        /// </summary>
        private static void _ContactsTreeView_ListLeaveReturn()
        {
            // Menu item 1 is disabled only when search text is typed and the search list is empty;
            // leaving the list in any other state enables it again.
            if (((ContactTabPage)(_ContactsTreeView.Parent)).m_text != "" &&
                ((ContactTabPage)(_ContactsTreeView.Parent)).m_searchlist.SearchListIsEmpty())
            {
                MainFormControlManager.GetMainformMainMenu.MenuItems[1].Enabled = false;
            }
            else
            {
                MainFormControlManager.GetMainformMainMenu.MenuItems[1].Enabled = true;
            }
        }
        /// <summary>
        /// 架恝谈
        /// </summary>
        private static void ContactsTreeView_SelectedIndexChange(object sender, ContactsItem e)
        {
            AdjustSelectedNode();
            // During a search the left menu text is left unchanged.
            if (!((ContactTabPage)(_ContactsTreeView.Parent)).IsSearching)
                MainFormControlManager.GetMainformMainMenu.MenuItems[0].Text = ContactsMenu.GetLeftMenuStr();
        }
        /// <summary>
        /// 舷北群组People chose置态化
        /// </summary>
        private static void ContactsTreeView_SelectedGroupIndexChange(object sender, GroupItem e)
        {
            AdjustSelectedNode();
            if (!((ContactTabPage)(_ContactsTreeView.Parent)).IsSearching)
                MainFormControlManager.GetMainformMainMenu.MenuItems[0].Text = ContactsMenu.GetLeftMenuStr();
        }
        /// <summary>
        /// 联系人List捌self People.
        /// </summary>
        private static void ContactTreeView_AfterSelect(object sender, ContactsItem e)
        {
            Contact con;
            
            // A non-empty m_text means the search list is showing, so the contact comes from its
            // selected item, which is taken to be an EmbodyContactNode.
            if (((ContactTabPage)(MainFormControlManager.GetContactsList.Parent)).m_text!="")
            {
                EmbodyContactNode name = ((ContactsList)((ContactTabPage)(MainFormControlManager.GetContactsList.Parent)).m_searchlist).GetSelectedItem()as EmbodyContactNode;
                con = name.contact;
            }
            else
            {
                con = ContactListRefactor.ContactListItemManager.getSelectContact(MainFormControlManager.GetContactsList);
            }
            // The chat opens only if the contact's friend type allows a session.
            if (MainFormManager.CheckupSessionPossibilityByFriendType(con))
            {
                ChatManager.SendMessage2(con, SendType.Chat);
            }
        }

        /// <summary>
        /// Help AOne接拽
        /// <param name="pt">leftupmargin(拽Hook都是舷北status禾braR fixed scales.</param>
        /// </summary>
        public static void ContactTreeView_GestureEvent(Point pt)
        {
            // Gestures are ignored while the client is connecting.
            if (MainFormControlManager.IsConnecting)
            {
                return;
            }
            Contact contact;

            // The contact is chosen as in ContactTreeView_AfterSelect, except that a group row
            // selected in the main list ends the gesture without a menu.
            if (((ContactTabPage)(MainFormControlManager.GetContactsList.Parent)).m_text!="")
            {
                EmbodyContactNode name = ((ContactsList)((ContactTabPage)(MainFormControlManager.GetContactsList.Parent)).m_searchlist).GetSelectedItem()as EmbodyContactNode;
                contact = name.contact;
            }
            else if (!((ContactsList)_ContactsTreeView).GetSelectedIndex().IsGroup())
            {
                contact = ContactListRefactor.ContactListItemManager.getSelectContact(MainFormControlManager.GetContactsList);
            }
            else
                return;
            Win32PopupMenu popup = new Win32PopupMenu();
            ContactsMenu ccm = new ContactsMenu(true);
            // ContactsMenu fills the popup for this contact. The index returned by
            // ShowPopup_ScreenCenter is passed back to menuSelect together with that item's text.
            ccm.getContextMenu(popup, contact);
            int index = popup.ShowPopup_ScreenCenter();
            // Index 0 means there is no item to act on, so nothing is dispatched.
            if (index != 0)
            {
                ccm.menuSelect(index, popup.GetText(index));
            }
        }

        /// <summary>
        /// 借People
        /// </summary>
        public static void AdjustSelectedNode()
        {
            // Reads the selection from the main contact list, not the search list, and stores it
            // where other code reads MainFormControlManager.SelectedContactsItem.
            MainFormControlManager.SelectedContactsItem = ((ContactsList)(MainFormControlManager.GetContactsList)).GetSelectedItem();
        }

    }
}
