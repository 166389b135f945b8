/*
 * Wraps the general-info arguments from the HTTP manager in an EventArgs subclass, so they can be
 * queued as an EventHandler call and read back through MyGeneralInfoArgs.
 */
using System;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 服务条款、费用说明等通用信息的回应，由 NetEvnetManager 转交给 HttpGeneralInfoHandler
    /// </summary>
    public class GeneralEventArgsEx : EventArgs
    {
        private GeneralInfoArgs _generalInfoArgs = null;

        public GeneralEventArgsEx(GeneralInfoArgs generalInfoArgs)
        {
            // The value is stored as given, null included.
            this._generalInfoArgs = generalInfoArgs;
        }

        public GeneralInfoArgs MyGeneralInfoArgs
        {
            get
            {
                return this._generalInfoArgs;
            }
        }
    }
}
