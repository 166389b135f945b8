/*
 * Labels an SMS row with its time as MM-dd HH:mm in 24-hour form, a space, and the message text on
 * one line.
 */
using System;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 短信详情列表中的一条短信
    /// </summary>
    public class SmsTreeNode : ContactsItem
    {
        /// <summary>短信</summary>
        public SmsInfo m_info;

        public SmsTreeNode(SmsInfo info)
        {
            this.m_info = info;
        }

        public override string Text
        {
            get
            {
                if (this.m_info == null)
                    return string.Empty;
                // \r and \n each become a space, so a CRLF break leaves two spaces: hi\r\nthere
                // reads "hi  there".
                return this.m_info.Time.ToString("MM-dd HH:mm") + " " + this.m_info.Subject.Replace("\r", " ").Replace("\n", " ");
            }
        }
    }
}
