/*
 * Plain Button subclass that adds no behaviour of its own.
 */
using System;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// 设置页的按钮（普通按钮，获得焦点时可用上下键移动）
    /// </summary>
    public class MyButton : Button
    {
        public MyButton()
        {
        }
    }
}
