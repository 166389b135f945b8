/*
 * Event data for one stage change, pairing the stage with text meant for the user.
 */
using System;

namespace Imps.Client.IMCore
{
    /// <summary>
    /// 连接与登录阶段的变化。
    /// </summary>
    public class RegistrationStageEventArgs : EventArgs
    {
        private RegistrationManagerEvent _regEvent;
        private string _eventCode;

        public RegistrationStageEventArgs(RegistrationManagerEvent regEvent, string eventCode)
        {
            this._regEvent = regEvent;
            // A null is stored as an empty string, so handlers can check Length without a null
            // test.
            this._eventCode = eventCode == null ? "" : eventCode;
        }

        public RegistrationManagerEvent RegEvent
        {
            get { return this._regEvent; }
        }

        /// <summary>
        /// 给用户看的说明。
        /// </summary>
        public string EventCode
        {
            get { return this._eventCode; }
        }
    }
}
