/*
 * Helpers for the main form's TabControlEx: they find a tab by type, find the first output panel
 * on a tab, and trim the tabs down to the contacts and chatting pages for SMS mode. They also set
 * a multi-person chat header to the group image with no device or status icon. Every method
 * returns, or does nothing, when given null.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Imps.Client.Mobile.Controls.OutputPanel;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Utility;
using TabControlEx;
using TabControl = TabControlEx.TabControl;
using TabPage = TabControlEx.TabPage;

namespace Imps.Client.Mobile.Sp.Refactoring
{
    /// <summary>
    /// 主窗体页签的查找与整理
    /// </summary>
    public static class TabPageManager
    {
        /// <summary>
        /// 第一个类型为 pageType 的页签，没有时为 null
        /// </summary>
        public static TabPage SearchTabPageByPageType(TabControl tc, TabPageType pageType)
        {
            if (tc == null)
            {
                return null;
            }
            // Pages are checked in collection order, so the first page of that type wins.
            foreach (TabPage page in tc.TabPages)
            {
                if (page != null && page.TabPageType == pageType)
                {
                    return page;
                }
            }
            return null;
        }

        /// <summary>
        /// 进入短信模式：只保留联系人页和会话页
        /// </summary>
        public static void RemoveTabPages(TabControl tc, MainForm mainForm)
        {
            if (tc == null)
            {
                return;
            }
            // Pages are collected first and removed after the scan, so the collection is not
            // changed while it is being enumerated.
            ArrayList removePages = new ArrayList();
            foreach (TabPage page in tc.TabPages)
            {
                if (page == null)
                {
                    continue;
                }
                if (page.TabPageType == TabPageType.ContactsPage || page.TabPageType == TabPageType.ChattingPage)
                {
                    continue;
                }
                // The main form's contacts page is kept even if its TabPageType is something else.
                if (mainForm != null && page == mainForm.ContactsPage)
                {
                    continue;
                }
                removePages.Add(page);
            }
            foreach (TabPage page in removePages)
            {
                tc.TabPages.Remove(page);
            }
            // If the selected page was removed, or none was selected, the first remaining page is
            // selected. With no pages left, the selection is not touched.
            if (tc.SelectedTabPage == null || !tc.TabPages.Contains(tc.SelectedTabPage))
            {
                if (tc.TabPages.Count > 0)
                {
                    tc.SetSelectTabPage(tc.TabPages[0]);
                }
            }
            tc.Invalidate();
        }

        /// <summary>
        /// 页签上的第一个输出面板，没有时为 null
        /// </summary>
        public static OutputPanel SearchOutputPnl(TabPage page)
        {
            if (page == null)
            {
                return null;
            }
            // Only the page's direct child controls are searched, not controls nested inside them.
            foreach (Control control in page.Controls)
            {
                OutputPanel outputPanel = control as OutputPanel;
                if (outputPanel != null)
                {
                    return outputPanel;
                }
            }
            return null;
        }

        /// <summary>
        /// 多人会话的会话头：群组图片，不显示设备和状态
        /// </summary>
        public static void SetMultiPic(ChatTabControl chatTabControl)
        {
            if (chatTabControl == null)
            {
                return;
            }
            chatTabControl.PortraitImage = ToolsUtility.GetResourceImage("T_Group");
            // The device and status icons are cleared because a group header shows neither.
            chatTabControl.DeviceImage = null;
            chatTabControl.StatusImage = null;
            chatTabControl.Refresh();
        }
    }
}
