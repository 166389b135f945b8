using System.Windows.Forms;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Sp.Refactoring;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 此处增加相关部分类属性
    /// </summary>
    /// 
    public partial class ManageBlockFrm : frmScollingFormBase
    {
    }
}
