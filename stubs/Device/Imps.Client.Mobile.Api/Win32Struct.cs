// Stand-in for the phone: the Win32 structures of the project's P/Invoke wrapper (coredll.dll on Windows Mobile).
using System;

namespace Imps.Client.Mobile.Api
{
    /// <summary>
    /// Holder of the Win32 structures the wrappers pass around.
    /// </summary>
    public class Win32Struct
    {
        /// <summary>
        /// The data of a WM_COPYDATA message: an integer token and a string.
        /// </summary>
        public struct COPYDATASTRUCT
        {
            /// <summary>Token of the data (the receiver casts it to its enum).</summary>
            public int dwData;

            /// <summary>Byte length of the data (UTF-16).</summary>
            public int cbData;

            private string _data;

            /// <summary>
            /// Reads the payload that the sender put behind lParam (PhoneStore.SendCopyData); empty when there is none.
            /// </summary>
            public COPYDATASTRUCT(IntPtr lParam)
            {
                object payload = PhoneStore.GetCopyData(lParam);
                if (payload is COPYDATASTRUCT)
                {
                    COPYDATASTRUCT cd = (COPYDATASTRUCT)payload;
                    dwData = cd.dwData;
                    cbData = cd.cbData;
                    _data = cd._data;
                }
                else
                {
                    dwData = -1;
                    cbData = 0;
                    _data = string.Empty;
                }
            }

            /// <summary>
            /// The payload a sender hands over.
            /// </summary>
            public COPYDATASTRUCT(int token, string data)
            {
                dwData = token;
                _data = data == null ? string.Empty : data;
                cbData = _data.Length * 2;
            }

            /// <summary>
            /// The string carried by the message.
            /// </summary>
            public override string ToString()
            {
                return _data == null ? string.Empty : _data;
            }
        }
    }
}
