/*
 * Sends client requests for services, permissions, groups, contacts, blacklist and friend matching
 * through the IMCore managers obtained from Common, and records each pending request in Common's
 * send-operator list. Every request path turns the manager call's return value into a string and
 * adds it as the key, with a fixed operation name such as "AddGroup" as the value. One shared
 * instance comes from GetFunctionWorkInstance. A few methods store their arguments in instance
 * fields and start a thread whose method reads those fields, so the request runs off the caller's
 * thread.
 */
using System;
using System.Threading;
using System.Collections;
using Imps.Client.Mobile.Utility;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Util;

namespace Imps.Client.Mobile.Sp
{
	/// <summary>
	/// 功能模块界面操作多线程
	/// </summary>
	public class WorkThread
	{
		#region 构造方法
		/// <summary>
		/// WorkThread的构造方法。
		/// </summary>
		private WorkThread()
		{
		}
		#endregion

		#region 开通检索服务
		/// <summary>
		/// 开通检索服务
		/// </summary>
		public void WorkThreadOpenSearchService()
		{	
			// HybridDictionary.Add throws ArgumentException when the key is already present, so
			// two calls whose results give the same string cannot both be recorded.
			string strField = Common.GetAccountsManagerInstance().SubscribeService("FriendMatching").ToString();
			Common.GetSendOperatorListInstance().Add(strField, "OpenSearchService");
		}

		/// <summary>
		/// 关闭检索服务
		/// </summary>
		public void WorkThreadCloseSearchService()
		{
           string strField = Common.GetAccountsManagerInstance().UnscribeService("FriendMatching").ToString();
			Common.GetSendOperatorListInstance().Add(strField,"CloseSearchService");

        }

		#endregion

		#region 开通通讯录服务
		/// <summary>
		/// 开通通讯录服务
		/// </summary>
        public void WorkThreadOpenAddressBookService()
        {
			// Uses the service identifier "7" where the friend-matching calls use a name; the
			// close call below passes the same identifier.
			string strField = Common.GetAccountsManagerInstance().SubscribeService("7").ToString();
			Common.GetSendOperatorListInstance().Add(strField, "OpenAddressBookService");

        }

		/// <summary>
		/// 关闭通讯录服务
		/// </summary>
        public void WorkThreadCloseAddressBookService()
        {
			string strField = Common.GetAccountsManagerInstance().UnscribeService("7").ToString();
			Common.GetSendOperatorListInstance().Add(strField, "CloseAddressBookService");
        }
		#endregion

		#region 退出飞聊
		public void WorkThreadCloseFemoo()
		{
			// Goes through the registration manager, which Common fetches fresh from the current
			// NetClient on each call, unlike the cached accounts manager.
			string strField = Common.GetRegistrationManagerInstance().UnSubscribeIIC().ToString();
            Common.GetSendOperatorListInstance().Add(strField, "CloseFemooService");
        }

		#endregion

		#region 修改个人属性
		/// <summary>
		/// 修改个人属性
		/// </summary>
		public static void ChangeOwnerDetailInfo(UserInfoConfig userInfo)
		{
			// Static, unlike the other request methods, so it can be called without
			// GetFunctionWorkInstance.
			string strField = Common.GetAccountsManagerInstance().SetPersonalInfo(userInfo).ToString();
			Common.GetSendOperatorListInstance().Add(strField, "ChangeBaseInfo");
        }

		public void ChangePhraseWorkThread(System.Collections.ArrayList phrases)
		{
			// Only phrases and PhrasesVersion are set on a new UserInfoConfig before it is passed
			// to SetPersonalConfig.
			UserInfoConfig userInfoConfig = new UserInfoConfig();
			userInfoConfig.phrases = phrases;
			userInfoConfig.PhrasesVersion = "1";
			string strField = Common.GetAccountsManagerInstance().SetPersonalConfig(userInfoConfig).ToString();
            Common.GetSendOperatorListInstance().Add(strField, "SetPhrase");
		}
		#endregion

		#region 设置全局权限
		/// <summary>
		/// 查询全局权限
		/// </summary>
		/// <param name="authorization"></param>
		public void GetGlobalAuthorization(Authorization authorization)
		{
			// A null authorization, a null version or an all-whitespace version returns without
			// starting a thread; e.g. a version of "  " is rejected.
			if (authorization == null || authorization.version == null || authorization.version.Trim().Length < 1)
			{
				return;
			}

			this._authorization = authorization;
			Thread GetGlobalAuthorizationThread = new Thread(new ThreadStart(GetGlobalAuthorizationWorkThread));
			GetGlobalAuthorizationThread.Start();
		}

		private void GetGlobalAuthorizationWorkThread()
		{
			// The worker reads _authorization when it runs, and that field is shared with
			// ChangeGlobalAuthorizationWorkThread and ChangePersonalAuthorizationWorkThread, so
			// the value is validated again here and the version is trimmed before the request.
			if (this._authorization == null || this._authorization.version == null || this._authorization.version.Trim().Length < 1)
			{
				return;
			}

			string strField = Common.GetPermissionManager().GetGlobalPermission(this._authorization.version.Trim()).ToString();
			Common.GetSendOperatorListInstance().Add(strField, "GetGlobalAuthorization");
		}

		/// <summary>
		/// 修改全局权限
		/// </summary>
		/// <param name="authorization"></param>
		public void ChangeGlobalAuthorizationWorkThread(Authorization authorization)
		{
			if (authorization == null)
			{
				return;
			}
			// Runs on the caller's thread, unlike the global permission query.
			this._authorization = authorization;
			string strField = Common.GetPermissionManager().SetGlobalPermission(this._authorization).ToString();
			Common.GetSendOperatorListInstance().Add(strField, "SetGlobalAuthorization");
		}
		#endregion

		#region 设置个人权限
		/// <summary>
		/// 查询个人权限
		/// </summary>
		/// <param name="p_strURI"></param>
		public void GetSingleContactPersonalAuthorization(string p_strURI)
		{
			if (p_strURI == null || p_strURI.Trim().Length < 1)
			{
				return;
			}

			p_strURI = p_strURI.Trim();

			// The URI is trimmed and wrapped in a one-element array; a null or blank URI has
			// already returned before any request.
			string strField = Common.GetPermissionManager().GetContactPermission(new string[] { p_strURI.Trim() }).ToString();
			Common.GetSendOperatorListInstance().Add(strField, "GetSingleContactPermission");
		}

		/// <summary>
		/// 修改个人权限
		/// </summary>
		/// <param name="authorization"></param>
		public void ChangePersonalAuthorizationWorkThread(Authorization authorization)
		{
			if (authorization == null)
			{
				return;
			}
			this._authorization = authorization;
			// Wrapped as a one-element array, so each call sets one contact's permission.
			string strField = Common.GetPermissionManager().SetContactPermission(new Authorization[] { this._authorization }).ToString();
			Common.GetSendOperatorListInstance().Add(strField, "SetSingleContactPermission");
		}
		#endregion

		#region 通讯录的指定组操作
		/// <summary>
		/// 通讯录新建组
		/// </summary>
		/// <param name="groupName">组名</param>
		public void AddGroupWorkThread(string groupName)
		{
			// The three group methods run synchronously and record "AddGroup", "DeleteGroup" or
			// "ModifyGroup" against the returned key.
			IMCore.ContactManager imContactsManager = Common.GetContactsManagerInstance();
            string strField = imContactsManager.AddGroup(groupName).ToString();
			Common.GetSendOperatorListInstance().Add(strField, "AddGroup");
		}

		/// <summary>
		/// 刪除通讯录的组
		/// </summary>
		/// <param name="groupId">组id</param>
		public void DeleteGroupWorkThread(string groupId)
		{
			IMCore.ContactManager imContactsManager = Common.GetContactsManagerInstance();
            string strField = imContactsManager.DeleteGroup(groupId).ToString();
			Common.GetSendOperatorListInstance().Add(strField, "DeleteGroup");
		}

		/// <summary>
		/// 修改组名
		/// </summary>
		/// <param name="groupId">组id</param>
		/// <param name="groupName">新组名</param>
		public void ModifyGroupNameWorkThread(string groupId,string groupName)
		{
			IMCore.ContactManager imContactsManager = Common.GetContactsManagerInstance();
            string strField = imContactsManager.SetGroups(groupId, groupName).ToString();
			Common.GetSendOperatorListInstance().Add(strField, "ModifyGroup");
		}
		#endregion
		public void GetContactDetailsInfo(UserInfo p_objUserInfo)
		{
			if (p_objUserInfo == null)
			{
				return;
			}
			// The argument is kept in _userInfo, the same field SetContactLocalInfo uses for its
			// worker thread.
			this._userInfo = p_objUserInfo;

			string strField = Common.GetContactsManagerInstance().GetContactsInfo(this._userInfo).ToString();
			Common.GetSendOperatorListInstance().Add(strField, "GetBuddyInfo");
		}

		#region 黑名单的处理
		/// <summary>
		/// 将某组中的好友加入黑名单
		/// </summary>
		/// <param name="p_objContact">好友</param>
		public void AddToBlacklist(Contact p_objContact)
		{
			if (p_objContact == null)
			{
				return;
			}
			this._objContact = p_objContact;
			if (this._objContact != null)
			{
				// The contact is wrapped in a new UserInfo whose only set field is contact, then
				// sent as a one-element array.
				UserInfo userInfo = new UserInfo();
				userInfo.contact = this._objContact;

				string strField = Common.GetContactsManagerInstance().AddToBlackList(new UserInfo[] { userInfo }).ToString();
				Common.GetSendOperatorListInstance().Add(strField, "AddToBlacklist");				
			}
		}

		/// <summary>
		/// 将联系人从黑名单中移出来
		/// </summary>
		/// <param name="p_strURI">好友URI</param>
		public void RemoveFromBlacklist(string p_strURI)
		{
			if ((p_strURI == null) || (p_strURI.Trim().Length < 1))
			{
				return;
			}
			// Leading and trailing spaces are removed before the URI is sent; a blank URI has
			// already returned early.
			p_strURI = p_strURI.Trim();

			string strField = Common.GetContactsManagerInstance().RemoveFromBlackList(p_strURI).ToString();
			Common.GetSendOperatorListInstance().Add(strField, "RemoveFromBlacklist");
		}
		#endregion

		#region 添加联系人操作
		/// <summary>
		/// 添加联系人
		/// </summary>
		/// <param name="p_strNumber">号码</param>
		public void AddContact(string p_strNumber, AddBuddyType p_emuBuddyType, string[] p_strGroupArr, string p_strOwnerInfo)
		{
			this._enmBuddyType = p_emuBuddyType;
			// Mobile and any unlisted type get a "tel:" prefix and set _blnShowMobileNumber to
			// true; Fetion gets "sip:" and false. E.g. Mobile with " 123 " gives "tel:123". A null
			// number throws NullReferenceException at Trim.
			switch (this._enmBuddyType)
			{
				case AddBuddyType.Mobile:
				default:
					this._strNumber = "tel:" + p_strNumber.Trim();
					this._blnShowMobileNumber = true;
					break;
				case AddBuddyType.Fetion:
					this._strNumber = "sip:" + p_strNumber.Trim();
					this._blnShowMobileNumber = false;
					break;
			}
			// The null argument and the booleans are passed in fixed positions whose meaning
			// belongs to ContactManager.AddContact; only _blnShowMobileNumber varies per call.
			string strField = Common.GetContactsManagerInstance().AddContact(this._strNumber, p_strGroupArr, null, p_strOwnerInfo, true, this._blnShowMobileNumber, false).ToString();
			Common.GetSendOperatorListInstance().Add(strField, "AddContactBuddy");
        }
		#endregion

		#region 修改联系人所属组
		/// <summary>
		/// 修改联系人所属组
		/// </summary>
		/// <param name="p_objContact">好友</param>
		public void ModifyContactGroupBelongling(Contact p_objContact)
		{
			if (p_objContact == null)
			{
				return;
			}
			IMCore.ContactManager imContactsManager = Common.GetContactsManagerInstance();

			// Group ids are read from a space-separated _parentContactListId, e.g. "1 4" gives
			// {"1","4"}. Two adjacent spaces yield an empty entry, and a null id string throws.
			string[] strGroupArr = p_objContact._parentContactListId.Split(' ');
			string strField = imContactsManager.SetBuddyLists(p_objContact._Uri, strGroupArr, p_objContact._friendsType).ToString();
			Common.GetSendOperatorListInstance().Add(strField, "SetBuddyList");
		}
		#endregion

		#region 设置联系人在本地列表中的显示名称
		/// <summary>
		/// 设置联系人在本地列表中的显示名称。
		/// </summary>
		/// <param name="p_objUserInfo">联系人信息</param>
		public void SetContactLocalInfo(UserInfo p_objUserInfo)
		{
			if (p_objUserInfo == null)
			{
				return;
			}
			this._userInfo = p_objUserInfo;
			Thread SetContactLocalInfoThread = new Thread(new ThreadStart(SetContactLocalInfoWorkThread));
            SetContactLocalInfoThread.Start();
        }

		private void SetContactLocalInfoWorkThread()
		{
			if (this._userInfo == null)
			{
				return;
			}
			if (this._userInfo != null)
			{
				// Records, keyed by the contact URI, whether the contact has a non-blank
				// _locationName. The indexer adds or overwrites, so repeated calls for one contact
				// do not throw. A null contact on the UserInfo throws here.
				Common.GetBuddyLocalNameIndicator()[this._userInfo.contact._Uri] = ((this._userInfo.contact._locationName != null && this._userInfo.contact._locationName.Trim().Length > 0) ? true:false);
			}
			string strField = Common.GetContactsManagerInstance().SetBuddyInfo(this._userInfo).ToString();
			Common.GetSendOperatorListInstance().Add(strField, "SetBuddyNick");
		}
		#endregion

		#region 删除联系人操作
		/// <summary>
		/// 删除联系人
		/// </summary>
		/// <param name="p_objContact">好友</param>
		public void DeleteContact(Contact p_objContact)
		{
			if (p_objContact == null)
			{
				return;
			}
			this._objContact = p_objContact;
			// Only the contact's _Uri is sent, while the whole contact is kept in _objContact.
			string strField = Common.GetContactsManagerInstance().DeleteContact(this._objContact._Uri).ToString();
			Common.GetSendOperatorListInstance().Add(strField, "DeleteContact");

		}
		#endregion

		#region 好友配对
		/// <summary>
		/// 找朋友
		/// </summary>
		/// <param name="pagesize"></param>
		/// <param name="nickname"></param>
		/// <param name="start_age"></param>
		/// <param name="end_age"></param>
		/// <param name="gender"></param>
		/// <param name="birthday"></param>
		/// <param name="province"></param>
		/// <param name="city"></param>
		/// <param name="online"></param>
		/// <param name="hasprotrait"></param>
		public void BuddyMatching(int pagesize,string nickname, string start_age, string end_age, GenderType gender, string birthday, string province, string city, ExBool online, ExBool hasprotrait)
		{
			// All ten search arguments go into fields first, because the worker thread started
			// below takes no parameters and reads them from this shared instance when it runs.
			this._pagesize = pagesize;
			this._nickName = nickname;
			this._start_age = start_age;
			this._end_age = end_age;
			this._gender = gender;
			this._birthday = birthday;
			this._province = province;
			this._city = city;
			this._online = online;
			this._hasportrait = hasprotrait;
            Thread BuddyMatchingThread = new Thread(new ThreadStart(BuddyMatchingWorkThread));
            BuddyMatchingThread.Start();
		}

		private void BuddyMatchingWorkThread()
		{
			string strField = Common.GetContactsManagerInstance().MatchFriends(this._pagesize, this._nickName, this._start_age, this._end_age, this._gender, this._birthday, this._province, this._city, this._online, this._hasportrait).ToString();
			Common.GetSendOperatorListInstance().Add(strField, "BuddyMatching");

		}
		#endregion

		#region 字段

		/// <summary>
		/// These fields carry arguments from a public method to its worker thread or keep the last
		/// argument given; they belong to the one shared instance, so every caller writes the same
		/// fields.
		/// </summary>
		private UserInfo _userInfo;
		private string _nickName;
		private Authorization _authorization;
		private string _strNumber;
		private AddBuddyType _enmBuddyType;
		private bool _blnShowMobileNumber;
		private Contact _objContact;


		private int _pagesize;
		private string _start_age;
		private string _end_age;
		private GenderType _gender;
		private string _birthday;
		private string _province;
		private string _city;
		private ExBool _online;
		private ExBool _hasportrait;

		/// <summary>
		/// Holds the single instance; GetFunctionWorkInstance creates it on the first call without
		/// a lock, and the private constructor keeps code outside the class from making more.
		/// </summary>
		private static WorkThread _functionWork = null;

		private  MainForm _mainForm;

		/// <summary>
		/// WorkThread的实例,若WorkThread不存在则创建它
		/// </summary>
		/// <returns></returns>
		public static WorkThread GetFunctionWorkInstance()
		{
			if (_functionWork == null)
			{
				_functionWork = new WorkThread();
			}
			return _functionWork;
		}
		#endregion
	}
}
