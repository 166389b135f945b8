// Stand-in for the phone: the event of the OEM camera of older phones (Camera.CaptureCompleted).
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// Handles the end of a capture.
    /// </summary>
    public delegate void CameraEventHandler(object sender, CameraEventArgs e);
}
