/*
 * Shows a group's details as read-only fields inside a scrolling form. The constructor builds the
 * designer controls, applies the system font and registers each control with the base through
 * AddControl. AsyncUpdateGroupInfoDetails fills the fields from a PGGroup and falls back to a
 * resource image when no thumbnail is set. OnResize rescales the designer layout, built for 240 by
 * 268, to the current size. ToString and GetKeyToString both return the same fixed key.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.IMCore;
using StringTable = Imps.Client.Mobile.Utility.StringTable;

namespace Imps.Client.Mobile.Sp
{
    public class GroupPropertiesForm : frmScollingFormBase
    {

        private System.Windows.Forms.PictureBox ptbThumb;
        private System.Windows.Forms.Label lblGroupID;
        private System.Windows.Forms.TextBox txtGroupID;
        private System.Windows.Forms.TextBox txtGroupName;
        private System.Windows.Forms.Label lblGroupName;
        private System.Windows.Forms.MenuItem miReturn;
        private System.Windows.Forms.TextBox txtType;
        private System.Windows.Forms.Label lblType;
        private System.Windows.Forms.TextBox txtIntroduction;
        private System.Windows.Forms.Label lblBrief;
        private System.Windows.Forms.TextBox txtBulletin;
        private System.Windows.Forms.Label lblAnnounce;
        private System.Windows.Forms.MainMenu mmGroupProperties;

        public GroupPropertiesForm()
        {
            // These base settings are applied before InitializeComponent; the basic width of 240
            // matches the designer's client width.
            NormalTitle = "群组属性";
            _fltBasicUIWidth = 240f;
            this._blnInputPanelAffected = true;


            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            InitFont();
            InitCaption();

            // Controls are registered roughly in their top-to-bottom layout order, with each label
            // before its text box.
            this.AddControl(this.ptbThumb);
            this.AddControl(this.lblGroupID);
            this.AddControl(this.txtGroupID);
            this.AddControl(this.lblGroupName);
            this.AddControl(this.txtGroupName);
            this.AddControl(this.lblType);
            this.AddControl(this.txtType);
            this.AddControl(this.lblBrief);
            this.AddControl(this.txtIntroduction);
            this.AddControl(this.lblAnnounce);
            this.AddControl(this.txtBulletin);

            // Zoom fits the image inside the box while keeping its aspect ratio.
            this.ptbThumb.SizeMode = PictureBoxSizeMode.Zoom;
            this.ptbThumb.BackColor = Color.White;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mmGroupProperties = new System.Windows.Forms.MainMenu();
            this.miReturn = new System.Windows.Forms.MenuItem();
            this.ptbThumb = new System.Windows.Forms.PictureBox();
            this.lblGroupID = new System.Windows.Forms.Label();
            this.txtGroupID = new System.Windows.Forms.TextBox();
            this.txtGroupName = new System.Windows.Forms.TextBox();
            this.lblGroupName = new System.Windows.Forms.Label();
            this.txtType = new System.Windows.Forms.TextBox();
            this.lblType = new System.Windows.Forms.Label();
            this.txtIntroduction = new System.Windows.Forms.TextBox();
            this.lblBrief = new System.Windows.Forms.Label();
            this.txtBulletin = new System.Windows.Forms.TextBox();
            this.lblAnnounce = new System.Windows.Forms.Label();
            // 
            // mmGroupProperties
            // 
            this.mmGroupProperties.MenuItems.Add(this.miReturn);
            // 
            // miReturn
            // 
            this.miReturn.Text = "返回";
            this.miReturn.Click += new System.EventHandler(this.miReturn_Click);
            // 
            // ptbThumb
            // 
            this.ptbThumb.Location = new System.Drawing.Point(4, 4);
            this.ptbThumb.Size = new System.Drawing.Size(70, 70);
            // 
            // lblGroupID
            // 
            this.lblGroupID.Location = new System.Drawing.Point(80, 19);
            this.lblGroupID.Size = new System.Drawing.Size(50, 20);
            this.lblGroupID.Text = "群组号:";
            // 
            // txtGroupID
            // 
            this.txtGroupID.Location = new System.Drawing.Point(130, 18);
            this.txtGroupID.ReadOnly = true;
            this.txtGroupID.Size = new System.Drawing.Size(100, 21);
            // 
            // txtGroupName
            // 
            this.txtGroupName.Location = new System.Drawing.Point(130, 53);
            this.txtGroupName.ReadOnly = true;
            this.txtGroupName.Size = new System.Drawing.Size(100, 21);
            // 
            // lblGroupName
            // 
            this.lblGroupName.Location = new System.Drawing.Point(80, 54);
            this.lblGroupName.Size = new System.Drawing.Size(50, 20);
            this.lblGroupName.Text = "名称:";
            // 
            // txtType
            // 
            this.txtType.Location = new System.Drawing.Point(49, 88);
            this.txtType.ReadOnly = true;
            this.txtType.Size = new System.Drawing.Size(181, 21);
            // 
            // lblType
            // 
            this.lblType.Location = new System.Drawing.Point(4, 89);
            this.lblType.Size = new System.Drawing.Size(35, 20);
            this.lblType.Text = "类型:";
            // 
            // txtIntroduction
            // 
            this.txtIntroduction.Location = new System.Drawing.Point(49, 123);
            this.txtIntroduction.Multiline = true;
            this.txtIntroduction.ReadOnly = true;
            this.txtIntroduction.Size = new System.Drawing.Size(181, 55);
            // 
            // lblBrief
            // 
            this.lblBrief.Location = new System.Drawing.Point(4, 124);
            this.lblBrief.Size = new System.Drawing.Size(35, 20);
            this.lblBrief.Text = "简介:";
            // 
            // txtBulletin
            // 
            this.txtBulletin.Location = new System.Drawing.Point(49, 192);
            this.txtBulletin.Multiline = true;
            this.txtBulletin.ReadOnly = true;
            this.txtBulletin.Size = new System.Drawing.Size(181, 55);
            // 
            // lblAnnounce
            // 
            this.lblAnnounce.Location = new System.Drawing.Point(4, 193);
            this.lblAnnounce.Size = new System.Drawing.Size(35, 20);
            this.lblAnnounce.Text = "公告:";
            // 
            // GroupPropertiesForm
            // 
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Menu = this.mmGroupProperties;
            this.Text = "群组属性";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.GroupProperties_Closing);

        }
        #endregion

        private void GroupProperties_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (MainFormControlManager.IsConnecting)
            {
            }

        }

        /// <summary>
        /// A null group leaves every field unchanged. A group thumbnail replaces the current image
        /// only when present, and the resource image is used only if the box is still empty. The
        /// category ID is turned into text by GroupCategoryUtility. Any exception is swallowed, so
        /// fields set before the throw keep their new values.
        /// </summary>
        public void AsyncUpdateGroupInfoDetails(PGGroup p_objGroupInfo)
        {
            try
            {
                if (p_objGroupInfo == null) return;

                if (p_objGroupInfo.ThumbNail != null)
                    this.ptbThumb.Image = p_objGroupInfo.ThumbNail;

                if (ptbThumb.Image == null)
                    ptbThumb.Image = ToolsUtility.GetResourceImage("Chat_Group");

                this.txtGroupID.Text = p_objGroupInfo.Sid;
                this.txtGroupName.Text = p_objGroupInfo.Name;
                this.txtType.Text = GroupCategoryUtility.GetGroupCategoryByID(p_objGroupInfo.Category);
                this.txtIntroduction.Text = p_objGroupInfo.Introduction;
                this.txtBulletin.Text = p_objGroupInfo.Bulletin;



            }
            catch
            {
            }
        }



        #region Event

        private void miReturn_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult on a form shown with ShowDialog closes it with OK.
            this.DialogResult = DialogResult.OK;
        }

        #endregion Event

        #region Method
        /// <summary>
        /// Each control is given the shared system font explicitly.
        /// </summary>
        protected void InitFont()
        {
            this.Font = StringTable.StringTable.CommonClass.systemFont;
            lblGroupID.Font = StringTable.StringTable.CommonClass.systemFont;
            txtGroupID.Font = StringTable.StringTable.CommonClass.systemFont;
            lblGroupName.Font = StringTable.StringTable.CommonClass.systemFont;
            txtGroupName.Font = StringTable.StringTable.CommonClass.systemFont; ;
            lblType.Font = StringTable.StringTable.CommonClass.systemFont;
            txtType.Font = StringTable.StringTable.CommonClass.systemFont;
            lblBrief.Font = StringTable.StringTable.CommonClass.systemFont;
            txtIntroduction.Font = StringTable.StringTable.CommonClass.systemFont;
            lblAnnounce.Font = StringTable.StringTable.CommonClass.systemFont;
            txtBulletin.Font = StringTable.StringTable.CommonClass.systemFont;
        }

        protected void InitCaption()
        {

        }

        #endregion Method

        #region Property

        /// <summary>
        /// Returns whatever the ID box shows, which is empty until AsyncUpdateGroupInfoDetails sets
        /// it.
        /// </summary>
        public string PGGroupID
        {
            get
            {
                return this.txtGroupID.Text;
            }
        }

        /// <summary>
        /// Reads or replaces the image in the thumbnail box directly.
        /// </summary>
        public System.Drawing.Image GetptbThumbImage
        {
            get
            {
                return this.ptbThumb.Image;
            }
            set
            {
                this.ptbThumb.Image = value;
            }
        }

        #endregion

        #region SluggishForm处理方法

        /// <summary>
        /// Each bound is the designer value times Width/240 horizontally and times h/268
        /// vertically, multiplied before the integer division. At 480 by 536, lblGroupID goes to x
        /// = 480*80/240 = 160 and y = 536*19/268 = 38. Widths above 480 add 160 to h and size the
        /// thumbnail width with 55/240, for example 640*55/240 = 146, instead of 70/240.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            int tempM, tempN;

            int h = this.Height;
            int w = (int)((this.Width * 70) / 240);

            if (this.Width > 480)
            {
                h = this.Height + 160;
                w = (int)(((this.Width * 55) / 240) * 1);
            }
            tempM = this.Width;
            tempN = h;
            // The thumbnail height uses h*70/268, so at a height of 268 it stays 70.
            this.ptbThumb.Bounds = new Rectangle(
                tempM * 4 / 240, tempN * 4 / 268,
                w, (int)(((h * 70) / 268) * 1));
            this.lblGroupID.Bounds = new Rectangle(tempM * 80 / 240, tempN * 19 / 268,
                tempM * 50 / 240, tempN * 20 / 268);
            this.txtGroupID.Bounds = new Rectangle(tempM * 130 / 240, tempN * 18 / 268,
                tempM * 100 / 240, tempN * 21 / 268);
            this.txtGroupName.Bounds = new Rectangle(tempM * 130 / 240, tempN * 53 / 268,
                tempM * 100 / 240, tempN * 21 / 268);
            this.lblGroupName.Bounds = new Rectangle(tempM * 80 / 240, tempN * 54 / 268,
                tempM * 50 / 240, tempN * 20 / 268);
            this.txtType.Bounds = new Rectangle(tempM * 49 / 240, tempN * 88 / 268,
                tempM * 181 / 240, tempN * 21 / 268);
            this.lblType.Bounds = new Rectangle(tempM * 4 / 240, tempN * 89 / 268,
                tempM * 35 / 240, tempN * 20 / 268);
            this.txtIntroduction.Bounds = new Rectangle(tempM * 49 / 240, tempN * 123 / 268,
                tempM * 181 / 240, tempN * 55 / 268);
            this.lblBrief.Bounds = new Rectangle(tempM * 4 / 240, tempN * 124 / 268,
                tempM * 35 / 240, tempN * 20 / 268);
            this.txtBulletin.Bounds = new Rectangle(tempM * 49 / 240, tempN * 192 / 268,
                tempM * 181 / 240, tempN * 55 / 268);
            this.lblAnnounce.Bounds = new Rectangle(tempM * 4 / 240, tempN * 193 / 268,
                tempM * 35 / 240, tempN * 20 / 268);
        }

        #endregion SluggishForm处理方法

        #region 重新声明的ToString
        /// <summary>
        /// Returns the same fixed key as GetKeyToString, so instances and callers without an
        /// instance use one identifier for this form.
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
            return "GroupPropertiesFrm";
        }

        #endregion

        #region IMControlFormAcivate 成员

        /// <summary>
        /// Both overrides only forward to the base form's reconnect handling.
        /// </summary>
        public override void SetReConnecttingControls()
        {
            base.SetReConnecttingControls();
        }
        public override void SetReConnectSuccessControls()
        {
            base.SetReConnectSuccessControls();
        }
        #endregion
    }
}
