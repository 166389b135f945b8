using System;

namespace Imps.Client.Mobile.Api.PhoneLog
{
    /// <summary>
    /// 通话记录中的一条: one call of the phone's call log (a row of calllog.txt).
    /// </summary>
    public class CallLogEntry
    {
        #region 类型

        /// <summary>
        /// 通话类型 (I = Incoming 来电, O = Outgoing 去电, U = missed 未接); each kind has three names.
        /// </summary>
        public enum enumIOM
        {
            I = 1,
            Incoming = I,
            InCall = I,

            O = 2,
            OutOgoing = O,
            OutCall = O,

            U = 3,
            MissedCalls = U,
            MissedCall = U
        }

        #endregion

        #region 字段

        private int _id;
        private string _number;
        private string _name;
        private DateTime _startTime;
        private DateTime _endTime;
        private enumIOM _iom;
        private bool _connected;
        private string _uri;
        private string _fetionName;
        private string _fetionNumber;
        private bool _isFetionBuddy;

        #endregion

        /// <summary>
        /// A call of the log.
        /// </summary>
        public CallLogEntry(int id, string number, string name, enumIOM iom, DateTime startTime, DateTime endTime, bool connected)
        {
            _id = id;
            _number = number == null ? string.Empty : number;
            _name = name;
            _iom = iom;
            _startTime = startTime;
            _endTime = endTime;
            _connected = connected;
        }

        #region 属性

        /// <summary>Id of the row in the phone's call log.</summary>
        public int ID
        {
            get { return _id; }
        }

        /// <summary>The other side's number.</summary>
        public string Number
        {
            get { return _number; }
        }

        /// <summary>Name of the number in the phone book; null when it is not there.</summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public DateTime StartTime
        {
            get { return _startTime; }
        }

        public DateTime EndTime
        {
            get { return _endTime; }
        }

        /// <summary>Incoming, outgoing or missed.</summary>
        public enumIOM iom
        {
            get { return _iom; }
        }

        /// <summary>The call was answered.</summary>
        public bool Connected
        {
            get { return _connected; }
        }

        /// <summary>Uri of the Fetion buddy with this number (filled by the caller).</summary>
        public string GetUri
        {
            get { return _uri; }
            set { _uri = value; }
        }

        /// <summary>Nick name of the Fetion buddy with this number (filled by the caller).</summary>
        public string GetFetionName
        {
            get { return _fetionName; }
            set { _fetionName = value; }
        }

        /// <summary>Fetion number of the buddy with this number (filled by the caller).</summary>
        public string GetFetionNumber
        {
            get { return _fetionNumber; }
            set { _fetionNumber = value; }
        }

        /// <summary>The number belongs to a Fetion buddy (set by the caller).</summary>
        public bool isFetionBuddy
        {
            get { return _isFetionBuddy; }
            set { _isFetionBuddy = value; }
        }

        #endregion
    }
}
