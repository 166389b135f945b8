/*
 * Declares an empty class that has only a parameterless constructor and no other members.
 */
using System.Windows.Forms;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Utility;


namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    public class ContactChatBaseMenuItem
    {
        public ContactChatBaseMenuItem()
        { }
    }
}
