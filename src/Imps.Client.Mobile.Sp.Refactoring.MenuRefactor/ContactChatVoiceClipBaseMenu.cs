/*
 * Creates a cancel menu item for voice-clip recording. Clicking it sets
 * ToolsUtility.IsCancelRecord, calls ChatManager.RecordVoiceMessage with the chat window's output
 * panel, and then focuses that panel's input box.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Sp.ChatManage;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    public class ContactChatVoiceClipBaseMenuItem
    {
        public ContactChatVoiceClipBaseMenuItem()
        { }

        public MenuItem GetVoiceClipBaseItem()
        {
            MenuItem miCancelSoundClip = new MenuItem();
            miCancelSoundClip.Text = "取消";
            miCancelSoundClip.Click += new EventHandler(miCancelVoiceClip_Click);
            return miCancelSoundClip;
        }

        private void miCancelVoiceClip_Click(object sender, EventArgs e)
        {
            // The flag is raised before RecordVoiceMessage is called, so it is already set when
            // that call runs.
            Imps.Client.Mobile.Utility.ToolsUtility.IsCancelRecord = true;
            ChatManager.RecordVoiceMessage(ChatFrmManager.GetChatFrmManagerInstance()._outputPanel);
            ChatFrmManager.GetChatFrmManagerInstance()._outputPanel.tbInput.Focus();
        }
    }
}
