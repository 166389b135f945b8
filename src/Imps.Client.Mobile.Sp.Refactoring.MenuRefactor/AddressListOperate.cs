/*
 * Static actions for the phone address-book contacts shown in the main tree. Edit, add, delete and
 * refresh operations go through PoomLogic, and each change is mirrored into the tree with
 * TreeNodesManager. The class also opens the history form and provides the SMS and call commands.
 * SendSms and DoCall route by the selected node's friend type: Fetion friends and buddies go
 * straight to ChatManager or CallManager, while address-list contacts go through MakeCallOrSendSms
 * and its phone picker. Most actions finish by focusing tbKeyDeal so the key-handling box takes
 * input again after dialogs close.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Api.Call;
using Imps.Client.Mobile.Controls.MyControl;
using Imps.Client.Mobile.Poom;
using Imps.Client.Mobile.Sp.AddressList;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.History;
using Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.CommonFormControl;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;


namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    public class AddressListOperate
    {
        public AddressListOperate()
        {}

        /// <summary>
        /// 编辑联系人信息
        /// </summary>
        public static void EditAddressListUser()
        {
            // oldPhones starts empty. It is passed to DisplayAddressListEdit and then to
            // UpdateAddressListContactNode, so whatever the edit dialog puts into it reaches the
            // tree update.
            System.Collections.Specialized.HybridDictionary oldPhones = new System.Collections.Specialized.HybridDictionary();
            string namePinYin = PoomLogic.GetPoomLogicInstance().DisplayAddressListEdit(MainFormControlManager.SelectedTreeNode.Contact._Uri, oldPhones);
            // A null result skips the tree update. Otherwise the returned string goes to
            // UpdateAddressListContactNode together with the node's _Uri.
            if (namePinYin != null)
            {
                TreeNodesManager.UpdateAddressListContactNode(MainFormControlManager.SelectedTreeNode.Contact._Uri, namePinYin, oldPhones);
            }
            MainFormControlManager.TabPageContainer.tbKeyDeal.Focus();
        }

        public static void AddAddressListUser()
        {
            PoomLogic poomLogic = PoomLogic.GetPoomLogicInstance();
            // A null contact from AddContactAddressList leaves the tree untouched; a non-null
            // contact gets a new node of its own.
            CFetionContact newContact = poomLogic.AddContactAddressList(false);
            if (newContact != null)
            {
                TreeNodesManager.AddNewContactNode(newContact);
            }
            MainFormControlManager.TabPageContainer.tbKeyDeal.Focus();
        }

        public static void DeleteAddressListUser()
        {
            // Both the selected node and its Contact must exist. Otherwise nothing is deleted and
            // only focus is restored.
            if (MainFormControlManager.SelectedTreeNode != null && MainFormControlManager.SelectedTreeNode.Contact != null)
            {
                string delName = MainFormControlManager.SelectedTreeNode.Contact.GetNickName;
                // Names longer than 9 characters are shortened for the prompt. For example, a
                // 12-character name shows its first 9 characters followed by an ellipsis.
                if (delName.Length > 9)
                    delName = delName.Substring(0, 9) + "...";
                // Cancel is the default button, so only an explicit OK continues to the deletion
                // from the phone's address book.
                if (System.Windows.Forms.MessageBox.Show("您确认删除" + delName + "吗? \r\n该联系人的信息将从手机中彻底删除。", "确认", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button2) != System.Windows.Forms.DialogResult.OK)
                {
                    MainFormControlManager.TabPageContainer.tbKeyDeal.Focus();
                    return;
                }
               
                AddressListContactBase delUser = new AddressListContactBase();
                // _Uri is parsed as the numeric address-book id; a non-numeric value makes
                // int.Parse throw a FormatException.
                delUser._id = int.Parse(MainFormControlManager.SelectedTreeNode.Contact._Uri);
                delUser._type = MainFormControlManager.SelectedTreeNode.Contact._addressListType;
                if (PoomLogic.GetPoomLogicInstance().DeleteContactFromAddressList(delUser))
                {
                    // The _Uri is captured before the node is removed. It is then used to find and
                    // close any open chat session with the same contact.
                    string delUri = MainFormControlManager.SelectedTreeNode.Contact._Uri;
                    TreeNodesManager.DeleteAddressListContactNode(MainFormControlManager.SelectedTreeNode.Contact._Uri);
                    Utility.ChattingSession tempSession = ChattingListControlItems.CheckupExistChattingItemByUri(delUri);
                    if (tempSession != null)
                    {
                        ChattingManager.CloseChattingSession(tempSession);
                    }
                }
                else
                {
                    // A false result leaves the tree node in place and shows a failure message.
                    System.Windows.Forms.MessageBox.Show("删除联系人失败，请确认手机地址簿中此好友是否存在？");
                }
            }
            MainFormControlManager.TabPageContainer.tbKeyDeal.Focus();
        }

        /// <summary>
        /// 更新通讯录中的联系人信息
        /// </summary>
        public static void UpdateAddressListUser()
        {
            // Cancel is the default, so only OK triggers a refresh. If no address-list group node
            // exists, nothing changes.
            if (System.Windows.Forms.MessageBox.Show("您是否刷新手机通讯录？\r\n手机通讯录将刷新为最近修改的联系人信息。", "确认", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.OK)
            {
                TreeNodeEx addressListNode = TreeNodesManager.GetAddressListGroupNode();
                if (addressListNode != null)
                {
                    AddressListGroupContact contact = (AddressListGroupContact)addressListNode.Contact;
                    TreeNodesManager.UpdateAddressListGroupNodeName(addressListNode);
                    // The group contact's Count is copied after InitAddressListUserNode has
                    // rebuilt the children. That way it matches the rebuilt node rather than the
                    // old one.
                    TreeNodesManager.InitAddressListUserNode(addressListNode, true);
                    contact.Count = addressListNode.Count;
                    System.Windows.Forms.MessageBox.Show("手机通讯录刷新成功。");
                    // Both the tab container and the tree view are repainted so the new group name
                    // and count are displayed.
                    MainFormControlManager.TabPageContainer.Invalidate();
                    MainFormControlManager.GetContactsTreeView.Invalidate();
                }
            }
            MainFormControlManager.TabPageContainer.tbKeyDeal.Focus();
        }

        public static void DoInfoManager()
        {
            // The history form is shown modally and is registered with ShowFormManager only while
            // it is open. It is disposed right after it closes.
            frmHistory managerForm = new frmHistory();
            ShowFormManager.AddShowedForm(managerForm);
            managerForm.ShowDialog();
            ShowFormManager.CloseShowedForm(managerForm);
            managerForm.Dispose();   
        }

        public static void SendSms()
        {
            if (MainFormControlManager.GetContactsTreeView.SelectedNode != null)
            {
                FriendsType friendsType = MainFormControlManager.GetContactsTreeView.SelectedNode.Contact._friendsType;
                // Friend and Buddy contacts can be messaged only when _relation_status is
                // NormalStatus. Any other status falls through to the failure message, as do a
                // null selection and any other friend type.
                if (friendsType == FriendsType.Friend ||
                    friendsType == FriendsType.Buddy)
                {
                    if (MainFormControlManager.GetContactsTreeView.SelectedNode.Contact._relation_status ==
                        RelationStatus.NormalStatus)
                    {
                        // Fetion contacts are messaged through ChatManager using the contact
                        // object itself, and no phone picker is shown.
                        ChatManager.SendMessage2(MainFormControlManager.GetContactsTreeView.SelectedNode.Contact, SendType.CommonSms);
                        return;
                    }
                }
                else if (friendsType == FriendsType.MiscellaneousAddressList)
                {
                    // Address-list contacts choose a number through the picker in
                    // MakeCallOrSendSms.
                    MakeCallOrSendSms(true);
                    MainFormControlManager.TabPageContainer.tbKeyDeal.Focus();
                    return;
                }
            }
            System.Windows.Forms.MessageBox.Show("不能发送短信!");
        }


        /// <summary>
        /// 呼叫
        /// </summary>
        public static void DoCall()
        {
            if (MainFormControlManager.GetContactsTreeView.SelectedNode != null)
            {
                FriendsType friendsType = MainFormControlManager.GetContactsTreeView.SelectedNode.Contact._friendsType;
                if (friendsType == FriendsType.Friend ||
                   friendsType == FriendsType.Buddy)
                {
                    if (MainFormControlManager.GetContactsTreeView.SelectedNode.Contact._relation_status ==
                        RelationStatus.NormalStatus)
                    {
                        // The contact's mobile number is validated first. A valid number is passed
                        // through GetFemooNumber and then dialled; an invalid one shows its own
                        // error and returns before the generic failure message.
                        if (ToolsUtility.IsValidMobileNumber(MainFormControlManager.GetContactsTreeView.SelectedNode.Contact.MobileNo))
                        {
                        CallManager.MakeCall(ContactsManager.GetFemooNumber(MainFormControlManager.GetContactsTreeView.SelectedNode.Contact.MobileNo));
                        return;
                    }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show("电话号码无效!");
                        return;
                    }
                }
                }
                else if (friendsType == FriendsType.MiscellaneousAddressList)
                {
                    MakeCallOrSendSms(false);
                    MainFormControlManager.TabPageContainer.tbKeyDeal.Focus();
                    return;
                }
            }
            System.Windows.Forms.MessageBox.Show("不能拨打电话!");
        }


        /// <summary>
        /// 联系人拨打电话或者发送短信的公共方法
        /// </summary>
        /// <param name="isSendSms"></param>
        private static void MakeCallOrSendSms(bool isSendSms)
        {  System.Collections.Specialized.HybridDictionary unCompactDictionary = Poom.PoomLogic.GetPoomLogicInstance().GetContactAllPhoneNumberById(MainFormControlManager.SelectedTreeNode.Contact._Uri);
            // The number lookup uses SelectedTreeNode, while the SMS label below comes from
            // GetContactsTreeView.SelectedNode. A missing or empty number list ends the flow
            // without any message.
            if(unCompactDictionary==null||unCompactDictionary.Count==0)
            {
                return;
            }
            // Unlike the context-menu variant, this flow does not set IsSendSms on the picker.
            Sp.AddressList.frmPhoneSelect pFrm = new Sp.AddressList.frmPhoneSelect(unCompactDictionary);
            ShowFormManager.AddShowedForm(pFrm);
            if (DialogResult.OK == pFrm.ShowDialog())
            {
                String phoneNo = pFrm.SelectedPhone;
                ShowFormManager.CloseShowedForm(pFrm);
                CommonLogicLayerMethod.DisposeForm(pFrm, false);
                if (isSendSms)
                {
                    // The SMS is labelled with the tree node's display Text rather than the
                    // contact's nickname, and keyed by the contact's _Uri.
                    ChatManager.SendMessageWithAddressListUserByPhoneNumber2(phoneNo, MainFormControlManager.GetContactsTreeView.SelectedNode.Text, FriendsType.MiscellaneousAddressList, MainFormControlManager.SelectedTreeNode.Contact._Uri);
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
  

    }
}
