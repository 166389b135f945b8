/*
 * Lists the other participants of the current multi-person chat and lets the user request the
 * details of the selected one. The constructor runs LoadActors once. LoadActors reads the chatting
 * session from ChatFrmManager and fills the list box and the _uris list side by side, so row i and
 * entry i name the same person. miDetail_Click starts a details request on the worker thread. When
 * the answer comes back, AsyncUpdateUserInfoDetails finds the row by URI and rewrites its text.
 * GetKeyToString and ToString both return the same fixed key.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Sp.ChatManage;
using Imps.Client.Mobile.Sp.Refactoring;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 当前多人会话的参与者列表；可以查看选中者的资料，资料到达后刷新那一行
    /// </summary>
    public class MultiActorFrm : frmScollingFormBase
    {
        private ListBox lbActors;
        private MainMenu mmActors;
        private MenuItem miDetail;
        private MenuItem miReturn;

        /// <summary>
        /// 与列表各行对应的参与者 URI
        /// </summary>
        private ArrayList _uris = new ArrayList();

        public MultiActorFrm()
        {
            this.InitializeComponent();
            base.AddLastControl(this.lbActors);
            this.lbActors.Font = StringTable.StringTable.CommonClass.systemFont;
            this.miDetail.Text = StringTable.StringTable.DialogButton.BrowseData;
            this.miReturn.Text = StringTable.StringTable.DialogButton.Return;
            this.Text = StringTable.StringTable.Windows_Form_Title + "会话成员";
            base.NormalTitle = this.Text;
            this.LoadActors();
        }

        #region 键值

        /// <summary>
        /// Gives the same key as ToString without needing an instance.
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
            return "MultiActorFrm";
        }

        #endregion

        private void InitializeComponent()
        {
            this.lbActors = new ListBox();
            this.mmActors = new MainMenu();
            this.miDetail = new MenuItem();
            this.miReturn = new MenuItem();

            this.lbActors.Location = new System.Drawing.Point(2, 2);
            this.lbActors.Size = new System.Drawing.Size(172, 170);

            this.mmActors.MenuItems.Add(this.miDetail);
            this.mmActors.MenuItems.Add(this.miReturn);
            this.miDetail.Click += new EventHandler(this.miDetail_Click);
            this.miReturn.Click += new EventHandler(this.miReturn_Click);

            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mmActors;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.lbActors.Width = this.ClientSize.Width - 4;
        }

        /// <summary>
        /// 列出当前会话的参与者（不含自己）
        /// </summary>
        private void LoadActors()
        {
            // Both lists are cleared together. miDetail_Click and AsyncUpdateUserInfoDetails use
            // an index from one list on the other, so rows and URIs must stay in step.
            this._uris.Clear();
            this.lbActors.Items.Clear();
            // If there is no current session, the list stays empty and no row is selected.
            ChattingSession session = ChatFrmManager.GetChatFrmManagerInstance()._chattingContact;
            if (session == null)
            {
                return;
            }
            // The session's own URI list is the fallback. The send manager's uriList replaces it
            // whenever the message instance, its send manager and that list all exist.
            ArrayList uris = session._UriList;
            if (session._MessageInstance != null && session._MessageInstance._IMSendManager != null
                && session._MessageInstance._IMSendManager.uriList != null)
            {
                uris = session._MessageInstance._IMSendManager.uriList;
            }
            if (uris == null)
            {
                return;
            }
            // If the account config is not loaded, myUri stays null and no entry is filtered out
            // as the user's own.
            string myUri = null;
            if (Imps.Client.IMCore.AccountsManager._MyUserInfoConfig != null)
            {
                myUri = Imps.Client.IMCore.AccountsManager._MyUserInfoConfig.userInfo.contact._Uri;
            }
            // The source list is locked on its SyncRoot while it is enumerated.
            lock (uris.SyncRoot)
            {
                foreach (object o in uris)
                {
                    string uri = o as string;
                    // Skips entries that are not strings, empty strings, the user's own URI and
                    // repeats. For example, the list [a, me, a, b] yields rows for a and b only.
                    if (uri == null || uri.Length == 0 || uri == myUri || this._uris.Contains(uri))
                    {
                        continue;
                    }
                    this._uris.Add(uri);
                    // New rows have no details yet (userInfo is null), so each shows only a
                    // nickname and a Fetion id.
                    this.lbActors.Items.Add(GetActorText(uri, null));
                }
            }
            if (this.lbActors.Items.Count > 0)
            {
                // Selecting the first row means Detail works at once without the user moving the
                // selection.
                this.lbActors.SelectedIndex = 0;
            }
        }

        private static string GetActorText(string uri, UserInfo userInfo)
        {
            // The stored nickname is preferred, and the contact's nickname from userInfo is used
            // only when it is missing. The result has the form "nick(id)", with " name" added when
            // userInfo has a non-empty Name.
            string nickName = ContactsManager.GetUserNickName(uri);
            if ((nickName == null || nickName.Length == 0) && userInfo != null && userInfo.contact != null)
            {
                nickName = ContactsManagerEx.GetNickName(userInfo.contact);
            }
            string text = nickName + "(" + ContactsManagerEx.GetFetionId(uri, FriendsType.Fetion) + ")";
            if (userInfo != null && userInfo.Name != null && userInfo.Name.Length > 0)
            {
                text += " " + userInfo.Name;
            }
            return text;
        }

        /// <summary>
        /// 查看资料的回应：刷新那一行
        /// </summary>
        public void AsyncUpdateUserInfoDetails(UserInfo userInfo)
        {
            if (userInfo == null || userInfo.contact == null)
            {
                return;
            }
            // Rows are found by URI. Replies for URIs not in the list are ignored, and the bounds
            // check also covers the case where the two lists have different lengths.
            int index = this._uris.IndexOf(userInfo.contact._Uri);
            if (index >= 0 && index < this.lbActors.Items.Count)
            {
                this.lbActors.Items[index] = GetActorText(userInfo.contact._Uri, userInfo);
            }
        }

        private void miDetail_Click(object sender, EventArgs e)
        {
            int index = this.lbActors.SelectedIndex;
            if (index < 0 || index >= this._uris.Count)
            {
                return;
            }
            string uri = (string)this._uris[index];
            // If no stored details exist, a new UserInfo carrying only the URI is sent instead.
            UserInfo userInfo = ContactsManager.GetUserDetailsByUri(uri);
            if (userInfo == null)
            {
                userInfo = new UserInfo();
                userInfo.contact._Uri = uri;
            }
            // The request is asynchronous; the row changes only when AsyncUpdateUserInfoDetails is
            // later called with the answer.
            WorkThread.GetFunctionWorkInstance().GetContactDetailsInfo(userInfo);
        }

        private void miReturn_Click(object sender, EventArgs e)
        {
            // Return closes the form with OK, since nothing here needs confirming.
            this._IsConfirmOperator = true;
            this.DialogResult = DialogResult.OK;
        }

        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();
            // While reconnecting, Detail is handed to the base class as a menu item to disable,
            // and the success override calls ReActivateMenuItem.
            base.AddDisableMenuitems(this.miDetail);
        }

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
            base.ReActivateMenuItem();
        }
    }
}
