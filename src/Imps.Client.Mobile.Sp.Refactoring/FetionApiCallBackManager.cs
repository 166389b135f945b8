/*
 * Connects the app's message window to a Today-screen window and to shell SMS notifications
 * through one shared instance. The handle m_hWndToday is set by InitFetionTodayTool or by an
 * incoming DM_STARTTODAY message, and cleared by DM_STOPTODAY or Dispose. Outgoing refreshes are
 * wrapped in DM_BEGINUPDATE and DM_ENDUPDATE, with each unread entry copied across in between.
 * Incoming messages can be screened with IsFetionWindowMessage, then dispatched by WndProc. Its
 * handlers read the current notification key from ShNotifyApi, find the matching chat list item,
 * and then mark it read, delete it or open its chat session.
 */
using System;
using System.Text;
using System.Collections;
using System.Windows.Forms;

using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Api.shnotify;
using Imps.Client.Mobile.Api;
using Imps.Client.Mobile.Api.Today;
using Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor;
using Imps.Client.Mobile.FormUtility;
using Imps.Client.Mobile.Sp.Refactoring.SmsModelRefactor;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.Mobile.Sp.Managers;
using Microsoft.WindowsCE.Forms;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Util.CommonUtil;
using ListControl = Imps.Client.Mobile.Controls.ListControl;

namespace Imps.Client.Mobile.Sp.Refactoring
{
    public class FetionApiCallBackManager
    {
        public const string FETION_HORT_WINCLASS = "FetionHorTClass";

        //The Handle of FetionToday Process
        private IntPtr m_hWndToday = IntPtr.Zero;

        /// <summary>
        /// Created lazily by GetTodayManagerInstance; the constructor is private, so that method is
        /// the only way to get an instance.
        /// </summary>
        static FetionApiCallBackManager instance = null;

        public static bool _IsFetionActive = false;
        private static bool _isFetionTodayStart = false;

        //The Count of Sms which isn't Click
        public int _NotifyCount = 0;

        private FetionApiCallBackManager()
        {
        }

        /// <summary>
        /// True only when the client is not active and the Today tool has started. For example,
        /// _IsFetionActive false and _isFetionTodayStart true gives true; any other combination
        /// gives false.
        /// </summary>
        public static bool IsSendMessageToToday
        {
            get
            {
                if (!_IsFetionActive && _isFetionTodayStart)
                    return true;

                return false;
            }
        }

        public static FetionApiCallBackManager GetTodayManagerInstance()
        {
            if (instance == null)
                instance = new FetionApiCallBackManager();

            return instance;
        }

        // Register the HWND To ShNotify, Begin to Capture SMS
        public void InitShellNotifyHwnd()
        {
            // Hands over the invoker's window handle, so shell notifications arrive at the WndProc
            // that forwards them here.
            ShNotifyApi.InitNotify(NetEvnetManager._invoker.Hwnd);
        }

        // Register the HWND To TodayToGo, Begin to SendMessage
        public void InitFetionTodayTool()
        {
            // A zero return means the Today window could not be reached; the started flag then
            // stays false.
            m_hWndToday = TodayApi.InitFetionHorT(NetEvnetManager._invoker.Hwnd);

            if (m_hWndToday != IntPtr.Zero)
            {
                // Sends this app's handle as wParam so the Today side knows where to reply. The
                // started flag is set only after this send.
                Win32Api.SendMessage(m_hWndToday, TodayApi.DM_SETFETION, (int)NetEvnetManager._invoker.Hwnd, 0);
                _isFetionTodayStart = true;
            }
        }


        /// <summary>
        /// Accepts the Today start/stop messages, WM_COPYDATA, the notice messages and the literal
        /// codes 1225, 1226 and 1132. WM_MOVE is not in this list, so a caller that filters with
        /// this method never passes it to WndProc.
        /// </summary>
        public static bool IsFetionWindowMessage(Microsoft.WindowsCE.Forms.Message m)
        {
            if (m.Msg == TodayApi.DM_STARTTODAY ||
                m.Msg == TodayApi.DM_STOPTODAY ||
                m.Msg == Win32Api.WM_COPYDATA ||
                m.Msg == 1225 ||
                m.Msg == 1226 ||
                m.Msg == Win32Api.WM_NOTICE_DATA_READED ||
                m.Msg == Win32Api.WM_NOTICE_DATA_DELETE ||
                m.Msg == Win32Api.WM_NOTICE_CLIENT || // 2.0.1095. 这里发信息
                m.Msg == 1132
                )
                return true;

            return false;
        }

        //Before Exit the Chat.exe, Destory Notify and Horti Handle
        public void Dispose()
        {
            // Today cleanup runs only when a handle is held, in this order: clear, send
            // DM_CLEARFETION, disable the MAPI rule, then zero the handle. DestroyNotify runs in
            // every case.
            if (m_hWndToday != IntPtr.Zero)
            {
                //Disable SmsArrived Callback From ShNotify
                TodayApi.ClearFetionHorT(m_hWndToday);

                //Destory FetionToday Handle
                if (m_hWndToday != IntPtr.Zero)
                    Win32Api.SendMessage(m_hWndToday, TodayApi.DM_CLEARFETION, 0, 0);   //CLR_PTRS

                //Reset Today Settings
                Api.MapiRule.MapiRuleApi.DisableFetionMapiRule();

                //Clear the Globle HWND
                m_hWndToday = IntPtr.Zero;
            }

            //2.0.1102.Destory the Handle registed to ShNotify
            ShNotifyApi.DestroyNotify();
        }

        // Send message to FetionToDAY
        public bool BeginUpdateTodayMsg(TodayApi.enumUpdateReason reason)
        {
            // Returns false when there is no Today window, so callers can skip the matching end
            // call.
            if (m_hWndToday != IntPtr.Zero)
            {
                Win32Api.SendMessage(m_hWndToday, TodayApi.DM_BEGINUPDATE, (int)reason, 0);
                return true;
            }
            else
                return false;
        }

        public bool EndUpdateTodayMsg()
        {
            if (m_hWndToday != IntPtr.Zero)
            {
                Win32Api.SendMessage(m_hWndToday, TodayApi.DM_ENDUPDATE, 0, 0);
                return true;
            }
            else
                return false;
        }

        // 2.0.1090.
        public void UpdateMsgToToday(TodayApi.enumUpdateReason reason)
        {
            // Returning early here keeps begin and end paired: EndUpdateTodayMsg is reached only
            // after a successful begin.
            if (!BeginUpdateTodayMsg(reason))
                return;

            // Each value in _UnReadColl is expected to be an ArrayList of strings. Other values
            // are skipped, and each string is sent as its own copy-data message.
            if (TodayUnReadMessageManager._UnReadColl != null && TodayUnReadMessageManager._UnReadColl.Count != 0)
            {
                foreach (DictionaryEntry de in TodayUnReadMessageManager._UnReadColl)
                {
                    ArrayList alKeyIds = de.Value as ArrayList;
                    if (alKeyIds == null) continue;

                    foreach (string sUnReadMsg in alKeyIds)
                        this.FreshToday(sUnReadMsg);
                }
            }

            EndUpdateTodayMsg();
        }

        // Update TodayToGo
        public void FreshToday(string s)
        {
            if (m_hWndToday != IntPtr.Zero)
            {
                // Passes the string's character count. A null string would throw here while a
                // handle is held.
                TodayApi.CopyDataToFetionHorT(m_hWndToday, NetEvnetManager._invoker.Hwnd, 0, s, s.Length);
            }
        }

        /// <summary>
        /// Used to Capture CallBack Message.Just Need to Override the WndProc Function
        /// in The MessageWindow which is used to capture all system message.
        /// Message Get Notification From ShNotify or From TodayToGo
        /// </summary>
        /// <param name="m">New Message</param>
        /// <returns>Is the Message is Process Existed</returns>
        public bool WndProc(ref Microsoft.WindowsCE.Forms.Message m)
        {
            // Logged for every message that reaches this method, not only click callbacks.
            ToolsUtility.LogWriter("", "=====Click CallBack");

            switch (m.Msg)
            {
                case TodayApi.DM_STARTTODAY:
                    _isFetionTodayStart = true;
                    // The Today side sends its own handle in WParam; this replaces any earlier
                    // handle.
                    m_hWndToday = m.WParam;
                    return true;

                case TodayApi.DM_STOPTODAY:
                    _isFetionTodayStart = false;
                    m_hWndToday = IntPtr.Zero;
                    return true;

                case Win32Api.WM_COPYDATA:
                    // LParam points to the sender's COPYDATASTRUCT; it is read into the managed
                    // struct before dispatch.
                    Win32Struct.COPYDATASTRUCT DataStruct = new Win32Struct.COPYDATASTRUCT(m.LParam);
                    OnCopyData(DataStruct);
                    return true;

                case 1132:
                    // Answers this code with result 1 and reports it as handled.
                    m.Result = (IntPtr)1;
                    return true;

                case Win32Api.WM_NOTICE_CLIENT: // 2.0.1095. 点击图片.
                    ToolsUtility.LogWriter("", "==Click CallBack");
                    // Cases that break instead of returning fall through to return false, even
                    // though their handler has already run.
                    ActiveFetionClient();
                    break;

                case Win32Api.WM_NOTICE_DATA_READED:
                    SetReadedSmsInfo();//2.0.1090.
                    break;

                case Win32Api.WM_NOTICE_DATA_DELETE:
                    DeleteSmsInfo(); //2.0.1090.
                    break;

                // Both codes open the chat for the item behind the current notification key.
                case 1225:
                case 1226:
                    BrowseSmsInfo();
                    break;

                //犹豫是否过滤掉WM_MOVE消息
                case Win32Api.WM_MOVE:
                    break;
                default:
                    break;
            }

            return false;
        }

        // 2.0.1095.
        void ActiveFetionClient()
        {
            MainFormControlManager.TabPageContainer.SetSelectTabPage(MainFormControlManager.GetChattingTabPage);
        }

        //2.0.1090.
        void SetReadedSmsInfo()
        {
            // A null result means no key could be read or no chat item matches it, and nothing
            // changes.
            ListControl.ChatListItem _lci = GetChatListControlItemByNotifyKeyId();
            if (_lci == null) return;

            //将ListControl中的信息设置为未读数为零
            ChattingListControlItems.UpdateListControlItemByUnreadCount(0, _lci);

            //清理Session中的未读信息
            TodayUnReadMessageManager.DeleteUnReadMessageByKeyId(
                ChattingManager.GetNodeKeyId(_lci.Contact as ChattingSession));

            //清理header上的提示
            NewMessageTipManager.DeleteTAbControlsNewMessagesTip(_lci.Contact as ChattingSession);
        }

        //2.0.1090.
        void DeleteSmsInfo()
        {
            ListControl.ChatListItem _lci = GetChatListControlItemByNotifyKeyId();
            if (_lci == null) return;

            // Only ChattingSession contacts are deleted; items holding any other contact type are
            // left alone.
            ChattingSession _cs = _lci.Contact as ChattingSession;
            if (_cs != null)
            {
                ChattingManager.DeleteChattingNode(_cs);//2.0.1101.
                // After the node is deleted, the key is read again. The unread entry is removed
                // only if that key is non-empty, and the Today view is then rebuilt from the
                // remaining entries.
                string notify = GetNotifyKeyId();

                if (notify != null && notify.Length > 0)
                {
                    TodayUnReadMessageManager.DeleteUnReadMessageByKeyId(notify);
                    UpdateMsgToToday(TodayApi.enumUpdateReason.DefaultUpdate);
                }
            }
        }

        // 2.0.1090.获取点击提示信息 之内容.
        private string GetNotifyKeyId()
        {
            // The 32-character capacity is the largest key length passed to GetNotifyKey.
            StringBuilder sb = new StringBuilder(32);

            // 2.0.1109.修改.如果手机号码改变. 则它也会跟着改变.
            // 取点击提示时候的信息
            if (ShNotifyApi.GetNotifyKey(sb, sb.Capacity)) // 2.0.1109.
                return sb.ToString();
            
            // Returns an empty string on failure, never null, which is why callers test Length.
            return string.Empty;
        }

        // 2.0.1090.
        private ListControl.ChatListItem GetChatListControlItemByNotifyKeyId()
        {
            StringBuilder sb = new StringBuilder(32);
            if (ShNotifyApi.GetNotifyKey(sb, sb.Capacity))
            {
                string mobileNo = sb.ToString();
                if (mobileNo != "" && mobileNo != null)
                {
                    ListControl.ChatListItem lci = ChattingListControlItems.CheckupExistChatListControlItemByMobileNo(mobileNo);
                    return lci;
                }
            }
            return null;
        }
        
        private void BrowseSmsInfo()
        {
            // The counter is cleared before the lookup, even if no item is found.
            _NotifyCount = 0;
            ListControl.ChatListItem lci = GetChatListControlItemByNotifyKeyId();
            if (lci == null)
            {
                // With no matching item, it only switches to the chatting tab if that page exists.
                if (ChattingManager.IsExistChattingTabPage())
                    MainFormControlManager.TabPageContainer.SetSelectTabPage(MainFormControlManager.GetChattingTabPage);
                return;
            }
            Chatting.ChattingManager.StartChattingSession(lci);
        }

        void OnCopyData(Win32Struct.COPYDATASTRUCT cd)
        {
            // dwData is cast to the token enum; tokens not listed here are ignored.
            switch ((TodayApi.enumCopyDataToken_to_Fetion)cd.dwData)
            {
                case TodayApi.enumCopyDataToken_to_Fetion.CaptrueSmsNotify:
                    {
                        // The payload text comes from the struct's ToString; null or empty
                        // payloads are dropped.
                        string str = cd.ToString();
                        if (str != "" && str != null)
                            CaptrueSmsCallBack(str);
                        break;
                    }
                case TodayApi.enumCopyDataToken_to_Fetion.CommonCallBack:
                    {
                        //返回用户keyID        
                        string str = cd.ToString();
                        // 手机号 2.0.1094
                        if (str != null && str.Length > 0)
                            ToDayCallBack(str);
                        break;
                    }
            }
        }
        
        private void CaptrueSmsCallBack(string callbackInfo)
        {
            // BeginInvoke queues the SMS UI update on the invoker's thread without waiting. The
            // raw callback text is wrapped in SmsInfoArgsEx.
            NetEvnetManager._invoker.BeginInvoke(new EventHandler(SmsModelRefactor.NewSmsHandler.SmsInfoUpdateUI), null, new SmsInfoArgsEx(callbackInfo), default(EventTypes));
        }

        // 返回用户KeyID。
        //  1. 存在所选中的用户，直接打开聊天窗口，并选中；
        //  2. 不存在所选用户，则进入待办事项窗口
        // 2.0.1090.
        private void ToDayCallBack(string keyId)
        {
            // 1.
            TodayUnReadMessageManager.DeleteUnReadMessageByKeyId(keyId);

            // 2.
            if (!TodayUnReadMessageManager.CheckupUnReadMessageCount())
            {
                // Once no unread messages remain, the counter is reset and the shell notification
                // goes back to its default.
                this._NotifyCount = 0;
                ShNotifyApi.SetDefaultNotify();
            }

            // 3. 2.0.1101.增加了判断某个ChatListControlItems是否已存在的步骤
            ListControl.ChatListItem chatListItem = ChattingListControlItems.CheckupExistChatListControlItemByMobileNo(keyId);
            // keyId is tried first as a mobile number; a numeric key with no match is then tried
            // as an integer id.
            if (chatListItem == null)
            {
                if (MobileString.IsNumberic(keyId))
                {
                    int ikeyID = -1;
                    try
                    {
                        // A parse failure, such as a digit string too long for int, is swallowed
                        // and leaves ikeyID at -1, which is then looked up.
                        ikeyID = int.Parse(keyId);
                    }
                    catch
                    {
                    }

                    chatListItem = ChattingListControlItems.CheckupExistChatListControlItemById(ikeyID);
                    if (chatListItem != null)
                        Chatting.ChattingManager.StartChattingSession(chatListItem);
                }
            }
            else
                Chatting.ChattingManager.StartChattingSession(chatListItem);
        }
    }
}
