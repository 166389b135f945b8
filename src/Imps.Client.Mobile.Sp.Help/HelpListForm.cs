/*
 * Shows a help screen with twenty numbered topics and opens the chosen topic's text in a modal
 * detail form. The constructor first fills a Hashtable that maps each title string to its detail
 * text. It then fills a HelpListBox with one item per title, using the same title string as the
 * item's Tag. A second click on an item, or the "查看" soft key, looks up the selected item's Tag
 * and shows the result. The fee topic is handled separately: its text comes from the static
 * feeDeclareInfo cache, which the constructor asks the HTTP manager to fill when it is empty, and
 * a fixed fallback message is shown until the cache holds text.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.ControlsEx;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Sp.Help
{
    public class HelpListForm : FormBase
    {
        private MainMenu mainMenu1;
        private MenuItem menuItem1;
        private MenuItem menuItem2;
        private HelpListBox helpList;

        /// <summary>
        /// Builds the title-to-detail table only while it is still null, so a second call does not
        /// make Hashtable.Add throw on keys that already exist. All twenty titles must be distinct
        /// strings for the same reason.
        /// </summary>
        private void InitHash()
        {
            if (null == helpListHash)
            {
                helpListHash = new Hashtable();
                helpListHash.Add(buttonIntro, buttonIntroDetail);
                helpListHash.Add(addFriend, addFriendDetail);
                helpListHash.Add(deleteFriend, deleteFriendDetail);
                helpListHash.Add(blackManage, blackManageDetail);
                helpListHash.Add(dispalyWay, displayWayDetail);
                helpListHash.Add(friendInfo, friendInfoDetail);
                helpListHash.Add(groupManage, groupManageDetail);
                helpListHash.Add(chat, chatDetail);
                helpListHash.Add(search, searchDetail);
                helpListHash.Add(group, groupDetail);
                helpListHash.Add(quickMarching, quickMarchingDetail);
                helpListHash.Add(sendFetionMessage, sendFetionMessageDetail);
                helpListHash.Add(dialNumber, dialNumberDetail);
                helpListHash.Add(phoneAddressList, phoneAddressListDetail);
                helpListHash.Add(callRecord, callRecordDetail);
                helpListHash.Add(chatHistory, chatHistoryDetail);
                helpListHash.Add(setting, settingDetail);
                helpListHash.Add(messageMode, messageModeDetail);
                helpListHash.Add(closeServers, closeServersDetail);
                helpListHash.Add(feeDeclare, feeDeclareDetail);
            }
        }

        /// <summary>
        /// Null until InitHash runs. Field initializers run before the constructor body, so every
        /// title and detail string below is already set when InitHash reads them.
        /// </summary>
        private Hashtable helpListHash = null;

        #region 基本按键说明
        /// <summary>
        /// Each topic is a title/detail pair. The title is the list label, the item Tag and the
        /// hash key, so a new topic needs both an entry in InitHash and an item in InitControl.
        /// </summary>
        private string buttonIntro = "1.基本按键说明";
        private string buttonIntroDetail = "1、左软键：功能快捷菜单、确定操作；\n2、右软键：呼出选项菜单，返回、取消等操作;\n3、五向操作杆：左、右拨动可以切换页签；上、下拨动可以在列表中切换焦点;点击中间的确认键可根据选中对象进行相应快捷的操作。";

        #endregion

        #region 添加好友
        private string addFriend = "2.添加好友";
        private string addFriendDetail = "1、在好友列表界面，通过输入联系人手机号或飞信号，将联系人添加到好友列表；\n2、手机通讯录页面中加通讯录中联系人为飞信好友；\n3、可以添加最近联系人为好友，对待验证或被拒绝的联系人可以重新发起好友请求。";
        #endregion

        #region 删除好友
        private string deleteFriend = "3.删除好友";
        private string deleteFriendDetail = "1、删除：直接将联系人从好友列表中删除，但可以接收到该联系人发送的消息；\n2、删除并阻止：直接将联系人从好友列表中删除，同时接收不到该联系人发送的消息。";
        #endregion

        #region 黑名单管理
        private string blackManage = "4.黑名单管理";
        private string blackManageDetail = "选中好友可从弹出菜单中选择执行加入或移出黑名单操作，还可以进入黑名单管理页面进行黑名单的管理。用户接收不到黑名单联系人发送的任何消息。";
        #endregion

        #region 显示方式
        private string dispalyWay = "5.显示方式";
        private string displayWayDetail = "用户可以选择显示或隐藏联系人的心情短语，也可以按照在线状态、登陆设备或联系人分组三种不同的分组方式来展现好友列表。";
        #endregion

        #region 查看/修改好友资料
        /// <summary>
        /// The doubled backslash puts one literal backslash into the displayed title.
        /// </summary>
        private string friendInfo = "6.查看\\修改好友资料";
        private string friendInfoDetail = "选中好友可从弹出菜单中的好友资料查看好友已授权公开的个人资料，并且可以更改好友的本地名称，方便用户辨认。";
        #endregion

        #region 组管理
        private string groupManage = "7.组管理";
        private string groupManageDetail = "联系人组分为系统默认存在的组和用户自定义添加的组，选中自定义组，可在组管理菜单中执行重命名组、添加组或删除组操作。";
        #endregion

        #region 聊天
        private string chat = "8.聊天";
        private string chatDetail = "在好友列表页面或者正在会话页选择联系人，打开会话窗口，可以给好友发送文字消息、声音消息、图片或文件等。还可以邀请其他在线好友进行多人聊天。•表情：用户可以手动输入表情的快捷字符以转化成表情，或直接插入表情。•快速输入：用户可通过快速输入来快捷发送消息，快速输入包括插入事先编辑好的常用短语和过去的话两部分。过去的话显示全局的最近输入和最近收到的各最后十句话；•发送文件：可以从本地选择图片文件或现场拍照发送给好友。•语音聊天：在好友列表或聊天窗口界面，可以和具有语音聊天功能的好友进行语音通话。•语音消息：可在会话窗口录制一段音频消息发送；也可对会话中接收的语音消息保存、播放。•邀请多人：在聊天窗口中，可以邀请在线好友加入，构成一个多人聊天；也可以直接发起多人聊天。";
        #endregion

        #region 查找
        private string search = "9.查找";
        private string searchDetail = "在联系人界面或其他需要查找联系人的页面，可通过输入联系人昵称、手机号、飞信号搜索快速找到列表中联系人。";
        #endregion

        #region 群组
        private string group = "10.群组";
        private string groupDetail = "可在群组页面通过分类搜索或精确搜索方式找到喜爱的群组，加入群组并与群中好友聊天。";
        #endregion

        #region 速配交友
        private string quickMarching = "11.速配交友";
        private string quickMarchingDetail = "当用户开通速配交友服务，可通过速配交友服务按条件速配或随机速配搜索到其他开通了此服务的飞信用户，可直接添加速配搜索到的联系人为好友。";
        #endregion

        #region 发“飞信短信”
        private string sendFetionMessage = "12.发飞信短信";
        private string sendFetionMessageDetail = "用户可以给状态为在线、短信在线、手机好友的一个或多个联系人发送飞信短信，发送的飞信短信会存储到对方的本地短信收件箱中。";
        #endregion

        #region 拨打电话
        private string dialNumber = "13.拨打电话";
        private string dialNumberDetail = "用户可以给公开了手机号码的飞信好友或手机好友拨打电话。拨打电话调用手机系统API，会产生资费。也可以在飞信首页中直接输入要拨打的电话号码拨打电话。";
        #endregion

        #region 手机通讯录
        private string phoneAddressList = "14.手机通讯录";
        private string phoneAddressListDetail = "用户可通过飞信调用手机本身功能，在手机通讯录中查看、添加、删除、编辑联系人，并可拨打电话、发送短信、将手机通讯录中联系人直接加为飞信好友。可以将通讯录备份当通讯录不慎丢失可通过恢复通讯录重新获得联系人信息。";
        #endregion

        #region 通话记录
        private string callRecord = "15.通话记录";
        private string callRecordDetail = "通话记录将手机通话记录用飞信程序展示给用户，同时提供与通话记录相关的各种操作,如分类显示、拨打电话、发送短信等。记录项在每次打开通话记录时与手机系统通话记录同步。";
        #endregion

        #region 聊天记录
        private string chatHistory = "16.聊天记录";
        private string chatHistoryDetail = "•查看聊天记录：用户可以通过联系人列表中的选项，进入所有联系人的聊天记录列表。也可以通过与某个联系人的会话窗口中的选项，进入该联系人的聊天记录。\n•聊天记录回复：用户在各组联系人内可以对其聊天记录进行回复，回复方式通过即时消息回复。\n•聊天记录的保存：飞信客户端将记录飞信即时消息、短信及未知短信，聊天记录在客户端的保存空间取决于手机内存的容量。\n•清空聊天记录：在聊天记录主界面，可以清空所有联系人的记录、清空某个选中联系人的聊天记录。";
        #endregion

        #region 设置
        private string setting = "17.设置";
        private string settingDetail = " •个人设置：用户可以修改自己的昵称、心情短语等个人信息和头像\n•权限\\安全设置：可在系统设置中对默认资料、语聊权限、添加申请各项进行默认权限设置；也可在好友弹出菜单中对单个联系人进行个人权限设置。\n•系统设置：可以在设置中选择系统设置对是否自动登陆、提示声音、显示状态、离线后是否接收短信、以及是否记录聊天记录各项进行设置。\n•风格设置：包括换肤和桌面的布局设置\n•快讯设置：在快讯设置中，可以对资讯更新频率进行设置";
        #endregion

        #region 短信模式
        private string messageMode = "18.短信模式";
        private string messageModeDetail = "手机不连接GPRS此时可选择短信模式聊天，仍可查看所有飞信联系人并对联系人发送短信、拨打电话。";
        #endregion

        #region 关闭服务
        private string closeServers = "19.关闭服务";
        private string closeServersDetail = "1、退订飞信服务，将不能使用整个系统，包括聊天和速配；\n2、移动聊天服务，将不能使用速配的功能也不能被速配到。";
        #endregion

        #region 资费说明
        private string feeDeclare = "20.资费说明";
        private string feeDeclareDetail = "提供用户该服务的资费信息。";
        #endregion

        /// <summary>
        /// The order matters. InitializeComponent sets the menu and client size, InitHash must
        /// exist before any lookup, and InitControl sizes the list from this.Size. The fee request
        /// comes last.
        /// </summary>
        public HelpListForm()
        {
            InitializeComponent();

            InitHash();

            this.InitControl();
            
            #region 获取资费说明数据
            // feeDeclareInfo is static, so once any instance has stored fee text, later forms skip
            // this request. While it stays null or empty, each new form sends the request again.
            if (feeDeclareInfo == null || feeDeclareInfo == string.Empty)
			{
				Common.GetHttpManagerInstance().GeneralGetInfo(Imps.Client.Mobile.Utility.GeneralGetInfoType.GeneralFeeText, Imps.Client.Mobile.Utility.svc_code_value.generalfeenote, Imps.Client.Mobile.Utility.Size_value_type.MobileSize1);
			}
            #endregion
        }

        /// <summary>
        /// Adds the twenty items in display order. Each Tag is set to the very string instance used
        /// as the hash key, which is what lets helpDisplayDetail identify the fee item by
        /// reference.
        /// </summary>
        private void InitControl()
        {
            helpList = new HelpListBox();

            HelpListBoxItem item = new HelpListBoxItem(buttonIntro);
            item.Tag = buttonIntro;
            helpList.Push_Back(item);

            item = new HelpListBoxItem(addFriend);
            item.Tag = addFriend;
            helpList.Push_Back(item);

            item = new HelpListBoxItem(deleteFriend);
            item.Tag = deleteFriend;
            helpList.Push_Back(item);

            item = new HelpListBoxItem(blackManage);
            item.Tag = blackManage;
            helpList.Push_Back(item);

            item = new HelpListBoxItem(dispalyWay);
            item.Tag = dispalyWay;
            helpList.Push_Back(item);

            item = new HelpListBoxItem(friendInfo);
            item.Tag = friendInfo;
            helpList.Push_Back(item);

            item = new HelpListBoxItem(groupManage);
            item.Tag = groupManage;
            helpList.Push_Back(item);

            item = new HelpListBoxItem(chat);
            item.Tag = chat;
            helpList.Push_Back(item);

            item = new HelpListBoxItem(search);
            item.Tag = search;
            helpList.Push_Back(item);

            item = new HelpListBoxItem(group);
            item.Tag = group;
            helpList.Push_Back(item);

            item = new HelpListBoxItem(quickMarching);
            item.Tag = quickMarching;
            helpList.Push_Back(item);

            item = new HelpListBoxItem(sendFetionMessage);
            item.Tag = sendFetionMessage;
            helpList.Push_Back(item);

            item = new HelpListBoxItem(dialNumber);
            item.Tag = dialNumber;
            helpList.Push_Back(item);

            item = new HelpListBoxItem(phoneAddressList);
            item.Tag = phoneAddressList;
            helpList.Push_Back(item);

            item = new HelpListBoxItem(callRecord);
            item.Tag = callRecord;
            helpList.Push_Back(item);

            item = new HelpListBoxItem(chatHistory);
            item.Tag = chatHistory;
            helpList.Push_Back(item);

            item = new HelpListBoxItem(setting);
            item.Tag = setting;
            helpList.Push_Back(item);

            item = new HelpListBoxItem(messageMode);
            item.Tag = messageMode;
            helpList.Push_Back(item);

            item = new HelpListBoxItem(closeServers);
            item.Tag = closeServers;
            helpList.Push_Back(item);

            item = new HelpListBoxItem(feeDeclare);
            item.Tag = feeDeclare;
            helpList.Push_Back(item);

            // Taps reach helpDisplayDetail only through this handler, and only on a repeated
            // click.
            helpList.ClickEvent += new Imps.Client.Mobile.Controls.ControlBase.ClickHandler(helpContextList_ClickEvent);
            this.Controls.Add(helpList);
            helpList.Location = new Point(0, 0);
            // The list fills the whole form from the top-left corner. OnResize keeps it that way
            // when the form changes size.
            helpList.Size = this.Size;
        }

        /// <summary>
        /// Forwards focus to the list so keypad navigation acts on it. The null check covers focus
        /// arriving before InitControl has created the list.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (null != helpList)
                helpList.Focus();
        }

        /// <summary>
        /// Does nothing when no item is selected. For example, if the selected Tag is the
        /// deleteFriend title, the hash returns deleteFriendDetail and that text is shown.
        /// </summary>
        private void helpDisplayDetail()
        {
            HelpListBoxItem item = helpList.SelectedItem as HelpListBoxItem;
            
            if(null!=item)
            {
                string showInfo = null;
                // The cast to object makes this a reference comparison. It matches because
                // InitControl set this item's Tag to the feeDeclare instance itself. For this
                // topic the text comes from the cache or the fallback, not from the hash.
                if (item.Tag == (object)feeDeclare)
                {
                    if (feeDeclareInfo == null || feeDeclareInfo == string.Empty)
                        showInfo = "资费详情请咨询当地10086";
                    else
                        showInfo = feeDeclareInfo;
                }
                else
                    showInfo = helpListHash[item.Tag].ToString();
                
                // ShowDialog blocks until the detail form closes, then control returns to the
                // list.
                HelpDetialForm frm = new HelpDetialForm();
                frm.SetText(showInfo);
                frm.ShowDialog();
            }
        }

        /// <summary>
        /// The first click only moves the selection. Only a click on an item that is already
        /// selected, signalled by bClickAgain, opens its detail.
        /// </summary>
        private void helpContextList_ClickEvent(Point ptInControl, bool bClickAgain)
        {
            if (bClickAgain)
            {
                helpDisplayDetail();
            }
        }

        /// <summary>
        /// Writes the shared static cache, so the text applies to this form and to any form created
        /// later. Null or empty text leaves the fallback message in effect.
        /// </summary>
        public void AsyncHelpListFeeText(string text)
        {
            feeDeclareInfo = text;
        }

        /// <summary>
        /// The null check is needed because the ClientSize assignment in InitializeComponent can
        /// raise a resize before InitControl has created the list.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (null != helpList)
            {
                helpList.Location = new Point(0, 0);
                helpList.Size = this.Size;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the two soft-key menu items. The left one closes the form with OK, and the right
        /// one shows the selected topic's detail, just as a repeated click does.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "返回";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "查看";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // HelpListForm
            // 
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Menu = this.mainMenu1;
            this.Text = "Fetion";
            this.Load += new System.EventHandler(this.HelpListForm_Load);

        }

        private void HelpListForm_Load(object sender, System.EventArgs e)
        {

        }

        private void menuItem1_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult on a form shown with ShowDialog closes it and returns this
            // value to the caller.
            this.DialogResult = DialogResult.OK;
        }

        private void menuItem2_Click(object sender, System.EventArgs e)
        {
            this.helpDisplayDetail();
        }

        /// <summary>
        /// ToString and the static GetKeyToString both return FormKey, so an instance and the type
        /// yield the same key string.
        /// </summary>
        public override string ToString()
        {
            return FormKey();
        }

        public static string GetKeyToString()
        {
            return FormKey();
        }

        private static string FormKey()
        {
            return "HelpListForm";
        }

        /// <summary>
        /// After a successful reconnect the normal title is restored. Otherwise the title shows the
        /// reconnecting text from the string table.
        /// </summary>
        public override void OnReConnectProcess(bool isReConnectedSucceed)
        {
            if (isReConnectedSucceed)
            {
                this.Text = "Fetion";
            }
            else
            {
                this.Text = Imps.Client.Mobile.Utility.StringTable.StringTable.ReConnecting_Form_Title;
            }
        }

        /// <summary>
        /// Starts out empty, so the first HelpListForm constructed issues the fee-text request.
        /// </summary>
        private static string feeDeclareInfo = "";
    }
}
