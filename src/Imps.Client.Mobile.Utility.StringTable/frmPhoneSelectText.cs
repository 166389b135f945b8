using System;

namespace Imps.Client.Mobile.Utility.StringTable
{
    /// <summary>
    /// 选择电话号码时的号码类别（也是联系人号码表的键）
    /// </summary>
    public class frmPhoneSelectText
    {
        protected frmPhoneSelectText()
        {
        }

        /// <summary>
        /// 手机号码的类别名
        /// </summary>
        public const string Combox_Mobile_Telephone_Number = "移动电话";

        /// <summary>
        /// SIM 卡中号码的类别名
        /// </summary>
        public const string Combox_Sim_Phone_Number = "Sim卡号码";
    }
}
