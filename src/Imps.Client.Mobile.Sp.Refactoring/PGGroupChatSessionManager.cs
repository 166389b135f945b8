/*
 * Keeps one group chat session per group uri in a synchronized Hashtable that all the static
 * methods share. InitManager builds sessions at login for groups that are invited, subscribed or
 * have new messages and have IsInceptOrNoIncept set. Creating a session sends an invite and stores
 * it; deleting one sends bye and drops it. Lookups work by uri or by the call id of the session's
 * send manager, and either lookup can remove the entry as it returns it.
 */
using System;
using System.Collections;
using Imps.Client.Mobile.Utility;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor;

namespace Imps.Client.Mobile.Sp.Refactoring
{
    /// <summary>
    /// 飞信群聊会话对象管理
    /// </summary>
    public class PGGroupChatSessionManager
    {
        /// <summary>
        /// 群聊会话对象容器。
        ///     key:群聊Uri,
        ///     value:群聊会话对象(ChattingSession)
        /// </summary>
        private static Hashtable _pgGroupSessionList = Hashtable.Synchronized(new Hashtable());
        public PGGroupChatSessionManager()
        {
        }
        public static void InitManager()
        {
            // 每次登录（GetList）都建立群会话：重新登录后旧会话已随注销失效
            IDictionaryEnumerator enumerator = PGGroupManager._PGGroup.GetPGGroupHash.GetEnumerator();
            while (enumerator.MoveNext())
            {
                PGGroup pgGroup = enumerator.Value as PGGroup;
                // Null entries in the group table are skipped.
                if (pgGroup == null)
                {
                    ;
                }
                else
                    if (pgGroup.SubscriptionStatus == PGGroupSubscriptionStatus.Invited ||
                        pgGroup.SubscriptionStatus == PGGroupSubscriptionStatus.SubscribeSuccess ||
                        pgGroup.SubscriptionStatus == PGGroupSubscriptionStatus.NewMessage)
                        if (pgGroup.IsInceptOrNoIncept == true)
                            CreatePGGroupSession(pgGroup.Uri);
            }
        }

        /// <summary>
        /// 创建一个群会话对象
        /// </summary>
        /// <param name="sUri">群Uri</param>
        public static void CreatePGGroupSession(string sUri)
        {
            ChattingSession pgSession =
                    TabPageTagManager.CreatePGGroupChattingSession(sUri, Imps.Client.Mobile.Utility.StringTable.StringTable.CommonClass.Send_Msg_Default_Flag);
            // If creation returns null, nothing is stored. Otherwise the invite is sent before the
            // session is stored, and an existing session under the same uri is replaced.
            if (pgSession != null)
            {
                pgSession._MessageInstance._IMSendManager.InviteIM();
                pgSession._SendType = SendType.PGGroupChatting;

                _pgGroupSessionList[sUri] = pgSession;
            }
        }

        /// <summary>
        /// 退出群会话
        /// </summary>
        /// <param name="sUri">群Uri</param>
        public static void DelePGGroupSession(String sUri)
        {
            // Bye is sent only when a session exists, and removing a missing key does nothing.
            ChattingSession pgSession = _pgGroupSessionList[sUri] as ChattingSession;
            if (pgSession != null)
                pgSession._MessageInstance._IMSendManager.SendBye();
            _pgGroupSessionList.Remove(sUri);
        }
        /// <summary>
        /// 查询群会话对象
        /// </summary>
        /// <param name="callID"></param>
        /// <param name="bDele">是否查询后删除</param>
        /// <returns></returns>
        public static ChattingSession GetPGGroupSession(int callID, bool bDele)
        {
            // Scans every session, comparing the send manager id, held as a string, with the call
            // id's decimal text, so 42 matches "42". Removal uses the session's _Uri as the key.
            // The method returns at once afterwards, so the enumerator is never advanced after the
            // table changes.
            IDictionaryEnumerator em = _pgGroupSessionList.GetEnumerator();
            while (em.MoveNext())
            {

                ChattingSession pgSession = em.Value as ChattingSession;
                if (pgSession._MessageInstance._IMSendManager.ID == callID.ToString())
                {
                    if (bDele)
                    _pgGroupSessionList.Remove(pgSession._Uri);
                    return pgSession;
                }
            }
            return null;
        }

        /// <summary>
        /// 查询群会话对象
        /// </summary>
        /// <param name="sUri">群Uri</param>
        /// <param name="bDele">是否查询后删除</param>
        /// <returns></returns>
        public static ChattingSession GetPGGroupSession(String sUri,bool bDele)
        {
            // An unknown uri gives null, which is returned without any removal.
            ChattingSession pgSession = _pgGroupSessionList[sUri] as ChattingSession;
            if (pgSession != null)
            {
                if (bDele)
                    _pgGroupSessionList.Remove(sUri);
                return pgSession;
            }
            return null;
        }

        /// <summary>
        /// 加入群会话对象
        /// </summary>
        /// <param name="pgSession"></param>
        public static void AddPGGroupSession(ChattingSession pgSession)
        {
            // Keyed by the session's own _Uri and replaces any existing entry; a null session is
            // ignored.
            if (pgSession != null)
                _pgGroupSessionList[pgSession._Uri] = pgSession;
        }

        /// <summary>
        /// 加入群会话对象
        /// </summary>
        /// <param name="sUri">群Uri</param>
        public static void AddPGGroupSession(String sUri)
        {
            // Goes through CreatePGGroupSession, so an invite is sent as well.
            CreatePGGroupSession(sUri);
        }
        /// <summary>
        /// 群会话对象是否存在
        /// </summary>
        /// <param name="sUri">群Uri</param>
        /// <returns></returns>
        public static bool CheckPGGroupSession(string sUri)
        {
            // Checks only that the key exists; a key whose value is null still counts.
            return _pgGroupSessionList.Contains(sUri);
        }


    }
}
