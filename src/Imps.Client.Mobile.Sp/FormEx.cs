/*
 * Base form that exposes the window handle and opens child forms modally. While a child is open it
 * is registered with ShowFormManager, and the registration is removed when it closes.
 */
using System;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 全屏窗口（主窗口、聊天窗口、历史记录窗口、通讯录备份窗口）的基类。
    /// </summary>
    public class FormEx : Form
    {
        public FormEx()
        {
        }

        /// <summary>
        /// 窗口句柄
        /// </summary>
        public IntPtr HWnd
        {
            // Reading Handle creates the window handle if it does not exist yet.
            get { return this.Handle; }
        }

        /// <summary>
        /// 以模式对话框打开子窗口：登记到 ShowFormManager，关闭后注销；由调用者释放子窗口
        /// </summary>
        public void ShowForm(Form child)
        {
            if (child == null)
                return;
            ShowFormManager.AddShowedForm(child);
            try
            {
                child.ShowDialog();
            }
            finally
            {
                // The finally block removes the registration even if ShowDialog throws.
                ShowFormManager.CloseShowedForm(child);
            }
        }
    }
}
