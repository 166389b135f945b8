// Stand-in for the phone: the camera library of the Lenovo ET880 phone. It takes a picture made in code
// (PhoneStore.TakePicture).
using System;

using Imps.Client.Mobile.Api;

namespace Imps.Client.Mobile.FetionApiCSharpWrap.Camera
{
    /// <summary>
    /// The Lenovo ET880 camera.
    /// </summary>
    public static class LenovoEt880Api
    {
        /// <summary>
        /// Takes a 640 x 480 picture into path; true when it was written.
        /// </summary>
        public static bool GetPhoto(string path)
        {
            if (path == null || path.Length == 0)
                return false;
            PhoneStore.TakePicture(path, 640, 480);
            return true;
        }
    }
}
