/*
 * Declares an event-handler delegate that takes a sender and plain EventArgs.
 */
using System;

namespace Imps.Client.Mobile.Sp
{
    public delegate void SmsModleIVRTimeOutHandler(object sender, EventArgs e);
}
