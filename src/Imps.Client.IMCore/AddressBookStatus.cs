/*
 * Stages of an address-book operation; only a download raises NotFound.
 */
namespace Imps.Client.IMCore
{
    /// <summary>
    /// 通讯录上传/下载的阶段。
    /// </summary>
    public enum AddressBookStatus
    {
        BeginOp,
        ContinueOp,
        EndOp,
        Cancel,
        Failed,
        NotFound
    }
}
