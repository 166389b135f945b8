/*
 * Lists file-download states, numbered 0 to 3 in declaration order.
 */
namespace Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor
{
    public enum fileDownloadStatus
    {
        Notified,
        Cancel,
        Failed,
        Completed
    }
}
