/*
 * Wraps IMCore event-argument objects in EventArgs subclasses so this layer can raise its own
 * events that carry them. Each wrapper stores the object passed to its constructor and returns
 * that same reference from a read-only property, with no check, so a null argument comes back as
 * null. SmsInfoArgsEx carries a plain string instead, and EventArgsEx itself has no members.
 */
using System;
using Imps.Client.Mobile.Utility;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Api.Poom;

namespace Imps.Client.Mobile.Sp
{
	/// <summary>
	/// Holds no state or behaviour and, unlike the other classes here, does not derive from
	/// EventArgs.
	/// </summary>
	public class EventArgsEx
	{
		public EventArgsEx()
		{ 
		}
	}

	/// <summary>
	/// The wrapped object can only be set through the constructor; the class exposes no setter.
	/// </summary>
	public class AccountChangeEventArgsEx : EventArgs
	{
		private IMAccountsEventArgs _imAccountsEventArgs = null;

		public AccountChangeEventArgsEx(IMAccountsEventArgs imAccountsEventArgs)
		{
			this._imAccountsEventArgs = imAccountsEventArgs;
		}

		public IMAccountsEventArgs MyIMAccountEventArgs
		{
			get
			{
				return this._imAccountsEventArgs;
			}
		}
	}

	public class MessageEventArgsEx : EventArgs
	{
		private IMMessengerEventArgs _iMMessengerEventArgs = null;

		public MessageEventArgsEx(IMMessengerEventArgs imMessengerEventArgs)
		{
			this._iMMessengerEventArgs = imMessengerEventArgs;
		}

		public IMMessengerEventArgs MyIMMessengerEventArgs
		{
			get
			{
				return this._iMMessengerEventArgs;
			}
		}
	}

	public class PermissionChangeEventArgs : EventArgs
	{
		private IMPermissionEventArgs _imPermissionEventArgs = null;

		public PermissionChangeEventArgs(IMPermissionEventArgs imPermissionEventArgs)
		{
			this._imPermissionEventArgs = imPermissionEventArgs;
		}

		public IMPermissionEventArgs MyIMPermissionEventArgs
		{
			get
			{
				return this._imPermissionEventArgs;
			}
		}
	}

	public class PresenceEventArgsEx : EventArgs
	{
		private IMPresenceEventArgs _imPresenceEventArgs = null;

		public PresenceEventArgsEx(IMPresenceEventArgs imPresenceEventArgs)
		{
			this._imPresenceEventArgs = imPresenceEventArgs;
		}

		public IMPresenceEventArgs MyPresenceEventArgs
		{
			get
			{
				return this._imPresenceEventArgs;
			}
		}
	}

	public class IMContactChangeEventArgsEx : EventArgs
	{
		private IMContactEventArgs _contactEventArgs = null;

		public IMContactChangeEventArgsEx(IMContactEventArgs imContactEventArgs)
		{
			this._contactEventArgs = imContactEventArgs;
		}

		public IMContactEventArgs MyContactEventArgs
		{
			get
			{
				return this._contactEventArgs;
			}
		}
	}

	public class IMContactNotifyArgsEx : EventArgs
	{
		private IMContactNotifyArgs _IMContactNotifyArgs = null;

		public IMContactNotifyArgsEx(IMContactNotifyArgs imContactNotifyArgs)
		{
			this._IMContactNotifyArgs = imContactNotifyArgs;
		}

		public IMContactNotifyArgs MyIMContactNotifyArgs
		{
			get
			{
				return this._IMContactNotifyArgs;
			}
		}
	}

	/// <summary>
	/// The text is returned exactly as it was given to the constructor.
	/// </summary>
	public class SmsInfoArgsEx : EventArgs
	{
		private string _smsInfo;

		public SmsInfoArgsEx(string smsInfo)
		{
			this._smsInfo = smsInfo;
		}

		public string SmsInfo
		{
			get
			{
				return _smsInfo;
			}
		}
	}

    //头像上传通知类
    internal class PortraitChangedEventArgsEx : EventArgs
    {
        /// <summary>
        /// The enclosing class is internal, so only code in this assembly can create or receive
        /// these arguments.
        /// </summary>
        private ShareContentEventArgs _ShareContentEventArgs = null;

        public PortraitChangedEventArgsEx(ShareContentEventArgs p_ShareContentEventArgs)
        {
            this._ShareContentEventArgs = p_ShareContentEventArgs;
        }

        public ShareContentEventArgs MyShareContentEventArgs
        {
            get
            {
                return this._ShareContentEventArgs;
            }
        }
    }
}
