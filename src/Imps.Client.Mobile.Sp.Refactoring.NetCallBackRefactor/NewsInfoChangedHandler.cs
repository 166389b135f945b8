/*
 * Empty handler type with only a default constructor and no behavior.
 */
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Sp.Refactoring.NetCallBackRefactor
{
    public class NewsInfoChangedHandler
    {
        public NewsInfoChangedHandler() { }
    }
}
