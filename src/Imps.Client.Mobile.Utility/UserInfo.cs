/*
 * Holds one user's profile as public fields with no behaviour of its own. The constructor creates
 * the Contact, so contact is not null on a new instance. Every string field and PhotoData start as
 * null, and the three RelationStatus fields keep their type's default value.
 */
namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 一个用户的资料（服务器发来的 USER 记录）。
    /// </summary>
    public class UserInfo
    {
        #region 字段

        /// <summary>联系人（URI、昵称、状态等）</summary>
        public Contact contact;
        /// <summary>是否开通语音聊天</summary>
        public RelationStatus ivr_enabled;
        /// <summary>是否可加入飞信群</summary>
        public RelationStatus Enable_Group;
        /// <summary>是否开通飞信业务</summary>
        public RelationStatus provsioning;
        /// <summary>真实姓名</summary>
        public string Name;
        /// <summary>省份</summary>
        public string Province;
        /// <summary>年龄</summary>
        public string age;
        /// <summary>生肖</summary>
        public string lunar_animal;
        /// <summary>血型</summary>
        public string BloodType;
        /// <summary>生日（yyyy-MM-dd）</summary>
        public string BirthDate;
        /// <summary>生日有效</summary>
        public bool birthday_valid;
        /// <summary>常用邮箱</summary>
        public string primary_email;
        /// <summary>工作邮箱</summary>
        public string work_email;
        /// <summary>个人邮箱</summary>
        public string personal_email;
        /// <summary>其它邮箱</summary>
        public string other_email;
        /// <summary>工作电话</summary>
        public string work_phone;
        /// <summary>家庭电话</summary>
        public string home_phone;
        /// <summary>其它电话</summary>
        public string other_phone;
        /// <summary>公司</summary>
        public string Company;
        /// <summary>公司网址</summary>
        public string Company_website;
        /// <summary>职位</summary>
        public string job_title;
        /// <summary>头像文件的路径</summary>
        public string Photo_Path;
        /// <summary>手机好友和飞信好友互相转换时，此人的另一个 URI</summary>
        public string ChangedUri;
        /// <summary>使用默认头像</summary>
        public bool _Is_Photo_Default = true;
        /// <summary>头像数据</summary>
        public byte[] PhotoData;

        #endregion

        public UserInfo()
        {
            // _Is_Photo_Default starts true and birthday_valid false, so a new profile counts as
            // having the default portrait and no valid birthday until they are set.
            contact = new Contact();
        }
    }
}
