/*
 * Keeps one lazily created ContextMenu for the message-history view and rebuilds its content every
 * time it pops up. The content depends on whether the history manager reports a group as selected.
 * With a group selected the menu stays empty; otherwise it gets open, send-message and delete
 * items made by a new MessageHistoryContextMenu. The private constructor means instances come only
 * from GetMessageHistoryContextMenuControler.
 */
using System;
using System.Windows.Forms;
using Imps.Client.Mobile.Sp.History;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
   public class MessageHistoryContectMenuControler
    {
       private ContextMenu _myContextMenu;
       public static MessageHistoryContectMenuControler _ContextMenuControler = null;
       private MessageHistoryContectMenuControler()
       { 
           
       }
       public static MessageHistoryContectMenuControler GetMessageHistoryContextMenuControler()
       {
           // The first call creates the shared instance, and later calls return that same one.
           if (_ContextMenuControler == null)
           {
               _ContextMenuControler = new MessageHistoryContectMenuControler();
           }
           return _ContextMenuControler;
       }
       public ContextMenu GetDefaultMessageHistoryContextMenu()
       {
           // The menu and its Popup subscription are created once, so repeated calls never stack
           // handlers.
           if (_myContextMenu == null)
           {
               _myContextMenu = new ContextMenu();
               _myContextMenu.Popup += new EventHandler(ContextMenu_Popup);
           }
           return _myContextMenu;
       }
       //清空ContextMenu
       private void CheckupContextMenu()
       { 
        // Clears only when items exist, so each popup starts from an empty menu.
        if(_myContextMenu != null && _myContextMenu.MenuItems.Count != 0)
          _myContextMenu.MenuItems.Clear();
       }
        //用于与外界交互
       private void ContextMenu_Popup(object sender, EventArgs e)
       { 
           //清空重建，措施保障性能
           CheckupContextMenu();
           // Asks the history manager whether a group is selected; group selection leaves the menu
           // empty.
           InitContextMenuContent(UIHistoryManager.GetHistoryManagerInstance().IsGroupSelected());
       }

       private void InitContextMenuContent(bool isGroupNode)
       {
           if (isGroupNode)
               return;
           else
           {
               // A new MessageHistoryContextMenu supplies new items on each popup, which are added
               // in the order open, send, delete.
               MessageHistoryContextMenu _ContextMenu = new MessageHistoryContextMenu();
               MenuItemEx _OpenMenuItem = _ContextMenu.CreateOpenMenuItem();
               _OpenMenuItem.Enabled = !isGroupNode;
               _myContextMenu.MenuItems.Add(_OpenMenuItem);
               MenuItem _SendMenuItem = _ContextMenu.CreateSendMessageMenuItem();
               _SendMenuItem.Enabled = !isGroupNode;
               _myContextMenu.MenuItems.Add(_SendMenuItem);
               MenuItem _DeleteMenuItem = _ContextMenu.CreateDeleteMenuItem();
               _DeleteMenuItem.Enabled = !isGroupNode;
               _myContextMenu.MenuItems.Add(_DeleteMenuItem);
           }
       }


    }
}
