/*
 * Numbers presence states with the server's status codes, many of them under several alias names,
 * with gaps between -1 and 1004. Unknow is -1, so a zeroed or unset StatusType reads as Offline,
 * not Unknow.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 在线状态（飞信状态码）。
    /// </summary>
    public enum StatusType
    {
        /// <summary>未知</summary>
        Unknow = -1,
        /// <summary>离线</summary>
        Offline = 0,
        UCS_OFFLINE = Offline,
        ST_OFFLINE = Offline,
        /// <summary>短信在线</summary>
        SMS = 1,
        Sms = SMS,
        NotOnline = SMS,
        OutOfWatchlist = SMS,
        SmsReceive = SMS,
        /// <summary>
        /// ST_INVALID_STATE and the other names in this group are all the SMS value 1.
        /// </summary>
        ST_INVALID_STATE = SMS,
        /// <summary>离开</summary>
        Away = 100,
        UCS_AWAY = Away,
        ST_AWAY = Away,
        /// <summary>在线</summary>
        Online = 400,
        UCS_ONLINE = Online,
        NotAppearMe = Online,
        ST_ONLINE = Online,
        OnlineSmsReceive = Online,
        /// <summary>想聊天</summary>
        Chat_With_Friends = 450,
        /// <summary>接听电话</summary>
        On_the_Phone = 500,
        OnThePhone = On_the_Phone,
        /// <summary>忙碌</summary>
        Busy = 600,
        UCS_BUSY = Busy,
        ST_BUSY = Busy,
        /// <summary>隐身</summary>
        Invisible = 895,
        Hidden = Invisible,
        /// <summary>飞信群</summary>
        PGGroup = 1000,
        /// <summary>互动</summary>
        Interaction = 1001,
        /// <summary>被禁止</summary>
        Forbidden = 1002,
        /// <summary>
        /// ForbiddenOrHidden and Saved have their own values and no alias.
        /// </summary>
        ForbiddenOrHidden = 1003,
        Saved = 1004
    }
}
