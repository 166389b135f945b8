/*
 * Models one node of the contact data, which may be a buddy, an address-book entry or a group
 * node; all kinds share one set of public fields and each fills the ones it needs. A few values
 * sit behind plain get/set properties. The computed properties derive a display name and online or
 * offline flags from the stored fields, and the name falls back to ContactsManagerEx when no
 * stored name is set.
 */
using System.Collections.Specialized;
using System.Drawing;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 一个好友、通讯录联系人或联系人树上的分组节点（树节点的 Tag/Contact）。
    /// </summary>
    public class Contact : ContactBase
    {
        #region 字段

        /// <summary>飞信号</summary>
        public string _Sid;
        /// <summary>服务器上的昵称</summary>
        public string _nickName;
        /// <summary>用户给好友起的名字（本地名）</summary>
        public string _locationName;
        /// <summary>_locationName 是用户自己设置的</summary>
        public bool _IsLocalName;
        /// <summary>节点的种类</summary>
        public FriendsType _friendsType;
        /// <summary>好友关系（群节点：群成员关系）</summary>
        public RelationStatus _relation_status;
        /// <summary>所在好友分组的编号，以空格分隔</summary>
        public string _parentContactListId;
        /// <summary>在线状态</summary>
        public StatusType _statuType = StatusType.Offline;
        /// <summary>好友登录所用的终端</summary>
        public DeviceType _deviceType;
        /// <summary>分组节点的分组方式</summary>
        public GroupType _groupingType;
        /// <summary>分组节点：组内在线人数</summary>
        public int _onlineCount;
        /// <summary>头像</summary>
        public Image _userFace;
        /// <summary>心情短语</summary>
        public string _presence;
        /// <summary>附加的状态文字（群公告等）</summary>
        public string _extend_statuType;
        /// <summary>性别</summary>
        public GenderType _genderType;
        /// <summary>通讯录联系人：号码名称 → 号码</summary>
        public HybridDictionary _AddressListPhoneColl;
        /// <summary>通讯录联系人的来源</summary>
        public AddressListType _addressListType;
        /// <summary>通讯录联系人同时也是飞信好友</summary>
        public bool _isAddressListContactAndFetionBuddy;
        /// <summary>用户等级</summary>
        public int _ScoreLevel;
        /// <summary>好友手机的状态</summary>
        public MobileDeviceStatus _mobile_status;
        /// <summary>好友是否接收语音留言</summary>
        public OptionType m_VoiceClip;
        /// <summary>好友是否接收共享文件</summary>
        public OptionType m_SharedContent;

        /// <summary>
        /// Backing fields for the properties below; the string fields start null.
        /// </summary>
        private string _mobileNo;
        private RelationStatus _acceptSms;
        private FriendsType _blockPrevType;
        /// <summary>
        /// Starts Offline like _statuType, so the previous and current status agree before the
        /// first update.
        /// </summary>
        private StatusType _priviousStatusType = StatusType.Offline;
        private string _colorRing;

        #endregion

        public Contact()
        {
        }

        #region 属性

        /// <summary>
        /// 手机号码。
        /// </summary>
        public string MobileNo
        {
            get { return _mobileNo; }
            set { _mobileNo = value; }
        }

        /// <summary>
        /// 好友是否接收短信（ClosePhone：不接收）。
        /// </summary>
        public RelationStatus AcceptSMS
        {
            get { return _acceptSms; }
            set { _acceptSms = value; }
        }

        /// <summary>
        /// 加入黑名单前的种类。
        /// </summary>
        public FriendsType BlockPrevType
        {
            get { return _blockPrevType; }
            set { _blockPrevType = value; }
        }

        /// <summary>
        /// 上一次变化前的在线状态。
        /// </summary>
        public StatusType PriviousStatusType
        {
            get { return _priviousStatusType; }
            set { _priviousStatusType = value; }
        }

        /// <summary>
        /// 彩铃名称。
        /// </summary>
        public string ColorRing
        {
            get { return _colorRing; }
            set { _colorRing = value; }
        }

        /// <summary>
        /// 显示的名字：本地名，否则昵称，否则飞信号。
        /// </summary>
        public string GetNickName
        {
            get
            {
                // A name of only spaces is skipped, but a usable one is returned untrimmed: with
                // _locationName "  " and _nickName " abc " the result is " abc ".
                if (_locationName != null && _locationName.Trim().Length > 0)
                {
                    return _locationName;
                }
                if (_nickName != null && _nickName.Trim().Length > 0)
                {
                    return _nickName;
                }
                // The fetion number is only checked for length, without trimming, so a
                // whitespace-only _Sid is returned as it is.
                if (_Sid != null && _Sid.Length > 0)
                {
                    return _Sid;
                }
                // When all three are empty, the name comes from ContactsManagerEx.GetFetionId,
                // given the URI and the node kind.
                return ContactsManagerEx.GetFetionId(_Uri, _friendsType);
            }
        }

        /// <summary>
        /// 当前的在线状态。
        /// </summary>
        public StatusType GetStatusType
        {
            get { return _statuType; }
        }

        /// <summary>
        /// 离线（包括未知状态）。
        /// </summary>
        public bool IsOffline
        {
            // Unknow counts as offline here, and IsOnline also treats it as not online.
            get { return _statuType == StatusType.Offline || _statuType == StatusType.Unknow; }
        }

        /// <summary>
        /// 飞信在线（离开、在线、忙碌等；短信在线不算）。
        /// </summary>
        public bool IsOnline
        {
            get
            {
                // Only these five statuses count as online; a status outside them and outside
                // Offline and Unknow makes IsOnline and IsOffline both false.
                switch (_statuType)
                {
                    case StatusType.Away:
                    case StatusType.Online:
                    case StatusType.Chat_With_Friends:
                    case StatusType.On_the_Phone:
                    case StatusType.Busy:
                        return true;
                    default:
                        return false;
                }
            }
        }

        #endregion
    }
}
