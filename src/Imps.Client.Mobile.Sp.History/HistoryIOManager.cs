/*
 * Holds the write and lookup calls for chat history, keyed by URI or by mobile number. As the code
 * stands, each write method returns true without using its arguments, and each lookup returns
 * null. The methods share no state.
 */
using System.Collections;
namespace Imps.Client.Mobile.Sp.History
{
    public class HistoryIOManager
    {
       
        public HistoryIOManager()
	    {
	    }
        // 写聊天记录(以URI为验证项)
        public bool WriteHistoryWithUri(string sUri,string sNickName,string sDate,bool bSelf,string sMsg)
        {
            return true;
        }
        // 写聊天记录(以Mobile为验证项)
        public bool WriteHistoryWithMobile(string sMobile,string sDate,bool bSelf,string sMsg)
        {
            return true;
        }
        // 真正的写历史记录
        private bool WriteHistoryMsg(string sFile)
        {
            return true;
        }
        // 以Uri为条件获取聊天记录
         public ArrayList GetHistoryMsgByUri(string sUri)
        {
            // Callers get null, not an empty list, so they must check for null before iterating.
            return null;
        }
        // 以Mobile为条件获取聊天记录
        public ArrayList GetHistoryMsgByMobile(string sMobile)
        {
            return null;
        }

    }

}
