/*
 * Holds process-wide static state for the client forms: one shared IMCore.NetClient, the manager
 * objects obtained from it, and several in-memory lists for pending operations, contact display
 * names, added-buddy responses and IVR invites. Most getters create their object lazily with a
 * null check, a lock and a second null check before assigning. GetServerSipApiInstance must have
 * produced a NetClient before the permission, messenger, contacts and accounts getters run, since
 * those read _NetClient directly. ClearNetClientData drops the client and several managers so the
 * next getter call fetches fresh ones, while ClearMemoryReosurce empties the lists but keeps the
 * same collection objects.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;

using Imps.Client.Mobile.Util;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Sp
{
	/// <summary>
	/// This class contains all methods that are shared by the forms.
	/// </summary>
	public class Common
	{
		#region 成员变量
		/// <summary>
		/// IMCore的为一个对象。
		/// </summary>
		public static IMCore.NetClient _NetClient = null;
		/// <summary>
		/// 定义互斥锁
		/// </summary>
		private static object _classLock = new object(); 
		/// <summary>
		/// Used only by GetServerSipApiInstance and GetPGGroupManager; the other lazy getters share
		/// _classLock, and the news manager has its own. GetPGGroupManager calls
		/// GetServerSipApiInstance while holding this lock, and a C# lock is re-entrant on the same
		/// thread, so that nested lock does not block.
		/// </summary>
		private static object _classLock1 = new object();
		private static object _newsInfoLock = new object();
		/// <summary>
		/// 账户管理器，包含注册、登陆和登出等处理。
		/// </summary>
		private static IMCore.AccountsManager _accountsManager = null;
		/// <summary>
		/// 联系人管理器，包含对联系人的增、删、改、消息接收处理等。
		/// </summary>
		private static IMCore.ContactManager _contactManager = null;

		/// <summary>
		/// 消息管理器，包含发送消息和接收消息处理
		/// </summary>
		private static IMCore.Messenger _Messager = null;
		/// <summary>
		/// 动作集合容器
		/// </summary>
		private static HybridDictionary _sendOperatorList = null;
		/// <summary>
		/// 联系人昵称控制
		/// </summary>
		private static HybridDictionary _buddyLocalNameIndicator = null;

		private static Imps.Client.IMCore.PermissionManager _permissionManager = null;

		private static ArrayList _arlBeAddedResponseList = null;

		private static ListDictionary _IVRList = null;

		/// <summary>
		/// Starts true; CheckSmsModleIVRTimeOut sets it false when a timeout begins and back to
		/// true after 60 seconds.
		/// </summary>
		public static Boolean _IsIVREndInvited = true;


		/// <summary>
		/// 是否注册过IMS网络“飞信”
		/// </summary>
		public static bool _IsAlreadyRegister = false;
		private static CheckSmsModleIVRTimeOut _checkSmsModelIVRTimeOut;

		public static bool _IsSmsRegister = false;
		public static Imps.Client.Mobile.Util.LoginModel _loginStatu = LoginModel.Bustline;
		private static Imps.Client.IMCore.HttpManager _httpManager = null;

		public static Imps.Client.Mobile.Utility.LogoutType _MyLogtouType = LogoutType.UserLogoutBeforeLogin;
		public static Imps.Client.Mobile.Util.LoginStatu _MyLoginStatus	;

		public static Imps.Client.Mobile.Util.ELiveUpdate _isForceLiveUpdate = ELiveUpdate.None;


		public static ListDictionary GetIVRInviteList()
		{
			// Created once and reused; ClearMemoryReosurce empties it without replacing it, so
			// references that callers hold stay valid.
			if(_IVRList == null)
			{
				lock (_classLock) 
				{
					if(_IVRList == null)
					{
						_IVRList = new ListDictionary();
					}
				}
			}
			return (ListDictionary)_IVRList;
		}

		/// <summary>
		/// 获取RegistrationManager的实例
		/// </summary>
		/// <returns></returns>
		public static IMCore.RegistrationManager GetRegistrationManagerInstance()
		{

			// Not cached: each call asks the current NetClient for its registration manager, so it
			// follows a new client after ClearNetClientData.
			return GetServerSipApiInstance().GetRegistrationManager();

		}

		/// <summary>
		/// HttpManagerInstance的实例,若HttpManagerInstance不存在则创建它
		/// </summary>
		/// <returns></returns>
		public static IMCore.HttpManager GetHttpManagerInstance()
		{	
			if (_httpManager == null)
			{
				lock (_classLock) 
				{
					if(_httpManager == null)
					{
						_httpManager = GetServerSipApiInstance().GetHttpManager();
					}
				}
			}
			return _httpManager;
		}
		/// <summary>
		/// PermissionManagerInstance的实例,若PermissionManagerInstance不存在则创建它
		/// </summary>
		/// <returns></returns>
		public static IMCore.PermissionManager GetPermissionManager()
		{
			if (_permissionManager == null)
			{
				lock (_classLock) 
				{
					if(_permissionManager == null)
					{
						// Reads _NetClient directly rather than through GetServerSipApiInstance,
						// so calling this before the client exists throws NullReferenceException.
						_permissionManager = _NetClient.GetPermissionManager();
					}
				}
			}
			return _permissionManager;
		}

		/// <summary>
		/// MessagerInstance的实例,若MessagerInstance不存在则创建它
		/// </summary>
		/// <returns></returns>
		public static IMCore.Messenger GetMessagerInstance()
		{
			if(_Messager == null)
			{
				lock (_classLock) 
				{
					if(_Messager == null)
					{
						// Same direct read of _NetClient as GetPermissionManager.
						_Messager = _NetClient.GetMessenger();
					}
				}
			}
			return _Messager;
		}
		/// <summary>
		/// SendOperatorListInstance的实例,若SendOperatorListInstance不存在则创建它
		/// </summary>
		/// <returns></returns>
		public static HybridDictionary GetSendOperatorListInstance()
		{
			if(_sendOperatorList == null)
			{
				lock (_classLock) 
				{
					if(_sendOperatorList == null)
					{
						_sendOperatorList = new HybridDictionary();
					}
				}
			}
			return _sendOperatorList;
		}

		/// <summary>
		/// BuddyLocalNameIndicator的实例,若BuddyLocalNameIndicatorInstance不存在则创建它
		/// </summary>
		/// <returns></returns>
		public static HybridDictionary GetBuddyLocalNameIndicator()
		{
			if(_buddyLocalNameIndicator == null)
			{
				lock (_classLock) 
				{
					if(_buddyLocalNameIndicator == null)
					{
						_buddyLocalNameIndicator = new HybridDictionary();
					}
				}
			}
			return _buddyLocalNameIndicator;
		}
		/// <summary>
		/// ContactsManagerInstance的实例,若ContactsManagerInstance不存在则创建它
		/// </summary>
		/// <returns></returns>
		public static IMCore.ContactManager GetContactsManagerInstance()
		{
			if(_contactManager == null)
			{
				lock (_classLock) 
				{
					if(_contactManager == null)
					{
						// Same direct read of _NetClient as GetPermissionManager;
						// GetServerSipApiInstance may already have filled this field.
						_contactManager = _NetClient.GetContactManager();
					}
				}
			}

			return _contactManager;
		}

		/// <summary>
		/// AccountsManagerInstance的实例,若AccountsManagerInstance不存在则创建它
		/// </summary>
		/// <returns></returns>
		public static IMCore.AccountsManager GetAccountsManagerInstance()
		{

			if(_accountsManager == null)
			{
				lock (_classLock) 
				{
					if(_accountsManager == null)
					{
						// Same direct read of _NetClient as GetPermissionManager.
						_accountsManager = _NetClient.GetAccountsManager();
					}
				}
			}
			return _accountsManager;
		}		

		/// <summary>
		/// 获取AddressBookManager的实例
		/// </summary>
		/// <returns></returns>
		public static IMCore.AddressBookManager GetAddressBookManager()
		{
            return GetServerSipApiInstance().GetAddressBookManager();
		}

		/// <summary>
		/// IMCoreClass的一个实例
		/// </summary>
		/// <returns></returns>
		public static IMCore.NetClient GetServerSipApiInstance()
		{																								
			if (_NetClient == null)
			{
				lock (_classLock1)
				{
					if(_NetClient == null)
					{
						// The client comes from IMCore.ManagerInstance, and the contact manager
						// and messenger are filled here too unless already set, so their getters
						// later return these same objects.
						_NetClient = IMCore.ManagerInstance.IMCoreNetClient;

						if(_contactManager == null)
						{
							_contactManager = _NetClient.GetContactManager();
						}

						if(_Messager == null)
						{
							_Messager = _NetClient.GetMessenger();
						}   
					}
				}
			}
			return _NetClient;
		}
		private static IMCore.PGGroupManager _pgGroupManager = null;
		public static IMCore.PGGroupManager GetPGGroupManager()
		{
			if (_pgGroupManager == null)
			{
				lock (_classLock1)
				{
					if (_pgGroupManager == null)
					{
						_pgGroupManager = GetServerSipApiInstance().GetPGGroupManager();
					}
				}
			}
			return _pgGroupManager;
		}


		
		private static Imps.Client.IMCore.NewsInfoManager _pNewsInfoManager = null;
		public static IMCore.NewsInfoManager GetNewsInfoManager()
		{
			if (_pNewsInfoManager == null)
			{
				// Locks _newsInfoLock, so it does not wait on the other lazy getters except
				// through the _classLock1 taken inside GetServerSipApiInstance.
				lock(_newsInfoLock)
				{
					if (_pNewsInfoManager == null)
					{
						_pNewsInfoManager = GetServerSipApiInstance().GetNewsInfoManager();
					}
				}
			}
			return _pNewsInfoManager;
		}


		/// <summary>
		/// 清空_NetClient, _accountsManager, _contactManager, _Messager, _permissionManager, _httpManager
		/// </summary>
		public static void ClearNetClientData()
		{
			// Only drops references, and the next getter call rebuilds each one. _pgGroupManager
			// and _pNewsInfoManager are not cleared here, so those getters keep returning the
			// objects fetched from the earlier client.
			_NetClient = null;
			_accountsManager = null;
			_contactManager = null;
			_Messager = null;
			_permissionManager = null;
            _httpManager = null;
		}

		/// <summary>
		/// 返回被添加者的回应消息，如：接受被添加者请求等操作
		/// </summary>
		/// <returns></returns>
		public static ArrayList GetBeAddedResponseList()
		{
			if(_arlBeAddedResponseList == null)
			{
				lock (_classLock) 
				{
					if(_arlBeAddedResponseList == null)
					{
						_arlBeAddedResponseList = new ArrayList();
					}
				}
			}
			return _arlBeAddedResponseList;
		}

		#region 用户资料
		/// <summary>
		/// 好友手机状态的显示文字
		/// </summary>
		public static string GetMobileDeviceStatus(MobileDeviceStatus status)
		{
			// Online maps to "powered on" and Offline to "powered off"; any other value is shown
			// as "unavailable".
			switch (status)
			{
				case MobileDeviceStatus.Online:
					return "开机";
				case MobileDeviceStatus.Offline:
					return "关机";
				default:
					return "不可用";
			}
		}

		/// <summary>
		/// 把source的资料（及其contact的资料）复制到target
		/// </summary>
		public void CopyUserInfo(UserInfo target, UserInfo source)
		{
			// A null on either side makes the whole copy a no-op.
			if (target == null || source == null)
				return;
			target.ivr_enabled = source.ivr_enabled;
			target.Enable_Group = source.Enable_Group;
			target.provsioning = source.provsioning;
			target.Name = source.Name;
			target.Province = source.Province;
			target.age = source.age;
			target.lunar_animal = source.lunar_animal;
			target.BloodType = source.BloodType;
			target.BirthDate = source.BirthDate;
			target.birthday_valid = source.birthday_valid;
			target.primary_email = source.primary_email;
			target.work_email = source.work_email;
			target.personal_email = source.personal_email;
			target.other_email = source.other_email;
			target.work_phone = source.work_phone;
			target.home_phone = source.home_phone;
			target.other_phone = source.other_phone;
			target.Company = source.Company;
			target.Company_website = source.Company_website;
			target.job_title = source.job_title;
			target.Photo_Path = source.Photo_Path;
			target._Is_Photo_Default = source._Is_Photo_Default;
			target.PhotoData = source.PhotoData;
			// The profile fields above are already copied at this point; a null contact on either
			// side skips only the contact-level fields.
			if (target.contact == null || source.contact == null)
				return;
			target.contact._Sid = source.contact._Sid;
			target.contact._nickName = source.contact._nickName;
			target.contact._presence = source.contact._presence;
			target.contact._genderType = source.contact._genderType;
			target.contact.MobileNo = source.contact.MobileNo;
			target.contact._ScoreLevel = source.contact._ScoreLevel;
			target.contact._mobile_status = source.contact._mobile_status;
			target.contact.ColorRing = source.contact.ColorRing;
			// A null face in the source leaves the target's existing face in place instead of
			// clearing it.
			if (source.contact._userFace != null)
				target.contact._userFace = source.contact._userFace;
		}
		#endregion

		#region 释放内存资源
		/// <summary>
		/// 释放内存相关资源
		/// </summary>
		public static void ClearMemoryReosurce()
		{
			// Each getter creates its collection if needed, so this works even before first use;
			// the collections are emptied, not replaced.
			GetSendOperatorListInstance().Clear();

			GetBuddyLocalNameIndicator().Clear();

			GetBeAddedResponseList().Clear();
			
			GetIVRInviteList().Clear();
		}
		#endregion

		#region 限制文字长度
		/// <summary>
		/// 获取聊天窗口可输入的最大长度
		/// </summary>
		/// <returns></returns>
		public static int GetChatInputMaxLength()
		{
			// Falls back to 400 when the config, its Parameters or max_msg_length is missing or
			// not numeric; e.g. "500" returns 500.
			if ((Utility.ToolsUtility._systemConfig != null) && (Utility.ToolsUtility._systemConfig.Parameters != null)
				&& (Utility.ToolsUtility._systemConfig.Parameters.max_msg_length != null)
				&& Microsoft.VisualBasic.Information.IsNumeric(Utility.ToolsUtility._systemConfig.Parameters.max_msg_length))
			{
				return Convert.ToInt32(Utility.ToolsUtility._systemConfig.Parameters.max_msg_length);
			}
			return 400;
		}

		/// <summary>
		/// 获取发送短信可输入最大长度
		/// </summary>
		/// <returns></returns>
		public static int GetSendSmsMaxLength()
		{
			// Falls back to 180 when the value is missing or empty; any other text goes straight
			// to int.Parse, so e.g. "abc" throws FormatException.
			if ((Utility.ToolsUtility._systemConfig != null) && (Utility.ToolsUtility._systemConfig.Parameters != null) && (Utility.ToolsUtility._systemConfig.Parameters.max_sms_length != null) 
				&& (Utility.ToolsUtility._systemConfig.Parameters.max_sms_length != ""))
			{
				return int.Parse(Utility.ToolsUtility._systemConfig.Parameters.max_sms_length);
			}
			return 180;
		}
		#endregion

		#endregion

		#region chatform锁
		/// <summary>
		/// Shared lock object exposed for chat form code; nothing in this class locks on it.
		/// </summary>
		public static object _chatLock = new object();
		#endregion
	}
}
