// Stand-in for the phone: the OEM camera of older phones (Windows Mobile 2003). The stand-in phone has a camera;
// a capture writes a picture made in code (PhoneStore.TakePicture).
using System;
using System.IO;

using Imps.Client.Mobile.Api;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// The phone's camera.
    /// </summary>
    public class Camera
    {
        private Resolution _resolution = Resolution.vgaland640x480;

        /// <summary>
        /// Raised when a capture is over.
        /// </summary>
        public event CameraEventHandler CaptureCompleted;

        /// <summary>
        /// Size of the pictures.
        /// </summary>
        public Resolution Resolution
        {
            get { return _resolution; }
            set { _resolution = value; }
        }

        /// <summary>
        /// Whether the phone has a camera.
        /// </summary>
        public static bool IsHaveCamera()
        {
            return PInvokeLib.GetDeviceType() != "Microsoft DeviceEmulator";
        }

        /// <summary>
        /// Takes a picture into folder and raises CaptureCompleted with its path.
        /// </summary>
        public void Capture(string folder, CaptureType type)
        {
            int width = _resolution == Resolution.Res160x120 ? 160 : 640;
            int height = _resolution == Resolution.Res160x120 ? 120 : 480;
            string name = "IMG_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            string file = Path.Combine(folder, name + ".jpg");
            for (int i = 1; File.Exists(file); i++)
                file = Path.Combine(folder, name + "_" + i + ".jpg");
            PhoneStore.TakePicture(file, width, height);
            if (CaptureCompleted != null)
                CaptureCompleted(this, new CameraEventArgs(file));
        }
    }
}
