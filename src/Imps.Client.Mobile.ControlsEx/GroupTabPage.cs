/*
 * Tab page that fills itself with one MyGroupListBox and exposes it through GroupListBox.
 */
using System;
using System.Windows.Forms;

namespace Imps.Client.Mobile.ControlsEx
{
    /// <summary>
    /// 飞信群页：群列表（GroupListBox）
    /// </summary>
    public class GroupTabPage : TabControlEx.TabPage
    {
        private MyGroupListBox _groupListBox;

        public GroupTabPage()
        {
            this._groupListBox = new MyGroupListBox();
            this._groupListBox.Dock = DockStyle.Fill;
            this.Controls.Add(this._groupListBox);
        }

        public MyGroupListBox GroupListBox
        {
            get { return this._groupListBox; }
        }
    }
}
