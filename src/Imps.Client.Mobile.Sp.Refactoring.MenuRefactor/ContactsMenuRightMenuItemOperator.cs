/*
 * Builds the contact list's single shared context menu on demand. The ContextMenu is created once,
 * and its Popup handler clears it before each showing. Unless login is in progress, the handler
 * refills it in one of two ways: a lone add-group item when ContactsManager reports no groups, or
 * items chosen by the kind of contact on the selected tree node. Each item's enabled state comes
 * from ContactsMenuLeftMenuItemOperator or AddressListMenuItemCommon, and the fourth item added is
 * then adjusted by the phone numbers found for the contact's URI.
 * ContactsMenuRightMenuItemOperator declares no members.
 */
using System;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;


using Imps.Client.IMCore;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    public class ContactsMenuRightMenuItemOperator
    {
    }

    public class ContactPageContextMenuManager
    {
        /// <summary>
        /// Created lazily by CheckUpContextMenu and reused for every later popup.
        /// </summary>
        private static ContextMenu _myContextMenu;

        /// <summary>
        /// These static fields hold the items from the latest rebuild and are overwritten each time
        /// the menu is refilled.
        /// </summary>
        private static MenuItem miGroupManageAddGroup;
        private static MenuItem miGroupManageRenameGroup;
        private static MenuItem miGroupManageDeleteGroup;
        private static MenuItem miAddBuddy;
        private static MenuItem miSendMsg;
        private static MenuItem miBuddyInfo;
        private static MenuItem miBuddyModifyLocationName;      
        private static MenuItem miBuddyManageAddBlackList;      
        private static MenuItem miBuddyManageDelete;      
      

        /// <summary>
        /// The menu is always emptied first. A null tag therefore returns an empty menu, and
        /// otherwise one of three item sets is appended. AddressListGroup is routed to the
        /// address-list items even though IsGroupNodeSelected counts it as a group.
        /// </summary>
        public static ContextMenu GetContextMenuByNode(Contact tag)
        {
            CheckUpContextMenu();

            if (tag != null)
            {
                TreeViewManager.AdjustSelectedNode();
                if (tag._friendsType == FriendsType.BuddyGroup || tag._friendsType == FriendsType.ChatFriendGroup || tag._friendsType == FriendsType.TeamMemberGroup)
                {
                    InitGroupNodeContextMenu(GetContactContextMenuInstance(), tag);
                }
                else if (tag._friendsType == FriendsType.AddressListGroup ||
                    tag._friendsType == FriendsType.AddressListContact)
                {
                    InitAddressListNodeContextMenu(tag);
                }
                
                else
                {
                    InitBuddyNodeContextMenu(GetContactContextMenuInstance(), tag);
                }
            }

            return _myContextMenu;
        }
       
        static ContactContextMenu GetContactContextMenuInstance()
        {
            return new ContactContextMenu();
        }

        static void InitAddressListNodeContextMenu(Contact tag)
        {
            // Items are added in a fixed order: send SMS, call, modify, add to buddies. The popup
            // handler relies on the fourth one sitting at index 3.
            AddressListContactContextMenu ccm = AddressListContactContextMenu.GetAddressListContactContextMenuInstance();

            MenuItem miSendSms = ccm.CreateSendSmsMenuItem();
            AddressListMenuItemCommon.SetSensSmsEnable(tag, miSendSms);
            _myContextMenu.MenuItems.Add(miSendSms);

            MenuItem miCall = ccm.CreateCallMenuItem();
            // The call item copies the SMS item's state, so both are enabled or disabled together.
            miCall.Enabled = miSendSms.Enabled;
            _myContextMenu.MenuItems.Add(miCall);


            MenuItem miModify = ccm.CreateModifyContactMenuItem();
            AddressListMenuItemCommon.SetModifyContactInfoEnable(tag, miModify);
            _myContextMenu.MenuItems.Add(miModify);


            MenuItem miAdd = ccm.CreateAddToFetionBuddyMenuItem();
            AddressListMenuItemCommon.SetAddToFetionBuddyEnabled(tag, miAdd);
            _myContextMenu.MenuItems.Add(miAdd);

        }

        static void InitGroupNodeContextMenu(ContactContextMenu ccm,Contact tag)
        {
            miGroupManageAddGroup = ccm.CreateAddGroup();
            // The location-search flag is passed as false, so only connection, grouping mode and
            // the group count rule apply.
            ContactsMenuLeftMenuItemOperator.SetAddGroupEnable(miGroupManageAddGroup, false);            
            _myContextMenu.MenuItems.Add(miGroupManageAddGroup);
          
                
            miGroupManageRenameGroup = ccm.CreateRenameGroup();
            ContactsMenuLeftMenuItemOperator.SetRenameGroupEnable(tag, miGroupManageRenameGroup);
            _myContextMenu.MenuItems.Add(miGroupManageRenameGroup);
          
            miGroupManageDeleteGroup = ccm.CreateDeleteGroup();
            ContactsMenuLeftMenuItemOperator.SetDeleteGroupEnable(tag, miGroupManageDeleteGroup);
            _myContextMenu.MenuItems.Add(miGroupManageDeleteGroup);
         
            InitAddBuddyContextMenu(ccm);
        }

        static void InitAddBuddyContextMenu(ContactContextMenu ccm)
        {
            miAddBuddy = ccm.CreateAddBuddyContextMenu();
            ContactsMenuLeftMenuItemOperator.SetAddBuddyEnable(miAddBuddy);            
            _myContextMenu.MenuItems.Add(miAddBuddy);
        }
        
        static void InitNoGroupContextMenu()
        { 
            // No enable rule is applied here, so the item keeps whatever default state the factory
            // gives it.
            miGroupManageAddGroup = GetContactContextMenuInstance().CreateAddGroup();           
            _myContextMenu.MenuItems.Add(miGroupManageAddGroup);
        }

        static void InitBuddyNodeContextMenu(ContactContextMenu ccm,Contact tag)
        {
            // Send message, details, modify name and add buddy are added first, making the
            // add-buddy item index 3 for the popup handler's phone-number check.
            miSendMsg = ccm.CreateSendMsg();
            ContactsMenuLeftMenuItemOperator.SetMiSendMsgEnable(tag, miSendMsg);
            _myContextMenu.MenuItems.Add(miSendMsg);

            miBuddyInfo = ccm.CreateBuddyInfo();
            ContactsMenuLeftMenuItemOperator.SetBuddyInfoEnable(tag, miBuddyInfo);
            _myContextMenu.MenuItems.Add(miBuddyInfo);

            miBuddyModifyLocationName = ccm.CreateModifyLocationName();
            ContactsMenuLeftMenuItemOperator.SetLocationNameEnable(tag, miBuddyModifyLocationName, false);
            _myContextMenu.MenuItems.Add(miBuddyModifyLocationName);

            InitAddBuddyContextMenu(ccm);

            miBuddyManageAddBlackList = ccm.CreateAddBlackList();
            ContactsMenuLeftMenuItemOperator.SetAddBlackListEnable(tag, miBuddyManageAddBlackList);          
            _myContextMenu.MenuItems.Add(miBuddyManageAddBlackList);

            miBuddyManageDelete = ccm.CreateDeleteContact();
           
            _myContextMenu.MenuItems.Add(miBuddyManageDelete);
            // Delete is gated only on the connection state, not through SetDeleteBuddyEnable's
            // group-node rule.
            miBuddyManageDelete.Enabled = ! MainFormControlManager.IsConnecting;
        }

        #region other function        

        static void CheckUpContextMenu()
        {
            // The Popup handler is attached only when the menu is first created, so it is never
            // subscribed twice.
            if (_myContextMenu == null)
            {
                _myContextMenu = new ContextMenu();
                _myContextMenu.Popup += new EventHandler(myContextMenu_Popup);
            }
            else if(_myContextMenu.MenuItems.Count!=0)
                _myContextMenu.MenuItems.Clear();
        }

        static void myContextMenu_Popup(object sender, EventArgs e)
        {
            // Every popup starts from an empty menu, so while logging in the menu shows no items.
            CheckUpContextMenu();

            if (Common._loginStatu == LoginModel.Logging)// logining
                return;

            if (ContactsManager.CheckNoGroup())
            {
                InitNoGroupContextMenu();    
            }             
            else
            {
                // With no selected node, or no Contact on it, the menu is left empty.
                if (MainFormControlManager.GetContactsTreeView.SelectedNode == null)
                    return;
                if (MainFormControlManager.GetContactsTreeView.SelectedNode.Contact == null)
                    return;

                GetContextMenuByNode(MainFormControlManager.GetContactsTreeView.SelectedNode.Contact);               
                // Index 3 is the fourth item added: add buddy for group and buddy nodes,
                // add-to-buddies for address-list nodes. Each of those branches adds at least four
                // items, so the index exists.
                CheckEnableMenu(_myContextMenu.MenuItems[3], MainFormControlManager.SelectedTreeNode.Contact._Uri);
            }
        }


        public static void CheckEnableMenu(MenuItem item, string uri)
        {
            // Only a dictionary with exactly one number changes the item: a valid mobile number
            // enables it and anything else disables it. Zero or several numbers, or a null
            // dictionary, leave the earlier state untouched.
            System.Collections.Specialized.HybridDictionary phoneNumberDict = Poom.PoomLogic.GetPoomLogicInstance().GetContactAllPhoneNumberById(uri);
            if (phoneNumberDict != null && item != null)
            {
                if (phoneNumberDict.Count == 1)
                {
                    foreach (System.Collections.DictionaryEntry phoneNumber in phoneNumberDict)
                    {
                        if (!ToolsUtility.IsValidMobileNumber((string)phoneNumber.Value))
                            item.Enabled = false;
                        else
                            item.Enabled = true;
                        
                        // Breaks after the single entry, since the count check guarantees there is
                        // only one to read.
                        break;
                    }
                }
            }

        }

        #endregion
    }
}
