/*
 * Builds and maintains the chat tab for one chatting session. It sets up a tab control filling the
 * chat form, an output panel with an input box created through OutputPanelManager, and an
 * info-coloured tip label above the panel. GetChatFrmManagerInstance hands out one shared
 * instance, and SetChatFrm must be assigned before CreateChatTabControl because tip creation and
 * the resize handler read the form's size. Later presence, nickname, option and reconnect events
 * call the Update and Set methods, which restyle images, enable or disable input and buttons, and
 * place the panel below the tip or at its default offset. The CheckUp methods tell callers whether
 * a call id, URI, IVR id or SMS number belongs to this session.
 */
using System;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Controls.OutputPanel;
using System.Windows.Forms;
using TabControlEx;
using System.Drawing;
using Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Sp;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Controls;
using Imps.Client.IMCore;
namespace Imps.Client.Mobile.Sp.ChatManage {
    public class ChatFrmManager {              
        public ChatTabControl _ChatTabControl;
        /// <summary>
        /// Shared instance returned by GetChatFrmManagerInstance and cleared by Dispose.
        /// </summary>
        private static ChatFrmManager _chatFrmManager;        
        public OutputPanel _outputPanel;
        public ChattingSession _chattingContact;
        private OutputPanelManager _outputPanelManager;
        public ChatFrm _chatFrm;
        public MultiLineLabel lblTip;
        public Imps.Client.Mobile.ControlsEx.ChatPanel m_ChatPanel;
        /// <summary>
        /// Creates the instance lazily on first call and returns that same one until Dispose sets
        /// the static back to null.
        /// </summary>
        public static ChatFrmManager GetChatFrmManagerInstance() {
            if (_chatFrmManager == null)
                _chatFrmManager = new ChatFrmManager();
            return _chatFrmManager;
        }
        /// <summary>
        /// Unsubscribing stops the shared panel from calling back into this instance, and clearing
        /// the static makes the next GetChatFrmManagerInstance build a fresh manager.
        /// </summary>
        public void Dispose() {
            ToolsUtility.ipanel.EnabledChanged -= new EventHandler(ipanel_EnabledChanged);         
            _chatFrmManager = null;
        }      
        public ChatFrm SetChatFrm { set { _chatFrm = value; } }      
        public ChattingSession m_ChattingSession { get { return _chattingContact; } }
        /// <summary>
        /// Order matters: the session is stored first because every later step reads it, the output
        /// panel must exist before the input enable and max-length steps touch tbInput, and the tip
        /// label must exist before SetChatTabControlImage, which may call SetLabelTipMessage. A
        /// previously typed draft in _InputtingMessage is restored, and the EnabledChanged
        /// subscription comes last.
        /// </summary>
        public void CreateChatTabControl(ChatFrm frm,ChattingSession contact) {            
            _chattingContact = contact;
            _ChatTabControl = new ChatTabControl();
            _ChatTabControl.Parent = frm;
            _ChatTabControl.Focus();
            _ChatTabControl.Location = new Point(0, 0);
            _ChatTabControl.Size = new Size(frm.Width, frm.Height);
            _ChatTabControl.NickName = _chattingContact._NickName;
            _ChatTabControl.Tag = contact;
            _outputPanelManager = new OutputPanelManager();            
            _outputPanel = _outputPanelManager.CreateOutputPanel(_ChatTabControl, _chattingContact);            
            _outputPanel.Width = _ChatTabControl.Width;  
            SetInputPanelEnable(false);
            SetInputPanelMaxLength();
            CreateTipControl();
            SetChatTabControlImage();  
            if (_chattingContact._InputtingMessage != null && _chattingContact._InputtingMessage.Length > 0)
                _outputPanel.tbInput.Text = _chattingContact._InputtingMessage;
            ToolsUtility.ipanel.EnabledChanged +=new EventHandler(ipanel_EnabledChanged);
        }
        /// <summary>
        /// When the panel is disabled the height comes from the whole chat form; otherwise it comes
        /// from the reported VisibleDesktop height. Either way it subtracts 76, the tip height if
        /// the tip is shown, and 4. Example: a 268-high form with the tip hidden gives 268-76-0-4 =
        /// 188, and a 30-pixel tip gives 158. ResizeAll, DrawLayOut and Refresh then lay out and
        /// repaint the panel.
        /// </summary>
        void ipanel_EnabledChanged(object sender, EventArgs e) {
            if (!ToolsUtility.ipanel.Enabled)
                _outputPanel.Height = _chatFrm.Height - 76 -(lblTip.Visible? lblTip.Height:0) - 4;
            else
                _outputPanel.Height =ToolsUtility.ipanel.VisibleDesktop.Height - 76 - (lblTip.Visible ? lblTip.Height : 0) - 4;
            _outputPanel.ResizeAll();
            _outputPanel.DrawLayOut();
            _outputPanel.Refresh();
        }
        /// <summary>
        /// Passing true always disables the text box. With false it is still disabled for a Multi
        /// friend type, while the main form is connecting, or when the session is not active, and
        /// it is enabled otherwise.
        /// </summary>
        private void SetInputPanelEnable(bool isDisableInputPanel) {
            if (isDisableInputPanel || _chattingContact._FriendType == FriendsType.Multi || MainFormControlManager.IsConnecting || !_chattingContact.IsEnableActive)
                _outputPanel.tbInput.Enabled = false;
            else
                _outputPanel.tbInput.Enabled = true; 
        }
        /// <summary>
        /// While reconnecting, buttons are switched through SetAllButtonDisable and input is forced
        /// off. When reconnection ends, non-multi chats re-run the normal input check and button
        /// validation, while multi chats are left unchanged.
        /// </summary>
        public void SetReConnectiong(bool isReConnecting) {
            if (isReConnecting) {
                ChatPageButtonManager.SetAllButtonDisable(_outputPanel, false);
                SetInputPanelEnable(true);
            }
            else {
                if (_chattingContact._ChatType != ChatType.Multi) {                   
                    SetInputPanelEnable(false);
                    ChatPageButtonManager.VolidateAllButtonEnable(_outputPanel, _chattingContact);
                }
            }
        }        
        /// <summary>
        /// SMS sessions and chat sessions take their input limits from different Common settings.
        /// </summary>
        private void SetInputPanelMaxLength() {
            if (_chattingContact._IsSendSms)
                _outputPanel.tbInput.MaxLength = Common.GetSendSmsMaxLength();
            else
                _outputPanel.tbInput.MaxLength = Common.GetChatInputMaxLength();
        }
        /// <summary>
        /// Picks images and tips by the first matching case. Forbidden or ReceiveSMS friend types
        /// win over any send type, followed by PG groups, unofficial or not-buddy senders, multi or
        /// group-SMS sends, and finally an ordinary contact looked up by URI.
        /// </summary>
        private void SetChatTabControlImage() {
            if ((_chattingContact._FriendType == FriendsType.Forbidden) || (_chattingContact._FriendType == FriendsType.ReceiveSMS)) {
                SetLabelTipMessage(StringTable.Send_Message_By_Sms);
                string storeOrSystem;
                _ChatTabControl.DeviceImage = ToolsUtility.getDeviceImage(DeviceType.none);
                _ChatTabControl.PortraitImage = ToolsUtility.ioManager.LoadDefaultPortrait(GenderType.male,out storeOrSystem);               
            }
            else if (_chattingContact._SendType == SendType.PGGroup) {
                // The group thumbnail is applied only when both the group and its thumbnail exist;
                // otherwise the tab keeps its previous portrait.
                PGGroup group = IMCore.PGGroupManager._PGGroup.GetPGGroup(_chattingContact._Uri);
                if (group != null && group.ThumbNail != null)
                    _ChatTabControl.PortraitImage = group.ThumbNail;
                _ChatTabControl.StatusImage =  ToolsUtility.getStatusImage(StatusType.Interaction, FriendsType.PG);
            }
            else if (_chattingContact._SendType == SendType.UnofficialContactSendSMS || _chattingContact._SendType==SendType.NotBuddySendMsg) {
                if (_chattingContact._IsSendSms)
                    SetLabelTipMessage(StringTable.Send_Sms_To_Buddy_Text);
                UpdateMultiPortrait();
            }
            else if(_chattingContact._SendType==SendType.Multi || _chattingContact._SendType==SendType.GroupSms) {
                SetInputPanelEnable(false);
                ChatPageButtonManager.VolidateAllButtonEnable(_outputPanel, _chattingContact);
                // Within multi or group-SMS sending, a Single chat type still shows that contact's
                // face, device, status and tip, while any other chat type gets the group icon.
                if (_chattingContact._ChatType == ChatType.Single) {
                    if (_chattingContact.GetContact != null) {
                        if (_chattingContact.GetContact._userFace != null)
                            _ChatTabControl.PortraitImage = _chattingContact.GetContact._userFace;
                        _ChatTabControl.DeviceImage = ToolsUtility.getDeviceImage(_chattingContact.GetContact);
                        _ChatTabControl.StatusImage = ToolsUtility.getStatusImage(_chattingContact.GetContact.GetStatusType, _chattingContact.GetContact._friendsType);
                        UpdateTipMessage(_chattingContact.GetContact);
                    }
                }
                else
                    UpdateMultiPortrait();
            }
            else {
                Contact c = ContactsManager.GetContactByUri(_chattingContact._Uri);
                if (c != null) {
                    if (c._userFace != null)
                        _ChatTabControl.PortraitImage = c._userFace;
                    _ChatTabControl.DeviceImage = ToolsUtility.getDeviceImage(c);
                    _ChatTabControl.StatusImage = ToolsUtility.getStatusImage(c.GetStatusType, _chattingContact._FriendType);
                    UpdateTipMessage(c);
                }
                else {
                    // No contact found for the URI: input is disabled and all buttons are switched
                    // through SetAllButtonDisable with true.
                    this.SetInputPanelEnable(true);
                    ChatPageButtonManager.SetAllButtonDisable(_outputPanel, true);
                }
            }
        }
        /// <summary>
        /// Forbidden, Offline, ForbiddenOrHidden and Saved pass through unchanged. An Online
        /// contact whose AcceptSMS is SendingMobileMessage or RequestingMessage is reported as
        /// Forbidden, and every other status maps to Online.
        /// </summary>
        private StatusType GetStatusType(Contact c) {
            if (c._statuType == StatusType.Forbidden
                || c._statuType == StatusType.Offline
                || c._statuType == StatusType.ForbiddenOrHidden
                || c._statuType == StatusType.Saved)
                return c._statuType;
            else {
                if (c._statuType == StatusType.Online)
                    if (c.AcceptSMS == RelationStatus.SendingMobileMessage || c.AcceptSMS == RelationStatus.RequestingMessage)
                        return StatusType.Forbidden;
                return StatusType.Online;
            }
        }
        private void SetMultiOperatorImage() {
            string storeOrSystem;
            _ChatTabControl.PortraitImage = ToolsUtility.ioManager.LoadDefaultPortrait(GenderType.unknown, out storeOrSystem);
        }
        /// <summary>
        /// Images are replaced only when the T_Group resource loads; device and status images are
        /// cleared so the tab shows just the group icon.
        /// </summary>
        public void UpdateMultiPortrait() {
            Image imgMulti = ToolsUtility.GetResourceImage("T_Group");
            if (imgMulti != null) {
                _ChatTabControl.PortraitImage = imgMulti;
                _ChatTabControl.DeviceImage = null;
                _ChatTabControl.StatusImage = null;
            }
        }        
        private void SetTipMessage(bool isContinualDisplayTipMsg,string msg) {
            _outputPanel.MaintainStatusTip = isContinualDisplayTipMsg;
            _outputPanel.ShowStatusText(msg);                  
        }
        /// <summary>
        /// Matches the panel width to the tab, then uses a non-empty tip text to choose between
        /// placing the panel under the label and the default layout.
        /// </summary>
        public void OutputpanelReSize() {
            if (_outputPanel == null)
                return;
            _outputPanel.Width = _ChatTabControl.Width;
            if (lblTip.Text != null && lblTip.Text.Length > 0)
                SetOutputPanelLoactionByLabelVisible(lblTip.Height);
            else
                SetOutputPanelDefaultLocation();
        }
        /// <summary>
        /// The label sits at y=80 with 2 pixels of margin on each side (form width minus 4) and
        /// starts hidden and empty; it reads _chatFrm, so the form must already be set.
        /// </summary>
        private void CreateTipControl() {
            lblTip = new MultiLineLabel();
            lblTip.Width = _chatFrm.Width - 4;
            lblTip.Font = StringTable.CommonClass.systemFont;
            lblTip.Location = new Point(2, 80);
            lblTip.Visible = false;
            lblTip.Text = string.Empty;
            lblTip.Parent = _ChatTabControl;
            lblTip.BackColor = SystemColors.Info;
            lblTip.ForeColor = SystemColors.InfoText;
        }
        /// <summary>
        /// Places the panel one pixel below the label and sizes it to the rest of the parent.
        /// Example: parent 268, label top 80, label height 30 gives a panel at y=111 that is
        /// 268-80-30 = 158 high.
        /// </summary>
        public void SetLabelTipMessage(string msg) {
            lblTip.Visible = true;
            lblTip.Text = msg;
            _outputPanel.Height = _outputPanel.Parent.Height - lblTip.Top - lblTip.Height ;
            _outputPanel.Location = new Point(0, lblTip.Top + lblTip.Height + 1);
            _outputPanel.NeedResize = false;            
        }
        public void SetOutputPanelLoactionByLabelVisible(int labelHeight) {
            _outputPanel.Height = _outputPanel.Parent.Height - lblTip.Top - lblTip.Height;
            _outputPanel.Location = new Point(0, lblTip.Top + lblTip.Height + 1);            
        }
        /// <summary>
        /// Default layout with no tip: the panel goes at y=78, its height is the parent height
        /// minus 78, and it spans the full width. The tip is emptied and hidden, so
        /// OutputpanelReSize keeps choosing this branch.
        /// </summary>
        public void SetOutputPanelDefaultLocation() {      
            _outputPanel.Location = new Point(0, 78);
            _outputPanel.Height = _outputPanel.Parent.Height - 76 - 2;
            _outputPanel.Width = _outputPanel.Parent.Width;            
            lblTip.Text = string.Empty;
            lblTip.Visible = false;
        }
        /// <summary>
        /// Wraps msg to the label width with FormatMultiLineString and then measures the wrapped
        /// text, which gives the height the label would need; the using block disposes the
        /// Graphics.
        /// </summary>
        public int GetLabelMessageHeight(string msg) {
            using (Graphics g = lblTip.Parent.CreateGraphics()) {
                string s = Imps.Client.Mobile.Controls.ListControl.Common.FormatMultiLineString(g, msg, lblTip.Width, lblTip.Font);
                return (int)g.MeasureString(s, lblTip.Font).Height;
            }
        }
        /// <summary>
        /// For Single chats the tab shows NewName and oldName is ignored; for Multi chats every
        /// occurrence of oldName in the combined nickname text is replaced. Focus then returns to
        /// the input box.
        /// </summary>
        public void UpdateNickName(string oldName, string NewName) {
            if (_chattingContact._ChatType==ChatType.Single)
                _ChatTabControl.NickName = NewName;
            else if(_chattingContact._ChatType==ChatType.Multi)
                _ChatTabControl.NickName =_ChatTabControl.NickName.Replace(oldName, NewName);
            _outputPanel.tbInput.Focus();
        }
        public void UpdateInfo(string info) {
            _ChatTabControl.InfoText = info;
        }
        public void UpdateNickName() {
            _ChatTabControl.NickName = _chattingContact._NickName;
            _outputPanel.tbInput.Focus();
        }
        /// <summary>
        /// A null or empty tip from GetTipMessage hides the label and restores the default panel
        /// layout.
        /// </summary>
        public void UpdateTipMessage(Contact c) {
            string str = OutputPanelManager.GetTipMessage(c, _chattingContact._IsSendSms);
            if (str!=null && str.Length > 0)
                SetLabelTipMessage(str);
            else
                SetOutputPanelDefaultLocation();
        }
        /// <summary>
        /// The status image set first may be overwritten by SetChatTabControlImage, which reapplies
        /// images from the session's type; the nickname is then reloaded from the session.
        /// </summary>
        public void UpdateStatus(StatusType status) {            
            _ChatTabControl.StatusImage = ToolsUtility.getStatusImage(status, FriendsType.Friend);
            SetChatTabControlImage();
            UpdateNickName(string.Empty,_chattingContact._NickName);
            _ChatTabControl.Refresh();
        }
        /// <summary>
        /// Multi chats ignore contact status. Offline, hidden or saved contacts only get the
        /// voice-clip button set from their VoiceClip option, SMS-status contacts get it turned
        /// off, and when IsOfflineStatus holds the camera, file, voice-call and voice-clip buttons
        /// are all turned off. Any other case leaves the buttons as they were.
        /// </summary>
        public void UpdateStatus(Contact c) {
            if (_chattingContact._ChatType == ChatType.Multi)
                return;
            UpdateStatus(c._statuType);
            UpdateTipMessage(c);          
            if (c._statuType == StatusType.Offline || c._statuType == StatusType.ForbiddenOrHidden || c._statuType == StatusType.Saved)
                ChatPageButtonManager.SetVoiceClipButtonStatu(_outputPanel, 6, c.m_VoiceClip == OptionType.VoiceOpen);                
            else if (TreeViewPresenceChangeManager.IsSmsStatus(c, true))
                ChatPageButtonManager.SetVoiceClipButtonStatu(_outputPanel, 6, false);               
            else if (TreeViewPresenceChangeManager.IsOfflineStatus(c, true)) {               
                ChatPageButtonManager.SetCameraTransferButtonStatu(_outputPanel, 2, false);
                ChatPageButtonManager.SetFileTransferButtonStatu(_outputPanel, 1, false);
                ChatPageButtonManager.SetInviteVoiceCallButtonStatu(_outputPanel, 4, false);
                ChatPageButtonManager.SetVoiceClipButtonStatu(_outputPanel, 6, false);
            }           
        }
        public void UpdateVoiceClipOption() {
            UserInfo info = ContactsManager.GetUserDetailsByUri(_chattingContact._Uri);
            if(info!=null&& info.contact!=null)
                ChatPageButtonManager.SetVoiceClipButtonStatu(_outputPanel, 6, info.contact.m_VoiceClip == OptionType.VoiceOpen);
        }
        /// <summary>
        /// File transfer follows the contact's shared-content option, and the camera button
        /// additionally requires Camera.IsHaveCamera().
        /// </summary>
        public void UpdateShareContentOption() {
            UserInfo info = ContactsManager.GetUserDetailsByUri(_chattingContact._Uri);
            if (info != null && info.contact != null) {
                ChatPageButtonManager.SetFileTransferButtonStatu(_outputPanel, 1, info.contact.m_SharedContent == OptionType.VoiceOpen);
                ChatPageButtonManager.SetCameraTransferButtonStatu(_outputPanel, 2, Camera.IsHaveCamera() && info.contact.m_SharedContent == OptionType.VoiceOpen);
            }
        }
        /// <summary>
        /// The timestamp is the current short time when ChatCommonMethod.IsShowTime() is true,
        /// otherwise an empty string.
        /// </summary>
        public void AddMessage(string nickName,string msg ,MessageType messageType) {
            _chatFrm.Capture = true;
            _chatFrm.Capture = false;          
          
            OutputPanelManager.AddMessageToOutputPanel(nickName,msg,(ChatCommonMethod.IsShowTime())? DateTime.Now.ToShortTimeString():string.Empty,messageType,_outputPanel);           
        }      
        /// <summary>
        /// Adds one blank entry per unread message; a zero or negative count adds nothing.
        /// </summary>
        public void AddUnReadMessageCount(int count) {
            if (count != 0) {
                for (int i = 0; i < count; i++)
                    _ChatTabControl.AddNewMessage(" ");
            }
        }
        public void AddUnReadMessage(string msg) {
            _ChatTabControl.AddNewMessage(msg);            
        }
        /// <summary>
        /// Reapplies the nickname, images and button states from the session after its relation
        /// changes.
        /// </summary>
        public void UpdateRelationMobileToBuddy(StatusType status) {
            _ChatTabControl.NickName = _chattingContact._NickName;            
            SetChatTabControlImage();
            ChatPageButtonManager.VolidateAllButtonEnable(_outputPanel, _chattingContact);
            _ChatTabControl.Refresh();
        }
        /// <summary>
        /// Checks the stored call id first. Otherwise it converts the send manager's ID to an int:
        /// a conversion failure is swallowed and yields false, while a match is cached in _CallId
        /// so the next lookup hits the first check. Example: _CallId 0, ID "57", callId 57 returns
        /// true and sets _CallId to 57.
        /// </summary>
        public bool CheckUpCurrentSessionByCallId(int callId) {
            if (_chattingContact._CallId == callId)
                return true;
            else {
                if (_chattingContact._MessageInstance != null && _chattingContact._MessageInstance._IMSendManager != null) {
                    try {
                        int imcallid = Convert.ToInt32(_chattingContact._MessageInstance._IMSendManager.ID);
                        if (imcallid == callId) {
                            _chattingContact._CallId = callId;
                            return true;
                        }
                    }
                    catch {
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// A URI matches when it is the session's own URI or, for Multi chats only, when the send
        /// manager's uriList contains it.
        /// </summary>
        public bool CheckupMultiSessionByUri(string uri) {
            if (CheckUpCurrentSessionByUri(uri))
                return true;
            else if (_chattingContact._ChatType == ChatType.Multi && _chattingContact._MessageInstance != null && _chattingContact._MessageInstance._IMSendManager != null
                     && _chattingContact._MessageInstance._IMSendManager.uriList != null)
                if (_chattingContact._MessageInstance._IMSendManager.uriList.Contains(uri))
                    return true;
                else
                    return false;
            else
                return false;
        }
        public bool CheckUpCurrentSessionByUri(string uri) {
            if (_chattingContact._Uri == uri)
                return true;
            else
                return false;
        }
        public bool CheckUpCurrentSessionByIVRId(int ivrCallId) {
            if (_chattingContact._IVRCallId == ivrCallId)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Compares against _SmsNumber when it is non-null and non-empty, otherwise against
        /// _MobileNumber; ContactsManager.CheckEqualSmsNumber decides equality.
        /// </summary>
        public bool CheckUpCurrentSessionBySmsNumber(string smsNumber) {
            if (_chattingContact._SmsNumber != null && _chattingContact._SmsNumber.Length > 0)
                return ContactsManager.CheckEqualSmsNumber(_chattingContact._SmsNumber, smsNumber);
            else
                return ContactsManager.CheckEqualSmsNumber(_chattingContact._MobileNumber, smsNumber);
        }
    }
}
