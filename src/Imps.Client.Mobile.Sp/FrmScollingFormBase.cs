/*
 * Turns a form into a vertically scrolling surface for its child controls, and shrinks the view
 * when the shared on-screen input panel is shown. Derived forms add controls with AddControl,
 * which puts them on an inner scrolling panel held by a fixed container panel. Resizes of the
 * form, the input panel or the system settings resize the container. Resize handlers then size the
 * scrolling panel and create or remove a scroll bar, whose value moves the scrolling panel's Top.
 * Reconnect hooks swap the title and disable chosen menu items, keeping their old states so they
 * can be restored.
 */
#region namespace imports


using Imps.Client.IMCore;
using Imps.Client.IMCore.CallbackManager;
using Imps.Client.IMCore.FetionApiCallbackManager;
using Imps.Client.IMCore.Utility;
using Imps.Client.Mobile.Sp.Framework;
using Imps.Client.Mobile.Sp.Framework.CustomExControls;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.StringTable;
using Microsoft.WindowsCE.Forms;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;


#endregion
namespace Imps.Client.Mobile.Sp
{
	/// <summary>
	/// 滚动窗体基类
	/// </summary>
	public abstract class frmScollingFormBase : FormBase
	{
		#region Private Fields

		/// <summary>
		/// 滚动条
		/// </summary>
		private VScrollBar vsbScollBar;

		/// <summary>
		/// 可拖动面板之前的高度
		/// </summary>
		private int _intScollingPanelHeighBeforeChanged;

		/// <summary>
		/// 可拖动面板之前的宽度
		/// </summary>
		private int _intScollingPanelWidthBeforeChanged;

		/// <summary>
		/// 可拖动面板
		/// </summary>
		private System.Windows.Forms.Panel pnlScollingPanel;

		/// <summary>
		/// 输入面板
		/// </summary>
		private InputPanel objInputPanel;

		/// <summary>
		/// 绑定输入面板显示隐藏事件
		/// </summary>
		private EventHandler _evhInputPanelEnabledChanged;

		/// <summary>
		/// 绑定设置发生变化事件
		/// </summary>
		private EventHandler _evhSettingChanged;

		/// <summary>
		/// 消息处理器
		/// </summary>
		private clsMsgHandler _objMsgHandler;

		/// <summary>
		/// 第一个可用的控件
		/// </summary>
		private Control _theFirstCanFocusControl;

		#endregion

		#region Protected Fields

		/// <summary>
		/// 控件所在的容器面板
		/// </summary>
		protected System.Windows.Forms.Panel pnlContainerPanel;
		/// <summary>
		/// 是否同意操作，默认情况为否，主要用来判断退出窗口时是否还应处理IVR邀请
		/// </summary>
		protected bool _IsConfirmOperator;

		/// <summary>
		/// 父界面窗体的宽度，今后窗体的大小基本以当前宽度为基准，以当前的大小为宽度的尺寸
		/// </summary>
		protected float _fltBasicUIWidth;

		/// <summary>
		/// 禁用状态的判断条件
		/// </summary>
		protected Boolean _blnIsReConnecting = false;

		/// <summary>
		/// 当前获得输入焦点的控件
		/// </summary>
		protected Control objCurrentFocusedControl;

		/// <summary>
		/// 此窗体是否受输入面板影响，例如受则窗体高度会在显示输入面板的时候相应减少
		/// </summary>
		protected bool _blnInputPanelAffected = true;

		/// <summary>
		/// 非禁用状态显示标题
		/// </summary>
		protected string _strNormalTitle = string.Empty;
		/// <summary>
		/// Holds the title that SetReConnectSuccessControls puts back, so derived forms set it
		/// after choosing their own title.
		/// </summary>
		protected string NormalTitle { get { return _strNormalTitle; } set { _strNormalTitle = value; } }

		/// <summary>
		/// 窗体Menu菜单可用状态
		/// </summary>
		protected HybridDictionary _hdMenuStates = null;
		#endregion

		#region Interface

		/// <summary>
		/// 构造函数
		/// </summary>
		public frmScollingFormBase()
		{
			_fltBasicUIWidth = ToolsUtility._intBasicUIWidth;
			_intScollingPanelHeighBeforeChanged = 0;
			_intScollingPanelWidthBeforeChanged = ToolsUtility._intBasicUIWidth;
			// One InputPanel is kept in ToolsUtility.ipanel and shared by every form of this kind;
			// only the first form creates it.
			if (ToolsUtility.ipanel == null)
				ToolsUtility.ipanel = new InputPanel();
			objInputPanel = ToolsUtility.ipanel;
			// The panels must exist before the input panel handler is attached, because that
			// handler resizes pnlContainerPanel.
			InitializeComponent();
			_evhInputPanelEnabledChanged = new EventHandler(objInputPanel_EnabledChanged);
			_evhSettingChanged = new EventHandler(mthSettingChanged);
			objInputPanel.EnabledChanged += _evhInputPanelEnabledChanged;
			// The message window calls mthSettingChanged whenever the system reports a settings
			// change.
			_objMsgHandler = new clsMsgHandler(_evhSettingChanged);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (objInputPanel != null)
			{
				// The shared input panel outlives this form, so the handler is detached here;
				// otherwise later input panel changes would still reach this disposed form.
				if (_evhInputPanelEnabledChanged != null) objInputPanel.EnabledChanged -= _evhInputPanelEnabledChanged;
				objInputPanel = null;
			}
		}
		/// <summary>
		/// 禁用Menu菜单，并记录其原始状态
		/// </summary>
		/// <param name="mis"></param>
		protected void AddDisableMenuitems(params System.Windows.Forms.MenuItem[] mis)
		{
			// Each call replaces the dictionary, so only the items from the latest call are
			// restored. Passing the same item twice makes HybridDictionary.Add throw.
			_hdMenuStates = new HybridDictionary();
			if (mis != null && mis.Length > 0)
			{
				foreach (System.Windows.Forms.MenuItem mi in mis)
				{
					//添加原始状态值
					_hdMenuStates.Add(mi, mi.Enabled ? "1" : "0");
					mi.Enabled = false;
				}
			}
		}
		/// <summary>
		/// 还原原始Menu菜单状态值
		/// </summary>
		protected void ReActivateMenuItem()
		{
			// The dictionary is kept after restoring, so calling this again reapplies the same
			// saved states.
			if (_hdMenuStates != null && _hdMenuStates.Count > 0)
			{
				IDictionaryEnumerator deMenus = _hdMenuStates.GetEnumerator();
				while (deMenus.MoveNext())
				{
					System.Windows.Forms.MenuItem mi = deMenus.Key as System.Windows.Forms.MenuItem;
					if (mi != null)
					{
						string enabled = deMenus.Value as string;
						if (enabled == "1") mi.Enabled = true;
						else mi.Enabled = false;
					}
				}
			}
		}
		#endregion

		#region ReConnecting

		/// <summary>
		/// 初始化登录窗体及Menu双待禁用状态
		/// </summary>
		public virtual void SetReConnecttingControls()
		{
			_blnIsReConnecting = true;
			// _blnIsReConnecting is the flag derived forms can test while the reconnect title is
			// shown.
			this.Text = StringTable.ReConnecting_Form_Title;
		}

		/// <summary>
		/// 还原登录窗体及Menu双待启用状态
		/// </summary>
		public virtual void SetReConnectSuccessControls()
		{
			_blnIsReConnecting = false;
			this.Text = _strNormalTitle;
		}

		#endregion

		#region methods

		/// <summary>
		/// 初始化界面
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlScollingPanel = new System.Windows.Forms.Panel();
			this.pnlContainerPanel = new System.Windows.Forms.Panel();

			// 
			// pnlScollingPanel
			//  设置可拖动区域

			this.pnlScollingPanel.Location = new System.Drawing.Point(0, 0);
			this.pnlScollingPanel.Size = new System.Drawing.Size(this.Width, 268);
			this.pnlScollingPanel.Resize += new EventHandler(pnlScollingPanel_Resize);
			// 
			// pnlContainerPanel
			//  设置界面区域,将原来可拖动区域设置到界面区域中。

			this.pnlContainerPanel.Controls.Add(this.pnlScollingPanel);
			this.pnlContainerPanel.Location = new System.Drawing.Point(0, 0);
			this.pnlContainerPanel.Size = new System.Drawing.Size(this.Width, 268);
			this.pnlContainerPanel.Resize += new EventHandler(pnlContainerPanel_Resize);
			// 
			// frmScollingFormBase
			//  设置窗体为原来可拖动区域的父控件。

			// 不在基类构造中改窗体大小：桌面 WinForms 会立即调用派生窗体的 OnResize，而其控件字段尚未创建（NullReferenceException）
			//this.ClientSize = new System.Drawing.Size(this.Width, 294);
			this.Controls.Add(this.pnlContainerPanel);
			this.Text = "";
			this.Resize += new EventHandler(frmScollBarTest_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(frmScollingFormBase_Closing);
			this.Activated += new EventHandler(frmScollingFormBase_Activated);
			this.Deactivate += new EventHandler(frmScollingFormBase_Deactivate);
		}
		void frmScollingFormBase_Deactivate(object sender, EventArgs e)
		{
			// Clears the shared static flag in FetionApiCallBackManager whenever any form of this
			// kind loses activation; Activated sets it again.
			FetionApiCallBackManager._IsFetionActive = false;
		}
		void frmScollingFormBase_Activated(object sender, EventArgs e)
		{
			FetionApiCallBackManager._IsFetionActive = true;
		}
		/// <summary>
		/// 激活滚动条
		/// </summary>
		private void EnableScollBar()
		{
			// Repeated calls do nothing while a bar exists, so resize handlers can call this
			// freely.
			if (vsbScollBar != null)
				return;
			vsbScollBar = new VScrollBar();
			vsbScollBar.Enabled = true;
			// The bar sits flush against the container's right edge, 12.Scale() pixels wide and as
			// tall as the container.
			vsbScollBar.Location = new Point(pnlContainerPanel.Width - 12.Scale(), 0);
			vsbScollBar.Size = new Size(12.Scale(), pnlContainerPanel.Height);
			vsbScollBar.SmallChange = 20;
			vsbScollBar.LargeChange = 50;
			vsbScollBar.ValueChanged += new EventHandler(vsbScollBar_ValueChanged);
			pnlContainerPanel.Controls.Add(vsbScollBar);
			vsbScollBar.BringToFront();
		}
        
		/// <summary>
		/// 禁用滚动条
		/// </summary>
		private void DisableScollBar()
		{
			if (vsbScollBar == null)
				return;
			// Resetting the value first makes vsbScollBar_ValueChanged move the scrolling panel
			// back to Top 0 before the bar is removed.
			vsbScollBar.Value = 0;
			pnlContainerPanel.Controls.Remove(vsbScollBar);
			vsbScollBar.Dispose();
			vsbScollBar = null;
		}

		/// <summary>
		/// Resize事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void pnlScollingPanel_Resize(object sender, EventArgs e)
		{
			if (_intScollingPanelHeighBeforeChanged != pnlScollingPanel.Height)
			{
				_intScollingPanelHeighBeforeChanged = pnlScollingPanel.Height;
				if (pnlScollingPanel.Height > pnlContainerPanel.Height)
				{
					EnableScollBar();
					// Maps the current offset back to a bar value. With the default Maximum 100
					// and LargeChange 50 the usable range is 0 to 51. A panel 400 high in a 200
					// high container at Top -100 gives 100/200*51 = 25.
					vsbScollBar.Value = (int)((System.Math.Abs((float)pnlScollingPanel.Top) / ((float)pnlScollingPanel.Height - (float)pnlContainerPanel.Height) * ((float)vsbScollBar.Maximum - (float)vsbScollBar.LargeChange + 1)));
				}
				else
					DisableScollBar();
			}
			if (_intScollingPanelWidthBeforeChanged != pnlScollingPanel.Width)
			{
				_intScollingPanelWidthBeforeChanged = pnlScollingPanel.Width;
			}
		}

		/// <summary>
		/// 自身Resize事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void frmScollBarTest_Resize(object sender, EventArgs e)
		{
			// 容器按客户区大小：手机上窗体大小就是客户区，桌面上 Width/Height 还含边框、标题栏和菜单
			if (objInputPanel != null && objInputPanel.Enabled)
			{
				pnlContainerPanel.Width = this.ClientSize.Width;
				pnlContainerPanel.Height = this.ClientSize.Height - objInputPanel.Bounds.Height;
			}
			else
			{
				pnlContainerPanel.Width = this.ClientSize.Width;
				pnlContainerPanel.Height = this.ClientSize.Height;
			}
		}

		/// <summary>
		/// objInputPanel_EnabledChanged事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void objInputPanel_EnabledChanged(object sender, EventArgs e)
		{
			if (_blnInputPanelAffected)
			{
				// Shrinking the container fires pnlContainerPanel_Resize, which recomputes the
				// scrolling panel and scroll bar.
				if (objInputPanel != null && objInputPanel.Enabled)
					pnlContainerPanel.Height = this.ClientSize.Height - objInputPanel.Bounds.Height;
				else
					pnlContainerPanel.Height = this.ClientSize.Height;
			}
		}

		/// <summary>
		/// mthSettingChanged事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void mthSettingChanged(object sender, EventArgs e)
		{
			if (_blnInputPanelAffected && objInputPanel != null && objInputPanel.Enabled)
			{
				// Only resizes when the container plus input panel no longer add up to the client
				// height, which avoids a resize cascade for each settings message.
				if (pnlContainerPanel.Height + objInputPanel.Bounds.Height != this.ClientSize.Height)
					pnlContainerPanel.Height = this.ClientSize.Height - objInputPanel.Bounds.Height;
			}
		}

		/// <summary>
		/// pnlContainerPanel事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void pnlContainerPanel_Resize(object sender, EventArgs e)
		{
			// i ends as the lowest Bottom of any child, or 0 with no children.
			int i = 0;
			foreach (Control objControl in pnlScollingPanel.Controls)
				if (objControl.Bottom > i)
					i = objControl.Bottom;
			// If the content fits in the current panel height, the panel is trimmed to the
			// content, but it never drops below the container height. For example, with content at
			// 150 and a 200 container the panel becomes 200 and no scroll bar is needed.
			if (i <= pnlScollingPanel.Height)
				if (i > pnlContainerPanel.Height)
					pnlScollingPanel.Height = i;
				else
					pnlScollingPanel.Height = pnlContainerPanel.Height;
			else
				pnlScollingPanel.Height = pnlContainerPanel.Height;

			if (pnlContainerPanel.Height < pnlScollingPanel.Height)
			{
				// Changing the scrolling panel height above also fires pnlScollingPanel_Resize, so
				// the bar may already exist here.
				EnableScollBar();

				vsbScollBar.Height = pnlContainerPanel.Height;
				vsbScollBar.Left = pnlContainerPanel.Width - vsbScollBar.Width;
				vsbScollBar.Value = (int)(System.Math.Abs((float)pnlScollingPanel.Top) / ((float)pnlScollingPanel.Height - (float)pnlContainerPanel.Height) * ((float)vsbScollBar.Maximum - (float)vsbScollBar.LargeChange + 1));
				// The scrolling panel is narrowed to the bar's left edge so the bar does not cover
				// child controls.
				pnlScollingPanel.Width = vsbScollBar.Left;
			}
			else
			{
				DisableScollBar();
				pnlScollingPanel.Width = pnlContainerPanel.Width;
			}
		}

		/// <summary>
		/// 滚动条ValueChanged
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void vsbScollBar_ValueChanged(object sender, EventArgs e)
		{
			// Moves the panel up in proportion to the value. Height 400, container 200, Value 51
			// gives Top -200, so the bottom of the content lines up with the container bottom.
			pnlScollingPanel.Top = -(int)(((float)pnlScollingPanel.Height - (float)pnlContainerPanel.Height) * (float)vsbScollBar.Value / (vsbScollBar.Maximum - vsbScollBar.LargeChange + 1));
		}

		/// <summary>
		/// 控件取得焦点事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ControlGotFocused(object sender, EventArgs e)
		{
			try
			{
				this.objCurrentFocusedControl = (Control)sender;
				// A control above the visible area is scrolled so its top comes to the top of the
				// view.
				if (this.objCurrentFocusedControl.Top + pnlScollingPanel.Top < 0)
					vsbScollBar.Value = (int)((float)this.objCurrentFocusedControl.Top / (float)(pnlScollingPanel.Height - pnlContainerPanel.Height) * (vsbScollBar.Maximum - vsbScollBar.LargeChange + 1));
				// A control below the visible area is scrolled so its bottom meets the container
				// bottom. Bottom 300, panel 400, container 200 gives (300-200)/200*51 = 25.
				if (this.objCurrentFocusedControl.Bottom + pnlScollingPanel.Top > pnlContainerPanel.Height)
					vsbScollBar.Value = (int)((float)(this.objCurrentFocusedControl.Bottom - pnlContainerPanel.Height) / (float)(pnlScollingPanel.Height - pnlContainerPanel.Height) * (vsbScollBar.Maximum - vsbScollBar.LargeChange + 1));
			}
			catch
			{
				this.objCurrentFocusedControl = null;
			}
		}

		/// <summary>
		/// 添加界面控件
		/// </summary>
		/// <param name="p_objControl"></param>
		protected void AddControl(Control p_objControl)
		{
			if (p_objControl == null)
				return;
			this.InitTheFirstCanFocusControl(p_objControl);
			p_objControl.GotFocus += new EventHandler(ControlGotFocused);
			pnlScollingPanel.Controls.Add(p_objControl);
			// The ratio is taken after the control is added, using the scrolling panel's current
			// width.
			float scale = _fltBasicUIWidth / pnlScollingPanel.Width;
			ToolsUtility.InitControlsLocation(p_objControl, scale);
			// Growing the panel to cover the new control fires pnlScollingPanel_Resize, which adds
			// the scroll bar once the content is taller than the container.
			if (p_objControl.Location.Y + p_objControl.Size.Height > pnlScollingPanel.Height)
				pnlScollingPanel.Height = p_objControl.Location.Y + p_objControl.Size.Height;
		}
		/// <summary>
		/// 添加最后一个控件,需要能使第一个能获得焦点的控件获得焦点
		/// 这样做的原因
		/// 输入法弹出的时候，也就是CONTAINERPANEL高度变小的时候（因为在这个类中不会改变SCROLLPANEL的高度，所以界面比SCROLLPANEL高的时候会移动SCROLLPANEL上面的控件不会移动CONTAINERPANEL）
		/// 此时，如果光标是在TEXTBOX控件中，那么正好这个TEXTBOX的GOTFOCUS事件会使CONTAINERPANEL跳到选择的TEXTBOX位置，从而会看不到最上面的控件
		/// 所以要求使第一个控件获得聚焦再使光标移到被选择的控件中
		/// 这样就不会出现上面的情形了
		/// 也就是可以被NOTFOCUS的控件（如：TREEVIEW，TEXTBOX多行等）不要放到第一个控件中去
		/// </summary>
		/// <param name="p_objControl"></param>
		protected void AddLastControl(Control p_objControl)
		{
			this.AddControl(p_objControl);
			this.SetTheFirstControlFocus();
		}
		/// <summary>
		/// 设置第一个可用控件能获得焦点
		/// </summary>
		private void SetTheFirstControlFocus()
		{
			// Does nothing when no TextBox has been added.
			if (_theFirstCanFocusControl != null)
				_theFirstCanFocusControl.Focus();
		}
		/// <summary>
		/// 初始化第一个能获得焦点的控件
		/// </summary>
		/// <param name="p_objControl"></param>
		private void InitTheFirstCanFocusControl(Control p_objControl)
		{
			// Only the first TextBox added is kept; other control types are never chosen.
			if (_theFirstCanFocusControl == null && p_objControl is TextBox)
				_theFirstCanFocusControl = p_objControl;
		}

		/// <summary>
		/// frmScollingFormBase_Closing事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void frmScollingFormBase_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (MainFormControlManager.IsConnecting)
			{ }
		}
		#endregion

		#region MessageWindow


		/// <summary>
		/// 消息处理器
		/// </summary>
		private class clsMsgHandler : MessageWindow
		{
			#region 字段

			private event EventHandler _evhSettingChange;

			#endregion

			#region 常量

			/// <summary>
			/// WM_SETTINGCHANGE has the Windows message value 0x1A.
			/// </summary>
			private const int WM_SETTINGCHANGE = 26;

			#endregion

			#region 接口

			/// <summary>
			/// 构造函数
			/// </summary>
			/// <param name="p_evhSettingChange"></param>
			public clsMsgHandler(EventHandler p_evhSettingChange)
			{
				_evhSettingChange = p_evhSettingChange;
			}

			/// <summary>
			/// 重载WndProc消息
			/// </summary>
			/// <param name="m"></param>
			protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message m)
			{
				int msg = m.Msg;
				switch (msg)
				{
					// The message is handled here and returns without reaching base.WndProc; the
					// callback gets null event arguments.
					case WM_SETTINGCHANGE:
						if (_evhSettingChange != null)
							_evhSettingChange(this, null);
						return;
				}
				base.WndProc(ref m);
			}
			#endregion
		}
		#endregion
	}

}
