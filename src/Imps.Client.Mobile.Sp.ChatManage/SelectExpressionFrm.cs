using System;
using System.Drawing;
using System.Windows.Forms;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp.ChatManage
{
    /// <summary>
    /// 插入表情：列出所有表情（图片和名称），选中的表情代码由 SelectedEmotion 返回
    /// </summary>
    public class SelectExpressionFrm : frmScollingFormBase
    {
        private ListView lvEmotions;
        private ImageList ilEmotions;
        private MainMenu mmExpression;
        private MenuItem miOK;
        private MenuItem miCancel;

        private string _selectedEmotion = string.Empty;

        public SelectExpressionFrm()
        {
            this.InitializeComponent();
            this._blnInputPanelAffected = false;
            base.AddLastControl(this.lvEmotions);
            this.lvEmotions.Font = StringTable.CommonClass.systemFont;
            this.miOK.Text = StringTable.DialogButton.OK;
            this.miCancel.Text = StringTable.DialogButton.Cancel;
            this.Text = StringTable.Windows_Form_Title + "插入表情";
            base.NormalTitle = this.Text;
            this.LoadEmotions();
        }

        /// <summary>
        /// 选中的表情代码
        /// </summary>
        public string SelectedEmotion
        {
            get
            {
                return this._selectedEmotion;
            }
        }

        private void InitializeComponent()
        {
            this.lvEmotions = new ListView();
            this.ilEmotions = new ImageList();
            this.mmExpression = new MainMenu();
            this.miOK = new MenuItem();
            this.miCancel = new MenuItem();

            this.ilEmotions.ImageSize = new Size(16, 16);
            this.lvEmotions.Location = new Point(2, 2);
            this.lvEmotions.Size = new Size(172, 170);
            this.lvEmotions.View = View.LargeIcon;
            this.lvEmotions.LargeImageList = this.ilEmotions;
            this.lvEmotions.MultiSelect = false;
            this.lvEmotions.ItemActivate += new EventHandler(this.lvEmotions_ItemActivate);

            this.mmExpression.MenuItems.Add(this.miOK);
            this.mmExpression.MenuItems.Add(this.miCancel);
            this.miOK.Click += new EventHandler(this.miOK_Click);
            this.miCancel.Click += new EventHandler(this.miCancel_Click);

            this.ClientSize = new Size(176, 180);
            this.Menu = this.mmExpression;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.lvEmotions.Width = this.ClientSize.Width - 4;
        }

        /// <summary>
        /// 把表情表的每个表情加入列表（Tag 为表情代码）
        /// </summary>
        private void LoadEmotions()
        {
            EmotionManager emotionManager = EmotionManager.GetEmotionManagerInstance();
            foreach (string code in emotionManager.Codes)
            {
                Image image = emotionManager.GetImage(code);
                int imageIndex = -1;
                if (image != null)
                {
                    this.ilEmotions.Images.Add(image);
                    imageIndex = this.ilEmotions.Images.Count - 1;
                }
                ListViewItem item = new ListViewItem(emotionManager.GetName(code), imageIndex);
                item.Tag = code;
                this.lvEmotions.Items.Add(item);
            }
            if (this.lvEmotions.Items.Count > 0)
            {
                this.lvEmotions.Items[0].Selected = true;
                this.lvEmotions.Items[0].Focused = true;
            }
        }

        private bool SelectCurrent()
        {
            if (this.lvEmotions.SelectedItems.Count == 0)
            {
                return false;
            }
            this._selectedEmotion = this.lvEmotions.SelectedItems[0].Tag as string;
            if (this._selectedEmotion == null || this._selectedEmotion.Length == 0)
            {
                return false;
            }
            this._IsConfirmOperator = true;
            this.DialogResult = DialogResult.OK;
            return true;
        }

        private void lvEmotions_ItemActivate(object sender, EventArgs e)
        {
            this.SelectCurrent();
        }

        private void miOK_Click(object sender, EventArgs e)
        {
            this.SelectCurrent();
        }

        private void miCancel_Click(object sender, EventArgs e)
        {
            this._IsConfirmOperator = true;
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
