/*
 * Helpers for the network callback handlers. One does a take-once lookup of the operation flag
 * stored per session ID in Common's send-operator list. The other shows a message box for
 * non-empty error text.
 */
using System;
using System.Collections.Generic;
using Imps.Client.Mobile.Utility;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Sp.Refactoring.NetCallBackRefactor
{
    /// <summary>
    /// 网络异步返回通用函数
    /// </summary>
    public class NetCallBackCommon
    {
        public NetCallBackCommon()
        { }

        /// <summary>
        /// Reads and removes under the list's SyncRoot, so a second call for the same session
        /// returns "".
        /// </summary>
        public static string GetOperatorFlagBySessionId(string sessionId)
        {
            string flag = "";
            lock (Common.GetSendOperatorListInstance().SyncRoot)
            {
                if (Common.GetSendOperatorListInstance().Contains(sessionId))
                {
                    flag = Common.GetSendOperatorListInstance()[sessionId] as string;
                    Common.GetSendOperatorListInstance().Remove(sessionId);
                }
            }
            return flag;
        }

        public static void ShowErrorMessage(string errorMsg)
        {
            if (errorMsg != null && errorMsg != "")
                MessageBox.Show(errorMsg);
        }
    }
}
