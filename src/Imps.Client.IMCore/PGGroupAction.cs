/*
 * Names the kinds of group event and reply that PGGroupManager raises. HandlePush also parses
 * pushed action names into it, ignoring case.
 */
namespace Imps.Client.IMCore
{
    /// <summary>
    /// 飞信群事件的种类。
    /// </summary>
    public enum PGGroupAction
    {
        Apply,
        ApplyResult,
        GetInfo,
        GetList,
        Search,
        PresenceChanged,
        Deleted,
        Quit,
        RejectPGGroup,
        QuitResp,
        Kick,
        JoinPGGroupSuccess
    }
}
