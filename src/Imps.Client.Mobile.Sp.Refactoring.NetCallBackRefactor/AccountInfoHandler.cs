/*
 * Reacts to account-level server replies by reading the status code and an operator flag derived
 * from the reply's call id. Depending on these, it refreshes the owner's nickname and contact on
 * the main tab pages, or shows a success or error message for opening or closing services and
 * changing settings. UpdateMyOwnerInfoUI is the entry point and passes work to the private
 * helpers; event args of any other type are ignored. The static tab-tip helpers write straight to
 * the shared tab pages and can also be called on their own.
 */
using System;
using Imps.Client.IMCore;

using System.Windows.Forms;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Sp.Refactoring.ControlRefactor.SipcControlRefactor;
using Net.Sipc;
using Imps.Client.Net.Mcp;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp.Refactoring.NetCallBackRefactor
{
    public class AccountInfoHandler
    {
        public AccountInfoHandler()
        {
        }

        /// <summary>
        /// The event type is checked before the flag. A 2xx reply for own info, a personal-info
        /// change or online status refreshes the tabs and returns. Other 2xx replies go on to the
        /// flag switch. A 409 on an open request counts as success, a 504 shows the reply's tag, a
        /// 404 is silent, and any other status maps the flag to an error message.
        /// </summary>
        public void UpdateMyOwnerInfoUI(object sender, System.EventArgs e)
        {
            AccountChangeEventArgsEx ex = e as AccountChangeEventArgsEx;
            if (ex == null)
                return;

            // The result is compared below with fixed flag names. A flag that matches none of them
            // causes no action for a 2xx reply.
            string sessionId = NetCallBackCommon.GetOperatorFlagBySessionId(ex.MyIMAccountEventArgs.CallID.ToString());            
            if (ex.MyIMAccountEventArgs.status >= 200 && ex.MyIMAccountEventArgs.status < 300)
            {
                switch (ex.MyIMAccountEventArgs.eventType)
                {
                    case Event.myinfo:
                    case Event.modifypersonalinfo:
                        ShowMyOwnerInfo(ex.MyIMAccountEventArgs);
                        return;
                    case Event.myonlinestatus:
                        SetPresenceInfo(ex.MyIMAccountEventArgs);
                        return;
                }
            }
            // A 2xx reply reaches this point only when its event type matched none of the cases
            // above.
            if (ex.MyIMAccountEventArgs.status >= 200 && ex.MyIMAccountEventArgs.status < 300)
            {
                if (sessionId != "")
                {
                    #region 请求成功
                    switch (sessionId)
                    {
                        case "CloseSearchService":
                            CloseSearchService();
                            break;
                        case "OpenSearchService":
                            OpenSearchServiceSuccess();
                            break;
                        case "CloseAddressBookService":
                            CloseAddressBookServiceSuccess();
                            break;
                        case "OpenAddressBookService":
                            OpenAddressBookServiceSuccess();
                            break;
                        case "SetPresence":
                            SetPresenceInfo(ex.MyIMAccountEventArgs);
                            break;
                        case "ChangeBaseInfo":
                            SetPersionalInfo(ex.MyIMAccountEventArgs);
                            break;
                        default:
                            break;
                    }
                    #endregion
                }
            }
            else if (ex.MyIMAccountEventArgs.status == 409)
            {    
                if ("OpenSearchService" == sessionId)
                    OpenSearchServiceSuccess();
                else if ("OpenAddressBookService" == sessionId)
                    OpenAddressBookServiceSuccess();
            }
            else if (ex.MyIMAccountEventArgs.status == 504)
            {
                NetCallBackCommon.ShowErrorMessage(ex.MyIMAccountEventArgs.tag);
            }
            else if (ex.MyIMAccountEventArgs.status == 404)
            {   
            }
            else
            {
                // For example, status 500 with the flag SetPhrase selects the set-phrase failure
                // text. A flag not listed here returns without showing anything.
                string errorMsg = "";
                switch (sessionId)
                {
                    case "ChangePassword":
                        errorMsg = StringTable.StringTable.CommonClass.Set_Password_Server_Error_String;
                        break;
                    case "CloseFemooService":
                        errorMsg = StringTable.StringTable.CommonClass.Close_Imps_Service_Failed;
                        break;
                    case "CloseSearchService":
                        errorMsg = StringTable.StringTable.CommonClass.Close_Search_Service_Failed;
                        break;
                    case "ChangeBaseInfo":
                        errorMsg = StringTable.StringTable.CommonClass.Set_Base_Info_Failed_String;
                        break;
                    case "OpenSearchService":
                        errorMsg = StringTable.StringTable.CommonClass.System_Open_Search_Service_Failed_Msg;
                        break;
                    case "OpenAddressBookService":
                        errorMsg = StringTable.StringTable.System_Open_AddressBook_Service_Fail_Msg;
                        break;
                    case "CloseAddressBookService":
                        errorMsg = StringTable.StringTable.System_Close_AddressBook_Service_Fail_Msg;
                        break;
                    case "GetUserConfig":
                        errorMsg = StringTable.StringTable.CommonClass.Get_User_Config_Failed_String;
                        break;
                    case "ChangeExtendInfo":
                        errorMsg = StringTable.StringTable.CommonClass.Set_Extend_Info_Failed_String;
                        break;
                    case "ChangeRealityInfo":
                        errorMsg = StringTable.StringTable.CommonClass.Set_Reality_Info_Failed_String;
                        break;
                    case "SetPhrase":
                        errorMsg = StringTable.StringTable.CommonClass.Set_Phrase_Failed_String;
                        break;
                    case "SetPresence":
                        errorMsg = StringTable.StringTable.CommonClass.Set_Presence_Failed_String;
                        break;
                    default:
                        return;
                }
                
                NetCallBackCommon.ShowErrorMessage(errorMsg);
            }
        }

        #region
        /// <summary>
        /// When CommonManager asks for the conditional search form, that form is opened and nothing
        /// else changes. Otherwise a success message is shown and the friend-matching menu flag is
        /// cleared.
        /// </summary>
        private static void OpenSearchServiceSuccess()
        {
            if (CommonManager.IsToShowConditionalSearchFrm)
                CommonLogicLayerMethod.ConditionalSearch(null, null);
            else
            {
                MessageBox.Show(StringTable.StringTable.System_Send_Service_Success_Msg,
                    StringTable.StringTable.CommonClass.Warn_Caption);
                
                AccountsManager.FriendMatchingMenuShow = false;
            }
        }

        /// <summary>
        /// This shows the same success text as opening search and clears the same menu flag.
        /// </summary>
        private static void CloseSearchService()
        {
            MessageBox.Show(StringTable.StringTable.System_Send_Service_Success_Msg,
                StringTable.StringTable.CommonClass.Warn_Caption);
            AccountsManager.FriendMatchingMenuShow = false;
        }

        private static void OpenAddressBookServiceSuccess()
        {
            MessageBox.Show(StringTable.StringTable.System_Send_Service_Success_Msg,
                StringTable.StringTable.CommonClass.Warn_Caption);
            
            AccountsManager.AddressBookMenuShow = false;
        }

        private static void CloseAddressBookServiceSuccess()
        {
            MessageBox.Show(StringTable.StringTable.System_Send_Service_Success_Msg,
                StringTable.StringTable.CommonClass.Warn_Caption);

            AccountsManager.AddressBookMenuShow = false;
        }

        /// <summary>
        /// The event args are not read. Personal-info and presence replies both refresh the tabs
        /// from the stored owner config, so the tabs show whatever that config holds at this
        /// moment.
        /// </summary>
        private static void SetPersionalInfo(IMAccountsEventArgs p_accoutnsEventArgs)
        {
            SetNickNameAndStatus(MainFormControlManager.GetContactPage,
                    MainFormControlManager.GetGroupTabPage);
        }

        private static void SetPresenceInfo(IMAccountsEventArgs p_accoutnsEventArgs)
        {
            SetNickNameAndStatus(MainFormControlManager.GetContactPage,
                MainFormControlManager.GetGroupTabPage);
        }

        /// <summary>
        /// The configuration is checked first, and the stored owner contact is then marked as Self
        /// before the tabs copy it.
        /// </summary>
        private static void ShowMyOwnerInfo(IMAccountsEventArgs p_accoutnsEventArgs)
        {            
            CommonManager.CheckUpConfigure();

            AccountsManager._MyUserInfoConfig.userInfo.contact._friendsType = FriendsType.Self;

            SetNickNameAndStatus(MainFormControlManager.GetContactPage,
                MainFormControlManager.GetGroupTabPage);
        }

        /// <summary>
        /// Each page gets the owner's nickname as its tip and the owner contact object. The
        /// chatting page is updated only when one exists, and it takes GetNickName instead of the
        /// _nickName field.
        /// </summary>
        public static void SetNickNameAndStatus(params TabControlEx.TabPage[] tps)
        {
            if (tps != null && tps.Length > 0)
            {
                foreach (TabControlEx.TabPage tp in tps)
                {
                    tp.TipText = AccountsManager._MyUserInfoConfig.userInfo.contact._nickName;
                    tp.contact = AccountsManager._MyUserInfoConfig.userInfo.contact;
                }
            }

            if (Chatting.ChattingManager.IsExistChattingTabPage())
            {
                MainFormControlManager.GetChattingTabPage.TipText = AccountsManager._MyUserInfoConfig.userInfo.contact.GetNickName;
                MainFormControlManager.GetChattingTabPage.contact = AccountsManager._MyUserInfoConfig.userInfo.contact;
            }
        }
        #endregion
        

        /// <summary>
        /// This sets every tab in the container to the reconnecting text.
        /// </summary>
        public static void MainFormTipByReconnecting()
        {
            foreach (TabControlEx.TabPage page in MainFormControlManager.TabPageContainer.TabPages)
                page.TipText = StringTable.StringTable.MainForm.Reconnecting;
        }

        /// <summary>
        /// A null tab control is ignored; otherwise every page in it gets the same tip.
        /// </summary>
        public static void SetPagesTip(TabControlEx.TabControl tc, string strTip)
        {
            if (tc != null)
            {
                foreach (TabControlEx.TabPage page in tc.TabPages)
                    page.TipText = strTip;
            }
        }
    }
}
