/*
 * Lists group search results ten at a time in a ListView whose rows stay index-aligned with
 * _groupArr, so the selected row index picks the group to join or inspect. Continuing a search
 * shows the next ten local results. Once the last local result is shown, it asks the group manager
 * for the next server page. Joining checks membership, the group limit, capacity and validation
 * type before calling SVC_PGApplyGroup. JoinPGGroupResult reports the outcome and may close the
 * dialog.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Imps.Client.Mobile.Utility;
using Imps.Client.IMCore;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Sp.Refactoring;
namespace Imps.Client.Mobile.Sp
{
	public class FormGroupSearchResult : frmScollingFormBase
	{
		private MenuItem miOperator;
		private ColumnHeader colGroupSID;
		private ColumnHeader colGroupName;
		private ColumnHeader colGroupValid;
		private MenuItem miReturn;
		/// <summary>
		/// Server result page, starting at 0 and raised by one each time miFindGroup_Click requests
		/// more.
		/// </summary>
		private int _nPageNum;
		private ArrayList _groupArr;
		public string _sSearchCagetoryID;
		public string _sSearchTypeKeyWord;
		/// <summary>
		/// After each display, holds the index of the last row shown; miFindGroup_Click compares it
		/// with the end of _groupArr.
		/// </summary>
		private int _nIndex;
		private MainMenu mmGroupSearchResult;
		protected MenuItem miJoinInGroup;
		protected MenuItem miGroupInfo;
		protected MenuItem miFindGroup;
		protected MenuItem miChangeFind;
		protected MenuItem miLine;
		private ListView lvSearchResult;
		public FormGroupSearchResult()
		{

			InitializeComponent();	
			base.NormalTitle = StringTable.Windows_Form_Title+"搜索结果";
			AddControl(lvSearchResult);
			OnResize(EventArgs.Empty); // AddControl rescaled the list laid out by OnResize
			_nPageNum = 0;
		}

		protected override void Dispose( bool disposing )
		{base.Dispose( disposing );}

		private void InitializeComponent()
		{
			this.mmGroupSearchResult = new MainMenu();

			this.lvSearchResult = new System.Windows.Forms.ListView();

			this.colGroupSID = new ColumnHeader();
			this.colGroupName = new ColumnHeader();
			this.colGroupValid = new ColumnHeader();
			
			this.lvSearchResult.FullRowSelect = true;

			this.lvSearchResult.Location = new System.Drawing.Point(0, 0);
			this.lvSearchResult.Size = new System.Drawing.Size(this.Width, this.Height);
			this.lvSearchResult.View = System.Windows.Forms.View.Details;
			this.lvSearchResult.Columns.Add(this.colGroupSID);
			this.lvSearchResult.Columns.Add(this.colGroupName);
			this.lvSearchResult.Columns.Add(this.colGroupValid);

			this.colGroupSID.Text = "群组号";
			this.colGroupSID.Width = 60;
			this.colGroupName.Text = "群组名称";
			this.colGroupName.Width = 80;
			this.colGroupValid.Text = "需要验证";
			this.colGroupValid.Width = 60;
			this.ClientSize = new System.Drawing.Size(this.Width, this.Height);			

			miJoinInGroup=new MenuItem();
			miGroupInfo=new MenuItem();
			miFindGroup=new MenuItem();
			miChangeFind=new MenuItem();
			miLine = new MenuItem();
			miOperator = new MenuItem();			
			miReturn = new MenuItem();
			
			miJoinInGroup.Text = "加入群组";
			miJoinInGroup.Enabled=false;
			miJoinInGroup.Click += miJoinInGroup_Click;

			miGroupInfo.Text = "群组属性";
			miGroupInfo.Enabled = false;
			miGroupInfo.Click +=new EventHandler(miGroupInfo_Click);

			miFindGroup.Text = "继续搜索";
			miFindGroup.Enabled = false;
			miFindGroup.Click += new EventHandler(miFindGroup_Click);

			miLine.Text = "-";
			
			miOperator.Text = "操作";
			miOperator.MenuItems.Add(this.miJoinInGroup);
			miOperator.MenuItems.Add(this.miGroupInfo);
			miOperator.MenuItems.Add(this.miFindGroup);
			miOperator.MenuItems.Add(this.miLine);
			miChangeFind.Text = "修改搜索条件";
			miChangeFind.Click +=new EventHandler(miChangeFind_Click);

			miOperator.MenuItems.Add(this.miChangeFind);
			miReturn.Text = "取消";
			miReturn.Click += new EventHandler(this.miReturn_Click);

			mmGroupSearchResult.MenuItems.Add(this.miReturn);
			mmGroupSearchResult.MenuItems.Add(this.miOperator);

			this.Menu = this.mmGroupSearchResult;
			this.Text = "搜索结果";

			this.Closing += new CancelEventHandler(this.GroupSearchResult_Closing);
			
			this.pnlContainerPanel.Height = this.Height;
		}

		/// <summary>
		/// Columns take a quarter, a half and a quarter of the form width, less small margins. At
		/// width 240 they are 59, 116 and 59 pixels.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			this.lvSearchResult.Location = new Point(1,1);
			this.lvSearchResult.Size = new Size(this.ClientSize.Width-2,this.ClientSize.Height-2);
			this.colGroupSID.Width = this.Width/4 -1;
			this.colGroupValid.Width = this.Width /4 -1;
			this.colGroupName.Width = this.Width/2 -4;
		}
		
		private void GroupSearchResult_Closing(object sender, CancelEventArgs e)
		{
			if(MainFormControlManager.IsConnecting)
			{}
		}

		private void miReturn_Click(object sender, EventArgs e)
		{
			DialogResult =DialogResult.Cancel;
		}

		#region 加入群操作
		private void miJoinInGroup_Click(object sender, EventArgs e)
		{
			if(lvSearchResult.SelectedIndices.Count == 0)
				return;

			ListViewItem li = this.lvSearchResult.Items[lvSearchResult.SelectedIndices[0]];
			string _mynickname = AccountsManager._MyUserInfoConfig.userInfo.contact._nickName;

			// Row i of the list is _groupArr[i], because rows are cleared and then appended in
			// array order from index 0.
			PGGroup tempGroup = (PGGroup)_groupArr[lvSearchResult.SelectedIndices[0]];
			PGGroup group = PGGroupManager._PGGroup.GetPGGroup(tempGroup.Uri);

			// A locally known group whose status is none of the three non-member states means the
			// user already belongs to it.
			if(group != null && group.SubscriptionStatus != PGGroupSubscriptionStatus.Fetion_Group_SubscriberIsMe 
				&& group.SubscriptionStatus != PGGroupSubscriptionStatus.UserNotMemberOfGroup &&
				group.SubscriptionStatus != PGGroupSubscriptionStatus.UserSubcriptionInvitationRequresApproval)
			{
				MessageBox.Show("您已经是该群组的成员了.",
					StringTable.MessageBox.InfoCaption);
				return;
			}

			// The count is redone without super-creator groups only when more than 9 groups are
			// held. For example, 12 groups with 3 super-created give 9, so joining goes on.
			if(PGGroupManager._PGGroup.GetPGGroupCount > 9)
			{
				int groupCount=GetPGGroupCountWithOutSupAdmin();
				if(groupCount>9)	
				{
					
					MessageBox.Show("您已经达到了群数量的上限",
						StringTable.MessageBox.InfoCaption);
					return;
				}
			}

			// The group needs a free seat and must not forbid every join; only then is an apply
			// request sent with the user's location name.
			if(tempGroup.MemberLimitCount > tempGroup.CurrentMemberCount)
			{
				if (tempGroup.ValidateType != PGGroupValidateType.Fetion_Group_ValidateType_Forbidden)
				{
					Common.GetPGGroupManager().SVC_PGApplyGroup(tempGroup.Uri, 
						AccountsManager._MyUserInfoConfig.userInfo.contact._locationName, null);
				}
				else
				{
					MessageBox.Show("加入群组失败,该群组拒绝任何人加入",
						StringTable.MessageBox.InfoCaption);
					Focus();
				}
			}
			else
			{
				MessageBox.Show("加入群组失败,该群人数已经达到上限人数",
					StringTable.MessageBox.InfoCaption);
				Focus();
			}
		}
		#endregion

		#region 群组属性
		private void miGroupInfo_Click(object sender, EventArgs e)
		{
			if (this.lvSearchResult.SelectedIndices.Count == 0)
				return;

			ListViewItem li =  this.lvSearchResult.Items[this.lvSearchResult.SelectedIndices[0]];
			PGGroup group = (PGGroup)this._groupArr[this.lvSearchResult.SelectedIndices[0]];

			// The form is registered with ShowFormManager while it is shown, and its detail update
			// starts before ShowDialog blocks. It is disposed after it closes.
			GroupPropertiesForm _dlgPGInfo = new GroupPropertiesForm();
			ShowFormManager.AddShowedForm(_dlgPGInfo);
			_dlgPGInfo.AsyncUpdateGroupInfoDetails(group);
			_dlgPGInfo.ShowDialog();
			ShowFormManager.CloseShowedForm(_dlgPGInfo);

			CommonLogicLayerMethod.DisposeForm(_dlgPGInfo, false);
		}
		#endregion

		#region 搜索操作
		private void miFindGroup_Click(object sender, EventArgs e)	// 继续搜索
		{
			// With 20 results, rows 0-9 and then 10-19 are shown, leaving _nIndex at 19. The next
			// click finds Count equal to _nIndex+1 and requests the next server page instead of
			// advancing.
			if(this._groupArr.Count == _nIndex+1)
			{
				_nPageNum = _nPageNum + 1;
				Common.GetPGGroupManager().SVC_PGSearchGroup(
					_sSearchCagetoryID ,
					"",
					_sSearchTypeKeyWord,
					false,
					_nPageNum);
			}
			else
			{
				_nIndex++;
				ShowGroupSearchResult();
			}
		}

		private void miChangeFind_Click(object sender, EventArgs e)	// 修改搜索条件
		{
			DialogResult = DialogResult.OK;
		}
		#endregion

		/// <summary>
		/// Counts held groups whose subscription status is not super-creator.
		/// </summary>
		private int GetPGGroupCountWithOutSupAdmin()
		{
			int tempCount=0;
			int count =PGGroupManager._PGGroup.GetPGGroupCount;
			IDictionaryEnumerator idem = PGGroupManager._PGGroup.GetPGGroupHash.GetEnumerator();
			while(idem.MoveNext())
			{
				if(((PGGroup)idem.Value).SubscriptionStatus!=PGGroupSubscriptionStatus.Fetion_Group_SubscriberIsSupercreator)
					tempCount++;
			}

			return tempCount;
		}

		#region 加入群地回调

		/// <summary>
		/// The group name is ignored; both overloads share one handler.
		/// </summary>
		public void JoinPGGroupResult(PGGroupValidateType pgGroupValidateType, string groupName)
		{
			JoinPGGroupResult(pgGroupValidateType);
		}

		public void JoinPGGroupResult(PGGroupValidateType pgGroupValidateType)
		{
			DialogResult dr;
			string operationDesc = string.Empty;
			int groupCount=GetPGGroupCountWithOutSupAdmin();
			// Below 10 counted groups the user is asked whether to continue, and any answer but
			// Yes cancels the dialog. At 10 or more the outcome is only shown, and the dialog is
			// always cancelled.
			if(groupCount<10)
			{
				switch(pgGroupValidateType)
				{
					case PGGroupValidateType.Fetion_Group_ValidateType_Validate:
						operationDesc = StringTable.PGGroup.PGGroupSearchResult_JoinPGGroupResult_Allowed;
						break;
					case PGGroupValidateType.Fetion_Group_ValidateType_Forbidden:
						operationDesc = StringTable.PGGroup.PGGroupSearchResult_JoinPGGroupResult_Forbidden;
						break;
					case PGGroupValidateType.Fetion_Group_ValidateType_ApproveNeed:
						operationDesc = StringTable.PGGroup.PGGroupSearchResult_JoinPGGroupResult_ApproveNeeded;
						break;
					default:
						operationDesc =StringTable.PGGroup.PGGroupSearchResult_JoinPGGroupResult_Unknow;
						break;

				}
				
				dr = MessageBox.Show(
					operationDesc + StringTable.PGGroup.PGGroupSearchResult_JoinPGGroupResult_JoinContinue,
					StringTable.MessageBox.InfoCaption,
					MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button1);
			}
			else
			{
				switch(pgGroupValidateType)
				{
					case PGGroupValidateType.Fetion_Group_ValidateType_Validate:
						operationDesc = StringTable.PGGroup.PGGroupSearchResult_JoinPGGroupResult_Allowed;
						MessageBox.Show(operationDesc,StringTable.MessageBox.InfoCaption);
						break;
					case PGGroupValidateType.Fetion_Group_ValidateType_Forbidden:
						operationDesc = StringTable.PGGroup.PGGroupSearchResult_JoinPGGroupResult_Forbidden;
						MessageBox.Show(operationDesc,StringTable.MessageBox.InfoCaption);
						break;
					case PGGroupValidateType.Fetion_Group_ValidateType_ApproveNeed:
						operationDesc = StringTable.PGGroup.PGGroupSearchResult_JoinPGGroupResult_ApproveNeeded;
						MessageBox.Show(operationDesc,StringTable.MessageBox.InfoCaption);
						break;
					default:
						operationDesc =StringTable.PGGroup.PGGroupSearchResult_JoinPGGroupResult_Unknow;
						MessageBox.Show(operationDesc,StringTable.MessageBox.InfoCaption);
						break;

				}

				dr =DialogResult.Cancel;
			}
			
			if (dr != DialogResult.Yes)
				DialogResult =DialogResult.Cancel;
			
			lvSearchResult.Focus();
		}
		#endregion

		#region 搜索群结果

		/// <summary>
		/// An empty list shows a no-result message and closes with OK. Otherwise the new list
		/// replaces the old one, the ListView is emptied and display restarts at index 0.
		/// </summary>
		public void ShowGroupSearchResult(ArrayList PGGroupArr)
		{
			if(PGGroupArr.Count == 0)
			{
				MessageBox.Show(StringTable.PGGroup.PGGroupSearchResult_SearchNoSource,
					StringTable.MessageBox.InfoCaption);
				DialogResult=DialogResult.OK;
			}
			else
			{
				_nIndex = 0;
				_groupArr = new ArrayList();
				lvSearchResult.Items.Clear();
				_groupArr = PGGroupArr;
				
				this.ShowGroupSearchResult();
				lvSearchResult.Focus();
			}
		}

		/// <summary>
		/// 优先显示10条数据，如果没有则显示有多少显示多少
		/// </summary>
		private void ShowGroupSearchResult()
		{	
			ListViewItem li;
			PGGroup group;
			
			// Shows up to ten rows from _nIndex. When fewer than ten remain, all of them are shown
			// and continuing is disabled; for example, 25 results with _nIndex at 20 add rows
			// 20-24.
			int num = _nIndex+10;
			if(_groupArr.Count - _nIndex < 10)		// 如果剩余结果数小于10 则有多少显示多少
			{
				num = _groupArr.Count;
				this.miFindGroup.Enabled = false;
			}
			else
			{
				this.miFindGroup.Enabled = true;
			}

			while(this._nIndex < num)
			{
				group = (PGGroup)_groupArr[_nIndex];
				string valType = string.Empty;
				// Any validation type other than allowed or forbidden is listed as needing
				// approval.
				switch(group.ValidateType)
				{
					case PGGroupValidateType.Fetion_Group_ValidateType_Validate://允许任何人
						valType = StringTable.PGGroup.PGGroupSearchResult_ShowPGGroupValidateType_Allowed;
						break;
					case PGGroupValidateType.Fetion_Group_ValidateType_Forbidden://拒绝任何人
						valType = StringTable.PGGroup.PGGroupSearchResult_ShowPGGroupValidateType_Forbidden;
						break;
					default:
					{
						valType =StringTable.PGGroup.PGGroupSearchResult_ShowPGGroupValidateType_ApproveNeeded;
					}
						break;
				}
				li = new ListViewItem(new string[]{group.Sid,group.Name,valType});
				lvSearchResult.Items.Add(li);
				this._nIndex++;
			}
			// Steps back from one past the last added row, so _nIndex marks the last shown row;
			// both the continue check and the next batch start rely on this.
			this._nIndex--;
			// The first list row is selected, and join and properties become usable.
			lvSearchResult.Items[0].Selected = true;
			this.miJoinInGroup.Enabled = true;
			this.miGroupInfo.Enabled = true;
		}

		#endregion

		public override string ToString()
		{
			return FormKey();
		}


		public static string GetKeyToString()
		{
			return FormKey();
		}

		/// <summary>
		/// Key shared by ToString and GetKeyToString.
		/// </summary>
		private static string FormKey()
		{
			return "GroupSearchResultFrm";
		}
	
		/// <summary>
		/// While reconnecting, the search, join and operation items and the separator are passed to
		/// the base AddDisableMenuitems. SetReConnectSuccessControls calls ReActivateMenuItem after
		/// the base handling.
		/// </summary>
		public override void SetReConnecttingControls()
		{
            base.SetReConnecttingControls();
			AddDisableMenuitems(miChangeFind,miFindGroup,miJoinInGroup,miLine,miOperator);
		}

		public override void SetReConnectSuccessControls()
		{
            base.SetReConnectSuccessControls();
            ReActivateMenuItem();
		}
	}

}
