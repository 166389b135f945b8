using System;
using System.Collections;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Utility;
using TabPage = TabControlEx.TabPage;

namespace Imps.Client.Mobile.Sp.Chatting
{
    /// <summary>
    /// 会话页签上的新消息提示：记下有未读消息的会话（呼叫号或短信号码），
    /// 有未读时会话页签闪烁并显示未读会话数
    /// </summary>
    public static class NewMessageTipManager
    {
        private static ArrayList _unReadSessionKeys = new ArrayList();

        /// <summary>
        /// 按会话的呼叫号（或短信号码）加一个未读提示
        /// </summary>
        public static void AddNewMessageToTabControlBySessionId(string sessionId)
        {
            AddKey(sessionId);
        }

        /// <summary>
        /// 按短信号码加一个未读提示
        /// </summary>
        public static void AddNewMessageToTabControlBySmsSid(string smsNumber)
        {
            AddKey(smsNumber);
        }

        private static void AddKey(string key)
        {
            if (key == null || key.Length == 0)
            {
                return;
            }
            lock (_unReadSessionKeys.SyncRoot)
            {
                if (!_unReadSessionKeys.Contains(key))
                {
                    _unReadSessionKeys.Add(key);
                }
            }
            RefreshTip();
        }

        /// <summary>
        /// 会话已读：去掉它的提示
        /// </summary>
        public static void DeleteTAbControlsNewMessagesTip(ChattingSession session)
        {
            if (session == null)
            {
                return;
            }
            lock (_unReadSessionKeys.SyncRoot)
            {
                _unReadSessionKeys.Remove(ChattingManager.GetNodeKeyId(session));
                _unReadSessionKeys.Remove(session._CallId.ToString());
                if (session._SmsNumber != null)
                {
                    _unReadSessionKeys.Remove(session._SmsNumber);
                }
                if (session._MobileNumber != null)
                {
                    _unReadSessionKeys.Remove(session._MobileNumber);
                }
            }
            RefreshTip();
        }

        /// <summary>
        /// 清除全部提示
        /// </summary>
        public static void ClearAllNewMessagesTip()
        {
            lock (_unReadSessionKeys.SyncRoot)
            {
                _unReadSessionKeys.Clear();
            }
            RefreshTip();
        }

        /// <summary>
        /// 有未读消息的会话数
        /// </summary>
        public static int GetUnReadMessageCount()
        {
            lock (_unReadSessionKeys.SyncRoot)
            {
                return _unReadSessionKeys.Count;
            }
        }

        /// <summary>
        /// 刷新会话页签上的提示
        /// </summary>
        private static void RefreshTip()
        {
            int count = GetUnReadMessageCount();
            if (MainFormControlManager.TabPageContainer == null)
            {
                return;
            }
            TabPage chattingPage = MainFormControlManager.GetChattingTabPage;
            if (chattingPage != null)
            {
                chattingPage.TipText2 = count > 0 ? "(" + count.ToString() + ")" : string.Empty;
            }
            MainFormControlManager.TabPageContainer.IsMessagePattern = count > 0;
            MainFormControlManager.TabPageContainer.Invalidate();
        }
    }
}
