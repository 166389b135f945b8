/*
 * Holds server-notified contact changes, with one array field per kind of change, filled one user
 * at a time by matching the kind's name.
 */
using Imps.Client.Mobile.Utility;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 服务器通知的联系人变化，按种类分开；不涉及的种类为 null。
    /// </summary>
    public class ContactNotifyUserInfos
    {
        public UserInfo[] AddBuddyApplication;
        public UserInfo[] AddChatFriend;
        public UserInfo[] AddedContact;
        public UserInfo[] AddMobileBuddy;
        public UserInfo[] ModifiedContact;
        public UserInfo[] UpdateMobileBuddy;
        public UserInfo[] DeleteChatFriend;
        public UserInfo[] DeletedContact;
        public UserInfo[] DeleteMobileBuddy;
        public UserInfo[] RemoveFromBlackList;
        public UserInfo[] AddToBlackList;

        /// <summary>
        /// 加好友申请附带的自我介绍（只对 AddBuddyApplication）。
        /// </summary>
        public string Introduction;

        /// <summary>
        /// 按通知种类的名字放入一条记录；不认识的种类返回 false。
        /// </summary>
        public bool Set(string kind, UserInfo user)
        {
            // Each successful call replaces that kind's field with a new one-element array, so a
            // second user of the same kind overwrites the first. Names are matched exactly, case
            // included, and an unknown name changes no field. Introduction is never set here.
            UserInfo[] one = new UserInfo[] { user };
            switch (kind)
            {
                case "AddBuddyApplication": this.AddBuddyApplication = one; break;
                case "AddChatFriend": this.AddChatFriend = one; break;
                case "AddedContact": this.AddedContact = one; break;
                case "AddMobileBuddy": this.AddMobileBuddy = one; break;
                case "ModifiedContact": this.ModifiedContact = one; break;
                case "UpdateMobileBuddy": this.UpdateMobileBuddy = one; break;
                case "DeleteChatFriend": this.DeleteChatFriend = one; break;
                case "DeletedContact": this.DeletedContact = one; break;
                case "DeleteMobileBuddy": this.DeleteMobileBuddy = one; break;
                case "RemoveFromBlackList": this.RemoveFromBlackList = one; break;
                case "AddToBlackList": this.AddToBlackList = one; break;
                default: return false;
            }
            return true;
        }
    }
}
