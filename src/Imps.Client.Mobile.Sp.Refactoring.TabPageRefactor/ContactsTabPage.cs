/*
 * Builds the contacts tab page: SMS status is off only in the offline temporary login mode, and
 * the page hosts the contact tree view that TreeViewManager supplies.
 */
using TabControlEx;
using Imps.Client.Mobile.Util;

namespace Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor
{
    public class ContactsTabPage : TabPageBase
    {
        public ContactsTabPage()
        {
        }

        public override TabPage CreateTabPage(CreateTabPageFlag flag)
        {
            base.CreateTabPage(flag);

            if(Common._loginStatu == LoginModel.OfflineTempMode)
                _tabPageEx.SmsStatus = false;
            else
                _tabPageEx.SmsStatus=true;

            _tabPageEx.TabPageType = TabPageType.ContactTreeView;

            _tabPageEx.Controls.Add(TreeViewManager.GetContactTreeView);

            return _tabPageEx;
        }
    }
}
