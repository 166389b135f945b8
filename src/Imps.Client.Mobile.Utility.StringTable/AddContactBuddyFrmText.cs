/*
 * Holds the add-buddy form's input prompt; the protected constructor prevents direct instances.
 */
using System;

namespace Imps.Client.Mobile.Utility.StringTable
{
    /// <summary>
    /// 添加好友窗体的界面文字
    /// </summary>
    public class AddContactBuddyFrmText
    {
        protected AddContactBuddyFrmText()
        {
        }

        public const string Tip_Input_MobileID_Or_FetionID = "请输入对方的手机号码或飞信号:";
    }
}
