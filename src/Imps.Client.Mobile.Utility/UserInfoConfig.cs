/*
 * Bundles the signed-in account's own profile with its list of common phrases. The constructor
 * fills every field, so none is null: an empty phrase list and a phrase version of "0".
 */
using System.Collections;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 自己帐号的资料和设置（AccountsManager._MyUserInfoConfig）。
    /// </summary>
    public class UserInfoConfig
    {
        /// <summary>自己的资料</summary>
        public UserInfo userInfo;
        /// <summary>常用短语（string）</summary>
        public ArrayList phrases;
        /// <summary>常用短语的版本</summary>
        public string PhrasesVersion;

        public UserInfoConfig()
        {
            userInfo = new UserInfo();
            phrases = new ArrayList();
            PhrasesVersion = "0";
        }
    }
}
