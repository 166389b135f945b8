// Stand-in for the phone: what the OEM camera of older phones takes (Camera).
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// What the camera takes.
    /// </summary>
    public enum CaptureType
    {
        /// <summary>A still picture.</summary>
        Still,

        /// <summary>A still picture (other name).</summary>
        Image = Still
    }
}
