/*
 * Builds the seven command buttons of a chat page's output panel, with one ChatPageButtonBase
 * subclass per command. Each instance owns a single ButtonItem made in its constructor.
 * CreateButton fills in the button's text and a fixed Id from 0 to 6. It then sets the Enabled
 * flag and image from a permission check on the session, and hooks a Click handler that runs the
 * command. ChatPageButtonManager creates these buttons in Id order and later finds them again by
 * that Id to change their state, so each subclass's Id must stay in step with the manager's key
 * tests and image keys.
 */
using System;

using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Controls.OutputPanel;
using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;
using Imps.Client.Mobile.Sp.ChatManage;

namespace Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor
{
    public class ChatPageButtonBase
    {
        /// <summary>
        /// The one button this instance hands out. It is made once in the constructor, so every
        /// CreateButton call on the same instance configures and returns the same object.
        /// </summary>
        protected ButtonItem _ButtonItem;
        
        /// <summary>
        /// Chat session passed to the permission checks that decide whether the button starts
        /// enabled.
        /// </summary>
        protected ChattingSession _tag;
        protected UserInfo _userInfo;

        public ChatPageButtonBase(ChattingSession tag)
        {
            _tag = tag;
            _ButtonItem = new ButtonItem();
        }
        /// <summary>
        /// The base version returns the bare button with no text, Id, image or handler; subclasses
        /// override it to configure the button.
        /// </summary>
        public virtual ButtonItem CreateButton()
        {
            return _ButtonItem;
        }
    }

    public class FaceButton : ChatPageButtonBase
    {
        public FaceButton(ChattingSession tag)
            : base(tag)
        {
        }

        //Make Face
        public override ButtonItem CreateButton()
        {
            _ButtonItem.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.MainForm.miChatInsertFace;
            // Id 0 identifies the face button; GetButtonItem, SetAllButtonDisable and
            // VolidateAllButtonEnable find it by this number.
            _ButtonItem.Id = 0;
            // The session check picks both the Enabled flag and the image: allowed gives the
            // enabled key outputb1, refused gives the disabled key outputb21.
            if (ChatControlsControler.IsAllowInsertFace(_tag) == true)
            {
                ChatPageButtonManager.SetButtonItemEnable(true, "outputb1", _ButtonItem);
            }
            else
            {
                ChatPageButtonManager.SetButtonItemEnable(false, "outputb21", _ButtonItem);
            }
            // Each CreateButton call adds another Click subscription to the same ButtonItem, so
            // two calls on one instance would run the command twice per click.
            _ButtonItem.Click += new EventHandler(_ButtonItem_Click);
            return _ButtonItem;
        }

        private void _ButtonItem_Click(object sender, EventArgs e)
        {
            ChatCommonMethod.InsertFace();
        }
    }
    
    public class FileBrowserButton : ChatPageButtonBase
    {
        public FileBrowserButton(ChattingSession tag)
            : base(tag)
        {
        }

        //Make file box
        public override ButtonItem CreateButton()
        {
            _ButtonItem.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.LeftMenu.FolderBrowse;
            _ButtonItem.Id = 1;
            if (ChatControlsControler.IsAllowFileShare(_tag) == true)
            {
                ChatPageButtonManager.SetButtonItemEnable(true, "outputb2", _ButtonItem);
            }
            else
            {
                ChatPageButtonManager.SetButtonItemEnable(false, "outputb22", _ButtonItem);
            }
            _ButtonItem.Click += new EventHandler(ButtonItem_Click);
            return _ButtonItem;
        }

        private void ButtonItem_Click(object sender, EventArgs e)
        {
            ChatCommonMethod.ShareFile();
            // After the share-file command, focus goes back to the text input of the output panel
            // held by the chat form manager's single instance.
            ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.tbInput.Focus();
        }
    }

    public class CamerButton : ChatPageButtonBase
    {
        public CamerButton(ChattingSession tag) : base(tag) { }

        //Make camera picture
        public override ButtonItem CreateButton()
        {
            _ButtonItem.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.LeftMenu.Camera;
            // Id 2 marks the camera button; SetCameraTransferButtonStatu uses the same outputb3
            // and outputb23 pair for it.
            _ButtonItem.Id = 2;
            if (ChatControlsControler.IsAllowCameraFileShare(_tag) == true)
            {
                ChatPageButtonManager.SetButtonItemEnable(true, "outputb3", _ButtonItem);
            }
            else
            {
                ChatPageButtonManager.SetButtonItemEnable(false, "outputb23", _ButtonItem);
            }
            _ButtonItem.Click += new EventHandler(_ButtonItem_Click);
            return _ButtonItem;
        }

        private void _ButtonItem_Click(object sender, EventArgs e)
        {
            ChatCommonMethod.CamerShareFile();
            ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.tbInput.Focus();
        }
    }

    public class DirectCallButton : ChatPageButtonBase
    {
        public DirectCallButton(ChattingSession tag) : base(tag) { }

        //Make direct button
        public override ButtonItem CreateButton()
        {
            _ButtonItem.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.LeftMenu.DirectCall;
            // Id 3 is the direct-call button, the one button SetDisconnModeButtonEnable leaves
            // alone and SetAllButtonDisable disables only on request.
            _ButtonItem.Id = 3;
            if (ChatControlsControler.IsAllowPhoneCall(_tag) == true)
            {
                ChatPageButtonManager.SetButtonItemEnable(true, "outputb5", _ButtonItem);
            }
            else
            {
                ChatPageButtonManager.SetButtonItemEnable(false, "outputb25", _ButtonItem);
            }

            _ButtonItem.Click += new EventHandler(_ButtonItem_Click);
            return _ButtonItem;
        }

        private void _ButtonItem_Click(object sender, EventArgs e)
        {
            ChatCommonMethod.MakeCall();
            ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.tbInput.Focus();
        }
    }

    public class InviteCallButton : ChatPageButtonBase
    {
        public InviteCallButton(ChattingSession tag) : base(tag) { }

        //Make invite button
        public override ButtonItem CreateButton()
        {
            _ButtonItem.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.LeftMenu.Invite;
            // Id 4 is the invite-call button; SetInviteVoiceCallButtonStatu uses the same image
            // pair for it.
            _ButtonItem.Id = 4;
            if (ChatControlsControler.IsAllowInviteCall(_tag) == true)
            {
                ChatPageButtonManager.SetButtonItemEnable(true, "outputb4", _ButtonItem);
            }
            else
            {
                ChatPageButtonManager.SetButtonItemEnable(false, "outputb24", _ButtonItem);
            }
            _ButtonItem.Click += new EventHandler(_ButtonItem_Click);
            return _ButtonItem;
        }

        private void _ButtonItem_Click(object sender, EventArgs e)
        {
            ChatCommonMethod.InviteVoice();
            ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.tbInput.Focus();
        }

    }

    public class InviteAddBuddyButton : ChatPageButtonBase
    {
        public InviteAddBuddyButton(ChattingSession tag) : base(tag) { }
        //Make add buttons
        public override ButtonItem CreateButton()
        {
            _ButtonItem.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.MainForm.miChatInvite;
            _ButtonItem.Id = 5;
            // Unlike the other buttons, this state comes from
            // ChatCommonMethod.CheckUpInviteMultiChat rather than ChatControlsControler; the
            // manager repeats the same check when it refreshes Id 5.
            if (ChatCommonMethod.CheckUpInviteMultiChat(_tag) == true)
            {
                ChatPageButtonManager.SetButtonItemEnable(true, "outputb6", _ButtonItem);
            }
            else
            {
                ChatPageButtonManager.SetButtonItemEnable(false, "outputb26", _ButtonItem);
            }

            _ButtonItem.Click += new EventHandler(_ButtonItem_Click);
            return _ButtonItem;
        }

        private void _ButtonItem_Click(object sender, EventArgs e)
        {
            ChatCommonMethod.InviteTempGroup();
            ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.tbInput.Focus();
        }
    }

    public class VoiceClipButton : ChatPageButtonBase
    {
        public VoiceClipButton(ChattingSession tag) : base(tag) { }

        //Make voice clip button
        public override ButtonItem CreateButton()
        {
            _ButtonItem.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.Voice_Clip_Button_Text;
            // Id 6 is the voice clip button, matched by SetVoiceClipButtonStatu and the Id 6
            // branches in the manager.
            _ButtonItem.Id = 6;
            if (ChatControlsControler.IsAllowVoiceClip(_tag) == true)
            {
                ChatPageButtonManager.SetButtonItemEnable(true, "outputb7", _ButtonItem);
            }
            else
            {
                ChatPageButtonManager.SetButtonItemEnable(false, "outputb27", _ButtonItem);
            }
            _ButtonItem.Click += new EventHandler(_ButtonItem_Click);
            return _ButtonItem;
        }

        private void _ButtonItem_Click(object sender, EventArgs e)
        {
            // Recording starts only when the sender is an OutputPanel; any other sender makes this
            // handler do nothing.
            OutputPanel targetOutputPanel = sender as OutputPanel;
            if (targetOutputPanel != null)
            {
                ChatManager.RecordVoiceMessage(targetOutputPanel);

                // Focus returns to the sender panel's own input box, not to the chat form
                // manager's panel as in the other buttons.
                targetOutputPanel.tbInput.Focus();
            }
        }
    }
}
