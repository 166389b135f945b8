/*
 * Holds client parameters from the server as strings, grouped into five nested classes whose field
 * initializers already carry the defaults used when the server sends nothing. A new SystemConfig
 * builds its own instance of each group, and every field is public and writable, so the code
 * filling it can overwrite single values in place. Numbers such as limits stay text, and a reader
 * has to parse them: int.Parse of the default max_buddies "300" gives 300. Switches compare as
 * text, so only the exact string counts as a match.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 服务器下发的客户端参数（登录后由 IMCore 填充，值都是服务器给的字符串）。
    /// 构造时填入飞信的常用值，服务器没给的项就用它们。
    /// </summary>
    public class SystemConfig
    {
        #region 嵌套类

        /// <summary>
        /// 各种上限。
        /// </summary>
        public class ParametersInfo
        {
            /// <summary>一条消息最多的字数</summary>
            public string max_msg_length = "180";
            /// <summary>一条短信最多的字数</summary>
            public string max_sms_length = "180";
            /// <summary>好友数上限</summary>
            public string max_buddies = "300";
            /// <summary>好友分组数上限</summary>
            public string max_buddy_list = "20";
            /// <summary>黑名单上限</summary>
            public string max_blacklist = "100";
            /// <summary>群发短信最多的接收人数</summary>
            public string batch_sms_max_receivers = "32";
            /// <summary>语音聊天最多的参与人数</summary>
            public string max_ivr_participants = "8";
            /// <summary>禁止共享的文件类型（扩展名，以 ; 分隔）</summary>
            public string forbidden_share_content_type = string.Empty;
        }

        /// <summary>
        /// 服务号码。
        /// </summary>
        public class ServiceNoInfo
        {
            /// <summary>发短信的接入号（加在对方号码前）</summary>
            public string sms_service_no = "12520";
            /// <summary>
            /// Group SMS number, read and written through PGGroup_Service_No. It starts with the
            /// same text as sms_service_no, but the two are separate fields, so setting one leaves
            /// the other unchanged.
            /// </summary>
            private string _pgGroupServiceNo = "12520";

            /// <summary>飞信群短信的接入号</summary>
            public string PGGroup_Service_No
            {
                get { return _pgGroupServiceNo; }
                set { _pgGroupServiceNo = value; }
            }
        }

        /// <summary>
        /// 业务开关（"-1"/"0"/"1"）。
        /// </summary>
        public class ClientConfigInfo
        {
            /// <summary>好友搜索业务可用</summary>
            public string enable_search_service = "1";
            /// <summary>通讯录业务可用</summary>
            public string enable_addressbook = "1";
        }

        /// <summary>
        /// 客户端版本信息。
        /// </summary>
        public class ClientInfoInfo
        {
            /// <summary>新版本的下载地址</summary>
            public string install_uri = string.Empty;
        }

        /// <summary>
        /// 提示文字的格式串。
        /// </summary>
        public class HintsInfo
        {
            /// <summary>{0} 对方，{1} 短信字数，{2} 条数</summary>
            public string user_sms_status_hint = "{0}没有登录飞信，您的消息将以短信发送到对方手机，每条最多{1}个字，可分{2}条发送。";
            /// <summary>{0} 对方</summary>
            public string user_offline_hint = "{0}当前不在线，消息将在对方上线后送达。";
            /// <summary>{0} 对方，{1} 他/她，{2} 状态</summary>
            public string user_busy_hint = "{0}现在{2}，{1}可能无法及时回复您。";
        }

        #endregion

        /// <summary>各种上限</summary>
        public ParametersInfo Parameters = new ParametersInfo();
        /// <summary>服务号码</summary>
        public ServiceNoInfo ServiceNo = new ServiceNoInfo();
        /// <summary>业务开关</summary>
        public ClientConfigInfo clientConfig = new ClientConfigInfo();
        /// <summary>客户端版本信息</summary>
        public ClientInfoInfo ClientInfo = new ClientInfoInfo();
        /// <summary>提示文字</summary>
        public HintsInfo Hints = new HintsInfo();

        /// <summary>
        /// Nothing to do here: the field initializers have already created the five groups with
        /// their default values before this body runs.
        /// </summary>
        public SystemConfig()
        {
        }
    }
}
