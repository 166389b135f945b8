// Stand-in for the phone: the picture sizes of the OEM camera of older phones (Camera).
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// Size of the pictures the camera takes.
    /// </summary>
    public enum Resolution
    {
        /// <summary>160 x 120</summary>
        Res160x120,

        /// <summary>640 x 480, landscape</summary>
        vgaland640x480
    }
}
