#region

using System;
using System.Windows.Forms;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Api;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;
using Imps.Client.Mobile.Sp.Refactoring.NetCallBackRefactor;
using Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using TabControlEx;
using TabControl = TabControlEx.TabControl;
using TabPage = TabControlEx.TabPage;

#endregion

namespace Imps.Client.Mobile.Sp
{
    public class MainFormManager
    {
        public MainFormManager()
        {
        }

        /// <summary>
        ///     This method simulate the behavior that when use want to change the online modle to 
        ///     the offline model.
        /// </summary>
        public static void GotToSmsModle()
        {
            var tempMyNickName = AccountsManager._MyUserInfoConfig.userInfo.contact.GetNickName;
            //2、remove pagetabs from the tabControl,except those should not removed in offline mode
            ClearAllResource(MainFormControlManager.MyMainForm, MainFormControlManager.TabPageContainer);
            //3、init pages corresponding to the sms modle.
            InitSmsModleControl(MainFormControlManager.MyMainForm, MainFormControlManager.TabPageContainer,
                                MainFormControlManager.GetContactsTreeView);
            //4、set the main form menu
            MainFormControlManager.MyMainForm.Menu = MainFormControlManager.GetOfflineMainMenu;
            //5、initialize net client.In offline modle,it just set the net status to that can not receive msg.
            MainFormControlManager.MyMainForm.NetEventRegisterManager.InitializeNetClient();
            //6.reset the pages' tip message
            AccountInfoHandler.SetPagesTip(MainFormControlManager.TabPageContainer, tempMyNickName);
        }

        /// <summary>
        ///     this method initializes the main window.Because it is strongly related to the main window,
        ///     so it is set in this class.
        /// </summary>
        /// <param name="mainForm"></param>
        /// <param name="tc"></param>
        private static void InitSmsModleControl(MainForm mainForm, TabControl tc, TreeViewEx treeViewEx)
        {
            //1、refresh the login statu info.
            Common._loginStatu = LoginModel.SmsModle;

            //2、find the friend list tab page
            TabPage tabPageOnline = TabPageManager.SearchTabPageByPageType(tc, TabPageType.FriendList);

            //4、Init treeview
            ContactTreeViewManager.InitTreeView(treeViewEx, GroupType.Default);

            //5、remove the news tab page from the tab control
            TabPage tabPage = TabPageManager.SearchTabPageByPageType(tc, TabPageType.News);
            if (tabPage != null)
                MainFormControlManager.TabPageContainer.TabPages.Remove(tabPage);

            //6、refresh and select the friend list tab page
            if (tabPageOnline != null)
            {
                AccountInfoHandler.SetNickNameAndStatus(tabPageOnline);
                tabPageOnline.Invalidate();
                tc.SetSelectTabPage(tabPageOnline);
            }
        }

        #region ClearAllResources & AddToFrmSMsByMainForm

        /// <summary>
        ///     this method clears all the resources,such as send off login message,remove the pages
        ///     from a tabcontrol,make the memory recycle...
        /// </summary>
        /// <param name="mainForm"></param>
        public static void ClearAllResource(MainForm mainForm, TabControl tc)
        {
            //1.logout if the online
            HasNetClientUnConnect();

            //2.remove pageTabs from tabControl
            TabPageManager.RemoveTabPages(tc, mainForm);

            //3.clear cache resource,makes the memory recycle.
            Common.ClearMemoryReosurce();
        }

        /// <summary>
        ///     Logs out when online; returns whether a logout was sent.
        /// </summary>
        public static bool HasNetClientUnConnect()
        {
            if (Common._loginStatu == LoginModel.Online)
            {
                Common.GetRegistrationManagerInstance().Logout();
                return true;
            }
            return false;
        }

        #endregion

        #region BringShowFormFront

        public static void BringShowFormFront(Form myShowForm)
        {
            var hwnd = GetHwnd(myShowForm);

            //激活窗體
            SetFormToFront(hwnd);
        }

        private static void SetFormToFront(IntPtr hwnd)
        {
            Win32Api.SetForegroundWindow(hwnd);
        }

        private static IntPtr GetHwnd(Form myShowForm)
        {
            myShowForm.Capture = true;
            var hwnd = Win32Api.GetCapture();
            myShowForm.Capture = false;

            return hwnd;
        }

        private static IntPtr _MainFormHwnd = IntPtr.Zero;

        #endregion

        #region ModifyMobileToBuddy  &  ModifyBuddyToMobileBuddy

        public static void ModifyMobileToBuddy(string uri, string mobiletel)
        {
            //ValidateInfo
            if (!ValidateInfo(uri, mobiletel))
                return;

            //根據手機號查找到相對的完成信息
            ChatListItem tempChatListControlItem = ChattingListControlItems.CheckupExistChatListControlItemByUri(mobiletel);
            if (tempChatListControlItem != null)
            {
                var tempChatSession = tempChatListControlItem.Contact as ChattingSession;
                if (tempChatSession == null) return;
                UserInfo userInfoTemp = ContactsManager.GetUserDetailsByUri(uri);
                if (userInfoTemp == null) return;
                tempChatSession._NickName = userInfoTemp.contact.GetNickName;
                tempChatSession._FriendType = FriendsType.Buddy;
                if ((ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString()) != null) && ChatFrmManager.GetChatFrmManagerInstance().CheckUpCurrentSessionByUri(mobiletel))
                {
                    tempChatSession._Uri = uri;
                    ChatFrmManager.GetChatFrmManagerInstance().UpdateRelationMobileToBuddy(userInfoTemp.contact._statuType);
                }
                else
                {
                    tempChatSession._Uri = uri;
                }
            }
        }

        public static void UpdateBuddyToMobileBuddy(string buddyUri, string mobileUri)
        {
            //ValidateInfo
            if (!ValidateInfo(buddyUri, mobileUri))
                return;
            //根據飛信號查找到與其相對應的聊天列表項
            ChatListItem tempChatListControlItem = ChattingListControlItems.CheckupExistChatListControlItemByUri(buddyUri);
            if ((tempChatListControlItem != null) && tempChatListControlItem.Contact != null)
            {
                var tempChatSession = tempChatListControlItem.Contact as ChattingSession;
                if (tempChatSession == null) return;
                UserInfo userInfoTemp = ContactsManager.GetUserDetailsByUri(mobileUri);
                if (userInfoTemp == null) return;
                tempChatSession._NickName = userInfoTemp.contact.GetNickName;
                tempChatSession._FriendType = userInfoTemp.contact._friendsType;
                //若為當前潤色 不刷新聊天列表窗口 只刷新ChatFrm窗口 若當前潤色為空 存貯對話列表
                if ((ShowFormManager.CheckUpShowedForm(ChatFrm.GetKeyToString())!=null)&& ChatFrmManager.GetChatFrmManagerInstance().CheckUpCurrentSessionByUri(buddyUri))
                {
                    tempChatSession._Uri = mobileUri;
                    ChatFrmManager.GetChatFrmManagerInstance().UpdateRelationMobileToBuddy(userInfoTemp.contact._statuType);
                }
                else
                {
                    tempChatSession._Uri = mobileUri;
                    tempChatListControlItem.Text = tempChatSession._NickName;
                    MainFormControlManager.GetChattingList.Refresh();
                }
            }
        }

        private static bool ValidateInfo(string buddyUri, string mobileUri)
        {
            if (buddyUri == "" || buddyUri == null || mobileUri == "" || mobileUri == null)
                return false;
            return true;
        }

        #endregion

        #region CheckupSessionPossibilityByFriendType

        public static bool CheckupSessionPossibilityByFriendType(Contact tag)
        {
            if (MainFormControlManager.IsConnecting)
                return false;
            if (tag._friendsType == FriendsType.Other)
                return false;
            if (tag._friendsType == FriendsType.Buddy)
                return CheckupSessionPossibilityByRelation(tag);
            if (tag._friendsType == FriendsType.Mobile)
                return CheckupSessionPossibilityByRelation(tag);
            if (tag._friendsType == FriendsType.PC)
                return CheckupSessionPossibilityByRelation(tag);

            if (ContactsMenuLeftMenuItemOperator.IsGroupNodeSelected(tag))
                return false;

            return true;
        }

        public static bool CheckupSessionPossibilityByRelation(Contact tag)
        {
            if (tag._relation_status == RelationStatus.PassiveBlocked || tag._relation_status == RelationStatus.Refused)
                return false;
            return true;
        }

        #endregion

        public static object _SyncLookMenuExchange = new object();
    }
}
