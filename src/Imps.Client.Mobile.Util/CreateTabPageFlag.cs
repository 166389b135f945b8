/*
 * Records which TabPageType to create. The type is set once in the constructor and then only read
 * through MyTabPageTypes; subclasses such as NewCreateChatTabPageFlag add page data.
 */
using System;
using TabControlEx;

namespace Imps.Client.Mobile.Util
{
    /// <summary>
    /// TabPageFactory.GetTabPage 要创建哪一种页面。
    /// </summary>
    public class CreateTabPageFlag
    {
        private TabPageType _tabPageType;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CreateTabPageFlag(TabPageType type)
        {
            _tabPageType = type;
        }

        /// <summary>
        /// 页面种类
        /// </summary>
        public TabPageType MyTabPageTypes
        {
            get
            {
                return _tabPageType;
            }
        }
    }
}
