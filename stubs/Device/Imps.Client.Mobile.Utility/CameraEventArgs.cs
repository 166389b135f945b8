// Stand-in for the phone: the event data of the OEM camera of older phones (Camera.CaptureCompleted).
using System;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// The picture a capture produced.
    /// </summary>
    public class CameraEventArgs : EventArgs
    {
        private string _path;

        public CameraEventArgs(string path)
        {
            _path = path == null ? string.Empty : path;
        }

        /// <summary>
        /// The picture's file; empty when no picture was taken.
        /// </summary>
        public string Path
        {
            get { return _path; }
        }
    }
}
