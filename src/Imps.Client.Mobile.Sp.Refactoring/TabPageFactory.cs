/*
 * Maps a flag's page type to the builder for that kind of page and returns the page the builder
 * creates. The three chat page types share ChatTabPage.
 */
using Imps.Client.Mobile.Sp.Refactoring.TabPageRefactor;
using TabControlEx;
using Imps.Client.Mobile.Util;

namespace Imps.Client.Mobile.Sp.Refactoring
{
    public class TabPageFactory
    {
        public TabPageFactory()
        {
        }

        public static TabPage GetTabPage(CreateTabPageFlag flag)
        {
            TabPageBase myTabPageBase=null;

            // A null flag throws NullReferenceException here before any builder is chosen.
            switch (flag.MyTabPageTypes)
            {
                case TabPageType.ContactTreeView:
                    myTabPageBase = new ContactsTabPage();
                    break;

                case TabPageType.PhoneChatPage:
                case TabPageType.NormalChatPage:
                case TabPageType.PGGroupChatPage:
                    myTabPageBase = new ChatTabPage();
                    break;

                case TabPageType.PGGroupInfoPage:
                    myTabPageBase = new GroupTabPage();
                    break;

                case TabPageType.InCallList:
                    myTabPageBase = new PhoneHistoryPage();
                    break;

                case TabPageType.NewsInfoPage:
                    myTabPageBase = new NewsInfoTabPage();
                    break;

                case TabPageType.ChattingPage:
                    myTabPageBase = new ChattingTabPage();
                    break;

                case TabPageType.ChatMessageList:
                    myTabPageBase = new MessageHistoryPage();
                    break;
            }

            // A page type with no case leaves myTabPageBase null, and this call then throws
            // NullReferenceException.
            return myTabPageBase.CreateTabPage(flag);
        }
    }
}
