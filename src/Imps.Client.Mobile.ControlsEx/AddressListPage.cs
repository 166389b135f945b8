/*
 * Tab page holding one AddressListBox, docked to fill the page and exposed through AddressList.
 * SearchState is a flag the page stores but does not act on itself.
 */
using System;
using System.Windows.Forms;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 手机通讯录页：通讯录列表（AddressList）；SearchState 为正在搜索
    /// </summary>
    public class AddressListPage : TabControlEx.TabPage
    {
        private AddressListBox _addressList;
        private bool _searchState;

        public AddressListPage()
        {
            this._addressList = new AddressListBox();
            // Fill docking keeps the list the same size as the page.
            this._addressList.Dock = DockStyle.Fill;
            this.Controls.Add(this._addressList);
        }

        public AddressListBox AddressList
        {
            get { return this._addressList; }
        }

        public bool SearchState
        {
            get { return this._searchState; }
            set { this._searchState = value; }
        }
    }
}
