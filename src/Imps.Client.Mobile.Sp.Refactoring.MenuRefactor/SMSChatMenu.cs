/*
 * Builds this chat type's popup and enables or grays its items according to the current session
 * and the login mode. CreateRightMenuItems keeps the input submenu in imChat_Input so that
 * EnableMenu can gray one of its items later, which means EnableMenu relies on
 * CreateRightMenuItems having run first. menuSelect dispatches the chosen command ID to a handler.
 * Closing the chat also removes the session's entry from the chatting list.
 */
namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    using Imps.Client.Mobile.Controls;
    using Imps.Client.Mobile.Sp.Chatting;
    using Imps.Client.Mobile.Sp.ChatManage;
    using Imps.Client.Mobile.Util;
    using Imps.Client.Mobile.Utility;
    using Imps.Client.Mobile.Utility.StringTable;
    using System.Windows.Forms;

    public class SMSChatMenu : GroupChatMenu
    {
        protected override void CreateRightMenuItems()
        {
            // Stored in a field rather than a local because EnableMenu later grays item 0x3ec on
            // this same submenu.
            this.imChat_Input = new Win32PopupMenu();
            base._myRightPopupMenu.Append(0x3e8, StringTable.MainForm.miChatInsertFace);
            base._myRightPopupMenu.AppendSubMenu(0x3e9, this.imChat_Input, StringTable.MainForm.miChatInput);
            base._myRightPopupMenu.Append(0x7d4, StringTable.MainForm.miChatVoiceDirectCall);
            base._myRightPopupMenu.Append(0x3ed, StringTable.MainForm.miChatClose);
            base._myRightPopupMenu.Append(0x3ee, StringTable.MainForm.miChatPageClose);
            this.imChat_Input.Append(0x3ea, "过去的话");
            this.imChat_Input.Append(0x3eb, StringTable.MainForm.miChatInputPhrase);
            this.imChat_Input.Append(0x3ec, StringTable.MainForm.miChatInputSetPhrase);
        }

        /// <summary>
        /// The base fast-input check runs before the call check. In SmsMode, the set-phrase item
        /// 0x3ec is grayed on top of whatever the earlier checks decided.
        /// </summary>
        protected override void EnableMenu()
        {
            base.Check_FastInputMenu();
            this.Check_MakeCallMenu();
            if (ToolsUtility._loginStatu == LoginModel.SmsMode)
            {
                this.imChat_Input.GrayedItem(0x3ec);
            }
        }

        /// <summary>
        /// Grays the direct-call item 0x7d4 when the current session's send type is PCClient and
        /// enables it for any other send type. Because it is rechecked on each EnableMenu call, the
        /// item follows whichever session is current.
        /// </summary>
        private void Check_MakeCallMenu()
        {
            if (ChatFrmManager.GetChatFrmManagerInstance().m_ChattingSession._SendType == SendType.PCClient)
            {
                base._myRightPopupMenu.GrayedItem(0x7d4);
            }
            else
            {
                base._myRightPopupMenu.EnableItem(0x7d4);
            }
        }

        protected override void menuSelect(int nCmdID)
        {
            switch (nCmdID)
            {
                case 0x3e8:
                    this.imInsertFace_Click();
                    return;

                case 0x7d9:
                    this.imChatHistory_Click();
                    return;

                case 0x3ed:
                    this.imCloseChat_Click();
                    return;

                case 0x3ee:
                    this.imCloseChatPage_Click();
                    return;

                case 0x3eb:
                    this.imInputPhrase_Click();
                    return;

                case 0x3ec:
                    this.imInputSetPhrase_Click();
                    return;

                case 0x3ea:
                    this.imInputLastMsg_Click();
                    return;

                case 0x7d4:
                    this.imChatMakeCall_Click();
                    return;
            }
        }

        protected void imChatHistory_Click()
        {
        }

        private void imChatMakeCall_Click()
        {
            ChatCommonMethod.MakeCall();
        }

        /// <summary>
        /// Does nothing unless ChatCommonMethod allows the form to close. When it does, the close
        /// flag is set before CloseChatPage runs.
        /// </summary>
        protected override void imCloseChat_Click()
        {
            if (ChatCommonMethod.CheckupAllowCloseFrm())
            {
                ChatCommonMethod.IsCloseChatFrm = true;
                ChatCommonMethod.CloseChatPage();
                // Then deletes the chatting-list node keyed by the current session's mobile
                // number.
                ChattingManager.DeleteChattingNodeByMobile(ChatFrmManager.GetChatFrmManagerInstance().m_ChattingSession._MobileNumber);
            }
        }
    }
}
