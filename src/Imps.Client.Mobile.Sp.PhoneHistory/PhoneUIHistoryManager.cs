/*
 * Lazily created singleton that holds the call history list box and menu and routes user actions
 * from them. It binds the list box's gesture and OK-key events to a popup context menu, which the
 * frmPhoneHistory registered with ShowFormManager builds and handles. It also renames visible
 * items when a number's name changes, and opens or closes the history form through
 * ShowFormManager. Dispose drops this singleton together with the PhoneHistoryControlManager
 * singleton.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Api.PhoneLog;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Controls;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Sp.PhoneHistory;
using Imps.Client.Mobile.CoreInterface;

using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;
using System.Drawing;
using Microsoft.VisualBasic;
using Imps.Client.Mobile.Utility.StringTable;


namespace Imps.Client.Mobile.Sp.PhoneHistory
{
    public class PhoneUIHistoryManager
    {
        /// <summary>
        /// Public static instance; GetHistoryManagerInstance creates it on demand and Dispose
        /// clears it.
        /// </summary>
        public static PhoneUIHistoryManager _PhoneUIHistoryManager;

        /// <summary>
        /// Public and not assigned in this class; UpdateCallHistoryItems reads its Count without a
        /// null check, so it has to be set before that call.
        /// </summary>
        public CallListBox _callListBox;

     
        public MainMenu _phoneHistoryMenu;


        public PhoneUIHistoryManager()
        {

        }

        public static PhoneUIHistoryManager GetHistoryManagerInstance()
        {
            if (_PhoneUIHistoryManager == null)
            {
                _PhoneUIHistoryManager = new PhoneUIHistoryManager();
            }
            return _PhoneUIHistoryManager;
        }

        public void Dispose()
        {
            _PhoneUIHistoryManager = null;
            PhoneHistoryControlManager.GetPhoneHistoryControlManagerInstance().Dispose();
        }

        #region 【Part3：通话记录列表初始化】-----------------
        /// <summary>
        /// Builds the phone-record main menu once through MenuFactory and returns the same object
        /// afterwards.
        /// </summary>
        public MainMenu GetPhoneHistoryMenu()
        {
            if (_phoneHistoryMenu == null)
            {
                _phoneHistoryMenu = MenuFactory.GetMainMenu(MenuTypes.cmPhoneRecord);
            }

            return _phoneHistoryMenu;
        }

        #endregion

        #region 记录项为空项,内容变换时需要初始化的内容------------


        /// <summary>
        /// 取当前选中记录 
        /// </summary>
        /// <returns></returns>
        public Imps.Client.Mobile.Api.PhoneLog.CallLogEntry GetCurrentCallLogEntry()
        {
            // Returns the selected item's log entry, or null when there is no list box or no
            // selection.
            if (_callListBox != null && _callListBox.SelectedItem != null)
            {
                return (_callListBox.SelectedItem as CallListBoxItem).CallLogEntry;
            }
            return null;
        }
        #endregion

        #region 完成对外操作界面转换的方法------------
        public void SendMessageBySms(string number, string name, FriendsType friendType)
        {
            ChatManager.SendMessageWithAddressListUserByPhoneNumber2(number, name, friendType, string.Empty); 
        }

        #region 绑定事件
        /// <summary>
        /// 历史的绑定事件方法
        /// </summary>
        public void GetPhoneHistoryContactMenuEvent()
        {
            // Binding is skipped while the list is missing or empty, so it has to be run again
            // once items exist.
            if ((GetHistoryManagerInstance()._callListBox == null) || GetHistoryManagerInstance()._callListBox.Count < 1)
            {
                return;
            }
            // Removing each handler before adding it keeps exactly one subscription however often
            // this runs, because delegates with the same target and method compare equal.
            _callListBox.GestureEvent -= new ControlBase.GestureHandler(_callListBox_GestureEvent);
            _callListBox.GestureEvent += new ControlBase.GestureHandler(_callListBox_GestureEvent);
            _callListBox.OKKeyEvent -= new ControlBase.OKKeyHandler(_callListBox_OKKeyEvent);
            _callListBox.OKKeyEvent += new ControlBase.OKKeyHandler(_callListBox_OKKeyEvent);
        }

        private void _callListBox_GestureEvent(System.Drawing.Point pt)
        {
            Context_Event();
        }

        private void _callListBox_OKKeyEvent()
        {
            Context_Event();
        }

        /// <summary>
        /// Gesture and OK key open the same menu, built by the registered frmPhoneHistory and shown
        /// at screen centre. A non-zero menu ID is passed back to that form's menuSelect, and zero
        /// is ignored; with no registered form, nothing happens.
        /// </summary>
        private void Context_Event()
        {
            frmPhoneHistory popupContext = ShowFormManager.CheckUpShowedForm(frmPhoneHistory.GetKeyToString()) as frmPhoneHistory;
            if (popupContext == null)
                return;
            Controls.Win32PopupMenu contextmenu = new Win32PopupMenu();
            popupContext.GetPhoneHistoryContactMenu(contextmenu);

            int menuId = contextmenu.ShowPopup_ScreenCenter();
            if (menuId != 0)
            {
                popupContext.menuSelect(menuId);
            }
        }
        #endregion
        #region 更新通话记录
        /// <summary>
        /// 提供更新通话记录集合个项
        /// </summary>
        /// <param name="entry"></param>
        public void UpdateCallHistoryItems(CallLogEntry entry)
        {
            // Every visible item whose entry number equals the given number takes the new name, so
            // repeated calls from one number are all renamed; the box is repainted once after the
            // loop.
            if (_callListBox.Count == 0 || entry == null) { return; }

            for (int index = 0; index < _callListBox.Count; index++)
            {
                CallListBoxItem tmpItem = (CallListBoxItem)_callListBox.GetItem(index);
                if (tmpItem != null && tmpItem.CallLogEntry.Number == entry.Number)
                {
                    tmpItem.CallLogEntry.Name = entry.Name;
                }
            }
            _callListBox.Invalidate();
        }

        #endregion

        #region 显示通话记录界面
        /// <summary>
        /// 显示通话记录界面
        /// </summary>
        public void AmsRefersPhone()
        {
            // The form is registered before the modal ShowDialog so lookups such as Context_Event
            // can find it, then unregistered and disposed after it closes.
            frmPhoneHistory testFrm = new frmPhoneHistory(true);
            ShowFormManager.AddShowedForm(testFrm);
            testFrm.ShowDialog();
            ShowFormManager.CloseShowedForm(testFrm);
            CommonLogicLayerMethod.DisposeForm(testFrm, false);
        }

        /// <summary>
        /// 关闭历史记录
        /// </summary>
        public void CloseFrmHistory()
        {
            // Finds the registered history form, if any, and closes it through CloseChatFrm.
            Form tmp = ShowFormManager.CheckUpShowedForm(frmPhoneHistory.GetKeyToString());
            if (tmp != null)
            {
                frmPhoneHistory tHistory = tmp as frmPhoneHistory;
                if (tHistory != null)
                {
                    tHistory.CloseChatFrm();
                }
            }
        }
        #endregion

        #endregion
    }

}
