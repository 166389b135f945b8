/*
 * Constant texts for the message-history and call-log screens. StringTable.HistoryText derives
 * from this class, so each constant can also be reached as StringTable.HistoryText.X. The
 * protected constructor allows that subclass but prevents direct instances.
 */
using System;

namespace Imps.Client.Mobile.Utility.StringTable
{
    /// <summary>
    /// 消息记录与通话记录的界面文字
    /// </summary>
    public class HistoryText
    {
        protected HistoryText()
        {
        }

        #region 消息记录

        /// <summary>
        /// 消息记录文件中每条记录前的分隔行（写入时后接 "\r\n"）
        /// </summary>
        public const string Message_Head_Split = "#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*#*";

        /// <summary>
        /// Titles for the history manager and its three kinds of history (Fetion messages,
        /// address-book SMS, other SMS), followed by the item and clear menu labels.
        /// </summary>
        public const string Message_History_Manager_Text = "消息记录";
        public const string History_Message_Title_Text = "历史消息";
        public const string Message_History_Fetion_Message_Text = "飞信消息";
        public const string Message_History_AddressList_Sms_Text = "通讯录短信";
        public const string Message_History_Other_Sms_Text = "其他短信";
        public const string Message_History_Open_MenuItem_Text = "打开";
        public const string Message_History_Reply_Text = "回复";
        public const string Message_History_Delete_MenuItem_Text = "删除";
        public const string Message_History_Clear_Group_Messages_MenuItem_Text = "清空本组记录";
        public const string Message_History_Clear_All_Messages_MenuItem_Text = "清空全部记录";

        #endregion

        #region 通话记录

        /// <summary>
        /// Call-log filter menu; the four display entries choose all, answered, missed or dialled
        /// calls.
        /// </summary>
        public const string MI_Filtrate = "筛选";
        public const string MI_Display_All = "全部通话";
        public const string MI_Display_Accepted = "已接来电";
        public const string MI_Display_UnAccept = "未接来电";
        public const string MI_Display_MakeCalled = "已拨电话";
        public const string MI_SaveAs_To_AddressList = "保存到通讯录";
        public const string MI_Delete_The_Log = "删除记录";
        public const string MI_Clear_All_Logs = "清空记录";
        public const string Panel_No_Call_To_Display = "没有通话记录";
        public const string Delete_Called_History = "确定要删除这条通话记录吗？";
        public const string Delete_All_Called_History = "确定要清空全部通话记录吗？";
        /// <summary>
        /// Has the same wording as StringTable.PHoneMakeCall_Information but is a separate
        /// constant, so editing one leaves the other unchanged.
        /// </summary>
        public const string Call_Phone_Fee_Tip = "拨打电话将按运营商标准收取通话费，是否继续？";

        #endregion
    }
}
