using System;
using TabControlEx;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Util
{
    /// <summary>
    /// 主窗口每个页面的 Tag（由 TabPageTagManager.CreateTabPageTag 创建）。
    /// </summary>
    public class TabPageTag
    {
        /// <summary>
        /// 页面种类
        /// </summary>
        public TabPageType _tabpageTypes;

        /// <summary>
        /// 离开页面时输入法面板是否打开，回到页面时恢复
        /// </summary>
        public bool _IsInputEnabled;

        /// <summary>
        /// 页面对应的联系人关系
        /// </summary>
        public FriendsType _FriendType;

        /// <summary>
        /// 页面对应的联系人 URI
        /// </summary>
        public string Uri;

        /// <summary>
        /// 是否以短信发送
        /// </summary>
        public bool _IsSendSms;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TabPageTag()
        {
        }
    }
}
