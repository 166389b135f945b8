/*
 * Sets up this chat type's menu bar. It has a left soft-key that sends or cancels and a right
 * soft-key that opens a popup of chat commands. CreateRightMenuItems fills the popup with numeric
 * command IDs, and menuSelect maps a chosen ID back to its handler, so an ID must match in both
 * methods to do anything.
 */
namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    using Imps.Client.Mobile.Controls;
    using Imps.Client.Mobile.Utility.StringTable;
    using System;
    using System.Windows.Forms;

    public class IvrChatMenu : GroupChatMenu
    {
        /// <summary>
        /// Replaces the shared chat main menu's items with this class's two soft-keys. The left
        /// soft-key keeps the base click handler, while the right soft-key gets RightMenu_Click.
        /// </summary>
        protected override void RegisterBaseMenuItemEvent()
        {
            base._myLeftMenuItem.Text = StringTable.CommonClass.MenuItem_Send_Cancel_Text;
            base._myLeftMenuItem.Click += new EventHandler(base._myLeftMenuItem_Click);
            base._myRightMenuItem.Text = StringTable.MainForm.miContactsOptions;
            base._myRightMenuItem.Click += new EventHandler(this.RightMenu_Click);
            // Clearing first means that running this method again leaves exactly two items rather
            // than stacking copies.
            MainFormControlManager._chatMainMenu.MenuItems.Clear();
            MainFormControlManager._chatMainMenu.MenuItems.Add(base._myLeftMenuItem);
            MainFormControlManager._chatMainMenu.MenuItems.Add(base._myRightMenuItem);
        }

        protected override void CreateRightMenuItems()
        {
            // A local submenu is attached under ID 0x3e9, and its own items use IDs 0x3ea to
            // 0x3ec, which menuSelect handles.
            Win32PopupMenu inputMenu = new Win32PopupMenu();
            base._myRightPopupMenu.Append(0x3e8, StringTable.MainForm.miChatInsertFace);
            base._myRightPopupMenu.AppendSubMenu(0x3e9, inputMenu, StringTable.MainForm.miChatInput);
            base._myRightPopupMenu.Append(0x7d9, StringTable.MainForm.miChatHistory);
            base._myRightPopupMenu.Append(0x3ed, StringTable.MainForm.miChatClose);
            base._myRightPopupMenu.Append(0x3ee, StringTable.MainForm.miChatPageClose);
            // This label is a fixed literal rather than a StringTable entry, unlike its
            // neighbours.
            inputMenu.Append(0x3ea, "过去的话");
            inputMenu.Append(0x3eb, StringTable.MainForm.miChatInputPhrase);
            inputMenu.Append(0x3ec, StringTable.MainForm.miChatInputSetPhrase);
        }

        protected override void menuSelect(int nCmdID)
        {
            // Choices from the main popup and from the input submenu both arrive here as one ID.
            // 0x3e9 only opens the submenu, so it has no case.
            switch (nCmdID)
            {
                case 0x3e8:
                    this.imInsertFace_Click();
                    return;

                case 0x3ed:
                    this.imCloseChat_Click();
                    return;

                case 0x3ee:
                    this.imCloseChatPage_Click();
                    return;

                case 0x3eb:
                    this.imInputPhrase_Click();
                    return;

                case 0x3ec:
                    this.imInputSetPhrase_Click();
                    return;

                case 0x3ea:
                    this.imInputLastMsg_Click();
                    return;
            }
        }
    }
}
