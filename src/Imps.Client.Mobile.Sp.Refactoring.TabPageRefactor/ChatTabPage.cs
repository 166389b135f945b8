/*
 * Builds the tab page for a single conversation. CreateTabPage lets the base class make the shared
 * page, and for a NewCreateChatTabPageFlag hands it to CreateNewTabPage. That method picks the
 * page type from the contact's friend and chat type and sets the contact shown on the tab. It then
 * creates an output panel, clears the unread count with a shake and sound alert, and replays the
 * session's stored messages into the panel. It also subscribes to the input panel's EnabledChanged
 * event, whose handler resizes the output panel of whichever chat page is selected at that moment.
 */
using System;
using TabControlEx;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Controls.OutputPanel;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.IMCore;

namespace Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor
{
    public class ChatTabPage : TabPageBase
    {
        public ChatTabPage()
        {
        }

        public override TabPage CreateTabPage(CreateTabPageFlag flag)
        {
            // A null flag returns before the base class builds anything.
            if (flag == null)
                return null;

            // Fills the shared _tabPageEx, which CreateNewTabPage then configures and this method
            // returns.
            base.CreateTabPage(flag);

            NewCreateChatTabPageFlag realCreateFlag;

            CreateChatTabPageFlag createFlag = flag as CreateChatTabPageFlag;
            // Only a flag that is not a CreateChatTabPageFlag but is a NewCreateChatTabPageFlag
            // yields a page; a CreateChatTabPageFlag yields null here even though the base class
            // has already made a new page.
            if (createFlag == null)
            {
                realCreateFlag = flag as NewCreateChatTabPageFlag;

                if (realCreateFlag == null)
                    return null;
                else
                    CreateNewTabPage(realCreateFlag);

                return _tabPageEx;
            }
            else
            {
                return null;
            }
        }

        private void CreateNewTabPage(NewCreateChatTabPageFlag chattingFlag)
        {
            _tabPageEx.TipText = chattingFlag.GetChattingContact._NickName;
             UserInfo myUserinfo=null;
             PGGroup myPgGroup=null;

            // Strangers get a phone chat page with no contact lookup, so no contact is set on the
            // tab for them.
            if (chattingFlag.GetChattingContact._FriendType == FriendsType.StrangerInChat)
                _tabPageEx.TabPageType = TabPageType.PhoneChatPage;
            else
            {
                if (chattingFlag.GetChattingContact._ChatType == ChatType.Chat)
                {
                    _tabPageEx.TabPageType = TabPageType.PhoneChatPage;
                    myUserinfo = SetSinglePicture(chattingFlag.GetChattingContact._Uri);
                }
                else if (chattingFlag.GetChattingContact._ChatType == ChatType.PgGroup)
                {
                    _tabPageEx.TabPageType = TabPageType.PGGroupChatPage;
                    myPgGroup = SetPGGroupPicture(chattingFlag.GetChattingContact._Uri);

                    // Group chats also send an alive message when their page is opened.
                    ChatCommonMethod.SendAliveMessage(chattingFlag);
                }
                else if (chattingFlag.GetChattingContact._ChatType == ChatType.MulitChat)
                {
                    _tabPageEx.TabPageType = TabPageType.NormalChatPage;
                    // The caller's myUserinfo stays null here, so a multi-chat page falls through
                    // to the default contact below.
                    SetMultiPicture(chattingFlag.GetChattingContact._MessageInstance._IMSendManager.uriList, myUserinfo);
                }
                else if (chattingFlag.GetChattingContact._ChatType == ChatType.Service)
                    _tabPageEx.TabPageType = TabPageType.PhoneChatPage;

                // Only a Chat whose user was found skips this block. A PgGroup uses the group's
                // data when the group exists, and every other case gets the default contact.
                if (myUserinfo == null)
                {
                    if (chattingFlag.GetChattingContact._ChatType == ChatType.PgGroup && myPgGroup != null)
                        SetInfoGroupInfo(myPgGroup);
                    else
                        SetInitUserInfo();
                }
                else
                {
                    _tabPageEx.contact = myUserinfo.contact;
                }
            }

            // Every chat page created adds one more handler, and each handler acts on the selected
            // tab rather than on the page that added it.
            ToolsUtility.ipanel.EnabledChanged += new EventHandler(ipanel_EnabledChanged);
            OutputPanelManager opManager = new OutputPanelManager();
            OutputPanel op = opManager.CreateOutputPanel(null,chattingFlag.GetChattingContact);

            CheckConfigure(op, chattingFlag);

            AddMsgToOutputPanel(chattingFlag.GetChattingContact._NickName, chattingFlag, op);
        }

        private void AddMsgToOutputPanel(string nickName, NewCreateChatTabPageFlag flag, OutputPanel outputpanel)
        {
            // With no message instance or no list, nothing is replayed, but focus still moves to
            // the input box.
            if (flag.GetChattingContact._MessageInstance != null && flag.GetChattingContact._MessageInstance._MessageList != null)
            {
                FileMessageItem fileMessage = null;

                //Window already loaded msg
                foreach (MessageItemBase itemMsg in flag.GetChattingContact._MessageInstance._MessageList)
                {
                    if (itemMsg == null)
                    {
                        continue;
                    }

                    // Replaying a message into the panel marks it read.
                    itemMsg._IsReadedMessage = true;

                    fileMessage = itemMsg as FileMessageItem;
                    if (fileMessage != null)
                    {
                        outputpanel.AddMessage(fileMessage._FromNickName,
                            fileMessage._MessageContent, "", fileMessage._MessageType);
                    }
                    else
                    {
                        outputpanel.AddMessage(itemMsg._FromNickName,
                            itemMsg._MessageContent, "", itemMsg._MessageType);
                    }
                }
            }
            outputpanel.tbInput.Focus();
        }

        private void CheckConfigure(OutputPanel outputPanel, NewCreateChatTabPageFlag flag)
        {
            // Alerts only when configuration is loaded and messages are unread. The count is
            // zeroed first, and a zero count means no shake and no sound.
            if (ToolsUtility._Configure != null && flag.GetChattingContact._UnReadMessageCount != 0)
            {
                flag.GetChattingContact._UnReadMessageCount = 0;

                ChatTabPageManager.ShakeNotify();
                ChatTabPageManager.SoundNotify();
            }
        }

        private PGGroup SetPGGroupPicture(string uri)
        {
            // Returns the group registered for the uri, or null when there is none.
            PGGroup myPgList = PGGroupManager._PGGroup.GetPGGroup(uri);

            if (myPgList != null)
            {
                if (myPgList.ThumbNail != null)
                {
                }
                return myPgList;
            }
            return null;
        }

        private UserInfo SetSinglePicture(string uri)
        {
            // Returns the user details for the uri, or null when none are found.
            UserInfo mUserinfo = ContactsManager.GetUserDetailsByUri(uri);

            if (mUserinfo != null)
            {
                if (mUserinfo.contact._userFace != null)
                {
                }
                return mUserinfo;
            }
            return null;
        }

        /// <summary>
        /// Walks the participant uris, skipping the account's own uri and anyone with no user
        /// details or no face picture. The first participant with a face only advances the counter;
        /// the second one's face becomes SecondPortrait and ends the loop. With fewer than two such
        /// participants, SecondPortrait is left unchanged.
        /// </summary>
        private void SetMultiPicture(System.Collections.ArrayList myList, UserInfo myUserInfo)
        {
            int i = 0;

            foreach (string myUri in myList)
            {
                if (myUri == AccountsManager._MyUserInfoConfig.userInfo.contact._Uri)
                    continue;

                myUserInfo = ContactsManager.GetUserDetailsByUri(myUri);

                if (myUserInfo != null)
                {
                    if (myUserInfo.contact._userFace == null)
                        continue;

                    if (i == 0)
                    {
                        i++;
                    }
                    else if (i == 1)
                    {
                        _tabPageEx.SecondPortrait = myUserInfo.contact._userFace;

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Default contact for the tab when no user or group data is used: a fixed device type,
        /// Invisible status and the Common friend type.
        /// </summary>
        private void SetInitUserInfo()
        {
            UserInfo myUserinfo = new UserInfo();
            myUserinfo.contact._deviceType = DeviceType.Fetion;
            myUserinfo.contact._statuType = StatusType.Invisible;
            myUserinfo.contact._friendsType = FriendsType.Common;

            _tabPageEx.contact = myUserinfo.contact;
        }

        /// <summary>
        /// Copies the group's name, sid, uri and introduction into a contact so the tab can show
        /// the group like a user, marked with PGGroup status.
        /// </summary>
        private void SetInfoGroupInfo(PGGroup pg)
        {
            UserInfo myUserinfo = new UserInfo();

            myUserinfo.contact._nickName = pg.Name;
            myUserinfo.contact._Sid = pg.Sid;
            myUserinfo.contact._Uri = pg.Uri;
            myUserinfo.contact._presence = pg.Introduction;
            myUserinfo.contact._deviceType = DeviceType.Mobile;
            myUserinfo.contact._statuType = StatusType.PGGroup;
            myUserinfo.contact._friendsType = FriendsType.Common;

            _tabPageEx.contact = myUserinfo.contact;
        }

        void ipanel_EnabledChanged(object sender, EventArgs e)
        {
            // Only phone and normal chat pages are resized; when a group chat page is selected,
            // nothing happens.
            if (MainFormControlManager.TabPageContainer.SelectedTabPage.TabPageType == TabPageType.PhoneChatPage
                || MainFormControlManager.TabPageContainer.SelectedTabPage.TabPageType == TabPageType.NormalChatPage)
            {
                OutputPanel op = TabPageManager.SearchOutputPnl(MainFormControlManager.TabPageContainer.SelectedTabPage);

                // Example: with the input panel disabled, a main form 320 high and a tab control
                // 30 high, the panel becomes 320 - 30 - 2 = 288. When the input panel is enabled,
                // its visible desktop height replaces the form height.
                if (ToolsUtility.ipanel.Enabled == false) 
                    op.Height = MainFormControlManager.MyMainForm.Height - HeightTabControl - 2;
                else
                    op.Height = ToolsUtility.ipanel.VisibleDesktop.Height - HeightTabControl - 2;
                
                // bNeedHeight is false only while the panel lays out and repaints with the height
                // set above, and goes back to true afterwards.
                op.bNeedHeight = false;
                op.ResizeAll();
                op.DrawLayOut();

                op.Refresh();

                op.bNeedHeight = true;
            }
        }

    }
}
