/*
 * Builds and maintains the contact list on the address list tab from a static HybridDictionary
 * cache of phone contacts that PoomLogic supplies. InitAddressListItem fills the list on first use
 * or on a forced reload, and gives a contact a special thumbnail when one of its phone numbers
 * matches a contact in ContactManager._Contacts. The update, delete and add methods then change
 * list items and the cache in place instead of rebuilding. isFetionExistsById reads up to six
 * phone fields of a device contact and hands each one to FetionExists. FetionExists does the
 * matching and records the matched contact's uri on the AddressBookInfo.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Imps.Client.Mobile.ControlsEx;
using System.Diagnostics;
using Imps.Client.Mobile.Poom;
using Imps.Client.Mobile.Controls;
using System.Collections.Specialized;
using Imps.Client.IMCore;

using Imps.Client.Mobile.Api.Poom;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.ImpsUtil;

namespace Imps.Client.Mobile.Sp.Refactoring
{
    public class AddressBookItemManager
    {
        #region 联系人列表操作集合,即联系人浏览容器

        /// <summary>
        /// Cache shared by InitAddressListItem, IsNeedRefreshAddressList,
        /// DeleteAddressListContactNode and GetAddressListContactColl; null or empty means the list
        /// still has to be loaded.
        /// </summary>
        private static HybridDictionary addressListContactColl = null;

        /// <summary>
        /// 初始化联系人列表
        /// </summary>
        public static void InitAddressListItem(AddressListBox rootItem, bool isReloadAddressListItems)
        {
            //首先判断是否需要刷新地址列表 
            if (!IsNeedRefreshAddressList(isReloadAddressListItems, rootItem))
            {
                // Without a forced reload, a cache that is already filled means the list is
                // current and nothing is rebuilt.
                return;
            }

            //开始重新加载地址列表
            if (isReloadAddressListItems)
            {
                // The list is cleared before the rebuild because the loop below only appends;
                // otherwise every contact would appear twice after a reload.
                rootItem.Clear();
                addressListContactColl = null;
            }

            //获得联系人缓存集合
            addressListContactColl = PoomLogic.GetPoomLogicInstance().CreateAddressBookListColl();

            //没有任何联系人地址集合
            if (addressListContactColl == null)
            {
                // With no collection the list keeps whatever it held (nothing, after a forced
                // reload) and only the tip is switched on.
                MainFormControlManager.GetAddressListTabPage.AddressList.ShowTip = true;
                return;
            }

            // BeginLayout/EndLayout bracket all the Push_Back calls, and the wait cursor shows for
            // the whole load.
            MainFormControlManager.GetAddressListTabPage.AddressList.BeginLayout();
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            {
                foreach (System.Collections.DictionaryEntry mdicItem in addressListContactColl)
                {
                    // Entries whose value is not an AddressBookInfo are skipped without adding an
                    // item.
                    AddressBookInfo abi = mdicItem.Value as AddressBookInfo;
                        if (abi != null)
                        {
                            bool flag = false;

                                // The contact id is passed as a string key for the device contact
                                // lookup; on a match, isFetionExistsById also sets abi.GetUri.
                                flag = isFetionExistsById(abi.Id.ToString(), abi);
                            

                            if (flag == true)
                            {
                                // The thumbnail is set only for matched contacts; unmatched ones
                                // keep whatever thumbnail they already had.
                                abi.fetionGdbThumbNail = BmpManager.Chat.SingleBmp;
                            }

                            AddressListBoxItem mExAddressBookInfo = new AddressListBoxItem(abi);
                            
                            MainFormControlManager.GetAddressListTabPage.AddressList.Push_Back(mExAddressBookInfo);

                        }
                    
                }

                MainFormControlManager.GetAddressListTabPage.AddressList.ShowTip = true;
                // Sorting happens once after all items are pushed, so the insertion order above
                // does not matter.
                MainFormControlManager.GetAddressListTabPage.AddressList.Sort();
            }
            System.Windows.Forms.Cursor.Current = Cursors.Default;
            MainFormControlManager.GetAddressListTabPage.AddressList.EndLayout();
        }

        /// <summary>
        /// 是否需要刷新加载地址列表.
        /// </summary>
        /// <param name="isReloadAddressListItems"> </param>
        /// <param name="addresslistRoot"> </param>
        /// <returns></returns>
        public static bool IsNeedRefreshAddressList(bool isReloadAddressListItems, AddressListBox addresslistRoot)
        {
            //强制刷新
            if (isReloadAddressListItems)
            {
                // A forced reload always rebuilds, even when the cache is filled.
                return true;
            }

            //还没有初始化过地址集合
            if (addressListContactColl == null || addressListContactColl.Count == 0)
            {
                // For example, with isReloadAddressListItems false and a cache of Count 0, this
                // returns true and the list is loaded again.
                return true;
            }

            //地址集合集合没有发生改变
            return false;
        }

        /// <summary>
        /// 刷新联系人列表容器
        /// </summary>
        /// <param name="lbExContactInfo"></param>
        public static void RefreshListBox(AddressListBox lbExContactInfo)
        {
            // Only a NullReferenceException from Refresh is caught and written to debug output;
            // any other exception reaches the caller.
            try
            {
                if (lbExContactInfo != null)
                {
                    lbExContactInfo.Refresh();
                }
            }
            catch (NullReferenceException nullEx)
            {
                Debug.WriteLine("Message:" + nullEx.Message);
                Debug.WriteLine("StackTrace:" + nullEx.StackTrace);
            }
        }

        #endregion

        #region 更新联系人
        /// <summary>
        /// 更新联系人列表节点
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="name"></param>
        /// <param name="coll"></param>
        public static void UpdateAddressListContactItem(int uri, string name, HybridDictionary coll)
        {           
            // The list is taken from the main form each time; if it is null the update is dropped
            // without an error.
            AddressListBox rootTreeView = MainFormControlManager.GetAddressListTabPage.AddressList;
            if (rootTreeView != null)
            {
                UpdateItemInfo(uri, rootTreeView, name, coll);
            }
        }

        /// <summary>
        /// 更新联系人列表节点
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="rootitem"></param>
        private static void UpdateItemInfo(int uri, AddressListBox rootitem, string name, HybridDictionary coll)
        {
            // The item is matched by AddressInfo.Id; when no item has that id, the call changes
            // nothing.
            AddressListBoxItem mExAddressBookInfo = GetItemByUri(uri, rootitem);

            if (mExAddressBookInfo != null)
            {
                mExAddressBookInfo.AddressInfo._LocalName = name;
                mExAddressBookInfo.AddressInfo._AddressListPhoneColl = coll;
                // PhoneNumber is recomputed after the phone collection is replaced, so it reflects
                // the new numbers rather than the old ones.
                mExAddressBookInfo.AddressInfo.PhoneNumber = mExAddressBookInfo.AddressInfo.GetPhoneNumber;
            }
        }

        /// <summary>
        /// 根据唯一编号查找节点
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="listbox"></param>
        /// <returns></returns>
        private static AddressListBoxItem GetItemByUri(int uri, AddressListBox listbox)
        {
            if (listbox == null || listbox.Count == 0)
            {
                return null;
            }

            // This linear scan runs over the main tab's address list and returns the first item
            // whose AddressInfo.Id equals uri, or null when none does.
            for (int i = 0; i < MainFormControlManager.GetAddressListTabPage.AddressList.Count; i++)
            {
                AddressListBoxItem mContactInfo = (AddressListBoxItem)MainFormControlManager.GetAddressListTabPage.AddressList.GetItem(i);
                if (mContactInfo.AddressInfo.Id == uri)
                {
                    return mContactInfo;
                }
            }
            return null;
        }

        #endregion

        #region 删除联系人节点
        /// <summary>
        /// 删除地址列表指定的节点
        /// </summary>
        /// <param name="uri"></param>
        public static void DeleteAddressListContactNode(int uri, bool isPhoneHave)
        {
            AddressListBox addressList = MainFormControlManager.GetAddressListTabPage.AddressList;
            if (addressList == null || addressList.Count == 0)
            {
                return;
            }

            // The item removed is the one at the current SelectedIndex; uri is used only for the
            // cache.
            addressList.Remove(MainFormControlManager.GetAddressListTabPage.AddressList.SelectedIndex);
            if (isPhoneHave)                //本地有手机号码
            {
                // The cache entry is removed only when the contact has a local phone number, so
                // the cache keeps only contacts with numbers.
                addressListContactColl.Remove(uri);
            }
            RefreshListBox(MainFormControlManager.GetAddressListTabPage.AddressList);
            AddressBookListBoxManager.SetAddressBookMenuEnabled();
            
        }
        #endregion

        #region 增加联系人
        /// <summary>
        /// 增加联系人,并刷新节点
        /// </summary>
        /// <param name="addressbook"></param>
        public static void AddNewAddressBookItem(AddressBookInfo addressbook)
        {
            AddAddressListContactItem(addressbook);
            // This loads the cache only if it is still null; the returned collection is not used
            // here.
            GetAddressListContactColl();
            RefreshListBox(MainFormControlManager.GetAddressListTabPage.AddressList);
            // The menu state is recalculated because the list may have changed from empty to
            // non-empty.
            AddressBookListBoxManager.SetAddressBookMenuEnabled();
            
        }

        /// <summary>
        /// 添加地址列表节点
        /// </summary>
        /// <param name="addressbook"></param>
        public static void AddAddressListContactItem(AddressBookInfo addressbook)
        {
            AddressListBox dExContactBookRoot = MainFormControlManager.GetAddressListTabPage.AddressList;
            if (dExContactBookRoot != null)
            {
                AddressListBoxItem mExContactBookInfo = CreateAddresslistUserNode(addressbook);
                dExContactBookRoot.Push_Back(mExContactBookInfo);
                RefreshListBox(MainFormControlManager.GetAddressListTabPage.AddressList);
            }

        }

        /// <summary>
        /// 获取地址列表联系人缓存
        /// </summary>
        /// <returns></returns>
        private static HybridDictionary GetAddressListContactColl()
        {
            if (addressListContactColl == null)
            {
                // This loads with CreateAddressListContactColl, while InitAddressListItem uses
                // CreateAddressBookListColl.
                addressListContactColl = PoomLogic.GetPoomLogicInstance().CreateAddressListContactColl();
            }
            return addressListContactColl;
        }

        /// <summary>
        /// 创建地址列表节点
        /// </summary>
        /// <param name="addresslistUserContact"></param>
        /// <returns></returns>
        private static AddressListBoxItem CreateAddresslistUserNode(AddressBookInfo addresslistUserContact)
        {
            AddressListBoxItem temp = new AddressListBoxItem();
                // The item shares the passed AddressBookInfo object, so later edits to that object
                // show in the list.
                temp.AddressInfo = addresslistUserContact;

            return temp;
        }

        #endregion

        /// <summary>
        /// Looks up the device contact by id and tests its mobile, company, business, second
        /// business, home and second home numbers in that order. It returns true at the first
        /// number that FetionExists accepts. A missing contact, no match, or any exception during
        /// the lookup gives false.
        /// </summary>
        public static bool isFetionExistsById(string keyid, AddressBookInfo abi)
        {
            CPhoneContact phoneAddress;

            try
            {
                phoneAddress = CPhoneContact.GetContactById(keyid);

                if (phoneAddress != null)
                {
                    string phone = string.Empty;
                    bool val = false;
                    // Each of the six iterations selects one phone field through the switch; empty
                    // fields are skipped.
                    for (int i = 0; i < 6; i++)
                    {
                        switch (i)
                        {
                            case 0:
                                phone = phoneAddress.MobileTelephoneNumber;
                                break;
                            case 1:
                                phone = phoneAddress.CompanyTelephoneNumber;
                                break;
                            case 2:
                                phone = phoneAddress.BusinessTelephoneNumber;
                                break;
                            case 3:
                                phone = phoneAddress.Business2TelephoneNumber;
                                break;
                            case 4:
                                phone = phoneAddress.HomeTelephoneNumber;
                                break;
                            case 5:
                                phone = phoneAddress.Home2TelephoneNumber;
                                break;
                        }

                        if (!ImpsStringUtil.IsStringEmpty(phone))
                        {
                            // A leading "+86" is stripped so the number can be compared with the
                            // contact's MobileNo. For example, "+86123" becomes "123".
                            if (phone.Substring(0, 3) == "+86")
                            {
                                phone = phone.Substring(3);
                            }
                            // blnExists is passed as false, so val becomes true only for an actual
                            // match in FetionExists.
                            val = FetionExists(phone, false, abi);
                        }

                        if (val)
                        {
                            return val;
                        }
                    }
                    phoneAddress.Dispose();
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Scans every UserInfo in ContactManager._Contacts for an exact MobileNo match whose
        /// friend type is not BlackList and whose relation status is DEALED. The first match sets
        /// abi.GetUri and returns true. Otherwise, including when _Contacts is null, the incoming
        /// blnExists is returned unchanged.
        /// </summary>
        public static bool FetionExists(string MobilePhone, bool blnExists, AddressBookInfo abi)
        {
            if ((ContactManager._Contacts != null))
            {
                foreach (UserInfo user in ContactManager._Contacts.UserInfoList.Values)
                {
                    if (user.contact.MobileNo == MobilePhone && user.contact._friendsType != Utility.FriendsType.BlackList && user.contact._relation_status == Utility.RelationStatus.DEALED)
                    {
                        abi.GetUri = user.contact._Uri;
                        blnExists = true;
                        break;
                    }
                }
                return blnExists;
            }
            else
            {
                return blnExists;
            }
        }
    }
}
