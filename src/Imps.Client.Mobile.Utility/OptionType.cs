namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 好友的选项开关（语音留言、共享文件）。
    /// </summary>
    public enum OptionType
    {
        /// <summary>关闭</summary>
        Off = 0,
        /// <summary>开启</summary>
        On = 1,
        VoiceOpen = On
    }
}
