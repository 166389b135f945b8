/*
 * Checks that after login the contacts tree holds both peer buddies and both group names. It polls
 * the tree through the shared fixture until the buddies appear.
 */
using System;
using Imps.Client.Mobile.Controls.TreeViewEx;
using Imps.Client.Mobile.Sp.Refactoring;
using Xunit;

namespace Fetion.Tests
{
    public class LoginTests
    {
        [Fact]
        public void LoginFillsTheContactsTreeWithTheBuddiesAndGroups()
        {
            FetionFixture app = FetionFixture.Instance;
            string groups = "";
            string buddies = "";
            try
            {
                // Every pass rebuilds both strings from empty, so the asserts below see the last
                // snapshot taken. A timeout is swallowed so that the assertion message can show
                // what the tree did hold.
                FetionFixture.WaitUntil(delegate()
                {
                    groups = ""; buddies = "";
                    foreach (TreeNodeEx group in MainFormControlManager.GetContactsTreeView.TreeNodes)
                    {
                        groups += NodeText(group) + ";";
                        foreach (TreeNodeEx buddy in group.TreeNodes)
                            buddies += buddy.Contact._Uri + ";";
                    }
                    return buddies.Contains("600000002") && buddies.Contains("600000003");
                }, "buddies in the tree");
            }
            catch (TimeoutException)
            {
            }
            Assert.True(buddies.Contains("600000002") && buddies.Contains("600000003"), groups + " / " + buddies);
            Assert.Contains("同学", groups);
            Assert.Contains("同事", groups);
        }

        private static string NodeText(TreeNodeEx node)
        {
            // A node with empty Text and a contact falls back to the contact's nickname. A node
            // without a contact keeps its Text, even when it is empty.
            return node.Text.Length > 0 || node.Contact == null ? node.Text : node.Contact.GetNickName;
        }
    }
}
