/*
 * Read-only detail form for the call log item currently selected in PhoneUIHistoryManager's list
 * box. The constructor creates fixed-position labels and two icons, places them on a SimplePanel
 * hosted by the FormWithTitle base, and then fills them from the selected item; without a list box
 * or a selection they stay blank. The single menu item closes the form with DialogResult.OK.
 * Fetion contact details appear only when the entry was flagged as a buddy while the list was
 * loaded. ToString and GetKeyToString both return the same constant key.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Sp.Refactoring;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Utility;

namespace Imps.Client.Mobile.Sp.PhoneHistory
{
    /// <summary>
    /// 通话详细记录界面
    /// </summary>
    public class PhoneHistoryDetail : FormWithTitle
    {
        #region 控件初始化
        /// <summary>
        /// Container set as the base form's content; every detail control is added to it as a
        /// child.
        /// </summary>
        private SimplePanel m_panel;

        private Imps.Client.Mobile.Controls.MyPictueBox ptbThumb;
        private Imps.Client.Mobile.Controls.MyLabel lblPhoneName;
        private Imps.Client.Mobile.Controls.MyLabel lblPhoneNumber;
        private Imps.Client.Mobile.Controls.MyLabel lblCallDate;
        private Imps.Client.Mobile.Controls.MyLabel lblSubmitTime;
        private Imps.Client.Mobile.Controls.MyLabel lblStartTime;
        private Imps.Client.Mobile.Controls.MyLabel lblCallTime;
        private Imps.Client.Mobile.Controls.MyPictueBox fetionThumb;
        private Imps.Client.Mobile.Controls.MyLabel lblNickName;
        private Imps.Client.Mobile.Controls.MyLabel lblFetionNumber;
        private MenuItem miReturn;
        private MainMenu mmHistoryDetail;

        #endregion

        /// <summary>
        /// Order matters: InitializeComponent must create the controls before they are added to the
        /// panel, and they must exist before InitDetailByListBoxItem writes their text and images.
        /// </summary>
        public PhoneHistoryDetail(string titleContext) : base(titleContext)
        {
            base.NeedPaint = true;

            InitializeComponent();

            m_panel = new SimplePanel();
            base.SetControl(m_panel);

            m_panel.Controls.Add(ptbThumb);
            m_panel.Controls.Add(lblPhoneName);
            m_panel.Controls.Add(lblPhoneNumber);
            m_panel.Controls.Add(lblCallDate);
            m_panel.Controls.Add(lblSubmitTime);
            m_panel.Controls.Add(lblStartTime);
            m_panel.Controls.Add(lblCallTime);
            m_panel.Controls.Add(fetionThumb);
            m_panel.Controls.Add(lblNickName);
            m_panel.Controls.Add(lblFetionNumber);
            m_panel.Resize += new EventHandler(m_panel_Resize);

            this.ptbThumb.BackColor = Color.White;
            this.fetionThumb.BackColor = Color.White;

            InitDetailByListBoxItem();
        }
        private void m_panel_Resize(object sender, EventArgs e)
        {
             
        }
  
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

        }

        #region 初始化控件
        /// <summary>
        /// Absolute layout for a 240×268 client area: name and number sit beside a 16×16 icon at
        /// the top, the date and duration rows follow, and the Fetion icon, nickname and number sit
        /// near the bottom.
        /// </summary>
        private void InitializeComponent()
        {
            this.mmHistoryDetail = new MainMenu();
            this.miReturn = new System.Windows.Forms.MenuItem();
            ptbThumb = new MyPictueBox();
            lblPhoneName = new MyLabel();
            lblPhoneNumber = new MyLabel();
            lblCallDate = new MyLabel();
            lblSubmitTime = new MyLabel();
            lblStartTime = new MyLabel();
            lblCallTime = new MyLabel();
            fetionThumb = new MyPictueBox();
            lblNickName = new MyLabel();
            lblFetionNumber = new MyLabel();

            // 
            // mmHistoryDetail
            //
            this.mmHistoryDetail.MenuItems.Add(this.miReturn);
            // 
            // miReturn
            // 
            this.miReturn.Text = "确定";
            this.miReturn.Click += new System.EventHandler(this.miReturn_Click);
            // 
            // ptbThumb
            // 
            ptbThumb.Location = new System.Drawing.Point(9, 9);
            ptbThumb.Size = new System.Drawing.Size(16, 16);
            // 
            // lblPhoneName
            // 
            lblPhoneName.Location = new System.Drawing.Point(35, 5);
            lblPhoneName.Size = new System.Drawing.Size(165, 20);
            // 
            // lblPhoneNumber
            // 
            lblPhoneNumber.Location = new System.Drawing.Point(35, 30);
            lblPhoneNumber.Size = new System.Drawing.Size(165, 15);
            // 
            // lblCallDate
            // 
            lblCallDate.Location = new System.Drawing.Point(4, 70);
            lblCallDate.Size = new System.Drawing.Size(60, 20);
            lblCallDate.Text = "通话日期：";
            // 
            // lblStartTime
            // 
            lblStartTime.Location = new System.Drawing.Point(70, 70);
            lblStartTime.Size = new System.Drawing.Size(130, 20);
            // 
            // lblSubmitTime
            // 
            lblSubmitTime.Location = new System.Drawing.Point(4, 115);
            lblSubmitTime.Size = new System.Drawing.Size(60, 20);
            lblSubmitTime.Text = "通话时长：";
            // 
            // lblCallTime
            // 
            lblCallTime.Location = new System.Drawing.Point(70, 115);
            lblCallTime.Size = new System.Drawing.Size(90, 20);
            // 
            // fetionThumb
            // 
            fetionThumb.Location = new System.Drawing.Point(9, 185);
            fetionThumb.Size = new System.Drawing.Size(16, 16);
            // 
            // lblNickName
            // 
            lblNickName.Location = new System.Drawing.Point(35, 181);
            lblNickName.Size = new System.Drawing.Size(165, 20);
            // 
            // lblFetionNumber
            // 
            lblFetionNumber.Location = new System.Drawing.Point(35, 206);
            lblFetionNumber.Size = new System.Drawing.Size(80, 15);
            // 
            // PhoneHistoryDetail
            // 
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Menu = this.mmHistoryDetail;
            this.Closing += new System.ComponentModel.CancelEventHandler(PhoneHistoryDetail_Closing);
        }

        void PhoneHistoryDetail_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (MainFormControlManager.IsConnecting)
            {
            }
        }
        #endregion

        private void miReturn_Click(object sender, System.EventArgs e)
        {
            // Setting DialogResult ends the modal ShowDialog with OK.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Applies the shared system font to the form and to the value labels; the two caption
        /// labels keep their own font.
        /// </summary>
        private void InitFont()
        {
            this.Font = StringTable.CommonClass.systemFont;
            lblPhoneName.Font = StringTable.CommonClass.systemFont;
            lblPhoneNumber.Font = StringTable.CommonClass.systemFont;
            lblStartTime.Font = StringTable.CommonClass.systemFont;
            lblCallTime.Font = StringTable.CommonClass.systemFont;
            lblNickName.Font = StringTable.CommonClass.systemFont;
            lblFetionNumber.Font = StringTable.CommonClass.systemFont;
        }

        /// <summary>
        /// 通过列表项初始化通话详细显示内容
        /// </summary>
        private void InitDetailByListBoxItem()
        {
            // Reads from the UI manager singleton; with no list box, or no CallListBoxItem
            // selected, every label stays empty.
            if (PhoneUIHistoryManager.GetHistoryManagerInstance()._callListBox == null)
            {
                return;
            }

            // The as-cast turns a selection of any other type into null, which the next check
            // handles with the same early return.
            CallListBoxItem tmpItem = ((object)PhoneUIHistoryManager.GetHistoryManagerInstance()._callListBox.SelectedItem) as CallListBoxItem;

            if (tmpItem == null)
            {
                return;
            }

            ptbThumb.Image = Imps.Client.Mobile.Controls.BmpManager.Chat.AddressBmp;

            // Names longer than 13 characters are cut to their first 12 plus "..."; for example, a
            // 20-character name shows 12 characters and the ellipsis, while a 13-character name is
            // shown whole.
            if (tmpItem.CallLogEntry.Name != null && tmpItem.CallLogEntry.Name.Length > 13)
            {
                lblPhoneName.Text = tmpItem.CallLogEntry.Name.Substring(0, 12) + "...";
            }
            else
            {
                lblPhoneName.Text = tmpItem.CallLogEntry.Name;
            }
            lblPhoneNumber.Text = tmpItem.CallLogEntry.Number;

            // The date text is built from parts: year, month and day are not zero-padded, and the
            // 24-hour HH:mm time follows "日" directly with no separator.
            System.DateTime now = tmpItem.CallLogEntry.StartTime;
            StringBuilder datetime = new StringBuilder();
            datetime.Append(now.Year);
            datetime.Append("年");
            datetime.Append(now.Month);
            datetime.Append("月");
            datetime.Append(now.Day);
            datetime.Append("日");
            datetime.Append(now.ToString("HH:mm"));
            string tmp = datetime.ToString();

            lblStartTime.Text = tmp;


            // Duration is EndTime minus StartTime in TimeSpan.ToString form
            // (hours:minutes:seconds).
            TimeSpan tmpTime = tmpItem.CallLogEntry.EndTime - tmpItem.CallLogEntry.StartTime;
            lblCallTime.Text = tmpTime.ToString();
            // isFetionBuddy is set by PhoneHistoryControlManager when the number matched an
            // accepted, non-hidden contact.
            if (tmpItem.CallLogEntry.isFetionBuddy)
            {
                fetionThumb.Image = Imps.Client.Mobile.Controls.BmpManager.Chat.SingleBmp;

                // GetCurrentCallLogEntry reads the same selected item as tmpItem, so the Fetion
                // fields describe the same entry.
                if (PhoneUIHistoryManager.GetHistoryManagerInstance().GetCurrentCallLogEntry() != null)
                {
                    string tmpFetionName = PhoneUIHistoryManager.GetHistoryManagerInstance().GetCurrentCallLogEntry().GetFetionName;
                    // Same 13/12-character truncation as the phone name; GetFetionName has to be
                    // non-null here, because its Length is read.
                    if (tmpFetionName.Length > 13)
                    {
                        lblNickName.Text = tmpFetionName.Substring(0, 12) + "...";
                    }
                    else
                    {
                        lblNickName.Text = PhoneUIHistoryManager.GetHistoryManagerInstance().GetCurrentCallLogEntry().GetFetionName;
                    }

                    lblFetionNumber.Text = PhoneUIHistoryManager.GetHistoryManagerInstance().GetCurrentCallLogEntry().GetFetionNumber;
                }
            }
        }

        public override string ToString()
        {
            return FormKey();
        }

        public static string GetKeyToString()
        {
            return FormKey();
        }

        /// <summary>
        /// Single constant, so the instance key (ToString) and the static key (GetKeyToString)
        /// always agree.
        /// </summary>
        private static string FormKey()
        {
            return "PhoneHistoryDetail";
        }

    }
}
