/*
 * Builds the call-history menu items (call, SMS, delete log, save number to the phone address
 * list) and runs their actions against the call-log entry the history manager reports as current.
 * Each Create method builds a new MenuItem, stores it in a protected field and returns it. Callers
 * can therefore place the returned item themselves, or read the field afterwards as
 * PhoneHistoryMenu does. Handlers look up the current entry at click time rather than capturing
 * it, so they act on whatever is selected when the item is chosen. Saving, calling and deleting
 * each need OK in a confirmation box first.
 */
using System;

using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;
using System.Windows.Forms;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Api.PhoneLog;
using Imps.Client.Mobile.Sp.History;
using Imps.Client.Mobile.Api.Call;
using Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor;
using Imps.Client.Mobile.Sp.AddressList;
using Imps.Client.Mobile.Poom;
using StringTable = Imps.Client.Mobile.Utility.StringTable;



namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    public class PhoneHistoryContextMenu:MenuBase
    {
        /// <summary>
        /// These fields are set by the Create methods. Each call replaces the field with a new
        /// item, and an earlier item keeps its Click handler but is no longer referenced here.
        /// </summary>
        protected MenuItem miMakeCall;
        protected MenuItem miSendSms;
        protected MenuItem miDeleteLog;
        protected MenuItem miSaveAsToAddressList;


        public PhoneHistoryContextMenu()
        { 
        }

        public override void CreateMainMenu(Util.TabPageTag tag)
        { 
        }

        /// <summary>
        /// The tag argument is not used. This only fills the four item fields through
        /// CreateContextMenuItems; it does not attach the items to any menu.
        /// </summary>
        public override void CreateContextMenu(Contact tag)
        {
            CreateContextMenuItems();
        }

        public override ContextMenu GetContextMenu()
        {
            return base.GetContextMenu();
        }

        private void CreateContextMenuItems()
        {
            CreateMIMakeCall();
            CreateMISendSms();
            CreateMIDeleteLog();
            CreateSaveAsToAddressMenuItem();
        }

        public MenuItem CreateSaveAsToAddressMenuItem()
        {
            miSaveAsToAddressList = new MenuItem();
            miSaveAsToAddressList.Text = StringTable.HistoryText.MI_SaveAs_To_AddressList;
            miSaveAsToAddressList.Click += new EventHandler(miSaveAsToAddressList_Click);
            return miSaveAsToAddressList;
        }

        public MenuItem CreateMISendSms()
        {
            miSendSms = new MenuItem();
            miSendSms.Text = StringTable.StringTable.MainForm.miOfflineSendSms;
            miSendSms.Click += new EventHandler(miSendSms_Click);
            return miSendSms;
        }

        public MenuItem CreateMIMakeCall()
        {
            miMakeCall = new MenuItem();
            miMakeCall.Text = StringTable.MobileContactMenuText.MakeCallText;
            miMakeCall.Click += new EventHandler(miMakeCall_Click);
            return miMakeCall;
        }        

        public MenuItem CreateMIDeleteLog()
        {
            miDeleteLog = new MenuItem();
            miDeleteLog.Text = StringTable.HistoryText.MI_Delete_The_Log;
            miDeleteLog.Click += new EventHandler(miDeleteLog_Click);
            return miDeleteLog;
        }


        /// <summary>
        /// After the user confirms with OK, this adds the current entry's number as a new
        /// address-list contact, passing the number for both arguments. On success the contact gets
        /// a tree node, and the log entry takes the contact's full name before its list node is
        /// refreshed. Once the entry has a name, the popup handlers disable this item. A null
        /// result from the add shows a failure message.
        /// </summary>
        private void miSaveAsToAddressList_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show("该联系人将添加到您的手机通讯录中",
                StringTable.StringTable.MessageBox.InfoCaption, MessageBoxButtons.OKCancel,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (result != DialogResult.OK)
                return;

            CallLogEntry entry = GetCallLogEntry();


            if (entry != null)
            {
                CFetionContact sfc = PoomLogic.GetPoomLogicInstance().AddContactToAddressList(entry.Number, entry.Number);
                if (sfc != null)
                {
                    TreeNodesManager.AddNewContactNode(sfc);
                    entry.Name = sfc.FullName;
                    PhoneHistoryControlManager.GetPhoneHistoryControlManagerInstance().UpdateNodeInfo(entry);
                }
                else
                    MessageBox.Show("添加失败！");


            }
        }

        /// <summary>
        /// The fee prompt appears even when there is no current entry. The call is placed only
        /// after OK and only when the entry has a non-empty number.
        /// </summary>
        private void miMakeCall_Click(object sender, EventArgs e)
        {
            CallLogEntry entry = GetCallLogEntry();
            DialogResult result = MessageBox.Show(StringTable.HistoryText.Call_Phone_Fee_Tip,
                StringTable.StringTable.MessageBox.InfoCaption, MessageBoxButtons.OKCancel,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            if (result == DialogResult.OK)
            {
                if(entry != null && entry.Number != null && entry.Number.Length!= 0)
                CallManager.MakeCall(entry.Number);
            }
        }

        /// <summary>
        /// No confirmation is asked here. With a non-empty number, it opens an SMS to that number,
        /// passing the display name parsed from the entry and the offline-contact type, and then
        /// closes the history form.
        /// </summary>
        private void miSendSms_Click(object sender, EventArgs e)
        {
            CallLogEntry entry = GetCallLogEntry();

            if (entry != null && entry.Number != null && entry.Number.Length != 0)
            {
                UIHistoryManager.GetHistoryManagerInstance().SendMessageBySms(entry.Number
                    , PhoneHistoryControlManager.GetPhoneHistoryControlManagerInstance().ParseName(entry)
                    , FriendsType.OfflineContact);


                UIHistoryManager.GetHistoryManagerInstance().CloseFrmHistory();
            }
        }


        /// <summary>
        /// The default button is Button2 (Cancel), so deleting needs an explicit OK.
        /// </summary>
        private void miDeleteLog_Click(object sender, EventArgs e)
        {
            DialogResult dr = MessageBox.Show(StringTable.HistoryText.Delete_Called_History,
                StringTable.StringTable.CommonClass.Warn_Caption, MessageBoxButtons.OKCancel,
                MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (dr == DialogResult.OK)
            {                
                    CallLogEntry entity = this.GetCallLogEntry();
                    if (entity != null)
                    {
                        // The selection is captured before deleting. It stays 0 when the list is
                        // empty, so SelectedIndex is never read from an empty list.
                        int selectedIndex = 0;
                        if (PhoneHistoryControlManager.GetPhoneHistoryControlManagerInstance()._callHistory.ListControlItems.Count != 0)
                            selectedIndex = PhoneHistoryControlManager.GetPhoneHistoryControlManagerInstance()._callHistory.SelectedIndex;
                        // The list changes only if the log store reports that the delete
                        // succeeded.
                        if (PhoneManager.GetPhoneManagerInstance().DeletePhoneLogById(entity.ID))
                        {
                            // The selection moves to the previous row before the node is removed;
                            // for example, deleting row 3 selects row 2. When the selected row is
                            // row 0, the index is left as it is.
                            if (selectedIndex >= 1)
                                PhoneHistoryControlManager.GetPhoneHistoryControlManagerInstance()._callHistory.SelectedIndex = --selectedIndex;
                            PhoneHistoryControlManager.GetPhoneHistoryControlManagerInstance().DeleteNodeByEntry(entity);
                        }
                    }                
            }
        }

        /// <summary>
        /// Every handler fetches the selection through this at the moment of the click. It can
        /// return null, and each caller checks for that.
        /// </summary>
        protected CallLogEntry GetCallLogEntry()
        {
            return UIHistoryManager.GetHistoryManagerInstance().
                                GetCurrentCallLogEntry();
        }

    }
}
