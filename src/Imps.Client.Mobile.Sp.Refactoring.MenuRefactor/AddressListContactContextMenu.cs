/*
 * Builds the context menu for a phone address-book contact. CreateMainMenu creates four menu items
 * (send SMS, call, modify contact, add as Fetion buddy) and wires each Click to a handler in this
 * class. The SMS and call handlers share MakeCallOrSendSms: it looks up the selected contact's
 * phone numbers through PoomLogic, lets the user pick one in frmPhoneSelect, and passes the choice
 * to ChatManager or CallManager. The add-buddy handler decides between the picker and a direct add
 * by counting the contact's cached numbers. Every handler reads the contact from
 * MainFormControlManager.SelectedTreeNode, so a node with a Contact must be selected before any
 * item is clicked.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Api.Call;
using Imps.Client.Mobile.CommonFormControl;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;

using Imps.Client.Mobile.Controls.TreeViewEx;
    
namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    public class AddressListContactContextMenu:ContactMenuBase
    {
        #region 控件
        /// <summary>
        /// Each field is reassigned by its Create method, so running CreateMainMenu again replaces
        /// the stored items. The earlier items keep their handlers attached.
        /// </summary>
        protected MenuItem miSendSms;
        protected MenuItem miCall;
        protected MenuItem miModifyContact;
        protected MenuItem miAddToFetionBuddy;
        #endregion

        #region 构造方法
        /// <summary>
        /// Returns a new instance on every call; nothing is cached. The menu items exist only after
        /// CreateMainMenu has run on that instance.
        /// </summary>
        public static AddressListContactContextMenu GetAddressListContactContextMenuInstance()
        {
            return new AddressListContactContextMenu();
        }


        public AddressListContactContextMenu()
        {
           
        }

        #endregion

        /// <summary>
        /// The tag argument is ignored, so the items are built the same way for any tab. Nothing
        /// here adds them to a menu; they are reached through the protected fields or the return
        /// values of the Create methods.
        /// </summary>
        public override void CreateMainMenu(TabPageTag tag)
        {
            InitContextMenu();
        }
        

        private void InitContextMenu()
        {
            CreateSendSmsMenuItem();
            CreateCallMenuItem();
            CreateModifyContactMenuItem();
            CreateAddToFetionBuddyMenuItem();
        }

        #region 创建菜单

        /// <summary>
        /// Each Create method stores the new item in its field and also returns it, so a caller can
        /// add it to a menu directly.
        /// </summary>
        public MenuItem CreateSendSmsMenuItem()
        {
            miSendSms = new MenuItem();
            miSendSms.Text = StringTable.DialogButton.SendSMS;
            miSendSms.Click += new EventHandler(miSendSms_Click);
            return (miSendSms);
        }

        public MenuItem CreateCallMenuItem()
        {
            miCall = new MenuItem();
            miCall.Text = MobileContactMenuText.MakeCallText;
            miCall.Click += new EventHandler(miCall_Click);
            return (miCall);
        }

        public MenuItem CreateModifyContactMenuItem()
        {
            miModifyContact = new MenuItem();
            miModifyContact.Text = MobileContactMenuText.ModifyContactText;
            miModifyContact.Click += new EventHandler(miModifyContact_Click);
            return (miModifyContact);
        }

        public MenuItem CreateAddToFetionBuddyMenuItem()
        {
            miAddToFetionBuddy = new MenuItem();
            miAddToFetionBuddy.Text = StringTable.MainForm.miChatAddBuddy;
            miAddToFetionBuddy.Click += new EventHandler(miAddToFetionBuddy_Click);
            return miAddToFetionBuddy;
        }

        #endregion

        #region 添加为飞信联系人

        /// <summary>
        /// The branch is chosen from the count of the cached _AddressListPhoneColl. The
        /// single-number branch refreshes that cache from PoomLogic before reading it, while the
        /// multi-number picker is filled from a fresh lookup. With a count of 0, or a null
        /// collection, the click does nothing.
        /// </summary>
        private void miAddToFetionBuddy_Click(object sender, EventArgs e)
        {
            if (AddressListMenuItemCommon.GetMobileNumberCount() > 1)
            {
                // With more than one number the user must pick one. For example, a contact with
                // both a mobile and an office number shows both, and only OK leads on to the
                // add-buddy dialog.
                Sp.AddressList.frmPhoneSelect pFrm =
                    new Sp.AddressList.frmPhoneSelect(
                        Poom.PoomLogic.GetPoomLogicInstance().GetContactAllPhoneNumberById(
                            MainFormControlManager.SelectedTreeNode.Contact._Uri));
                ShowFormManager.AddShowedForm(pFrm);
                if (DialogResult.OK == pFrm.ShowDialog())
                {
                    String friendMobileNo = pFrm.SelectedPhone;
                    // The picker is unregistered and disposed before the add-buddy dialog opens,
                    // so ShowFormManager tracks only one of the two forms at a time.
                    ShowFormManager.CloseShowedForm(pFrm);
                    CommonLogicLayerMethod.DisposeForm(pFrm, true);
                    //添加为飞信好友
                    AddContactBuddyFrm frmAddBuddy = new AddContactBuddyFrm(AddBuddyType.MobileNo, friendMobileNo);
                    // The request is flagged as coming from the address list before the dialog is
                    // shown.
                    frmAddBuddy.AddFetionBuddyFromAddresslist = true;
                    ShowFormManager.AddShowedForm(frmAddBuddy);
                    frmAddBuddy.ShowDialog();
                    ShowFormManager.CloseShowedForm(frmAddBuddy);
                    CommonLogicLayerMethod.DisposeForm(frmAddBuddy, true);
                }
                else
                {
                    ShowFormManager.CloseShowedForm(pFrm);
                    // The cancel path also unregisters and disposes the picker, so the form is
                    // released whichever button closes it.
                    CommonLogicLayerMethod.DisposeForm(pFrm, true);        
                }
               
            }
            else if (AddressListMenuItemCommon.GetMobileNumberCount() == 1)
            {
                // With exactly one cached number, GetMobileNoFromAddressListColl chooses the
                // number and no picker is shown.
                AddContactBuddyFrm frmAddBuddy = new AddContactBuddyFrm(AddBuddyType.MobileNo, AddressListMenuItemCommon.GetMobileNoFromAddressListColl());
                frmAddBuddy.AddFetionBuddyFromAddresslist = true;
                ShowFormManager.AddShowedForm(frmAddBuddy);
                frmAddBuddy.ShowDialog();
                ShowFormManager.CloseShowedForm(frmAddBuddy);
                CommonLogicLayerMethod.DisposeForm(frmAddBuddy, true);
            }
        }
        #endregion

        #region 编辑联系人信息

        private void miModifyContact_Click(object sender, EventArgs e)
        {
            AddressListOperate.EditAddressListUser();
        }

        #endregion

        #region 呼叫

        private void miCall_Click(object sender, EventArgs e)
        {
            // Focus returns to the key-handling box after the call flow, whether or not a number
            // was chosen.
            MakeCallOrSendSms(false);
            MainFormControlManager.TabPageContainer.tbKeyDeal.Focus();
        }

        #endregion

        #region 发送短信

        private void miSendSms_Click(object sender, EventArgs e)
        {
            // As with the call item, focus goes back to tbKeyDeal after the SMS flow, including
            // when the flow returned early.
            MakeCallOrSendSms(true);
            MainFormControlManager.TabPageContainer.tbKeyDeal.Focus();
        }

        /// <summary>
        /// 联系人拨打电话或者发送短信的公共方法
        /// </summary>
        /// <param name="isSendSms"></param>
        private void MakeCallOrSendSms(bool isSendSms)
        {
            // If the contact has no numbers, this returns without showing any UI, so the menu
            // click is silently ignored.
            System.Collections.Specialized.HybridDictionary unCompactDictionary = Poom.PoomLogic.GetPoomLogicInstance().GetContactAllPhoneNumberById(MainFormControlManager.SelectedTreeNode.Contact._Uri);
            if (unCompactDictionary == null || unCompactDictionary.Count == 0)
            {
                return;
            }
            Sp.AddressList.frmPhoneSelect pFrm = new Sp.AddressList.frmPhoneSelect(unCompactDictionary);
            // Tells the picker which action it is serving. The AddressListOperate version of this
            // flow does not set this flag.
            pFrm.IsSendSms = isSendSms;
            ShowFormManager.AddShowedForm(pFrm);
            if (DialogResult.OK == pFrm.ShowDialog())
            {
                // SelectedPhone is read before the form is disposed, because the value is still
                // needed after the picker is gone.
                String phoneNo = pFrm.SelectedPhone;
                ShowFormManager.CloseShowedForm(pFrm);
                CommonLogicLayerMethod.DisposeForm(pFrm, false);
                if (isSendSms)
                {
                    // The SMS session is labelled with the contact's nickname and keyed by its
                    // _Uri, under FriendsType.MiscellaneousAddressList.
                    ChatManager.SendMessageWithAddressListUserByPhoneNumber2(phoneNo,
                                                                             MainFormControlManager.GetContactsTreeView
                                                                                 .
                                                                                 SelectedNode.Contact.GetNickName,
                                                                             FriendsType.MiscellaneousAddressList,
                                                                             MainFormControlManager.SelectedTreeNode.
                                                                                 Contact._Uri);
                }
                else
                {
                    CallManager.MakeCall(phoneNo);
                }
            }
            else
            {
                ShowFormManager.CloseShowedForm(pFrm);
                CommonLogicLayerMethod.DisposeForm(pFrm, false);
            }
            

        }
        #endregion

    }
}
