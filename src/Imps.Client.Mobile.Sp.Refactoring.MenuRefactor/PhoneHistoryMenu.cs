/*
 * Builds the main soft-key menu of the call-history form. The left key closes the form. The right
 * key opens a submenu holding the inherited call, SMS, save and delete items, plus filter and
 * clear-all items. GetMainMenu runs CreateMainMenu before returning the base menu; that first
 * creates the filter and clear-all items, then the inherited items, and adds them in order. Each
 * right-key popup enables or disables items according to the current log entry. The four filter
 * items behave like radio buttons, with one checked at a time.
 */
using System;

using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;
using System.Windows.Forms;
using Imps.Client.Mobile.Sp.History;
using Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Api.PhoneLog;
using Imps.Client.Mobile.Sp.AddressList;
using Imps.Client.Mobile.Poom;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    public class PhoneHistoryMenu:PhoneHistoryContextMenu
    {
        private MenuItem miClearAllLog;
        /// <summary>
        /// This is the parent of the four filter items and has no Click handler of its own.
        /// </summary>
        private MenuItem miDisplay;
        private MenuItem miDisplayAll;
        private MenuItem miDisplayAccepted;
        private MenuItem miDisplayUnAccept;        
        private MenuItem miDisplayMakeCalled;
        
        /// <summary>
        /// Only captions and handlers are set here. The right key uses Popup rather than Click so
        /// its item states are refreshed each time it opens.
        /// </summary>
        public PhoneHistoryMenu()
        {

            _myLeftMenuItem.Text = StringTable.StringTable.DialogButton.Return;
            _myLeftMenuItem.Click += new EventHandler(_myLeftMenuItem_Click);


            _myRightMenuItem.Text = StringTable.StringTable.MainForm.miF2;
            _myRightMenuItem.Popup += new EventHandler(_myRightMenuItem_Popup);
        }

        /// <summary>
        /// The menu content is built before the base menu is returned. The tag is passed as null
        /// because CreateMainMenu does not read it.
        /// </summary>
        public override MainMenu GetMainMenu()
        {
            CreateMainMenu(null);
            return base.GetMainMenu();
        }

        public override void CreateMainMenu(Imps.Client.Mobile.Util.TabPageTag tag)
        {
            InitializeRightMenuItems();
            CreateRightMenuItems();           

            _myMainMenu.MenuItems.Add(_myLeftMenuItem);
            _myMainMenu.MenuItems.Add(_myRightMenuItem);
        }

        /// <summary>
        /// This depends on InitializeRightMenuItems having run first, because miDisplay and
        /// miClearAllLog are created only there. CreateContextMenu fills the inherited fields with
        /// new items before they are added.
        /// </summary>
        private void CreateRightMenuItems()
        {
            this.CreateContextMenu(null);

            _myRightMenuItem.MenuItems.Add(miMakeCall);
            _myRightMenuItem.MenuItems.Add(miSendSms);
            _myRightMenuItem.MenuItems.Add(miSaveAsToAddressList);

            MenuItem menuSplitter = new MenuItem();
            // A caption of a single dash shows as a separator line. It divides call, SMS and save
            // from the delete, filter and clear-all items.
            menuSplitter.Text = "-";
            _myRightMenuItem.MenuItems.Add(menuSplitter);

            _myRightMenuItem.MenuItems.Add(miDeleteLog);
            _myRightMenuItem.MenuItems.Add(miDisplay);
            _myRightMenuItem.MenuItems.Add(miClearAllLog);
        }

        private void InitializeRightMenuItems()
        {
            miClearAllLog = new MenuItem();
            miClearAllLog.Text = StringTable.HistoryText.MI_Clear_All_Logs;
            miClearAllLog.Click += new EventHandler(miClearAllLog_Click);

            miDisplay = new MenuItem();
            miDisplay.Text = StringTable.HistoryText.MI_Filtrate;

            miDisplayAll = new MenuItem();
            // "All" starts checked, matching the unfiltered list.
            miDisplayAll.Checked = true;
            miDisplayAll.Text = StringTable.HistoryText.MI_Display_All;
            miDisplayAll.Click += new EventHandler(miDisplayAll_Click);
            miDisplay.MenuItems.Add(miDisplayAll);
            
            miDisplayAccepted = new MenuItem();
            miDisplayAccepted.Text = StringTable.HistoryText.MI_Display_Accepted;
            miDisplayAccepted.Click += new EventHandler(miDisplayAccept_Click);
            miDisplay.MenuItems.Add(miDisplayAccepted);
            
            miDisplayUnAccept = new MenuItem();
            miDisplayUnAccept.Text = StringTable.HistoryText.MI_Display_UnAccept;
            miDisplayUnAccept.Click += new EventHandler(miDisplayUnAccept_Click);
            miDisplay.MenuItems.Add(miDisplayUnAccept);

            miDisplayMakeCalled = new MenuItem();
            miDisplayMakeCalled.Text = StringTable.HistoryText.MI_Display_MakeCalled;
            miDisplayMakeCalled.Click += new EventHandler(miDisplayMakeCalled_Click);
            miDisplay.MenuItems.Add(miDisplayMakeCalled);
        }

        /// <summary>
        /// Each filter handler applies its CalledType to the list, then checks its own item and
        /// clears the other three, so exactly one filter stays checked.
        /// </summary>
        private void miDisplayAll_Click(object sender, EventArgs e)
        {
            PhoneHistoryControlManager.GetPhoneHistoryControlManagerInstance().
                            FilterCalledItem(CalledType.all);
            
            miDisplayAll.Checked = true;
            SetMenuItemUnChecked(miDisplayMakeCalled, miDisplayUnAccept, miDisplayAccepted);
        }

        private void miDisplayMakeCalled_Click(object sender, EventArgs e)
        {
            PhoneHistoryControlManager.GetPhoneHistoryControlManagerInstance().
                FilterCalledItem(CalledType.called);

            miDisplayMakeCalled.Checked = true;
            SetMenuItemUnChecked(miDisplayAll, miDisplayUnAccept, miDisplayAccepted);
        }

        private void miDisplayUnAccept_Click(object sender, EventArgs e)
        {
            PhoneHistoryControlManager.GetPhoneHistoryControlManagerInstance().
                            FilterCalledItem(CalledType.unAccepted);
            
            miDisplayUnAccept.Checked = true;
            SetMenuItemUnChecked(miDisplayAll, miDisplayMakeCalled, miDisplayAccepted);
        }

        private void miDisplayAccept_Click(object sender, EventArgs e)
        {
            PhoneHistoryControlManager.GetPhoneHistoryControlManagerInstance().
                                FilterCalledItem(CalledType.accepted);

            miDisplayAccepted.Checked = true;
            SetMenuItemUnChecked(miDisplayAll, miDisplayMakeCalled, miDisplayUnAccept);
        }

        /// <summary>
        /// Nodes are removed only after the log store confirms that everything was deleted. Cancel
        /// is the default button.
        /// </summary>
        private void miClearAllLog_Click(object sender, EventArgs e)
        {
            DialogResult dr = MessageBox.Show(StringTable.HistoryText.Delete_All_Called_History, 
                StringTable.StringTable.CommonClass.Warn_Caption,
                MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

            if (dr == DialogResult.OK)
            {
                if (PhoneManager.GetPhoneManagerInstance().DeleteAllPhoneLog())
                    PhoneHistoryControlManager.GetPhoneHistoryControlManagerInstance().DeleteAllNode(true);
            }
        }

        /// <summary>
        /// With no current entry, every action including clear-all is disabled. Otherwise call,
        /// SMS, delete and clear-all are enabled, and save is enabled only for an entry with a null
        /// or empty name. The filter item is never changed here, so it stays usable when nothing is
        /// selected.
        /// </summary>
        private void _myRightMenuItem_Popup(object sender, EventArgs e)
        {
            CallLogEntry entry = this.GetCallLogEntry();

            if (entry == null)
            {
                SetMenuItemActive(false, miMakeCall, miSendSms, miSaveAsToAddressList,
                    miDeleteLog, miClearAllLog);                
            }
            else
            {
                SetMenuItemActive(true, miMakeCall, miSendSms,miDeleteLog,miClearAllLog);
                if (entry.Name == null || entry.Name == "")
                    miSaveAsToAddressList.Enabled = true;
                else
                    miSaveAsToAddressList.Enabled = false;
            }

        }

        /// <summary>
        /// Null or empty arrays and null elements are skipped, so callers may pass fields that have
        /// not been created yet.
        /// </summary>
        private void SetMenuItemUnChecked(params MenuItem[] mis)
        {
            if (mis != null && mis.Length > 0)
            {
                foreach (MenuItem mi in mis)
                {
                    if (mi != null)
                        mi.Checked = false;
                }
            }
        }

        /// <summary>
        /// This uses the same null-tolerant loop but sets Enabled instead of Checked.
        /// </summary>
        private void SetMenuItemActive(bool isActiveMenuItem,params MenuItem[] mis)
        {
            if (mis != null && mis.Length != 0)
            {
                foreach (MenuItem mi in mis)
                {
                    if (mi != null)
                        mi.Enabled = isActiveMenuItem;
                }
            }
        }

        private void _myLeftMenuItem_Click(object sender, EventArgs e)
        {
            UIHistoryManager.GetHistoryManagerInstance().CloseFrmHistory();
        }
    }
}
