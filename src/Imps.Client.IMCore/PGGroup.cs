/*
 * Holds one group's data as plain get/set properties over private fields, with no validation or
 * side effects. Uri, Sid, Category, MemberUri and ValidateInfo start empty, and ThumbCRC starts at
 * "0". SubscriptionStatus starts as NOT_MEMBER and IsInceptOrNoIncept starts as true. Name,
 * Introduction, Bulletin and both images start null, so readers must allow for null. MemberCount
 * and CurrentMemberCount read and write the same field.
 */
using System.Drawing;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 一个飞信群（PG 群）。
    /// </summary>
    public class PGGroup
    {
        #region 成员变量

        private string _uri = "";
        private string _sid = "";
        private string _name;
        private string _introduction;
        private string _bulletin;
        private string _category = "";
        /// <summary>
        /// "0" is the starting value, meaning there is no thumbnail information yet.
        /// </summary>
        private string _thumbCRC = "0";
        private Image _thumbNail;
        private Image _largeThumbNail;
        /// <summary>
        /// A new group starts with the user not being a member.
        /// </summary>
        private PGGroupSubscriptionStatus _subscriptionStatus = PGGroupSubscriptionStatus.NOT_MEMBER;
        private PGGroupValidateType _validateType = PGGroupValidateType.DefaultType;
        private int _memberLimitCount;
        private int _currentMemberCount;
        private int _memberOnlineCount;
        private string _memberUri = "";
        /// <summary>
        /// Receiving group messages is on by default.
        /// </summary>
        private bool _isInceptOrNoIncept = true;
        private bool _isStatusCode200;
        private string _validateInfo = "";

        #endregion

        #region 构造

        public PGGroup()
        {
        }

        /// <summary>
        /// Only the uri is set here; every other property keeps its default.
        /// </summary>
        public PGGroup(string uri)
        {
            this._uri = uri;
        }

        #endregion

        #region 属性

        public string Uri
        {
            get { return this._uri; }
            set { this._uri = value; }
        }

        /// <summary>
        /// 群号。
        /// </summary>
        public string Sid
        {
            get { return this._sid; }
            set { this._sid = value; }
        }

        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        public string Introduction
        {
            get { return this._introduction; }
            set { this._introduction = value; }
        }

        public string Bulletin
        {
            get { return this._bulletin; }
            set { this._bulletin = value; }
        }

        public string Category
        {
            get { return this._category; }
            set { this._category = value; }
        }

        /// <summary>
        /// 群头像的校验码；"0" = 没有头像信息。
        /// </summary>
        public string ThumbCRC
        {
            get { return this._thumbCRC; }
            set { this._thumbCRC = value; }
        }

        /// <summary>
        /// The image reference is stored and returned as given.
        /// </summary>
        public Image ThumbNail
        {
            get { return this._thumbNail; }
            set { this._thumbNail = value; }
        }

        public Image LargeThumbNail
        {
            get { return this._largeThumbNail; }
            set { this._largeThumbNail = value; }
        }

        /// <summary>
        /// 我在群中的身份。
        /// </summary>
        public PGGroupSubscriptionStatus SubscriptionStatus
        {
            get { return this._subscriptionStatus; }
            set { this._subscriptionStatus = value; }
        }

        public PGGroupValidateType ValidateType
        {
            get { return this._validateType; }
            set { this._validateType = value; }
        }

        public int MemberLimitCount
        {
            get { return this._memberLimitCount; }
            set { this._memberLimitCount = value; }
        }

        public int CurrentMemberCount
        {
            get { return this._currentMemberCount; }
            set { this._currentMemberCount = value; }
        }

        /// <summary>
        /// 成员数（同 CurrentMemberCount）。
        /// </summary>
        public int MemberCount
        {
            // This aliases _currentMemberCount, so setting either MemberCount or
            // CurrentMemberCount changes both.
            get { return this._currentMemberCount; }
            set { this._currentMemberCount = value; }
        }

        public int MemberOnlineCount
        {
            get { return this._memberOnlineCount; }
            set { this._memberOnlineCount = value; }
        }

        /// <summary>
        /// 事件涉及的成员。
        /// </summary>
        public string MemberUri
        {
            get { return this._memberUri; }
            set { this._memberUri = value; }
        }

        /// <summary>
        /// 是否接收群消息（本地设置）。
        /// </summary>
        public bool IsInceptOrNoIncept
        {
            get { return this._isInceptOrNoIncept; }
            set { this._isInceptOrNoIncept = value; }
        }

        /// <summary>
        /// 群聊天通道已打开（200）。
        /// </summary>
        public bool IsStatusCode200
        {
            // Starts as false and changes only through this setter.
            get { return this._isStatusCode200; }
            set { this._isStatusCode200 = value; }
        }

        /// <summary>
        /// 申请加入时的验证说明。
        /// </summary>
        public string ValidateInfo
        {
            get { return this._validateInfo; }
            set { this._validateInfo = value; }
        }

        #endregion
    }
}
