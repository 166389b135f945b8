/*
 * Runs a 60-second IVR invite timeout on a background thread. CheckIVRTimeOut clears
 * Common._IsIVREndInvited, and the thread sleeps sixty one-second steps. It then sets the flag
 * back to true and raises SmsModleIVRTimeOutFunction on that thread if anyone subscribed.
 */
using System;
using System.Threading;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Sp;

namespace Imps.Client.Mobile.Sp
{
	public class CheckSmsModleIVRTimeOut
	{
		public CheckSmsModleIVRTimeOut()
		{
		}

		public void CheckIVRTimeOut()
		{
			Common._IsIVREndInvited = false;
			Thread thread = new Thread(new ThreadStart(TimeOutStart));
			thread.Start();
		}

		private void TimeOutStart()
		{
			for(int i=60;i>0;i--)
			{
				Thread.Sleep(1*1000);
			}
			Common._IsIVREndInvited = true;
			if(SmsModleIVRTimeOutFunction != null)
			{
				SmsModleIVRTimeOutFunction(this,new SmsModleIVRTimeOutEventArgsEx());
			}
		}

		public event SmsModleIVRTimeOutHandler SmsModleIVRTimeOutFunction;
	}

	class SmsModleIVRTimeOutEventArgsEx : EventArgs
	{

	}
}
