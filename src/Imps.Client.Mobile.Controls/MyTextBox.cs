/*
 * Plain TextBox subclass with no behaviour of its own.
 */
using System;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Controls
{
    /// <summary>
    /// 输入框
    /// </summary>
    public class MyTextBox : TextBox
    {
        public MyTextBox()
        {
        }
    }
}
