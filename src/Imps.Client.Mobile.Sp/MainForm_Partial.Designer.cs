using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using TabControlEx;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Sp.Chatting;
using Imps.Client.Mobile.Sp.Refactoring;

namespace Imps.Client.Mobile.Sp
{
	/// <summary>
	/// 此处增加相关部分类属性
	/// </summary>
	/// 
	public partial class MainForm : FormEx
	{
        public TabControlEx.TabPage _selectedTabPage = null;

		#region control property
		public NetEvnetManager NetEventRegisterManager
		{
			get
			{
				return this._netEventRegisterManager;
			}
		}
		#endregion control property

        #region 业务事件
        private void tvExContactInfo_FilterKeyDown(object sender, KeyEventArgs e)
        {
            this.tabControl2.tbKeyDeal.Focus();
        }
        #endregion
    }
}
