/*
 * Static helpers for the address-list menus. Three Set methods enable or disable menu items based
 * on a contact's _friendsType, the connection state and PoomLogic lookups. Two further methods
 * read the phone numbers of the contact in MainFormControlManager.SelectedTreeNode.
 * GetMobileNumberCount reads the cached _AddressListPhoneColl as it stands.
 * GetMobileNoFromAddressListColl first overwrites that cache from PoomLogic, so its result
 * reflects the phone's current address book.
 */
using System.Windows.Forms;
using Imps.Client.Mobile.Poom;
using Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp.Refactoring.MenuRefactor
{
    public class AddressListMenuItemCommon
    {
        public AddressListMenuItemCommon()
        { }
        /// <summary>
        /// 判断是否为通讯录分类
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static bool IsAddressListGroup(Contact tag)
        {
            if (tag._friendsType == FriendsType.MobileAddressListGroup)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断是否有通讯录信息
        /// </summary>
        /// <returns></returns>
        public static bool IsHadAddressListUsers()
        {
            // Uses PoomLogic's total count, so any address-list entry makes this true and zero
            // entries make it false.
            if (PoomLogic.GetPoomLogicInstance().GetAddressListCount > 0)
            {
                return true;
            }
            return false;
        } 
        
        /// <summary>
        /// 设置发送短信菜单项的可用性
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="miSendSms"></param>
        public static void SetSensSmsEnable(Contact tag, MenuItem miSendSms)
        {
            // Group nodes are disabled before PoomLogic is consulted, so a group node never
            // triggers a phone lookup by its _Uri. Otherwise the item is enabled only if
            // IsHadPhoneNumberById finds a number.
            if (tag._friendsType == FriendsType.MobileAddressListGroup)
            {
                miSendSms.Enabled = false;
            }
            else if (PoomLogic.GetPoomLogicInstance().IsHadPhoneNumberById(tag._Uri))
            {
                miSendSms.Enabled = true;
            }
            else
            {
                miSendSms.Enabled = false;
            }
        }

        /// <summary>
        /// 设置编辑通讯录信息菜单的可用性
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="miModifyContactInfo"></param>
        public static void SetModifyContactInfoEnable(Contact tag, MenuItem miModifyContactInfo)
        {
            // Only the group node is excluded; every other contact type can be edited, with no
            // check on its phone numbers.
            if (tag._friendsType == FriendsType.MobileAddressListGroup)
            {
                miModifyContactInfo.Enabled = false;
            }
            else
            {
                miModifyContactInfo.Enabled = true;
            }
        }

        public static void SetAddToFetionBuddyEnabled(Contact tag,MenuItem miAddToFetionBuddy)
        {
            // The connecting state is checked first, so the item stays disabled while connecting
            // whatever the contact is. After that, group nodes are disabled, and other contacts
            // need IsHadMobileNumberById to succeed. The SMS item uses IsHadPhoneNumberById
            // instead.
            if(MainFormControlManager.IsConnecting)
            {
                miAddToFetionBuddy.Enabled = false;
            }
            else if (tag._friendsType == FriendsType.MobileAddressListGroup)
            {
                miAddToFetionBuddy.Enabled = false;
            }
            else if (PoomLogic.GetPoomLogicInstance().IsHadMobileNumberById(tag._Uri))
            {
                miAddToFetionBuddy.Enabled = true;
            }
            else
            {
                miAddToFetionBuddy.Enabled = false;
            }
        }

        public static int GetMobileNumberCount()
        {
            // A null cache counts as 0. The count comes from the cached collection and is not
            // refreshed here.
            if(MainFormControlManager.SelectedTreeNode.Contact._AddressListPhoneColl == null)
            {
                return 0;
            }
            return MainFormControlManager.SelectedTreeNode.Contact._AddressListPhoneColl.Count;
        }

       //只添加号码不弹出
        public static string GetMobileNoFromAddressListColl()
        {
            // Replaces the cached collection with a fresh PoomLogic lookup. A null or empty result
            // makes the method return null.
            MainFormControlManager.SelectedTreeNode.Contact._AddressListPhoneColl =
                PoomLogic.GetPoomLogicInstance().GetContactAllPhoneNumberById(
                    MainFormControlManager.SelectedTreeNode.Contact._Uri);
            if (MainFormControlManager.SelectedTreeNode.Contact._AddressListPhoneColl == null ||
                MainFormControlManager.SelectedTreeNode.Contact._AddressListPhoneColl.Count == 0)
            {
                return null;
            }
            else if (MainFormControlManager.SelectedTreeNode.Contact._addressListType == AddressListType.UIM)
            {
                // For UIM contacts, the method returns the entry under this literal key. That
                // entry must exist, because ToString is called on the looked-up value directly.
                return MainFormControlManager.SelectedTreeNode.Contact._AddressListPhoneColl["Sim卡号码"].ToString();
            }
            else
            {
                // The loop body returns on its first pass, so only one entry is ever used. If the
                // value under the mobile-number key is non-empty, that value is returned;
                // otherwise the first enumerated entry is. For example, {office: 123, mobile: 456}
                // yields 456, while {office: 123, mobile: ""} yields whichever entry enumerates
                // first.
                foreach (System.Collections.DictionaryEntry de in MainFormControlManager.SelectedTreeNode.Contact._AddressListPhoneColl)
                {
                    object d = MainFormControlManager.SelectedTreeNode.Contact._AddressListPhoneColl[
                        frmPhoneSelectText.Combox_Mobile_Telephone_Number];
                    if (d != null && d.ToString() != null && d.ToString() != "")
                    {
                        return d.ToString();
                    }

                    return de.Value.ToString();
                }
                return null;
            }
        }
    }
}
