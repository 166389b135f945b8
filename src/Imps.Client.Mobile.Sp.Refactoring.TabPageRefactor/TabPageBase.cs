/*
 * Base class for the tab page builders. CreateTabPage makes a new TabPage, sizes it to the main
 * form below the tab control and tags it; subclasses then set their own type and add controls.
 * _tabPageEx is static, so all builders share it and each creation replaces the page the previous
 * one built. Callers must take the returned page before another builder runs.
 */
using TabControlEx;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using System.Drawing;

namespace Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor
{
    public abstract class TabPageBase
    {
        protected static TabPage _tabPageEx;
        protected static Imps.Client.Mobile.Util.TabPageTag _tabPageTag;

        public TabPageBase()
        {

        }

        protected int HeightTabControl
        {
            get
            {
                // History pages use their own tab control height; every other page uses the main
                // form's.
                if (this is PhoneHistoryPage || this is MessageHistoryPage)
                    return ToolsUtility.TabControlHeight_History;

                return ToolsUtility.TabControlHeight_MainForm;
            }
        }

        protected void SetTabPageSizeAndLoaction()
        {
            if (_tabPageEx == null) return;
            _tabPageEx.Size = new Size(MainFormControlManager.MyMainForm.Size.Width, MainFormControlManager.MyMainForm.Size.Height - HeightTabControl);
            _tabPageEx.Location = new Point(0, HeightTabControl);
        }

        public virtual TabPage CreateTabPage(CreateTabPageFlag flag)
        {
            _tabPageEx = new TabPage();

            SetTabPageSizeAndLoaction();

            CreateChatTabPageFlag chatFlag = flag as CreateChatTabPageFlag;
            if (chatFlag != null)
            {
                // A chat flag's own tag is reused; otherwise a new tag is made from the flag's
                // page type.
                if (chatFlag.Tag != null)
                    _tabPageEx.Tag = chatFlag.Tag;
                else
                    _tabPageEx.Tag = TabPageTagManager.CreateTabPageTag(flag.MyTabPageTypes);
            }
            else
            {
                _tabPageEx.Tag = TabPageTagManager.CreateTabPageTag(flag.MyTabPageTypes);
            }

            return _tabPageEx;
        }
    }
}
