/*
 * A lazily created singleton whose sound and vibration calls record events through
 * PhoneStore.Record instead of playing them. Each record holds a category, an action and a detail
 * string. SoundNotifyByOnline does nothing until ToolsUtility._Configure is set, and then hands
 * off to ChatTabPageManager.
 */
using System;
using Imps.Client.Mobile.Api;
using Imps.Client.Mobile.Sp;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 声音和振动提示。手机上的部分（提示音、振动）记到模拟手机的 device.log：Mono 在没有声卡的机器上播放 .wav 时一直空转，不返回。
    /// </summary>
    public class NotifyManager
    {
        private static NotifyManager _instance;
        private static readonly object _lock = new object();

        private NotifyManager()
        {
        }

        /// <summary>
        /// 唯一的实例。
        /// </summary>
        public static NotifyManager GetNotifyManagerInstance()
        {
            // Creation is locked so that callers racing on first use share one instance.
            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = new NotifyManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 播放一个 .wav 文件。
        /// </summary>
        public void PlaySound(string wavPath)
        {
            // A null path is recorded as an empty string, so the record always has a detail
            // string.
            PhoneStore.Record("Sound", "Play", wavPath == null ? string.Empty : wavPath);
        }

        /// <summary>
        /// 播放默认的新消息提示音。
        /// </summary>
        public void PlaySound()
        {
            PhoneStore.Record("Sound", "Beep", "new message");
        }

        /// <summary>
        /// 振动。
        /// </summary>
        public void PlayShake()
        {
            PhoneStore.Record("Vibrate", "Shake", "new message");
        }

        /// <summary>
        /// 好友上线的提示音（按设置“上线提示”）。
        /// </summary>
        public void SoundNotifyByOnline()
        {
            // Returns without any notification while no settings have been loaded.
            if (ToolsUtility._Configure == null)
            {
                return;
            }
            ChatTabPageManager.SoundNotifyByOnline();
        }
    }
}
