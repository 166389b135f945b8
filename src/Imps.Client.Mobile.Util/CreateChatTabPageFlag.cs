using System;
using TabControlEx;

namespace Imps.Client.Mobile.Util
{
    /// <summary>
    /// 创建页面时同时给出页面的 Tag（为 null 时由 TabPageTagManager 创建）。
    /// </summary>
    public class CreateChatTabPageFlag : CreateTabPageFlag
    {
        private object _tag;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CreateChatTabPageFlag(TabPageType type, object tag)
            : base(type)
        {
            _tag = tag;
        }

        /// <summary>
        /// 页面的 Tag
        /// </summary>
        public object Tag
        {
            get
            {
                return _tag;
            }
        }
    }
}
