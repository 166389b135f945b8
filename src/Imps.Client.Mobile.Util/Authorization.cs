using System;

namespace Imps.Client.Mobile.Util
{
    /// <summary>
    /// 权限设置：陌生人/好友能看到我的哪些资料、能否加我、手机语聊如何接通。
    /// 全局权限（uri 为空）由 IMCore 从服务器读取，保存在 ToolsUtility._globalAuthorization；
    /// 个人授权的 uri 为该联系人的 URI。
    /// </summary>
    public class Authorization
    {
        #region Fields

        private string _uri = "";

        /// <summary>
        /// 服务器上这份权限的版本号
        /// </summary>
        public string version = "";

        /// <summary>
        /// 公开生日（原名拼写如此）
        /// </summary>
        public BuddyRelationStatus Birthay = BuddyRelationStatus.Rejected;

        /// <summary>
        /// 公开工作信息
        /// </summary>
        public BuddyRelationStatus Business = BuddyRelationStatus.Rejected;

        /// <summary>
        /// 陌生人消息：Rejected 表示拒绝陌生人的消息
        /// </summary>
        public BuddyRelationStatus Contact = BuddyRelationStatus.Agreed;

        /// <summary>
        /// 公开电子邮件
        /// </summary>
        public BuddyRelationStatus Email = BuddyRelationStatus.Rejected;

        /// <summary>
        /// 公开手机号码
        /// </summary>
        public BuddyRelationStatus PhoneNumber = BuddyRelationStatus.Rejected;

        /// <summary>
        /// 别人加我为好友时
        /// </summary>
        public BuddyRelationStatus GlobalAddedMe = BuddyRelationStatus.Checking;

        private IvrRelationStatus _buddyMobileChat = IvrRelationStatus.Checking;

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public Authorization()
        {
        }

        #region Properties

        /// <summary>
        /// 手机语聊
        /// </summary>
        public IvrRelationStatus BuddyMobileChat
        {
            get
            {
                return _buddyMobileChat;
            }
            set
            {
                _buddyMobileChat = value;
            }
        }

        /// <summary>
        /// 个人授权对应的联系人 URI；全局权限为 ""
        /// </summary>
        public string uri
        {
            get
            {
                return _uri;
            }
            set
            {
                _uri = (value == null) ? "" : value;
            }
        }

        #endregion
    }
}
