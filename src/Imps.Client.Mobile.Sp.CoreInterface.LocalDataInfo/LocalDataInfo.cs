/*
 * Decides whether locally stored login data belongs to the account now signed in.
 * checkLocalDataInfo loads the saved login info and compares the phone number in the shared
 * LoginInfoConfig instance with the current user's mobile number. A match sets
 * _isHaveLocalDataInfo to true. Anything else sets it to false and deletes the stored login info,
 * the cache file and all history directories. One shared instance is created lazily by
 * GetLocalDataInfoInstance.
 */
using Imps.Client.Mobile.Utility;
using Imps.Client.IMCore;
using Imps.Client.UI.Utility.History;

namespace Imps.Client.Mobile.Sp.CoreInterface.LocalDataInfo
{
    public class LocalDataInfo
    {
        public bool _isHaveLocalDataInfo = false;

        private static LocalDataInfo _localDataInfo = null;

        public static LocalDataInfo GetLocalDataInfoInstance()
        {
            if (_localDataInfo == null)
            {
                _localDataInfo = new LocalDataInfo();
            }
            return LocalDataInfo._localDataInfo;
        }
        public LocalDataInfo()
        {

        }
        public void checkLocalDataInfo()
        {
            IOManager _ioManager = new IOManager();
            _ioManager.LoadLoginInfo();
            string _PhoneNum = LoginInfoConfig.GetLoginInfoConfigInstance().phoneNumber;
            // A null or empty stored number never matches, so it is handled like another account's
            // data and wiped.
            if (_PhoneNum != null && _PhoneNum != string.Empty && _PhoneNum == AccountsManager._MyUserInfoConfig.userInfo.contact.MobileNo)
            {
                ToolsUtility.LogWriter("checkLocalDataInfo(),本地有数据", "--------------------");
                this._isHaveLocalDataInfo = true;
            }
            else
            {
                ToolsUtility.LogWriter("checkLocalDataInfo(),本地无数据", "--------------------");
                this._isHaveLocalDataInfo = false;

                _ioManager.DeleteLoginInfo();
                _ioManager.DeleteCacheFile();

                HistoryManager.GetHistoryManagerInstance().DeleteAllHistoryDirectory();
            }
        }
    }    
}
