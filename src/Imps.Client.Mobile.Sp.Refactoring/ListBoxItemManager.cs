/*
 * Creates group list items and copies updated group details into both the groups stored by
 * PGGroupManager and the items shown in the main form's group list. Updates arrive as a dictionary
 * of groups, a URI, a portrait change or an apply result. Each update path looks up the stored
 * group by URI and merges only fields that carry a value, then calls the private per-group
 * overload. That overload finds the list item by Sid and copies fields onto the item's own group
 * object. List items are found by a linear scan over Sid, and the list is refreshed so changes
 * show.
 */
namespace Imps.Client.Mobile.Sp.Refactoring
{
    using Imps.Client.IMCore;
    using Imps.Client.IMCore.CustomizeException;
    using Imps.Client.Mobile.Controls;
    using Imps.Client.Mobile.ControlsEx;
    using Imps.Client.Mobile.Sp;
    using Imps.Client.Mobile.Sp.Chatting;
    using Imps.Client.Mobile.Utility;
    using Imps.Client.Mobile.Utility.StringTable;
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Windows.Forms;

    public class ListBoxItemManager
    {
        /// <summary>
        /// The item gets its own new PGGroup with the source's Sid, Uri and thumbnail, so it does
        /// not share the source object. Its Name is set to the Sid, and the update methods treat a
        /// Name equal to the Sid as no real name, so a later update with a real name replaces it.
        /// </summary>
        public static MyGroupListBoxItem CreatePGGroupNode(PGGroup pgGroup)
        {
            PGGroup group = new PGGroup("1111");
            group.Sid = pgGroup.Sid;
            group.Name = pgGroup.Sid;
            group.Uri = pgGroup.Uri;
            group.LargeThumbNail = pgGroup.LargeThumbNail;
            MyGroupListBoxItem item = new MyGroupListBoxItem(group);
            MainFormControlManager.GetGroupListBoxPage.GroupListBox.Refresh();
            return item;
        }

        /// <summary>
        /// Appends one item per stored group and then sorts, with BeginLayout and EndLayout
        /// bracketing the batch. Entries that are not PGGroup are skipped. The list is not cleared
        /// here, so a caller that rebuilds it clears it first. With bRefresh true, each new item is
        /// also updated from the same group.
        /// </summary>
        public static void InitGroupListBoxItem(bool bRefresh)
        {
            MainFormControlManager.GetGroupListBoxPage.GroupListBox.BeginLayout();
            foreach (DictionaryEntry entry in PGGroupManager._PGGroup.GetPGGroupHash)
            {
                PGGroup value = entry.Value as PGGroup;
                if (value != null)
                {
                    MyGroupListBoxItem item = new MyGroupListBoxItem(value);
                    MainFormControlManager.GetGroupListBoxPage.GroupListBox.Push_Back(item);
                    if (bRefresh)
                    {
                        UpdateGroupListBoxInfoByPGGroupInfo(value);
                    }
                }
            }
            MainFormControlManager.GetGroupListBoxPage.GroupListBox.Sort();
            MainFormControlManager.GetGroupListBoxPage.GroupListBox.EndLayout();
        }

        /// <summary>
        /// Merges each incoming group into the stored group with the same URI. Missing values never
        /// overwrite: Name is taken only when it is non-null and differs from the Sid, Category
        /// only when non-empty, and status only when not Unknown. Online and current member counts
        /// are copied only when the merged status is not Rejected, Pending or Unknown, but
        /// MemberCount is always copied.
        /// </summary>
        public static void UpdateGroupListBoxInfoByPGGroupInfo(HybridDictionary pgGroupHash)
        {
            IDictionaryEnumerator enumerator = pgGroupHash.GetEnumerator();
            MyGroupListBox groupListBox = MainFormControlManager.GetGroupListBoxPage.GroupListBox;
            GroupPropertiesForm form = (GroupPropertiesForm) ShowFormManager.CheckUpShowedForm(GroupPropertiesForm.GetKeyToString());
            while (enumerator.MoveNext())
            {
                PGGroup newPgGroup = enumerator.Value as PGGroup;
                PGGroup pGroup = PGGroupManager._PGGroup.GetPGGroup(newPgGroup.Uri);
                if (pGroup != null)
                {
                    if ((newPgGroup.Name != null) && (newPgGroup.Name != newPgGroup.Sid))
                    {
                        pGroup.Name = newPgGroup.Name;
                    }
                    if (newPgGroup.Introduction != null)
                    {
                        pGroup.Introduction = newPgGroup.Introduction;
                    }
                    // A changed ThumbCRC stores the new value and requests the middle-size
                    // portrait for it through the HTTP manager.
                    if (newPgGroup.ThumbCRC != pGroup.ThumbCRC)
                    {
                        pGroup.ThumbCRC = newPgGroup.ThumbCRC;
                        Common.GetHttpManagerInstance().GetGroupPortrait(pGroup.Uri, pGroup.ThumbCRC, PortraitSize.Middle);
                    }
                    if (newPgGroup.Bulletin != null)
                    {
                        pGroup.Bulletin = newPgGroup.Bulletin;
                    }
                    if ((newPgGroup.Category != null) && (newPgGroup.Category != string.Empty))
                    {
                        pGroup.Category = newPgGroup.Category;
                    }
                    if (newPgGroup.SubscriptionStatus != PGGroupSubscriptionStatus.Unknown)
                    {
                        pGroup.SubscriptionStatus = newPgGroup.SubscriptionStatus;
                    }
                    if (((pGroup.SubscriptionStatus != PGGroupSubscriptionStatus.Rejected) && (pGroup.SubscriptionStatus != PGGroupSubscriptionStatus.Pending)) && (pGroup.SubscriptionStatus != PGGroupSubscriptionStatus.Unknown))
                    {
                        pGroup.MemberOnlineCount = newPgGroup.MemberOnlineCount;
                        pGroup.CurrentMemberCount = newPgGroup.CurrentMemberCount;
                    }
                    pGroup.MemberCount = newPgGroup.MemberCount;
                    // An open properties form showing this Sid is updated asynchronously with the
                    // merged group.
                    if ((form != null) && (form.PGGroupID == pGroup.Sid))
                    {
                        form.AsyncUpdateGroupInfoDetails(pGroup);
                    }
                    // The incoming object, not the merged one, is passed on, so the list item only
                    // receives fields the update itself carried.
                    UpdateGroupListBoxInfoByPGGroupInfo(newPgGroup);
                }
                else
                {
                    // An incoming URI with no stored group ends the method at once, leaving later
                    // entries unmerged and the list unrefreshed.
                    return;
                }
            }
            groupListBox.Refresh();
        }

        /// <summary>
        /// Copies non-null fields and a known status onto the list item with the same Sid, and does
        /// nothing when no item matches. The name rule depends on status. Rejected or Pending set
        /// the name plus a Rejected or wait-validate note. Any other status sets the name and both
        /// member counts. For example, Pending with a real name gives that name and the
        /// wait-validate note, with counts untouched.
        /// </summary>
        private static void UpdateGroupListBoxInfoByPGGroupInfo(PGGroup pgGroup)
        {
            MyGroupListBoxItem item = FindListBoxItemByGroupID(MainFormControlManager.GetGroupListBoxPage.GroupListBox, pgGroup.Sid);
            if (item != null)
            {
                if (pgGroup.Introduction != null)
                {
                    item.PgGroupInfo.Introduction = pgGroup.Introduction;
                }
                if (pgGroup.Bulletin != null)
                {
                    item.PgGroupInfo.Bulletin = pgGroup.Bulletin;
                }
                if (pgGroup.LargeThumbNail != null)
                {
                    item.PgGroupInfo.LargeThumbNail = pgGroup.LargeThumbNail;
                }
                if (pgGroup.SubscriptionStatus != PGGroupSubscriptionStatus.Unknown)
                {
                    item.PgGroupInfo.SubscriptionStatus = pgGroup.SubscriptionStatus;
                }
                if ((pgGroup.Name != null) && (pgGroup.Name != pgGroup.Sid))
                {
                    if ((pgGroup.SubscriptionStatus != PGGroupSubscriptionStatus.Rejected) && (pgGroup.SubscriptionStatus != PGGroupSubscriptionStatus.Pending))
                    {
                        item.PgGroupInfo.Name = pgGroup.Name;
                        item.PgGroupInfo.MemberOnlineCount = pgGroup.MemberOnlineCount;
                        item.PgGroupInfo.CurrentMemberCount = pgGroup.CurrentMemberCount;
                    }
                    else if (pgGroup.SubscriptionStatus == PGGroupSubscriptionStatus.Rejected)
                    {
                        item.PgGroupInfo.Name = pgGroup.Name;
                        item.PgGroupInfo.ValidateInfo = StringTable.Contact.Rejected;
                    }
                    else
                    {
                        item.PgGroupInfo.Name = pgGroup.Name;
                        item.PgGroupInfo.ValidateInfo = StringTable.Contact.WaitValidate;
                    }
                }
                // Runs whenever an item was found, even if the name rule above was skipped, so the
                // chatting item gets pgGroup.Name as it stands.
                ChattingListControlItems.UpdateChattingItemTextByUri(pgGroup.Uri, pgGroup.Name);
            }
        }

        /// <summary>
        /// An unknown URI returns without touching the list. Otherwise the stored group is copied
        /// to its item and the list is redrawn.
        /// </summary>
        public static void UpdateGroupListBoxInfoByPGGroupInfo(string sUri)
        {
            PGGroup pgGroup = PGGroupManager._PGGroup.GetPGGroup(sUri);
            if (pgGroup == null)
            {
                return;
            }
            UpdateGroupListBoxInfoByPGGroupInfo(pgGroup);
            MainFormControlManager.GetGroupListBoxPage.GroupListBox.Refresh();
        }

        /// <summary>
        /// Copies the stored thumbnail to the list item and to an open properties form for the same
        /// Sid. The list is refreshed only when an item was found.
        /// </summary>
        public static void UpdatePGGroupListItemPortrait(string sUri)
        {
            PGGroup pGGroup = PGGroupManager._PGGroup.GetPGGroup(sUri);
            if (pGGroup == null)
            {
                return;
            }
            MyGroupListBoxItem item = FindListBoxItemByGroupID(MainFormControlManager.GetGroupListBoxPage.GroupListBox, pGGroup.Sid);
            if (item != null)
            {
                item.PgGroupInfo.LargeThumbNail = pGGroup.LargeThumbNail;
                GroupPropertiesForm form = (GroupPropertiesForm) ShowFormManager.CheckUpShowedForm(GroupPropertiesForm.GetKeyToString());
                if ((form != null) && (form.PGGroupID == pGGroup.Sid))
                {
                    form.GetptbThumbImage = pGGroup.LargeThumbNail;
                }
                MainFormControlManager.GetGroupListBoxPage.GroupListBox.Refresh();
            }
        }

        /// <summary>
        /// Only the subscription status is taken from pgGroup; every other field of the stored
        /// group is kept, then copied to the list item.
        /// </summary>
        public static void UpdateGroupListBoxInfoByApplyResult(PGGroup pgGroup)
        {
            PGGroup pGGroup = PGGroupManager._PGGroup.GetPGGroup(pgGroup.Uri);
            if (pGGroup != null)
            {
                pGGroup.SubscriptionStatus = pgGroup.SubscriptionStatus;
                UpdateGroupListBoxInfoByPGGroupInfo(pGGroup);
                MainFormControlManager.GetGroupListBoxPage.GroupListBox.Refresh();
            }
        }

        /// <summary>
        /// The count comes from the list passed in, but items are read from the main form's group
        /// list. Returns the first item whose Sid matches, or null when none does.
        /// </summary>
        private static MyGroupListBoxItem FindListBoxItemByGroupID(MyGroupListBox lbExGroupInfo, string sSID)
        {
            int count = lbExGroupInfo.Count;
            for (int i = 0; i < count; i++)
            {
                MyGroupListBoxItem item = (MyGroupListBoxItem)MainFormControlManager.GetGroupListBoxPage.GroupListBox.GetItem(i);
                if (item.PgGroupInfo.Sid == sSID)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
