/*
 * Keeps the SMS main panel's bottom menu in step with the selection in the contact tree m_tree,
 * since every change of selected group or contact rewrites the menu label. The label from
 * GetRightMenuStr and the action of OnLeftMenuItemClick follow the same choice: a selected group
 * toggles between expanded and collapsed, and anything else opens the SMS detail form, which this
 * subclass builds as FormSmsDetailFinal. OnRightMenuItemClick enables three popup commands and
 * then grays the ones that don't fit the current selection.
 */
using Imps.Client.Mobile.ControlsEx;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;
using Imps.Client.Mobile.Sms;
using Imps.Client.Mobile.Controls;
using System.Windows.Forms;

namespace Imps.Client.Mobile.Sms
{
    public class SMSTabPageFinal:SMSTabPage
    {
        /// <summary>
        /// The base constructor has already run, so m_tree must be set by then for both
        /// subscriptions to work.
        /// </summary>
        public SMSTabPageFinal()
        {
            //初始化事件
            m_tree.SelectedGroupChange+=new ContactsList.OnSelectedGroupChangeHandler(m_tree_SelectedGroupChange);
            m_tree.SelectedContactsChange+=new ContactsList.OnSelectedContactsChangeHandler(m_tree_SelectedContactsChange);
        }

        /// <summary>
        /// 更新Smse主面板底部菜单
        /// </summary>
        public void UpdateMenuText()
        {
            // The text goes through a static SMSMenu call, so no menu instance has to be held
            // here.
            SMSMenu.StaticSetRightMenuItemText(this.GetRightMenuStr());
        }

        /// <summary>
        /// 当选择的联系人改变时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="contacts"></param>
        void m_tree_SelectedContactsChange(object sender, ContactsItem contacts)
        {
            UpdateMenuText();
        }

        /// <summary>
        /// 当选择的群组改变时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="group"></param>
        void m_tree_SelectedGroupChange(object sender, GroupItem group)
        {
            UpdateMenuText();
        }

        /// <summary>
        /// 创建聊天消息
        /// </summary>
        /// <param name="sc"></param>
        /// <returns></returns>
        protected override FormSmsDetail CreateFormSmsDetail(SmsContact sc)
        {
            return new FormSmsDetailFinal(sc);
        }
      
        /// <summary>
        /// 获取主面板底图右边菜单
        /// </summary>
        /// <returns></returns>
        public string GetRightMenuStr()
        {

            // For example, a selected group with IsExpand true gives 收起 (collapse), a collapsed
            // group gives 展开 (expand), and a selected contact gives 查看 (view).
            if (m_tree.GetSelectedIndex().IsGroup())
            {
                // The cast assumes every group index maps to an SMSContactTreeGroupNode; any other
                // item type would throw InvalidCastException.
                ControlsEx.SMSContactTreeGroupNode group = (ControlsEx.SMSContactTreeGroupNode)m_tree.GetSelectedItem();
                if (group.IsExpand)
                {
                    return "收起";
                }
                else
                {
                    return "展开";
                }
            }
            else
            {
                return "查看";
            }
        }

        /// <summary>
        /// 主面板按钮选择，左键
        /// </summary>
        public void OnLeftMenuItemClick()
        {
            // The same group-or-contact test as GetRightMenuStr decides the action, so the click
            // does what the label said.
            if (m_tree.GetSelectedIndex().IsGroup())
            {
                ControlsEx.SMSContactTreeGroupNode group = (ControlsEx.SMSContactTreeGroupNode)m_tree.GetSelectedItem();
                if (group.IsExpand)
                {
                    group.Collapse();
                }
                else
                {
                    group.Expand();
                }
                
            }
            else
            {
                ShowSmsDetailForm();
            }
            // The label is refreshed after the toggle, so an expanded group's label changes from
            // 展开 to 收起.
            UpdateMenuText();
        }

        public void OnRightMenuItemClick(Win32PopupMenu menu)
        {
            // All three commands are enabled first, so each call starts from the same state
            // whatever was grayed before.
            menu.EnableItem((int)Win32PopupMenu.MyCommand.PMCmd_OpenZoomWindows);
            menu.EnableItem((int)Win32PopupMenu.MyCommand.PMCmd_GroupAll);
            menu.EnableItem((int)Win32PopupMenu.MyCommand.PMCmd_GroupNoMsg);
            if (m_tree.GetSelectedIndex().IsGroup())
            {
                menu.GrayedItem((int)Win32PopupMenu.MyCommand.PMCmd_GroupAll);
                menu.GrayedItem((int)Win32PopupMenu.MyCommand.PMCmd_OpenZoomWindows);

                ControlsEx.SMSContactTreeGroupNode groupItem = (ControlsEx.SMSContactTreeGroupNode)m_tree.GetSelectedItem();
                // A group with no contacts (count zero or below) has GroupNoMsg grayed as well,
                // which leaves none of the three commands available.
                if (groupItem.ContactsCount() <= 0)
                {
                    menu.GrayedItem((int)Win32PopupMenu.MyCommand.PMCmd_GroupNoMsg);
                }
            }
            else 
            {
                // For a contact, only GroupNoMsg is grayed, and OpenZoomWindows and GroupAll stay
                // enabled.
                menu.GrayedItem((int)Win32PopupMenu.MyCommand.PMCmd_GroupNoMsg);
            }
        }
        
    }
}
