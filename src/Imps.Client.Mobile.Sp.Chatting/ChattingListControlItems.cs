using System;
using System.Collections;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Sp.Chatting
{
    /// <summary>
    /// 会话列表（MainFormControlManager.GetChattingList）中条目的查找与更新。
    /// 条目的 Contact 是 ChattingSession。
    /// </summary>
    public static class ChattingListControlItems
    {
        #region 创建

        /// <summary>
        /// 为会话创建一个列表条目（不加入列表，由调用者加入）
        /// </summary>
        public static ChatListItem CreateChatListControlItem(ChattingSession session)
        {
            if (session == null)
            {
                return null;
            }
            ChatListItem item = new ChatListItem();
            item.Contact = session;
            item.Text = GetSessionText(session);
            item.UnreadCount = session._UnReadMessageCount;
            return item;
        }

        private static string GetSessionText(ChattingSession session)
        {
            if (session._NickName != null && session._NickName.Length > 0)
            {
                return session._NickName;
            }
            if (session._MobileNumber != null && session._MobileNumber.Length > 0)
            {
                return session._MobileNumber;
            }
            if (session._SmsNumber != null && session._SmsNumber.Length > 0)
            {
                return session._SmsNumber;
            }
            return ContactsManagerEx.GetFetionId(session._Uri, session._FriendType);
        }

        #endregion

        #region 查找条目

        /// <summary>
        /// 会话列表中的条目（列表还没有创建时为 null）
        /// </summary>
        private static IList GetItems()
        {
            if (MainFormControlManager.GetChattingList == null)
            {
                return null;
            }
            return MainFormControlManager.GetChattingList.ListControlItems;
        }

        private delegate bool SessionMatch(ChattingSession session);

        private static ChatListItem FindItem(SessionMatch match)
        {
            IList items = GetItems();
            if (items == null)
            {
                return null;
            }
            lock (items)
            {
                foreach (object o in items)
                {
                    ChatListItem item = o as ChatListItem;
                    if (item == null)
                    {
                        continue;
                    }
                    ChattingSession session = item.Contact as ChattingSession;
                    if (session != null && match(session))
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        private static ChattingSession GetSession(ChatListItem item)
        {
            if (item == null)
            {
                return null;
            }
            return item.Contact as ChattingSession;
        }

        public static ChatListItem CheckupExistChatListControlItemByUri(string uri)
        {
            if (uri == null || uri.Length == 0)
            {
                return null;
            }
            return FindItem(delegate(ChattingSession s) { return s._Uri == uri; });
        }

        public static ChatListItem CheckupExistChatListControlItemByMobileNo(string mobileNo, FriendsType friendType)
        {
            return CheckupExistChatListControlItemByMobileNo(mobileNo);
        }

        /// <summary>
        /// 按手机号或短信号码查找（号码可带或不带短信服务号前缀）
        /// </summary>
        public static ChatListItem CheckupExistChatListControlItemByMobileNo(string mobileNo)
        {
            if (mobileNo == null || mobileNo.Length == 0)
            {
                return null;
            }
            return FindItem(delegate(ChattingSession s)
            {
                return IsSameNumber(s._MobileNumber, mobileNo) || IsSameNumber(s._SmsNumber, mobileNo);
            });
        }

        private static bool IsSameNumber(string sessionNumber, string number)
        {
            if (sessionNumber == null || sessionNumber.Length == 0)
            {
                return false;
            }
            if (sessionNumber == number)
            {
                return true;
            }
            return ContactsManager.CheckEqualSmsNumber(sessionNumber, number);
        }

        public static ChatListItem CheckupExistChatListControlItemById(int callId)
        {
            return FindItem(delegate(ChattingSession s) { return IsSameCallId(s, callId); });
        }

        /// <summary>
        /// 会话的呼叫号：_CallId，或会话对象 IMManager 的 ID
        /// </summary>
        private static bool IsSameCallId(ChattingSession session, int callId)
        {
            if (session._CallId == callId)
            {
                return true;
            }
            if (session._MessageInstance != null && session._MessageInstance._IMSendManager != null)
            {
                string id = session._MessageInstance._IMSendManager.ID;
                if (id != null && id == callId.ToString())
                {
                    session._CallId = callId;
                    return true;
                }
            }
            return false;
        }

        public static ChatListItem CheckupExistChatListControlItemByIVRID(string ivrId)
        {
            if (ivrId == null || ivrId.Length == 0)
            {
                return null;
            }
            return FindItem(delegate(ChattingSession s) { return s._IVRCallId.ToString() == ivrId; });
        }

        /// <summary>
        /// 按消息的会话号查找；找不到时按发送者查找一对一会话
        /// </summary>
        public static ChatListItem CheckupExistChatListControlItemByIMMessengerEventArgs(IMMessengerEventArgs args)
        {
            if (args == null)
            {
                return null;
            }
            ChatListItem item = CheckupExistChatListControlItemById(args.ID);
            if (item != null || args.multiParty || args.bIsPGGroupMsg)
            {
                if (item == null && args.bIsPGGroupMsg)
                {
                    item = CheckupExistChatListControlItemByUri(args.sPGGroupUrl);
                }
                return item;
            }
            string uri = args.endpoints;
            if (uri == null || uri.Length == 0)
            {
                return null;
            }
            return FindItem(delegate(ChattingSession s)
            {
                return s._Uri == uri && s._ChatType != ChatType.MultiChat && s._ChatType != ChatType.PGGroup;
            });
        }

        public static ChattingSession CheckupExistChattingItemByUri(string uri)
        {
            return GetSession(CheckupExistChatListControlItemByUri(uri));
        }

        public static ChattingSession CheckupExistChattingItemById(int callId)
        {
            return GetSession(CheckupExistChatListControlItemById(callId));
        }

        public static ChattingSession CheckupExistChattingItemByIMMessengerEventArgs(IMMessengerEventArgs args)
        {
            return GetSession(CheckupExistChatListControlItemByIMMessengerEventArgs(args));
        }

        #endregion

        #region 更新条目

        /// <summary>
        /// 设置条目的未读消息数并重画列表
        /// </summary>
        public static void UpdateListControlItemByUnreadCount(int count, ChatListItem item)
        {
            if (item == null)
            {
                return;
            }
            ChattingSession session = GetSession(item);
            if (session != null)
            {
                session._UnReadMessageCount = count;
                item.Text = GetSessionText(session);
            }
            item.UnreadCount = count > 0 ? count : 0;
            InvalidateList();
        }

        /// <summary>
        /// 按会话刷新条目文字和未读数，返回条目位置（没有时 -1）
        /// </summary>
        public static int UpdateItemTextByChattingContact(ChattingSession session)
        {
            IList items = GetItems();
            if (session == null || items == null)
            {
                return -1;
            }
            int index = -1;
            lock (items)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    ChatListItem item = items[i] as ChatListItem;
                    if (item != null && item.Contact == session)
                    {
                        item.Text = GetSessionText(session);
                        item.UnreadCount = session._UnReadMessageCount;
                        index = i;
                        break;
                    }
                }
            }
            InvalidateList();
            return index;
        }

        /// <summary>
        /// 好友改了昵称：更新与他的会话的名字
        /// </summary>
        public static void UpdateChattingItemsNickNameByUri(Contact contact)
        {
            IList items = GetItems();
            if (contact == null || items == null)
            {
                return;
            }
            lock (items)
            {
                foreach (object o in items)
                {
                    ChatListItem item = o as ChatListItem;
                    ChattingSession session = GetSession(item);
                    if (session != null && session._Uri == contact._Uri)
                    {
                        session._NickName = contact.GetNickName;
                        item.Text = GetSessionText(session);
                    }
                }
            }
            InvalidateList();
        }

        /// <summary>
        /// 飞信群改名：更新群会话的名字
        /// </summary>
        public static void UpdateChattingItemTextByUri(string uri, string text)
        {
            ChatListItem item = CheckupExistChatListControlItemByUri(uri);
            if (item == null || text == null)
            {
                return;
            }
            ChattingSession session = GetSession(item);
            if (session != null)
            {
                session._NickName = text;
            }
            item.Text = text;
            InvalidateList();
        }

        private static void InvalidateList()
        {
            if (MainFormControlManager.GetChattingList != null)
            {
                MainFormControlManager.GetChattingList.Invalidate();
            }
        }

        #endregion
    }
}
