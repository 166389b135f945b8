/*
 * Steps through the caller's queue of incoming buddy requests one at a time, always showing the
 * entry at index 0 of the shared list. The constructor fills the group combo and loads the first
 * request. Accepting or refusing sends the answer through the contacts manager, removes that entry
 * under the list's SyncRoot lock and shows the next one. An empty queue sets DialogResult to OK. A
 * separate detail lookup can later refresh the detail label, but only while the same requester is
 * still on screen.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using Imps.Client.Mobile.Util;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Sp.Refactoring;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 有人请求加我为好友：逐个显示请求者，接受（可选分组）或拒绝，也可以查看他的资料。
    /// 请求排在 Common.GetBeAddedResponseList() 中，处理一个去掉一个，全部处理完后关闭。
    /// </summary>
    public class ConfirmAddBuddyFrm : frmScollingFormBase
    {
        #region 成员

        private Label lInfo;
        private Label lDetail;
        private Label lGroup;
        private ComboBox cmbGroups;
        private MainMenu mmConfirm;
        private MenuItem miAccept;
        private MenuItem miMenu;
        private MenuItem miRefuse;
        private MenuItem miDetail;

        /// <summary>
        /// Kept by reference from the constructor argument and locked on its SyncRoot for every
        /// read and removal here.
        /// </summary>
        private ArrayList _beAddedList;
        /// <summary>
        /// The request now on screen; null means none is left, and every method that acts on a
        /// request checks this first.
        /// </summary>
        private UserInfo _currentUserInfo;

        #endregion

        #region 构造

        public ConfirmAddBuddyFrm(ArrayList beAddedList, Group[] groups)
        {
            // Must be set before ShowCurrentRequest below, which reads the list.
            this._beAddedList = beAddedList;
            this.InitializeComponent();
            base.AddControl(this.lInfo);
            base.AddControl(this.lDetail);
            base.AddControl(this.lGroup);
            base.AddLastControl(this.cmbGroups);

            this.lGroup.Text = StringTable.StringTable.Contact.AddBuddyTo;
            this.miAccept.Text = "接受";
            this.miMenu.Text = "菜单";
            this.miRefuse.Text = "拒绝";
            this.miDetail.Text = StringTable.StringTable.DialogButton.BrowseData;
            this.Text = StringTable.StringTable.Windows_Form_Title + "添加好友请求";
            base.NormalTitle = this.Text;
            this.InitFont();
            this.InitGroups(groups);
            // If the queue is empty or its head has no contact, this leaves _currentUserInfo null,
            // and the Load handler then closes the form.
            this.ShowCurrentRequest();
        }

        #endregion

        #region 键值

        /// <summary>
        /// The static and instance forms return the same key, so a key looked up by type matches
        /// ToString on an open instance.
        /// </summary>
        public static string GetKeyToString()
        {
            return FormKey();
        }

        public override string ToString()
        {
            return FormKey();
        }

        private static string FormKey()
        {
            return "ConfirmAddBuddyFrm";
        }

        #endregion

        #region 界面

        private void InitializeComponent()
        {
            this.lInfo = new Label();
            this.lDetail = new Label();
            this.lGroup = new Label();
            this.cmbGroups = new ComboBox();
            this.mmConfirm = new MainMenu();
            this.miAccept = new MenuItem();
            this.miMenu = new MenuItem();
            this.miRefuse = new MenuItem();
            this.miDetail = new MenuItem();

            this.lInfo.Location = new System.Drawing.Point(4, 4);
            this.lInfo.Size = new System.Drawing.Size(168, 32);
            this.lDetail.Location = new System.Drawing.Point(4, 38);
            this.lDetail.Size = new System.Drawing.Size(168, 64);
            this.lGroup.Location = new System.Drawing.Point(4, 106);
            this.lGroup.Size = new System.Drawing.Size(168, 16);
            this.cmbGroups.Location = new System.Drawing.Point(9, 124);
            this.cmbGroups.Size = new System.Drawing.Size(150, 18);
            this.cmbGroups.DropDownStyle = ComboBoxStyle.DropDownList;

            this.mmConfirm.MenuItems.Add(this.miAccept);
            this.mmConfirm.MenuItems.Add(this.miMenu);
            this.miMenu.MenuItems.Add(this.miRefuse);
            this.miMenu.MenuItems.Add(this.miDetail);
            this.miAccept.Click += new EventHandler(this.miAccept_Click);
            this.miRefuse.Click += new EventHandler(this.miRefuse_Click);
            this.miDetail.Click += new EventHandler(this.miDetail_Click);

            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mmConfirm;
            this.Load += new EventHandler(this.ConfirmAddBuddyFrm_Load);
        }

        /// <summary>
        /// 打开时已没有待处理的请求：直接关闭
        /// </summary>
        private void ConfirmAddBuddyFrm_Load(object sender, EventArgs e)
        {
            // Covers the case where the constructor already found no usable request, before the
            // user can act on the form.
            if (this._currentUserInfo == null)
            {
                this.Close();
            }
        }

        private void InitFont()
        {
            this.lInfo.Font = StringTable.StringTable.CommonClass.systemFont;
            this.lDetail.Font = StringTable.StringTable.CommonClass.systemFont;
            this.lGroup.Font = StringTable.StringTable.CommonClass.systemFont;
            this.cmbGroups.Font = StringTable.StringTable.CommonClass.systemFont;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Keeps the combo at the designed 150-of-176 share of the form width; for example, a
            // width of 240 gives 240*150/176 = 204 after integer division.
            this.cmbGroups.Width = this.Width * 150 / 176;
        }

        /// <summary>
        /// 分组下拉框：第一项“不分组”，其后是我的各个分组
        /// </summary>
        public void InitGroups(Group[] groups)
        {
            // The current selection is saved by ID, so a repeated call with a new group list keeps
            // the same group selected if it still exists.
            string selectedId = null;
            ComboBoxItem selectedItem = this.cmbGroups.SelectedItem as ComboBoxItem;
            if (selectedItem != null)
            {
                selectedId = selectedItem.ID;
            }
            this.cmbGroups.Items.Clear();
            // The empty ID marks "no group"; Answer sends no group ID for it.
            this.cmbGroups.Items.Add(new ComboBoxItem(string.Empty, "(不分组)"));
            if (groups != null)
            {
                foreach (Group group in groups)
                {
                    // Null groups and groups without an ID are skipped, so no real group can share
                    // the empty ID of the "no group" entry.
                    if (group != null && group.id != null && group.id.Length > 0)
                    {
                        this.cmbGroups.Items.Add(new ComboBoxItem(group.id, group.name));
                    }
                }
            }
            // This is the fallback when nothing was selected or the old group is gone; the loop
            // below runs only when a previous ID was saved.
            this.cmbGroups.SelectedIndex = 0;
            for (int i = 0; selectedId != null && i < this.cmbGroups.Items.Count; i++)
            {
                if (((ComboBoxItem)this.cmbGroups.Items[i]).ID == selectedId)
                {
                    this.cmbGroups.SelectedIndex = i;
                    break;
                }
            }
        }

        #endregion

        #region 请求

        /// <summary>
        /// 显示排在最前的请求；没有请求时关闭
        /// </summary>
        private void ShowCurrentRequest()
        {
            // Cleared first, so an empty list or a head entry of another type leaves no stale
            // request behind.
            this._currentUserInfo = null;
            lock (this._beAddedList.SyncRoot)
            {
                if (this._beAddedList.Count > 0)
                {
                    // The `as` cast yields null for an entry that is not a UserInfo, which is then
                    // handled like an empty queue.
                    this._currentUserInfo = this._beAddedList[0] as UserInfo;
                }
            }
            if (this._currentUserInfo == null || this._currentUserInfo.contact == null)
            {
                // Nothing is left to answer, so the form reports OK to its caller.
                this._IsConfirmOperator = true;
                this.DialogResult = DialogResult.OK;
                return;
            }
            Contact contact = this._currentUserInfo.contact;
            // The number in brackets is derived from the contact's URI and friends type, giving a
            // line of the form "nickname(number)" followed by the request text.
            string number = ContactsManagerEx.GetFetionId(contact._Uri, contact._friendsType);
            this.lInfo.Text = ContactsManagerEx.GetNickName(contact) + "(" + number + ") 请求加您为好友";
            this.lDetail.Text = GetDetailText(this._currentUserInfo);
        }

        /// <summary>
        /// 请求者的资料（查看资料后更完整）
        /// </summary>
        private static string GetDetailText(UserInfo userInfo)
        {
            // Produces one "caption: value" line for each non-empty field, so a request with only
            // a name and an age gives two lines. Both callers check that contact is non-null
            // before this reads its presence.
            StringBuilder sb = new StringBuilder();
            AppendDetail(sb, "姓名: ", userInfo.Name);
            AppendDetail(sb, "地区: ", userInfo.Province);
            AppendDetail(sb, "年龄: ", userInfo.age);
            AppendDetail(sb, "心情: ", userInfo.contact._presence);
            return sb.ToString();
        }

        private static void AppendDetail(StringBuilder sb, string caption, string value)
        {
            if (value != null && value.Length > 0)
            {
                sb.Append(caption).Append(value).Append("\r\n");
            }
        }

        /// <summary>
        /// 查看资料的回应
        /// </summary>
        public void AsyncUpdateUserInfoDetails(UserInfo userInfo)
        {
            if (userInfo == null || userInfo.contact == null || this._currentUserInfo == null)
            {
                return;
            }
            // A reply for anyone other than the requester on screen is dropped, for instance one
            // that arrives after the user has already answered and moved on.
            if (userInfo.contact._Uri != this._currentUserInfo.contact._Uri)
            {
                return;
            }
            this.lDetail.Text = GetDetailText(userInfo);
        }

        /// <summary>
        /// 回答当前的请求，去掉它，显示下一个
        /// </summary>
        private void Answer(bool isAccept)
        {
            if (this._currentUserInfo == null)
            {
                return;
            }
            // Refusing, or accepting with "no group" selected, sends an empty array; accepting
            // with a group whose ID is "g1" sends { "g1" }.
            string[] groupIds = new string[0];
            ComboBoxItem groupItem = this.cmbGroups.SelectedItem as ComboBoxItem;
            if (isAccept && groupItem != null && groupItem.ID.Length > 0)
            {
                groupIds = new string[] { groupItem.ID };
            }
            string uri = this._currentUserInfo.contact._Uri;
            // The returned call ID is registered with the send-operator list under the
            // "HandleContactRequest" label.
            string callId = Common.GetContactsManagerInstance().HandleContactRequest(uri, isAccept, groupIds, null).ToString();
            Common.GetSendOperatorListInstance().Add(callId, "HandleContactRequest");

            lock (this._beAddedList.SyncRoot)
            {
                // The request is removed as soon as the answer is sent, without waiting for a
                // reply, so the next one can be shown at once.
                this._beAddedList.Remove(this._currentUserInfo);
            }
            this.ShowCurrentRequest();
        }

        #endregion

        #region 按键

        private void miAccept_Click(object sender, EventArgs e)
        {
            this.Answer(true);
        }

        private void miRefuse_Click(object sender, EventArgs e)
        {
            this.Answer(false);
        }

        private void miDetail_Click(object sender, EventArgs e)
        {
            if (this._currentUserInfo != null)
            {
                // Only starts the lookup; lDetail changes when the reply is passed back with the
                // same URI.
                WorkThread.GetFunctionWorkInstance().GetContactDetailsInfo(this._currentUserInfo);
            }
        }

        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();
            // Accept, refuse and detail are all disabled while reconnecting, so no answer or
            // lookup is sent in that time; the success override re-activates them through the
            // base.
            base.AddDisableMenuitems(this.miAccept, this.miRefuse, this.miDetail);
        }

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
            base.ReActivateMenuItem();
        }

        #endregion
    }
}
