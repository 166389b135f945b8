/*
 * Drives the two soft keys of the local SMS tab. It uses the shared left and right menu items held
 * by MainFormControlManager. The constructor sets their labels and wires their clicks.
 * CreateMainMenu fills the right popup with numeric command IDs and adds both items to the main
 * menu. A right-key press shows that popup at the main form's bottom-right corner, and the
 * returned ID goes through menuSelect to methods of the SMSTabPageFinal page.
 */
using System;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Sms;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Sp.CoreInterface;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    public class SMSMenu : MenuBase
    {
        #region Fields

        /// <summary>
        /// Submenu that holds the two clear commands, 5210 and 5220; it is attached under entry
        /// 5200 of the right popup.
        /// </summary>
        public Win32PopupMenu miClear = new Win32PopupMenu();

        #endregion

        #region Constructors

        public SMSMenu()
        {
            _myLeftMenuItem = MainFormControlManager._myLeftMenuItem;
            _myRightMenuItem = MainFormControlManager._myRightMenuItem;
            // The left key's caption comes from the SMS tab page's GetRightMenuStr.
            MainFormControlManager._myLeftMenuItem.Text = GetSmsTabPage.GetRightMenuStr();
            MainFormControlManager._myLeftMenuItem.Enabled = true;
            MainFormControlManager._myLeftMenuItem.Click += new EventHandler(_myLeftMenuItem_Click);

            MainFormControlManager._myRightMenuItem.Text = StringTable.MainForm.miContactsOptions;
            MainFormControlManager._myRightMenuItem.Click += new EventHandler(_myRightMenuItem_Click);
        }

        #endregion

        #region Methods

        public override System.Windows.Forms.MainMenu GetMainMenu()
        {
            CreateMainMenu();

            return base.GetMainMenu();
        }

        public override void CreateMainMenu(Imps.Client.Mobile.Util.TabPageTag tag)
        {
            CreateMainMenu();
        }

        /// <summary>
        /// GetMainMenu and both CreateMainMenu overloads end up here: popup entries are appended
        /// first, then the left and right items are added to the main menu.
        /// </summary>
        public override void CreateMainMenu()
        {
            CreateRightMenuItems();

            this._myMainMenu.MenuItems.Add(this._myLeftMenuItem);

            this._myMainMenu.MenuItems.Add(_myRightMenuItem);
        }

        private void CreateRightMenuItems()
        {
            AddRightMenuItemsToBaseMenu();
        }

        private void AddRightMenuItemsToBaseMenu()
        {
            // These IDs must match the cases in menuSelect; 5200 is only the parent of the clear
            // submenu and has no case of its own.
            miClear.Append(5210, StringTable.SMSMenu.getStrByID(StringTable.SMSMenu.MenuItemID.MENUITEM_ID_CLEH_CONTACT_SMS));
            miClear.Append(5220, StringTable.SMSMenu.getStrByID(StringTable.SMSMenu.MenuItemID.MENUITEM_ID_CLEAR_GROUP_SMS));
            this._myRightPopupMenu.Append(5100, StringTable.SMSMenu.getStrByID(StringTable.SMSMenu.MenuItemID.MENUITEM_ID_CALL));
            this._myRightPopupMenu.AppendSubMenu(5200, this.miClear, StringTable.SMSMenu.getStrByID(StringTable.SMSMenu.MenuItemID.MENUITEM_ID_CLEAR_SMS));
            this._myRightPopupMenu.Append(5300, StringTable.SMSMenu.getStrByID(StringTable.SMSMenu.MenuItemID.MENUITEM_ID_RETURN));
        }

        /// <summary>
        /// An ID with no case, such as 5200, is ignored.
        /// </summary>
        void menuSelect(int menuID)
        {
            switch (menuID)
            {
                case 5100:
                    miCall_Click();
                    break;
                case 5210:
                    miClearContact_Click();
                    break;
                case 5220:
                    miClearGroup_Click();
                    break;
                case 5300:
                    miReturn_Click();
                    break;
            }
        }

        private SMSTabPageFinal GetSmsTabPage
        {
            // The cast throws InvalidCastException if the registered local message page is not an
            // SMSTabPageFinal.
            get { return (SMSTabPageFinal)MainFormControlManager.GetLocalMessageTabPage; }
        }

        void miCall_Click()
        {
            GetSmsTabPage.MakePhoneCall();
        }

        void miClearContact_Click()
        {
            GetSmsTabPage.DeleteContactSMS();
        }

        void miReturn_Click()
        {
            // Return shows the AMS interface only when the configuration enables it; otherwise the
            // command does nothing.
            if (ToolsUtility._AppConfig.IsShowAms)
            {
                AmsSupplyInterface.GetAmsSupplyInterfaceInstance().AMSShow();
            }
        }

        void miClearGroup_Click()
        {
            GetSmsTabPage.DeleteGroupSMS();
        }

        #endregion
        #region Event Handlers

        private void _myLeftMenuItem_Click(Object sender, EventArgs e)
        {
            GetSmsTabPage.OnLeftMenuItemClick();
        }

        private void _myRightMenuItem_Click(Object sender, EventArgs e)
        {
            // The main form's right and bottom edges are the anchor for the popup.
            System.Drawing.Rectangle desktop = MainFormControlManager.MyMainForm.Bounds;

            // The tab page can adjust the popup's entries before it is shown.
            GetSmsTabPage.OnRightMenuItemClick(_myRightPopupMenu);

            int iCmd = this._myRightPopupMenu.ShowRight(desktop.Right, desktop.Bottom);

            // A result of 0 means the popup closed without a choice, so nothing is dispatched.
            if (iCmd != 0)
                this.menuSelect(iCmd);
        }

        /// <summary>
        /// The text is assigned only when it differs, so an unchanged caption is never rewritten.
        /// </summary>
        public void SetRightMenuItemText(string s)
        {
            if (this._myRightMenuItem.Text != s)
                this._myRightMenuItem.Text = s;
        }

        /// <summary>
        /// Static, so callers can change the shared left-key item's caption without an SMSMenu
        /// instance. It assigns only when the text differs.
        /// </summary>
        public static void StaticSetRightMenuItemText(string s)
        {
            if (MainFormControlManager._myLeftMenuItem.Text != s)
                MainFormControlManager._myLeftMenuItem.Text = s;
        }

        /// <summary>
        /// Grays an entry of the clear submenu by its command ID, for example 5210 or 5220.
        /// </summary>
        public void GrayedLeftPopupMenuItem(int cmdid)
        {
            this.miClear.GrayedItem(cmdid);
        }

        #endregion
    }
}
