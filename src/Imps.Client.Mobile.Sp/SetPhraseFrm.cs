/*
 * Edits the user's list of common phrases, which holds at most 10 entries. On load, the list is
 * taken from AccountsManager._MyUserInfoConfig and shown in a list box. Add, modify and delete
 * open child dialogs or a confirmation box and set _isModified. GetPhrases copies the list box
 * back into _phrases before that list is passed to a dialog or saved. Confirm sends the list
 * through WorkThread only if something changed. Confirm runs on OK, or on closing when neither OK
 * nor Cancel was used, unless a connection is in progress.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Imps.Client.Mobile.Controls.ListControl;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.IMCore;
using System.Collections;

namespace Imps.Client.Mobile.Sp
{
    /// <summary>
    /// 设置常用语页面
    /// </summary>
    public class SetPhraseFrm:frmScollingFormBase
    {
        private MainMenu mmPhrase;
        private MenuItem miOK;
        private MenuItem miOperator;
        private MenuItem miAdd;
        private MenuItem miDelete;
        private MenuItem miModify;
        private MenuItem miCancel;
        private Label lPhraseInfo;
        /// <summary>
        /// Working phrase list. It is replaced by the config list on load, by the dialog's list
        /// after an add, and by a fresh copy in GetPhrases.
        /// </summary>
        private ArrayList _phrases;
        /// <summary>
        /// 常用语列表是否更改
        /// </summary>
        private bool _isModified = false;
        private ContextMenu cmPhrase;
        private MenuItem micAdd;
        private MenuItem micModify;
        private MenuItem micDelete;
        private ListBox lbPhrase;

        public SetPhraseFrm()
        {
            //页面初始化、添加到移动用户控制器 
            InitializeComponent();
            // Registers the list and the label with the scrolling base form.
            AddControl(this.lbPhrase);
            AddControl(this.lPhraseInfo);

            this.lPhraseInfo.Text = StringTable.Owner.CommonPhrase;
            this.miOK.Text = StringTable.DialogButton.OK;
            this.miOperator.Text = StringTable.DialogButton.Operator;
            this.miAdd.Text = StringTable.DialogButton.Add;
            this.miModify.Text = StringTable.DialogButton.Modify;
            this.miDelete.Text = StringTable.DialogButton.Delete;
            this.miCancel.Text = StringTable.DialogButton.Cancel;
            
            this.Text = StringTable.Windows_Form_Title + StringTable.Owner.SetCommonPhrase;
            NormalTitle = StringTable.Windows_Form_Title + StringTable.Owner.SetCommonPhrase;
            InitFont();
            // Gives the list keyboard focus so it can be navigated without touching it first.
            this.lbPhrase.Focus();
        }

        #region
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
		}
        #endregion

        #region 初始化
        /// <summary>
        /// 初始化字体
        /// </summary>
        private void InitFont()
        {
            this.lbPhrase.Font = StringTable.CommonClass.systemFont;
            this.lPhraseInfo.Font = StringTable.CommonClass.systemFont;
        }

        /// <summary>
        /// 初始化ListControl.GroupListBoxEx的控件位置
        /// </summary>
        private void InitListBoxExLocation()
        {
            // Places the list 18 pixels down and fills the rest of the parent's client area.
            // Parent must already be set, which is why this runs from Load and not from the
            // constructor.
            this.lbPhrase.Location = new Point(
                0,
                18);
            this.lbPhrase.Size = new Size(
                this.lbPhrase.Parent.ClientRectangle.Width,
                this.lbPhrase.Parent.ClientRectangle.Height-18);
        }

        /// <summary>
        /// 初始化ListControl.GroupListBoxEx的列表
        /// </summary>
        private void InitListBoxEx()
        {
            // Rebuilds the list from _phrases and selects the first entry, if there is one.
            this.lbPhrase.Items.Clear();
            foreach (string s in this._phrases)
            {
                this.lbPhrase.Items.Add(s);
            }
            if (this.lbPhrase.Items.Count > 0)
            {
                this.lbPhrase.SelectedIndex = 0;
            }
            // A list holding 10 phrases allows no more to be added. miDelete enables Add again
            // when the count drops below 10.
            if (this._phrases.Count >= 10)
            {
                this.miAdd.Enabled = false;
            }
        }
        #endregion

        #region 公共属性
        
        /// <summary>
        /// 常用语列表集
        /// </summary>
        public ArrayList _Phrases
        {
            get
            {
                return this._phrases;
            }
        }

        #endregion

        #region Windows 组件
        /// <summary>
        /// Modify and Delete start disabled until a popup handler finds items in the list. The
        /// context items reuse the main menu's click handlers. Load fills the list, and Closing
        /// decides whether to save.
        /// </summary>
        private void InitializeComponent()
        {
            this.lPhraseInfo = new System.Windows.Forms.Label();
            this.mmPhrase = new System.Windows.Forms.MainMenu();
            this.miOK = new System.Windows.Forms.MenuItem();
            this.miOperator = new System.Windows.Forms.MenuItem();
            this.miAdd = new System.Windows.Forms.MenuItem();
            this.miModify = new System.Windows.Forms.MenuItem();
            this.miDelete = new System.Windows.Forms.MenuItem();
            this.miCancel = new System.Windows.Forms.MenuItem();
            this.cmPhrase = new System.Windows.Forms.ContextMenu();
            this.micAdd = new System.Windows.Forms.MenuItem();
            this.micModify = new System.Windows.Forms.MenuItem();
            this.micDelete = new System.Windows.Forms.MenuItem();
            this.lbPhrase = new System.Windows.Forms.ListBox();
            // 
            // lPhraseInfo
            // 
            this.lPhraseInfo.Font = new System.Drawing.Font("Nina", 11F, System.Drawing.FontStyle.Regular);
            this.lPhraseInfo.Location = new System.Drawing.Point(3, 2);
            this.lPhraseInfo.Size = new System.Drawing.Size(152, 15);
            // 
            // mmPhrase
            // 
            this.mmPhrase.MenuItems.Add(this.miOK);
            this.mmPhrase.MenuItems.Add(this.miOperator);
            // 
            // miOK
            // 
            this.miOK.Text = "";
            this.miOK.Click += new System.EventHandler(this.miOK_Click);
            // 
            // miOperator
            // 
            this.miOperator.MenuItems.Add(this.miAdd);
            this.miOperator.MenuItems.Add(this.miModify);
            this.miOperator.MenuItems.Add(this.miDelete);
            this.miOperator.MenuItems.Add(this.miCancel);
            this.miOperator.Text = "";
            this.miOperator.Popup += new System.EventHandler(this.miOperator_Popup);
            // 
            // miAdd
            // 
            this.miAdd.Text = "";
            this.miAdd.Click += new System.EventHandler(this.miAdd_Click);
            // 
            // miModify
            // 
            this.miModify.Enabled = false;
            this.miModify.Text = "";
            this.miModify.Click += new System.EventHandler(this.miModify_Click);
            // 
            // miDelete
            // 
            this.miDelete.Enabled = false;
            this.miDelete.Text = "";
            this.miDelete.Click += new System.EventHandler(this.miDelete_Click);
            // 
            // miCancel
            // 
            this.miCancel.Text = "";
            this.miCancel.Click += new System.EventHandler(this.miCancel_Click);
            // 
            // cmPhrase
            // 
            this.cmPhrase.MenuItems.Add(this.micAdd);
            this.cmPhrase.MenuItems.Add(this.micModify);
            this.cmPhrase.MenuItems.Add(this.micDelete);
            this.cmPhrase.Popup += new System.EventHandler(this.cmPhrase_Popup);
            // 
            // micAdd
            // 
            this.micAdd.Text = "添加";
            this.micAdd.Click += new System.EventHandler(this.miAdd_Click);
            // 
            // micModify
            // 
            this.micModify.Text = "修改";
            this.micModify.Click += new System.EventHandler(this.miModify_Click);
            // 
            // micDelete
            // 
            this.micDelete.Text = "删除";
            this.micDelete.Click += new System.EventHandler(this.miDelete_Click);
            // 
            // lbPhrase
            // 
            this.lbPhrase.ContextMenu = this.cmPhrase;
            this.lbPhrase.Location = new System.Drawing.Point(2, 22);
            this.lbPhrase.Size = new System.Drawing.Size(172, 156);
            // 
            // SetPhraseFrm
            // 
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mmPhrase;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.SetPhraseFrm_Closing);
            this.Load += new System.EventHandler(this.SetPhraseFrm_Load);
        }
        #endregion

        #region
        /// <summary>
        /// 窗口关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetPhraseFrm_Closing(object sender, CancelEventArgs e)
        {
            // While connecting, closing neither saves nor sets a result.
            if (Refactoring.MainFormControlManager.IsConnecting)
            {
                return;
            }
            // _IsConfirmOperator is set by OK and Cancel. Any other way of closing saves the
            // changes and returns OK.
            if (!_IsConfirmOperator&&!Refactoring.MainFormControlManager.IsConnecting)
            {
                this.Confirm();
                DialogResult = DialogResult.OK;
            }
        }

       
        /// <summary>
        /// 下拉菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miOperator_Popup(object sender, EventArgs e)
        {
            // While connecting, Modify and Delete are disabled in both menus. Otherwise an empty
            // list leaves the items as they are, and a non-empty one enables Modify and Delete.
            if (Refactoring.MainFormControlManager.IsConnecting)
            {
                this.miDelete.Enabled = false;
                this.miModify.Enabled = false;
                this.micDelete.Enabled = false;
                this.micModify.Enabled = false;
            }
            else
            {
                if (this.lbPhrase.Items.Count == 0)
                {
                    return;
                }

                this.miDelete.Enabled = true;
                this.miModify.Enabled = true;
                if (this._phrases != null && this._phrases.Count >= 10)
                {
                    this.miAdd.Enabled = false;
                }
            }
            
        }

        #region cmPhrase_Popup
        /// <summary>
        /// 快捷菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmPhrase_Popup(object sender, EventArgs e)
        {
            // Context items follow the list box count rather than _phrases.
            if (this.lbPhrase.Items.Count == 0)
            {
                this.micModify.Enabled = false;
                this.micDelete.Enabled = false;
            }
            else
            {
                this.micDelete.Enabled = true;
                this.micModify.Enabled = true;
                if (this.lbPhrase.Items.Count >= 10)
                {
                    this.micAdd.Enabled = false;
                }
            }
        }
        #endregion

        #region miAdd_Click
        /// <summary>
        /// 添加常用语
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miAdd_Click(object sender, EventArgs e)
        {
            AddCommonPhraseForm form = new AddCommonPhraseForm();
            ShowFormManager.AddShowedForm(form);
            // Syncs _phrases with the list box first, so the dialog sees the current entries,
            // including any modified ones.
            this.GetPhrases();
            form.PhraseList = this._phrases;
            form.ShowDialog();
            // The returned list is accepted only if it is non-null and non-empty. It then replaces
            // _phrases and the list box is rebuilt.
            if (form.PhraseList != null && form.PhraseList.Count != 0)
            {
                this._phrases = form.PhraseList;
                this.InitListBoxEx();
                this._isModified = true;
            }
            ShowFormManager.CloseShowedForm(form);
            form.Dispose();
            form = null;
            this.lbPhrase.Focus();
        }
        #endregion

        #region miDelete_Click
        /// <summary>
        /// 删除常用语
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miDelete_Click(object sender, EventArgs e)
        {
            // The confirmation text includes the selected phrase. If the user does not confirm,
            // nothing changes.
            string selectPhrase = this.lbPhrase.Items[this.lbPhrase.SelectedIndex].ToString() as string;
            if (DialogResult.OK !=
                MessageBox.Show(
                String.Format("确认删除\"{0}\"吗？", selectPhrase),
                StringTable.MessageBox.InfoCaption,
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Asterisk,
                MessageBoxDefaultButton.Button1))
            {
                return;
            }

            if (this._phrases != null)
            {
                // Removes the first equal string from _phrases. If _phrases is null, the method
                // returns before touching the list box.
                if (this._phrases.Contains(selectPhrase))
                {
                    this._phrases.Remove(selectPhrase);
                }
            }
            else
            {
                return;
            }
            
            int selectIndex = this.lbPhrase.SelectedIndex;
            this.lbPhrase.Items.RemoveAt(selectIndex);
            
            this._isModified = true;

            // The previous item becomes selected, so deleting index 3 of 5 selects index 2.
            // Deleting index 0 keeps index 0 selected if items remain. An empty list disables
            // Modify and Delete.
            if (this.lbPhrase.Items.Count == 0)
            {
                this.miDelete.Enabled = false;
                this.miModify.Enabled = false;
            }
            else if (selectIndex > 0)
            {
                this.lbPhrase.SelectedIndex = selectIndex = selectIndex - 1;
            }
            else if (selectIndex == 0 && this.lbPhrase.Items.Count > 0)
            {
                this.lbPhrase.SelectedIndex = 0;
            }

            // Going below 10 entries enables Add again.
            if (this.lbPhrase.Items.Count < 10)
            {
                this.miAdd.Enabled = true;
            }
            this.lbPhrase.Focus();
        }
        #endregion

        #region miModify_Click
        /// <summary>
        /// 修改常用语
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miModify_Click(object sender, EventArgs e)
        {
            ModifyCommonPhraseFrm form = new ModifyCommonPhraseFrm();
            ShowFormManager.AddShowedForm(form);
            // The dialog receives the selected phrase and the current list. On OK, only the list
            // box item is replaced, and the next GetPhrases copies it into _phrases.
            form.CommonPhrase = this.lbPhrase.Items[this.lbPhrase.SelectedIndex].ToString();
            this.GetPhrases();
            form.PhraseList = this._phrases;
            if (form.ShowDialog() == DialogResult.OK)
            {
                int selectedIndex = this.lbPhrase.SelectedIndex;
                this.lbPhrase.Items[selectedIndex] = form.CommonPhrase;
                // The same index is selected again after the item's text is replaced.
                this.lbPhrase.SelectedIndex = selectedIndex;
                this._isModified = true;
            }

            ShowFormManager.CloseShowedForm(form);
            form.Dispose();
            form = null;

            this.lbPhrase.Focus();
        }
        #endregion

        #region miOK_Click
        /// <summary>
        /// OK
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miOK_Click(object sender, EventArgs e)
        {
            // Marks the close as confirmed, so Closing does not save a second time.
            this._IsConfirmOperator = true;
            this.Confirm();
            DialogResult = DialogResult.OK;
        }
        #endregion


        #region GetPhrases
        private void GetPhrases()
        {
            // With an empty list box, _phrases is left as it is rather than cleared.
            if (this.lbPhrase.Items.Count == 0)
            {
                return;
            }
            this._phrases = new ArrayList(this.lbPhrase.Items.Count);
            for (int i = 0; i < this.lbPhrase.Items.Count; i++)
            {
                this._phrases.Add(this.lbPhrase.Items[i].ToString());
            }
        }
        #endregion

        #region Confirm
        /// <summary>
        /// 确认
        /// </summary>
        private void Confirm()
        {
            // Copies the list box contents into _phrases before deciding whether to send them.
            GetPhrases();
            if (this._isModified)
            {
                WorkThread.GetFunctionWorkInstance().ChangePhraseWorkThread(
                    this._phrases);
            }
        }
        #endregion

        #region miCancel_Click
        /// <summary>
        /// 取消操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miCancel_Click(object sender, EventArgs e)
        {
            // Marks the close as handled, so Closing does not save the changes.
            this._IsConfirmOperator = true;
            DialogResult = DialogResult.Cancel;
        }
        #endregion

        #region SetPhraseFrm_Load
        private void SetPhraseFrm_Load(object sender, EventArgs e)
        {
            InitListBoxExLocation();
            if (AccountsManager._MyUserInfoConfig != null)
            {
                // _phrases takes the config's list object itself. If there is no config, the list
                // box stays empty.
                this._phrases = AccountsManager._MyUserInfoConfig.phrases;
                this.InitListBoxEx();
            }
        }
        #endregion
        #endregion

        #region 重写方法
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Fixed layout on every resize: a 30-pixel label at the top, and below it the list
            // from y=36, 8 pixels narrower than the client area.
            lPhraseInfo.Bounds = new Rectangle(3, 2, 152, 30);
            lbPhrase.Bounds = new Rectangle(2, 36, base.ClientSize.Width - 8, base.ClientSize.Height - 36);
        }
        #endregion

        #region 公共方法

        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
            ReActivateMenuItem();
        }

        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();
            // Hands seven menu items, from both the main menu and the context menu, to the base
            // class through AddDisableMenuitems while reconnecting.
            MenuItem[] items = new MenuItem[7];
            items[0] = miAdd;
            items[1] = miCancel;
            items[2] = micDelete;
            items[3] = micModify;
            items[4] = miDelete;
            items[5] = miModify;
            items[6] = miOK;
            AddDisableMenuitems(items);
        }

        #endregion
    }
}
