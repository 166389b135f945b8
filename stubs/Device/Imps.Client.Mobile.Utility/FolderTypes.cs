// Stand-in for the phone: the special folders of Windows Mobile (PInvokeLib.GetFolderPath).
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// A special folder of the phone.
    /// </summary>
    public enum FolderTypes
    {
        /// <summary>\My Documents</summary>
        MyDocuments
    }
}
