/*
 * Plays sound and vibration notifications for new messages and online prompts, each gated by a
 * flag in ToolsUtility._Configure. Bundled wav files under the application's Sounds folder are
 * played when they exist. When a file is missing, NotifyManager's default sound is played instead.
 */
using System;
using System.IO;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Sp
{
    public class ChatTabPageManager
    {
        #region 成员

        
        /// <summary>
        /// Both paths are resolved once, when the class is first used, relative to the application
        /// path.
        /// </summary>
        private static String _NewMessageFilePath = ToolsUtility.GetApplicationPath(@"Sounds\NewMessage.wav");
        private static String _OnlineFilePath = ToolsUtility.GetApplicationPath(@"Sounds\online.wav");
        #endregion
        #region 构造
        public ChatTabPageManager()
        {
        }
        #endregion

        #region 通知及开关声音
        /// <summary>
        /// With message sound on, the bundled file plays if present, otherwise SoundNotify plays
        /// the default sound. The vibration check runs in either case, whatever the sound setting.
        /// </summary>
        public static void MessageNotifyByFetionWav()
        {
            if (ToolsUtility._Configure.MsgSound)
            {
                if (File.Exists(ChatTabPageManager._NewMessageFilePath))
                    NotifyManager.GetNotifyManagerInstance().PlaySound(ChatTabPageManager._NewMessageFilePath);
                else
                    SoundNotify();
            }
            ShakeNotify();
        }

        public static void ShakeNotify()
        {
            if (ToolsUtility._Configure != null)
            {
                if (ToolsUtility._Configure.MsgShake)
                    NotifyManager.GetNotifyManagerInstance().PlayShake();
            }
        }

        /// <summary>
        /// Returns at once when online prompts are off. Otherwise it plays the bundled online
        /// sound, or the default sound if that file is missing.
        /// </summary>
        public static void SoundNotifyByOnline()
        {
            if (!ToolsUtility._Configure.OnlinePrompt)
                return;
            if (File.Exists(ChatTabPageManager._OnlineFilePath))
                NotifyManager.GetNotifyManagerInstance().PlaySound(ChatTabPageManager._OnlineFilePath);
            else
                NotifyManager.GetNotifyManagerInstance().PlaySound();
        }

        /// <summary>
        /// Plays the default sound only when a configuration exists and message sound is enabled.
        /// </summary>
        public static void SoundNotify()
        {
            if (ToolsUtility._Configure != null)
            {
                if (ToolsUtility._Configure.MsgSound)
                    NotifyManager.GetNotifyManagerInstance().PlaySound();
            }
        }
        #endregion
    }
}
