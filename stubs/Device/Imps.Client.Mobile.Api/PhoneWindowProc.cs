// Stand-in for the phone: the window procedure of an in-process window of the stand-in phone (see PhoneStore).
using System;

namespace Imps.Client.Mobile.Api
{
    /// <summary>
    /// Handles a window message sent through PhoneStore.SendMessage; returns the message result.
    /// </summary>
    public delegate int PhoneWindowProc(int msg, IntPtr wParam, IntPtr lParam);
}
