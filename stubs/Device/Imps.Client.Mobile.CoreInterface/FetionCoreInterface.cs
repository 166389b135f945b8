// Stand-in for the AMS launcher library (a vendor's home screen for Windows Mobile): the callback object the
// library calls back into.
using System;

namespace Imps.Client.Mobile.CoreInterface
{
    /// <summary>
    /// Bridge between the AMS library and Fetion's supplier.
    /// </summary>
    public class FetionCoreInterface
    {
        private ImpsSupply _supply;

        public FetionCoreInterface(ImpsSupply supply)
        {
            if (supply == null)
                throw new ArgumentNullException("supply");
            _supply = supply;
        }

        /// <summary>
        /// The supplier the AMS calls back into.
        /// </summary>
        public ImpsSupply Supply
        {
            get { return _supply; }
        }
    }
}
