namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 联系人的基类：只含联系人的 URI。
    /// </summary>
    public class ContactBase
    {
        /// <summary>
        /// 联系人的 URI（sip:飞信号@域 或 tel:手机号）；通讯录节点为通讯录中的编号。
        /// </summary>
        public string _Uri;

        public ContactBase()
        {
        }
    }
}
