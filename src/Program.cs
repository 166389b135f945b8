/*
 * Entry point that passes control straight to FetionDllProgram.FetionUIMain, with Main marked as a
 * single-threaded apartment.
 */
using System;
using Imps.Client.Mobile.Sp.Login;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 程序入口
    /// </summary>
    public class Program
    {
        [STAThread]
        static void Main()
        {
            FetionDllProgram.FetionUIMain();
        }
    }
}
