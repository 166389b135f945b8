/*
 * Lists incoming IVR invitations, one list item per invitation, and answers all of them when the
 * dialog ends. Each item carries its IVRInvitedData. The call id, as a string, is the key that
 * finds the matching IVRManager in Common.GetIVRInviteList(). The first menu item accepts each
 * invitation unless its item is set to option 2. The second declines all of them and returns
 * Retry. Closing the form another way, when not connecting, acts like the first menu item. Timeout
 * and cancel setters mark the matching list item, and reconnect handling disables the first menu
 * item until it succeeds.
 */
#region namespace imports
using System;
using System.Drawing;
using System.Windows.Forms;
using Imps.Client.IMCore.Utility;
using Imps.Client.Mobile.Utility;
using System.Xml.Serialization;
using Imps.Client.Mobile.Sp.CommonControls;
using Imps.Client.IMCore.CallbackManager;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Sp.Framework.CustomExControls;
using Imps.Client.Mobile.Sp.Framework;
using Imps.Client.Mobile.Sp.Framework.Net;
#endregion
namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// IVR邀请界面
    /// </summary>
	public class IVRInviteFrm : frmScollingFormBase
	{
        private MenuItem miOk;
        private MenuItem miBuddyInfo;
        private Imps.Client.Mobile.Controls.ListBoxEx.VoiceInviter lbIVRInvite;
        private MainMenu mainMenu1;
        private ViewBuddyInfoFrm _ViewBuddyInfoFrm;
        public IVRInviteFrm()
        {
            InitializeComponent();
            this.AddControl(this.lbIVRInvite);
            this.lbIVRInvite.Focus();
            this.miOk.Text = StringTable.DialogButton.OK;
            // The second menu item is labelled Cancel and declines every listed invitation.
            this.miBuddyInfo.Text = StringTable.DialogButton.Cancel;

            this.Text = StringTable.Windows_Form_Title + StringTable.IVR.IVRMobileInvite;
            _strNormalTitle = this.Text;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        /// <summary>
        /// IVR邀请数据
        /// </summary>
        public IVRInvitedData AddInvitedData
        {
            set
            {
                // Null values are ignored. Each item starts with option index 1, which
                // OperatorInvite treats as accept; option 2 means decline.
                if (value != null)
                {
                    Imps.Client.Mobile.Controls.ListBoxEx.ListItem li = new Controls.ListBoxEx.ListItem(value.nickName);
                    li.Sid = value.sid;
                    li.User = value.nickName; li.SelectedOptionIndex = 1;
                    li.Tag = value;
                    lbIVRInvite.ListItems.Add(li);
                    lbIVRInvite.Invalidate();
                }

            }
        }
        /// <summary>
        /// IVR邀请超时
        /// </summary>
        public string TimeOutIVRId
        {
            set
            {
                if (value == null)
                    return;
                CancelIVR(value, false);
            }
        }
        /// <summary>
        /// Compares the call id as text, so call id 42 matches "42" but not "042". Only the first
        /// matching item is marked, either as Canceled or as IsTimeout.
        /// </summary>
        private void CancelIVR(string ivrId, bool isCancel)
        {
            foreach (Imps.Client.Mobile.Controls.ListBoxEx.ListItem item in lbIVRInvite.ListItems)
            {
                IVRInvitedData invitedata = item.Tag as IVRInvitedData;
                if (invitedata == null)
                    continue;
                if (invitedata.ivrCallid.ToString() == ivrId)
                {
                    if (isCancel)
                        item.Canceled = true;
                    else
                        item.IsTimeout = true;
                    lbIVRInvite.Invalidate();
                    break;
                }
            }
        }
        /// <summary>
        /// IVR取消通话
        /// </summary>
        public string CancelIVRId
        {
            set
            {
                if (value == null)
                    return;
                CancelIVR(value, true);
            }
        }
        #region Windows Form Designer generated code



		private void InitializeComponent()
		{
            this.mainMenu1 = new MainMenu();
            this.miOk = new MenuItem();
            this.miBuddyInfo = new MenuItem();
            this.lbIVRInvite = new Imps.Client.Mobile.Controls.ListBoxEx.VoiceInviter();
			this.mainMenu1.MenuItems.Add(this.miOk);
            this.mainMenu1.MenuItems.Add(this.miBuddyInfo);
            this.miOk.Click += new System.EventHandler(miOk_Click);
            this.miBuddyInfo.Click += new System.EventHandler(this.miBuddyInfo_Click);
            // 
            // lbIVRInvite
            // 
            this.lbIVRInvite.Location = new System.Drawing.Point(0, 0);
            this.lbIVRInvite.Size = new System.Drawing.Size(176, 180);
            this.lbIVRInvite.Text = "IVRInvite";

			// 
			// IVRInviteFrm
			// 
			this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mainMenu1;
            this.Closing += new System.ComponentModel.CancelEventHandler(IVRInviteFrm_Closing);

        }
        #endregion
        #region Events

        private void miOk_Click(object sender, EventArgs e)
        {
            // Set before answering so the Closing handler does not answer the invitations a second
            // time when DialogResult closes the form.
            _IsConfirmOperator = true;
            OperatorInvite(false);
        }
        /// <summary>
        /// 操作IVR邀请
        /// </summary>
        private void OperatorInvite(bool isCancelIVRInvite)
        {
            Imps.Client.IMCore.IVRManager ivrManger = null;
            foreach (Imps.Client.Mobile.Controls.ListBoxEx.ListItem item in lbIVRInvite.ListItems)
            {
                IVRInvitedData invitedata = item.Tag as IVRInvitedData;
                if (invitedata == null)//说明应该不会有这种情况发生。发生则不做任何处理，直接跳到下一个item
                    continue;
                // Invitations no longer in the shared list, or not stored as an IVRManager, are
                // skipped.
                if (!Common.GetIVRInviteList().Contains(invitedata.ivrCallid.ToString()))
                {
                    continue;
                }
                ivrManger = Common.GetIVRInviteList()[invitedata.ivrCallid.ToString()] as Imps.Client.IMCore.IVRManager;
                if (ivrManger == null)
                {
                    continue;
                }
                // A decline for all items overrides each item's own choice.
                if (isCancelIVRInvite || item.SelectedOptionIndex == 2)
                {
                    ivrManger.Decline();
                }
                else
                {
                    ivrManger.Accept();
                }
            }
            // Setting DialogResult closes the modal form after all items are processed.
            this.DialogResult = DialogResult.OK;
        }
        private void miBuddyInfo_Click(object sender, EventArgs e)
        {
            _IsConfirmOperator = true;
            OperatorInvite(true);
            // Replaces the OK set inside OperatorInvite, so the caller sees Retry for the decline
            // path.
            this.DialogResult = DialogResult.Retry;
        }

        void IVRInviteFrm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// While connecting, closing leaves the invitations unanswered.
			if(MainFormControlManager.IsConnecting)
                return;
            // Closing without using a menu item accepts invitations as OK would.
            if (!_IsConfirmOperator && !MainFormControlManager.IsConnecting)
                OperatorInvite(false);
		}
        /// <summary>
        /// 异步更新联系人(某个联系人个人信息有更新，就会刷新界面)
        /// </summary>
        /// <param name="userInfo"></param>
        public void AsyncUpdateUserInfoDetails(Imps.Client.Mobile.Utility.UserInfo userInfo)
        {
            // Does nothing when either the info or the buddy info form is null.
            if (userInfo == null || _ViewBuddyInfoFrm == null)
                return;
            _ViewBuddyInfoFrm.AsyncUpdate(userInfo);
        }
      
        #endregion
        #region 
        /// <summary>
        /// The instance and the static form key give the same string, so both can be used to look
        /// this form up.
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
            return "IVRInviteFrm";
        }

        #endregion

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
            this.ReActivateMenuItem();
        }
        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();
            //锁定服务
            this.AddDisableMenuitems(this.miOk);
        }
	}

    /// <summary>
    /// IVR邀请数据
    /// </summary>
    public class IVRInvitedData
    {
        /// <summary>
        /// Plain data for one invitation; ivrCallid, turned into text, links it to its IVRManager
        /// and to the timeout and cancel setters.
        /// </summary>
        public IVRInvitedData()
        {
        }
        public string nickName;
        public string sid;
        public string uri;
        public int ivrCallid;
    }
}
