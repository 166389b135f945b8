/*
 * Holds shared client helpers: a lock-guarded table of voice clips being played per dialog, the
 * rule for which send types use SMS, nickname display rules driven by the loaded configuration,
 * and the configuration load itself. AddPlayVoiceClip creates the table on first use, and
 * IsPlayVoiceClip and RemoveVoiceClipId do nothing until then. CheckUpConfigure starts loading on
 * a new thread only while no configuration is set, and returns without waiting for it.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;

using Imps.Client.IMCore;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Sp.Refactoring
{
	/// <summary>
	/// 通用管理.
	/// </summary>
	public class CommonManager
	{
		/// <summary>
		/// Maps a dialog uri to an ArrayList of clip ids; every access after the null check locks
		/// its SyncRoot.
		/// </summary>
		private static HybridDictionary _VoiceClipPlayList;

		public static bool IsToShowConditionalSearchFrm;
 
		/// <summary>
		/// 是否有语音片段在播放.
		/// </summary>
        /// <param name="uri"> 对话框的唯一标识符.</param>
        /// <param name="id"> 语音片段索引.</param>
		/// <returns></returns>
        public static bool IsPlayVoiceClip(string uri,string id)
		{
			// Finding the id also removes it, so a second call with the same pair returns false.
			// The nested RemoveVoiceClipId takes the same lock again on the same thread, which
			// Monitor allows.
			if(_VoiceClipPlayList == null)
				return false;
            lock (_VoiceClipPlayList.SyncRoot)
			{
                if (_VoiceClipPlayList.Contains(uri))
				{
                    ArrayList list = _VoiceClipPlayList[uri] as ArrayList;
					if (list.Contains(id))
					{
                        RemoveVoiceClipId(uri, id);
						return true;
					}
					return false;
				}
				else
					return false;
			}           
		}

		/// <summary>
		/// 清除语音实例.
		/// </summary>
        /// <param name="uri">对话框唯一标识符.</param>
        /// <param name="id">语音片段索引.</param>
        public static void RemoveVoiceClipId(string uri, string id)
		{
			if(_VoiceClipPlayList == null)
				return;
			
            lock (_VoiceClipPlayList.SyncRoot)
			{
                if (_VoiceClipPlayList.Contains(uri) == false)
					return;
				ArrayList list;
                list = _VoiceClipPlayList[uri] as ArrayList;
				// Remove drops only the first matching id, so an id added twice needs two
				// removals.
				if (list != null && list.Contains(id))
					list.Remove(id);
			}
		}

		/// <summary>
		/// 增加正在播放的语音片段.
		/// </summary>
        /// <param name="uri"></param>
        /// <param name="id"></param>
        public static void AddPlayVoiceClip(string uri, string id)
		{
			// Ids are appended without a duplicate check, and a uri seen for the first time gets a
			// new one-item list.
			if(_VoiceClipPlayList == null)
				_VoiceClipPlayList = new HybridDictionary();
            lock (_VoiceClipPlayList.SyncRoot)
			{
				if (_VoiceClipPlayList.Contains(uri))
				{
					ArrayList list = _VoiceClipPlayList[uri] as ArrayList;
					list.Add(id);
				}
				else
				{
					ArrayList list = new ArrayList();
					list.Add(id);
					_VoiceClipPlayList.Add(uri,list);
				}
			}
		}

		/// <summary>
		/// 是否启用短信问候.
		/// </summary>
		/// <param name="sendType"></param>
		/// <returns></returns>
		public static bool CheckSendSms(SendType sendType)
		{
			// External, Sms and ExternalContact return true; every other send type returns false.
			switch (sendType)
			{
				case SendType.External:   
					return true;
				case SendType.Sms:
					return true;
				case SendType.ExternalContact :
					return true;
				default:
					break;
			}
			return false;
		}

		/// <summary>
		/// 企业群组默认头像.
		/// </summary>
		public static string GetPGGroupDefaultPortrait
		{
			get
			{
				// If the default portrait file is missing, a blank 48 by 48 bitmap is written
				// there first, so the returned path exists whenever that save succeeds.
				string path = Path.Combine(ToolsUtility.ApplicationPath2,"GroupPortraits\\Default.jpg");
				if (!File.Exists(path))
					BitmapFile.SaveToFile(new System.Drawing.Bitmap(48, 48), path, 24); // blank placeholder art, no image files shipped
				return path;
			}
		}

		/// <summary>
		/// 获取自己显示的昵称.
		/// </summary>
		/// <param name="nickName"></param>
		/// <returns></returns>
		public static string GetMyNickName(string nickName)
		{
			// With no configuration, or with SingleNick on, the given nickname is shown; otherwise
			// a fixed self label replaces it.
			if (ToolsUtility._Configure != null)
			{
				if (ToolsUtility._Configure.SingleNick) 
					return nickName;
				else
					return "我";
			}
			else
				return nickName;
		}

		/// <summary>
		/// 获取消息中显示的对方昵称.
		/// </summary>
		/// <param name="nickName">用户昵称</param>
		/// <param name="c">用户</param>
		/// <returns></returns>
		public static string GetMessageNickName(string nickName,Contact c)
		{
			if (ToolsUtility._Configure != null)
			{
				if (ToolsUtility._Configure.SingleNick) 
					return nickName;
				else
				{
					// With SingleNick off, the nickname is replaced by a gender-based label: the
					// string-table default for Male, and fixed strings for Female and for any
					// other gender.
					if (c._genderType == GenderType.Male)
						return StringTable.CommonClass.Send_Msg_Boy_Default_String;
					else if (c._genderType == GenderType.Female)
						return "她";
					else
						return "他/她";
				}
			}
			return nickName;
		}

		/// <summary>
		/// 获取消息中显示的会话对方昵称.
		/// </summary>
		/// <param name="nickName"></param>
		/// <param name="chattingSession"></param>
		/// <returns></returns>
		public static string GetMessageNickName(string nickName,ChattingSession chattingSession)
		{
			Contact c = ContactsManager.GetContactByUri(chattingSession._Uri);
			if (c!=null)
				return GetMessageNickName(nickName,c);
			else
				return nickName;
		}

		/// <summary>
		/// Only ChattingSession instances get the contact lookup. Any other ChattingSessionBase, or
		/// a session whose uri has no contact, keeps the given nickname.
		/// </summary>
		public static string GetMessageNickName(string nickName,ChattingSessionBase chattingSession)
		{
			ChattingSession session = chattingSession as ChattingSession;
			if (session != null)
				return GetMessageNickName(nickName,session);
			else
				return nickName;
		}

		/// <summary>
		/// Wm6.5 更新对话框布局.
		/// </summary>
		public static void UpdateTabpageLogo(TabControlEx.TabPage tp)
		{
			// Any exception from the redraw is ignored.
			try
			{
				if(tp.Parent != null)
					tp.Parent.Invalidate();
			}
			catch
			{}
		}

		/// <summary>
		/// 读取配置信息.
		/// </summary>
		public static void GetConfigureInfo()
		{
			// _IsCurrentInfo selects loading the saved configuration; otherwise the default
			// configuration is used.
			if (ToolsUtility._IsCurrentInfo )
				ToolsUtility._Configure = ToolsUtility.ioManager.LoadConfigure();
			else
				ToolsUtility._Configure = ToolsUtility.ioManager.DefaultConfigure();
		}

		private static void BeginLoadConfigure()
		{
			System.Threading.ThreadStart tsBeginLoadConfigure = new System.Threading.ThreadStart(GetConfigureInfo);
			System.Threading.Thread thBeginLoadConfigure = new System.Threading.Thread(tsBeginLoadConfigure);
			thBeginLoadConfigure.Start();
		}

		/// <summary>
		///  检测配置文件.
		/// </summary>
		public static void CheckUpConfigure()
		{  
			// Loading runs on a new thread, so _Configure can still be null right after this call.
			if (ToolsUtility._Configure == null)
				BeginLoadConfigure();
		}

		/// <summary>
		/// 检查用户信息是否存在.
		/// </summary>
		/// <returns></returns>
		public static bool CheckupUserInfo()
		{
			// True only when both the config object and its userInfo are set.
			if (AccountsManager._MyUserInfoConfig != null && AccountsManager._MyUserInfoConfig.userInfo != null)
				return true;
			else
				return false;
		}
	}
}
