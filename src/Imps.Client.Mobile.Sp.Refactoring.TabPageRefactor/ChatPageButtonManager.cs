/*
 * Sets up and later updates the row of chat command buttons on an output panel or a chat panel.
 * The two creation methods add the seven buttons in Id order 0 to 6. The other methods find
 * buttons by that Id, change both their Enabled flag and their image through SetButtonItemEnable,
 * then repaint the panel. Each state change pairs an enabled image key with a disabled one, so a
 * button's image follows its flag whenever it is changed here. The per-button setters take the Id
 * from the caller and do nothing when no button has it.
 */
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Controls.OutputPanel;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;

namespace Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor
{
    public class ChatPageButtonManager
    {
        public ChatPageButtonManager()
        {
        }

        //初始化OutputPanel Button
        public static void InitChatPageButtons(OutputPanel op, ChattingSession tag)
        {
            // Each button gets its Id inside its own CreateButton, so adding face first through
            // voice clip last adds the Ids 0 to 6 in that order.
            ChatPageButtonBase myButtonItem = new FaceButton(tag);
            op.AddButton(myButtonItem.CreateButton());

            myButtonItem = new FileBrowserButton(tag);
            op.AddButton(myButtonItem.CreateButton());

            myButtonItem = new CamerButton(tag);
            op.AddButton(myButtonItem.CreateButton());

            myButtonItem = new DirectCallButton(tag);
            op.AddButton(myButtonItem.CreateButton());

            myButtonItem = new InviteCallButton(tag);
            op.AddButton(myButtonItem.CreateButton());

            myButtonItem = new InviteAddBuddyButton(tag);
            op.AddButton(myButtonItem.CreateButton());

            myButtonItem = new VoiceClipButton(tag);
            op.AddButton(myButtonItem.CreateButton());
        }

        //初始化ChatPanel的按钮行
        public static void CreateChatButtonBar(Imps.Client.Mobile.ControlsEx.ChatPanel chatPanel, ChattingSessionBase chatSession)
        {
            // When the session is not a ChattingSession the cast gives null, and that null is what
            // every button's permission check receives.
            ChattingSession tag = chatSession as ChattingSession;
            // The same seven buttons in the same order as InitChatPageButtons, but added to a
            // ChatPanel instead of an OutputPanel.
            ChatPageButtonBase[] buttons = new ChatPageButtonBase[] { new FaceButton(tag), new FileBrowserButton(tag), new CamerButton(tag),
                new DirectCallButton(tag), new InviteCallButton(tag), new InviteAddBuddyButton(tag), new VoiceClipButton(tag) };
            foreach (ChatPageButtonBase button in buttons)
            {
                chatPanel.AddButton(button.CreateButton());
            }
        }

        //断开连接（短信方式）时ChatPanel只留直拨按钮
        public static void SetDisconnModeButtonEnable(Imps.Client.Mobile.ControlsEx.ChatPanel chatPanel)
        {
            foreach (ButtonItem myBi in chatPanel.ButtonItems)
            {
                // Id 3, the direct-call button, keeps whatever state it had.
                if (myBi.Id != 3)
                {
                    // The disabled image key is built from the Id: Id 0 gives "outputb2" + "1" =
                    // outputb21 and Id 5 gives outputb26, the same keys those buttons'
                    // CreateButton uses when disabled.
                    SetButtonItemEnable(false, "outputb2" + (myBi.Id + 1).ToString(), myBi);
                }
            }
            // Invalidate makes the chat panel repaint so the new images show.
            chatPanel.Invalidate();
        }

        /// <summary>
        /// Re-runs the invite-to-multi-chat check for the button whose Id equals key; a key with no
        /// matching button changes nothing and skips the refresh.
        /// </summary>
        public static void CheckupInviteAddBuddyMultiChat(OutputPanel op, ChattingSession tag, int key)
        {
            ButtonItem myButtonItem = GetButtonItem(op, key);
            if (myButtonItem != null)
            {
                if (ChatCommonMethod.CheckUpInviteMultiChat(tag) == true)
                    SetButtonItemEnable(true, "outputb6", myButtonItem);

                else
                    SetButtonItemEnable(false, "outputb26", myButtonItem);

                op.Refresh();
            }
        }

        /// <summary>
        /// Uses the same image pair as CheckupInviteAddBuddyMultiChat, but takes the enabled state
        /// from the caller instead of the session check.
        /// </summary>
        public static void SetInviteAddBuddyToMultiChatButton(OutputPanel op, int key, bool isEnable)
        {
            ButtonItem myButtonItem = GetButtonItem(op, key);
            if (myButtonItem == null) return;

            string imageKey = string.Empty;
            if (isEnable)
                imageKey = "outputb6";
            else
                imageKey = "outputb26";

            SetButtonItemEnable(isEnable, imageKey, myButtonItem);
            op.Refresh();
        }

        /// <summary>
        /// Like the other status setters, the image keys here are fixed for one kind of button, so
        /// key must be that kind's Id (3 here) or another button receives these images.
        /// </summary>
        public static void SetDirectCallButtonStatu(OutputPanel op, int key, bool isEnable)
        {
            ButtonItem myButtonItem = GetButtonItem(op, key);
            if (myButtonItem != null)
            {
                if (isEnable == true)
                    SetButtonItemEnable(true, "outputb5", myButtonItem);
                else
                    SetButtonItemEnable(false, "outputb25", myButtonItem);

                op.Refresh();
            }
        }

        public static void SetInviteVoiceCallButtonStatu(OutputPanel op, int key, bool isEnable)
        {
            ButtonItem myButtonItem = GetButtonItem(op, key);
            if (myButtonItem != null)
            {
                if (isEnable == true)
                    SetButtonItemEnable(true, "outputb4", myButtonItem);
                else
                    SetButtonItemEnable(false, "outputb24", myButtonItem);

                op.Refresh();
            }
        }

        public static void SetVoiceClipButtonStatu(OutputPanel op, int key, bool isEnable)
        {
            ButtonItem myButtonItem = GetButtonItem(op, key);
            if (myButtonItem != null)
            {
                if (isEnable == true)
                    SetButtonItemEnable(true, "outputb7", myButtonItem);
                else
                    SetButtonItemEnable(false, "outputb27", myButtonItem);

                op.Refresh();
            }
        }

        public static void SetFileTransferButtonStatu(OutputPanel op, int key, bool isEnable)
        {
            ButtonItem myButtonItem = GetButtonItem(op, key);
            if (myButtonItem != null)
            {
                if (isEnable == true)
                    SetButtonItemEnable(true, "outputb2", myButtonItem);
                else
                    SetButtonItemEnable(false, "outputb22", myButtonItem);

                op.Refresh();
            }
        }

        public static void SetCameraTransferButtonStatu(OutputPanel op, int key, bool isEnable)
        {
            ButtonItem myButtonItem = GetButtonItem(op, key);
            if (myButtonItem != null)
            {
                if (isEnable == true)
                    SetButtonItemEnable(true, "outputb3", myButtonItem);
                else
                    SetButtonItemEnable(false, "outputb23", myButtonItem);

                op.Refresh();
            }
        }

        /// <summary>
        /// Linear search for the first button whose Id equals key. It returns null when the list is
        /// null, empty or has no match, and every caller in this class checks for that null.
        /// </summary>
        private static ButtonItem GetButtonItem(OutputPanel op, int key)
        {
            if (op.ButtonItems != null && op.ButtonItems.Count != 0)
            {
                foreach (ButtonItem myButtonItem in op.ButtonItems)
                {
                    if (myButtonItem.Id == key)
                        return myButtonItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Image and Enabled are set together so the look matches the state; the image is fetched
        /// from resources by key on every call.
        /// </summary>
        public static void SetButtonItemEnable(bool isEnable, string imageKey, ButtonItem bi)
        {
            bi.Image = ToolsUtility.GetResourceImage(imageKey);
            bi.Enabled = isEnable;
        }

        /// <summary>
        /// Disables every button whose Id is 0 to 6, each with its own disabled image; other Ids
        /// are left alone.
        /// </summary>
        public static void SetAllButtonDisable(OutputPanel op, bool isDisableMakeCall)
        {
            foreach (ButtonItem myBi in op.ButtonItems)
            {
                if (myBi.Id == 0)
                {
                    SetButtonItemEnable(false, "outputb21", myBi);
                }
                else if (myBi.Id == 1)
                {
                    SetButtonItemEnable(false, "outputb22", myBi);
                }
                else if (myBi.Id == 2)
                {
                    SetButtonItemEnable(false, "outputb23", myBi);
                }
                else if (myBi.Id == 3 && isDisableMakeCall == true)
                {
                    SetButtonItemEnable(false, "outputb25", myBi);
                }
                else if (myBi.Id == 4)
                {
                    SetButtonItemEnable(false, "outputb24", myBi);
                }
                else if (myBi.Id == 5)
                {
                    SetButtonItemEnable(false, "outputb26", myBi);
                }
                else if (myBi.Id == 6)
                {
                    SetButtonItemEnable(false, "outputb27", myBi);
                }
            }
            op.Refresh();
        }

        /// <summary>
        /// Recomputes every button from the session with the same checks and image keys as each
        /// button's CreateButton, so it re-enables whatever SetAllButtonDisable turned off once the
        /// session allows it.
        /// </summary>
        public static void VolidateAllButtonEnable(OutputPanel op, ChattingSession tag)
        {
            foreach (ButtonItem myBi in op.ButtonItems)
            {

                if (myBi.Id == 0)
                {
                    if (ChatControlsControler.IsAllowInsertFace(tag) == true)
                    {
                        SetButtonItemEnable(true, "outputb1", myBi);
                    }
                    else
                    {
                        SetButtonItemEnable(false, "outputb21", myBi);
                    }
                }
                else if (myBi.Id == 1)
                {
                    if (ChatControlsControler.IsAllowFileShare(tag) == true)
                    {
                        SetButtonItemEnable(true, "outputb2", myBi);
                    }
                    else
                    {
                        SetButtonItemEnable(false, "outputb22", myBi);
                    }
                }
                else if (myBi.Id == 2)
                {
                    if (ChatControlsControler.IsAllowCameraFileShare(tag) == true)
                    {
                        SetButtonItemEnable(true, "outputb3", myBi);
                    }
                    else
                    {
                        SetButtonItemEnable(false, "outputb23", myBi);
                    }
                }
                else if (myBi.Id == 3)
                {
                    if (ChatControlsControler.IsAllowPhoneCall(tag) == true)
                    {
                        SetButtonItemEnable(true, "outputb5", myBi);
                    }
                    else
                    {
                        SetButtonItemEnable(false, "outputb25", myBi);
                    }
                }
                else if (myBi.Id == 4)
                {
                    if (ChatControlsControler.IsAllowInviteCall(tag) == true)
                    {
                        SetButtonItemEnable(true, "outputb4", myBi);
                    }
                    else
                    {
                        SetButtonItemEnable(false, "outputb24", myBi);
                    }
                }
                else if (myBi.Id == 5)
                {
                    if (ChatCommonMethod.CheckUpInviteMultiChat(tag) == true)
                    {
                        SetButtonItemEnable(true, "outputb6", myBi);
                    }
                    else
                    {
                        SetButtonItemEnable(false, "outputb26", myBi);
                    }
                }
                else if (myBi.Id == 6)
                {
                    if (ChatControlsControler.IsAllowVoiceClip(tag) == true)
                    {
                        SetButtonItemEnable(true, "outputb7", myBi);
                    }
                    else
                    {
                        SetButtonItemEnable(false, "outputb27", myBi);
                    }
                }
            }
            // One refresh after the loop repaints all changed buttons together.
            op.Refresh();
        }
    }
}
