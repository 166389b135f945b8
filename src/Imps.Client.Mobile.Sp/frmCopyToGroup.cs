/*
 * Dialog for copying or moving a contact into another group, or for saving the selected contact's
 * number to the phone address list. Before showing it, the caller sets IsCopy, NickName, Uri,
 * _Groups, CurrentGroupId and _FriendType. IsCopy must be set before NickName, because the title
 * built in NickName uses _title. On Load the tree gets one root node and a child node for each
 * eligible group. Confirm runs from OK or from closing the form, and it either writes the
 * address-list entry or queues a SetBuddyLists request with the new space-separated group list.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Sp.Refactoring.TreeViewRefactor;
using Imps.Client.Mobile.Poom;
using Imps.Client.Mobile.Api.Poom;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.IMCore;

using Imps.Client.Mobile.Sp;
using System.Collections.Specialized;

namespace Imps.Client.Mobile.Sp
{
    public class frmCopyToGroup : frmScollingFormBase
    {
        private MenuItem miOK;
        private MenuItem miCancel;
        private TreeView tvGroups;
        private MainMenu mainMenu1;
        /// <summary>
        /// Tag of the root node; Confirm compares against it to reject the root as a target.
        /// </summary>
        private static string GroupTag = "RootNode";
        /// <summary>
        /// Stays null until _Groups is set to a non-empty value. It then holds the ids the contact
        /// already belongs to, which AddChildNodes leaves out.
        /// </summary>
        private string[] _groups;
        private string _title;
        /// <summary>
        /// The raw space-separated group string, used as the base for both the copy and the move
        /// group lists.
        /// </summary>
        private string _strGroups;
        private string _uri;
        private bool _isCopy = false;
        private string _currentGroupId = null;
        private FriendsType _friendType;
        private string _strNickName;

        public frmCopyToGroup()
        {
            InitializeComponent();
            this.AddControl(this.tvGroups);
            this.miOK.Text = StringTable.DialogButton.OK;
            this.miCancel.Text = StringTable.DialogButton.Cancel;
            this.Text = StringTable.Windows_Form_Title + StringTable.Contact.CopyToGroup;
            NormalTitle = StringTable.Windows_Form_Title + StringTable.Contact.CopyToGroup;
        }
        
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }        
        public string _Groups
        {
            set
            {
                _strGroups = value;
                if (value != null && value != "")
                {
                    _groups = value.Split(' ');
                }
            }
        }
        public string NickName
        {
            set
            {
                // An empty or null name keeps the bare title and leaves _strNickName unchanged.
                // The stored name is also the name Confirm writes to the address-list entry.
                if (value != null && value != "")
                {
                    this.Text = _title + '-' + value;
                    _strNickName = value;
                }
                else
                {
                    this.Text = _title;
                }
            }
        }
        public string Uri
        {
            set
            {
                _uri = value;
            }
        }
        public bool IsCopy
        {
            set
            {
                // Sets only _title. The form text keeps the constructor's title until NickName is
                // set afterwards.
                _isCopy = value;
                if (value)
                {
                    _title = StringTable.Contact.CopyToGroup;
                }
                else
                {
                    _title = StringTable.Contact.MoveToGroup;
                }
            }
        }
        public string CurrentGroupId
        {
            set
            {
                _currentGroupId = value;
            }
        }
        public FriendsType _FriendType
        {
            set
            {
                _friendType = value;
            }
        }

        private void InitTreeNode()
        {
            // The tree is rebuilt from nothing on every call.
            tvGroups.Nodes.Clear();

            AddRootNode();

            AddChildNodes();

            // The number comes from the node currently selected in the main contacts tree, not
            // from Uri, so that selection has to stay on the same contact while the dialog is
            // open.
            if (this._isCopy && MainFormControlManager.GetContactsTreeView.SelectedNode.Contact.MobileNo != "" &&
                MainFormControlManager.GetContactsTreeView.SelectedNode.Contact.MobileNo != null && 
                PoomApi.FindContactPhoneNumber(MainFormControlManager.GetContactsTreeView.SelectedNode.Contact.MobileNo) == 0)
            {
                //如果是复制 且 选中好友具有号码 且 通讯录中还未保存此号码时
                //显示保存至通讯录节点
                TreeNode mobileContactNode = new TreeNode(MobileContactMenuText.Mobile_Address_List_String);
                mobileContactNode.Tag = "-3";//手机通讯录组，有特殊tag标示
                this.tvGroups.Nodes[0].Nodes.Add(mobileContactNode);
            }

            // The root is expanded so the group choices are visible without an extra key press.
            this.tvGroups.Nodes[0].Expand();
        }

        private void AddRootNode()
        {
            tvGroups.BeginUpdate();
            TreeNode rootNode = tvGroups.Nodes.Add(StringTable.Contact.Group);
            rootNode.Tag = GroupTag;
            tvGroups.EndUpdate();
        }

        private void AddChildNodes()
        {
            tvGroups.BeginUpdate();

            tvGroups.Nodes[0].Nodes.Clear();

            TreeNode tn = null;
            // With no contact list or no groups, only the root node remains, and EndUpdate still
            // balances the earlier BeginUpdate.
            if (ContactManager._Contacts == null || ContactManager._Contacts.GroupList.Count == 0)
            {
                tvGroups.EndUpdate();
            }
            else
            {

                // Maps each group name to its Group, so that after the names are sorted each name
                // can be turned back into its group. Groups with id "-1" and groups already in
                // _groups are left out.
                HybridDictionary hd = new HybridDictionary();

                ArrayList groupsArrayList = new ArrayList();

                lock (ToolsUtility._lockobj4ContactList)
                {
                    foreach (Group objGroup in ContactManager._Contacts.GroupList.Values)
                    {
                        if (objGroup.id == "-1")
                        {
                            continue;
                        }

                        if (_groups != null)
                        {
                            bool isIncludegroup = false;
                            foreach (string _groupid in _groups)
                            {
                                if (_groupid == objGroup.id)
                                {
                                    isIncludegroup = true;
                                    break;
                                }
                            }
                            if (!isIncludegroup)
                            {
                                hd[objGroup.name] = objGroup;
                                groupsArrayList.Add(objGroup.name);
                            }
                        }
                        else
                        {
                            hd[objGroup.name] = objGroup;
                            groupsArrayList.Add(objGroup.name);
                        }
                    }
                }
                if (hd.Count != 0)
                {
                    // Child nodes appear in ArrayList.Sort order of their names. Each node's Tag
                    // holds the group id that Confirm sends.
                    groupsArrayList.Sort();

                    foreach (string name in groupsArrayList)
                    {
                        if (hd.Contains(name))
                        {
                            Group objGroup1 = hd[name] as Group;
                            if (objGroup1 != null)
                            {
                                tn = new TreeNode(objGroup1.name);
                                tn.Tag = objGroup1.id;
                                this.tvGroups.Nodes[0].Nodes.Add(tn);
                            }
                        }
                    }
                }
                tvGroups.EndUpdate();
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.miOK = new System.Windows.Forms.MenuItem();
            this.miCancel = new System.Windows.Forms.MenuItem();
            this.tvGroups = new System.Windows.Forms.TreeView();

            this.mainMenu1.MenuItems.Add(this.miOK);
            this.mainMenu1.MenuItems.Add(this.miCancel);

            this.miOK.Click += new System.EventHandler(this.miOK_Click);
            this.miCancel.Click += new System.EventHandler(this.miCancel_Click);

            this.tvGroups.Indent = 20;
            this.tvGroups.Location = new System.Drawing.Point(0, -3);
            this.tvGroups.Size = new System.Drawing.Size(176, 180);
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mainMenu1;
            this.Load += new System.EventHandler(this.frmCopyToGroup_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmCopyToGroup_Closing);
        }

        private void frmCopyToGroup_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // While the client is reconnecting, the form closes without confirming anything.
            if (MainFormControlManager.IsConnecting)
            {
                return ;
            }

            // Closing the form other than through the menu items still runs Confirm, and a failed
            // confirmation cancels the close so the user can pick a group.
            if (!_IsConfirmOperator && !MainFormControlManager.IsConnecting)
            {
                if (Confirm())
                {
                    this.DialogResult = DialogResult.OK;
                }
                else
                    e.Cancel = true;
            }
        }
        #endregion

        private void frmCopyToGroup_Load(object sender, System.EventArgs e)
        {
            InitTreeNode();
        }

        private void miOK_Click(object sender, System.EventArgs e)
        {
            if (this.Confirm())
            {
                // The flag is set before DialogResult so the Closing handler, which runs on the
                // close that follows, does not call Confirm a second time and queue the request
                // twice.
                this._IsConfirmOperator = true;
                this.DialogResult = DialogResult.OK;
            }
        }

        private bool Confirm()
        {
            if (this.tvGroups.SelectedNode != null)
            {
                // The Tag is compared as a string, by value, so only the root node matches.
                if (this.tvGroups.SelectedNode.Tag as string == GroupTag)
                {
                    MessageBox.Show(StringTable.CommonClass.Group_Selected_String, StringTable.CommonClass.Warn_Caption);
                    return false;
                }

                // This comparison is by reference, not by text. It matches the node created in
                // InitTreeNode because that Tag holds the identical interned "-3" literal.
                if (this.tvGroups.SelectedNode.Tag == (object)"-3")
                {
                    PoomLogic objPoomLogic = PoomLogic.GetPoomLogicInstance();
                    CFetionContact objContact = null;
                    // Any exception from writing the address-list entry is swallowed. No tree node
                    // is added in that case, but Confirm still returns true and the dialog closes.
                    try
                    {
                        objContact = objPoomLogic.AddContactToAddressList(_strNickName, MainFormControlManager.GetContactsTreeView.SelectedNode.Contact.MobileNo);
                        if (objContact != null)
                        {
                            objContact.name = _strNickName;
                            objContact._type = AddressListType.Imported;
                        }
                    }
                    catch
                    {
                    }
                    if (objContact != null)
                    {
                        TreeNodesManager.AddAddressListContactNode(objContact);
                    }

                    //写入完成之后应该让界面的焦点回到软件摁键那里去，否则无法实现键盘响应
                    MainFormControlManager.TabPageContainer.tbKeyDeal.Focus();

                    return true;
                }

                string strActionId = "";
                System.Text.StringBuilder _strGroups = new System.Text.StringBuilder();
                // Copy keeps every existing group and appends the selected one; for example, "1 2"
                // plus selection "5" gives "1 2 5".
                if (this._isCopy)
                {
                    //多选的时候存储已存在的组
                    _strGroups.Append(this._strGroups);
                    _strGroups.Append(" ");
                    //添加选中的组
                    _strGroups.Append(this.tvGroups.SelectedNode.Tag as string);

                    strActionId = "CopyToGroups";
                }
                else
                {
                    strActionId = "MoveToGroups";
                    _strGroups.Append(GetMoveToGroups(this.tvGroups.SelectedNode.Tag as string));

                }
                // The group string is split back into ids and passed to SetBuddyLists with the uri
                // and friend type. The result's string form is queued under the action id
                // "CopyToGroups" or "MoveToGroups".
                Common.GetSendOperatorListInstance().Add(Common.GetContactsManagerInstance().SetBuddyLists(this._uri, _strGroups.ToString().Split(' '), _friendType).ToString(), strActionId);

                return true;
            }
            else
            {
                MessageBox.Show("请选中一个组节点！");
                return false;
            }
        }

        private string GetMoveToGroups(string selectedGroupId)
        {
            // Removes CurrentGroupId from the contact's groups and appends the target. For
            // example, "1 2 3" with current "2" and target "5" gives "1 3 5". With no existing
            // groups, only the target id is returned.
            if (this._strGroups == "" || this._strGroups == null || this._strGroups == " ")
            {
                return selectedGroupId;
            }
            string[] _strGroupsArray = this._strGroups.Split(' ');
            System.Text.StringBuilder _strGroups = new System.Text.StringBuilder();
            if (_strGroupsArray.Length > 0)
            {
                foreach (string strGroup in _strGroupsArray)
                {
                    if (strGroup != this._currentGroupId)
                    {
                        _strGroups.Append(strGroup);
                        _strGroups.Append(" ");
                    }
                }
            }
            _strGroups.Append(selectedGroupId);
            return _strGroups.ToString();
        }

        private void miCancel_Click(object sender, System.EventArgs e)
        {
            // Marks the dialog as handled so the Closing handler does not try to confirm a
            // cancelled choice.
            this._IsConfirmOperator = true;
            this.DialogResult = DialogResult.Cancel;
        }

        public override void SetReConnectSuccessControls()
        {
            // After reconnecting, restores the title for the current copy or move mode, then
            // re-enables the menu items.
            if (this._isCopy)
            {
                NormalTitle = StringTable.Windows_Form_Title + StringTable.Contact.CopyToGroup;
            }
            else
            {
                NormalTitle = StringTable.Windows_Form_Title + StringTable.Contact.MoveToGroup;
            }
            base.SetReConnectSuccessControls();
            this.ReActivateMenuItem();
        }

        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();
            // OK is disabled during reconnection, and the Closing handler also skips confirmation
            // while connecting.
            AddDisableMenuitems(new MenuItem[] { this.miOK });
        }
    }
}
