/*
 * Runs event handlers on the thread that created this window without making the caller wait.
 * BeginInvoke packs the handler, sender, arguments and event kind into a Call and posts its Run
 * method through the base BeginInvoke. Run logs any exception from the handler under the event
 * kind's name, so it goes no further. Window messages that FetionApiCallBackManager recognises go
 * to its shared manager instead of the default handling.
 */
using System;
using Imps.Client.Mobile.Sp.Refactoring;
using Microsoft.WindowsCE.Forms;

namespace Imps.Client.Mobile.Utility
{
    /// <summary>
    /// 在界面线程上执行事件处理函数（可从任何线程调用，不阻塞调用者）；
    /// 它的窗口也接收手机发来的消息（Today 插件、通知），交给 FetionApiCallBackManager。
    /// 必须在界面线程上创建。
    /// </summary>
    public class UiSafeInvoker : MessageWindow
    {
        /// <summary>
        /// 把事件交给界面线程时，一次调用的内容。
        /// </summary>
        private class Call
        {
            private EventHandler _handler;
            private object _sender;
            private EventArgs _args;
            private EventTypes _type;

            public Call(EventHandler handler, object sender, EventArgs args, EventTypes type)
            {
                _handler = handler;
                _sender = sender;
                _args = args;
                _type = type;
            }

            /// <summary>
            /// 在界面线程上执行；处理函数的异常记入日志。
            /// </summary>
            public void Run()
            {
                try
                {
                    _handler(_sender, _args);
                }
                catch (Exception ex)
                {
                    ToolsUtility.LogWriter(ex.ToString(), "UiSafeInvoker." + _type.ToString());
                }
            }
        }

        private delegate void RunCall();

        public UiSafeInvoker()
        {
        }

        /// <summary>
        /// 稍后在界面线程上执行 handler(this, e)。
        /// </summary>
        public void BeginInvoke(EventHandler handler, EventArgs e)
        {
            // Passes this invoker as the sender and the default EventTypes value, which only
            // changes the name used in the log.
            BeginInvoke(handler, this, e, default(EventTypes));
        }

        /// <summary>
        /// 稍后在界面线程上执行 handler(sender, e)；type 标明事件的种类（用于日志）。
        /// </summary>
        public void BeginInvoke(EventHandler handler, object sender, EventArgs e, EventTypes type)
        {
            // A null handler or a disposed window drops the call silently: nothing is queued and
            // no error is raised.
            if (handler == null || this.IsDisposed)
            {
                return;
            }
            Call call = new Call(handler, sender, e, type);
            base.BeginInvoke(new RunCall(call.Run));
        }

        /// <summary>
        /// 飞信的窗口消息交给 FetionApiCallBackManager，其它的按默认处理。
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // A recognised message is consumed here and never reaches the base WndProc.
            if (FetionApiCallBackManager.IsFetionWindowMessage(m))
            {
                FetionApiCallBackManager.GetTodayManagerInstance().WndProc(ref m);
                return;
            }
            base.WndProc(ref m);
        }
    }
}
