/*
 * Shows saved message history in a paged dialog: either the system-message file, or one contact's
 * conversation file chosen by sid and type. The constructor opens the matching file and puts a
 * byte cursor on its last byte. On load and on Next, the view methods walk the file backward one
 * byte at a time, cut out up to ten records that each begin with a header marker line, and repaint
 * the output panel oldest first. Previous reads forward again from where the last backward pass
 * began. Each file has its own pair of cursors, which these methods share with _IsMoreInfo, the
 * Options popup and the menu enable states; every close path sets DialogResult.OK, and IsSendMsg
 * and IsClearAllHistoryInfo tell the caller which choice ended the dialog.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Collections.Specialized;

using Imps.Client.Mobile.Utility;
using Imps.Client.Mobile.Utility.CodecUtility;
using Imps.Client.Mobile.Utility.UIUtility;
using Imps.Client.UI.Utility.History;
using Imps.Client.Mobile.Controls;
using Imps.Client.Mobile.Controls.OutputPanel;
using Imps.Client.Mobile.Utility.StringTable;
using StringTable = Imps.Client.Mobile.Utility.StringTable;


namespace Imps.Client.Mobile.Sp.History
{
	/// <summary>
	/// 查看消息历史窗体。
	/// </summary>
	public class frmViewHistoryInfo : FormEx
	{
        /// <summary>
        /// Path of the system-message file; the constructor creates its directory if missing before
        /// opening it.
        /// </summary>
        public static readonly string _strFile = HistoryManager.SystemMessageFile;

        /// <summary>
        /// Page size: each Next or Previous pass collects at most this many messages, here ten.
        /// </summary>
        private const int _nMsgMaxLine = 10;

        #region 录入框架控件

        private System.Windows.Forms.MenuItem miSendMsg;
        private System.Windows.Forms.MenuItem miOption;
        private System.Windows.Forms.MenuItem miPrevious;
        private System.Windows.Forms.MenuItem miNext;
        private System.Windows.Forms.MenuItem miClearInfos;
        private System.Windows.Forms.MenuItem miReturn;

        #endregion

        #region 页管理字段

        /// <summary>
        /// Window into _allMessageList used by the list-paging helpers; count is set to the page
        /// size by the constructor.
        /// </summary>
        private int start = 0;
        private int count;
        #endregion

        private string _sid;
        private SaveMessageType _type;

        #region 聊天历史数据实体集合
        /// <summary>
        /// _currentMessageList is the page sliced from _allMessageList, which accumulates every
        /// page appended by SyncAllMessageList.
        /// </summary>
        private ArrayList _currentMessageList;
        private ArrayList _allMessageList;
        #endregion

        /// <summary>
        /// OutputPanel
        /// </summary>
        private OutputPanel _outputPanel;

        /// <summary>
        /// 是否点击菜单
        /// </summary>
        private bool _IsMenuItemClicked;

        /// <summary>
        /// 是否清空消息历史
        /// </summary>
        private bool _IsClearAllHistoryInfo;

        /// <summary>
        /// True while the backward cursor has not run below zero, so older records may remain; the
        /// Options popup copies it into miNext.Enabled.
        /// </summary>
        private bool _IsMoreInfo;

        private MainMenu mmViewHistory;

        /// <summary>
        /// True between SetReConnecttingControls and SetReConnectSuccessControls.
        /// </summary>
        protected bool _isReConnecting;

        /// <summary>
        /// Title saved by the constructor so SetReConnectSuccessControls can put it back after the
        /// reconnecting title.
        /// </summary>
        protected string _default_Title_Text = string.Empty;

        /// <summary>
        /// Maps MenuItem keys to state strings for ReActivateMenuItem, where "1" means enabled; it
        /// starts null, so that method does nothing until the map is filled.
        /// </summary>
        protected HybridDictionary _menuitemColl = null;

        #region 外部可访问参数
        public bool IsClearAllHistoryInfo
        {
            get { return _IsClearAllHistoryInfo; }
        }
        #endregion
        #region 历史信息文件
        //系统消息
        private long _lSysMsgFileOffset = 0;
        /// <summary>
        /// The offset field above is the byte index the next backward read will visit; this one
        /// keeps where the last backward pass started, and Previous reads forward from it. The
        /// conversation pair below works the same way.
        /// </summary>
        private long _lSysMsgPrevFileOffset = 0;
        /// <summary>
        /// Stays open for the life of the form and is closed either in Dispose or in Clear just
        /// before the file is deleted.
        /// </summary>
        private FileStream _fsSysMsg = null;

        //飞信消息
        private long _lFeitionMsgFileOffset = 0;
        private long _lFeitionMsgPrevFileOffset = 0;
        private FileStream _fsFeitionMsg = null;
        #endregion
		/// <summary>
		/// isCanSendMsg seeds IsSendMsg; InitializeComponent must run first because the menu items
		/// disabled below are created there, and the title is set afterwards because
		/// InitializeComponent writes a placeholder title.
		/// </summary>
		public frmViewHistoryInfo(string sid, SaveMessageType type,bool isCanSendMsg)
		{	
            _type = type;

			//
			// Windows Form 设计器支持所必需的
			//
			InitializeComponent();

            // count drives the list-paging helpers; file paging uses _nMsgMaxLine directly.
            count = _nMsgMaxLine;

            _sid = sid;

            _isCanSendMsg = isCanSendMsg;

            this.Text = StringTable.HistoryText.History_Message_Title_Text;
            // Saved so the title can be restored after a reconnect changes it.
            _default_Title_Text = this.Text;
            
            //解析文件信息
            if (_type == SaveMessageType.SYSTEM)
            {
                //发送不可用
                miSendMsg.Enabled = false;

                if (_fsSysMsg == null)
                {
                    try
                    {
                        FileInfo fInfo = new FileInfo(_strFile);
                        // Creating the directory first means a missing file fails with
                        // FileNotFoundException, which is handled below, rather than with a
                        // directory error.
                        Directory.CreateDirectory(fInfo.DirectoryName);

                        // If the open fails the stream stays null; the view methods then return at
                        // once and the panel stays empty.
                        _fsSysMsg = new FileStream(_strFile, FileMode.Open);
                        // The cursor starts on the last byte: an empty file gives -1 and a
                        // one-byte file gives 0, and both disable Clear and return, though the
                        // one-byte file keeps its stream open.
                        _lSysMsgFileOffset = _fsSysMsg.Length - 1;
                        if (_lSysMsgFileOffset <= 0)
                        {
                            //菜单清除消息
                            miClearInfos.Enabled = false;
                            return;
                        }
                    }
                    catch (FileNotFoundException)
                    {
                        //菜单清除消息
                        miClearInfos.Enabled = false;
                    }
                }
            }
            else
            {
                // The conversation file name comes from HistoryManager for this sid and type; the
                // rest mirrors the system branch.
                string strFileName = HistoryManager.GetHistoryManagerInstance().GetFileName(_sid, _type, false);

                if (_fsFeitionMsg == null)
                {
                    try
                    {
                        FileInfo fInfo = new FileInfo(strFileName);
                        Directory.CreateDirectory(fInfo.DirectoryName);

                        _fsFeitionMsg = new FileStream(strFileName, FileMode.Open);
                        _lFeitionMsgFileOffset = _fsFeitionMsg.Length - 1;
                        if (_lFeitionMsgFileOffset <= 0)
                        {
                            //菜单清除消息
                            miClearInfos.Enabled = false;
                            return;
                        }
                    }
                    catch (FileNotFoundException)
                    {
                        //菜单清除消息
                        miClearInfos.Enabled = false;
                    }
                }
            }
		}

        /// <summary>
        /// Only the stream that matches _type is closed; Clear may already have closed and nulled
        /// it, in which case nothing happens here, and an IOException on close is ignored.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose (disposing);
            if (_type == SaveMessageType.SYSTEM)
            {
                try
                {
                    if (_fsSysMsg != null)
                        _fsSysMsg.Close();
                }
                catch (IOException) { }				
            }
            else
            {
                try
                {
                    if (_fsFeitionMsg != null)
                        _fsFeitionMsg.Close();
                }
                catch (IOException) { }				
            }
        }

       	#region 发送标志位
		
		/// <summary>
		/// True from the constructor or Reply, set false by Return; the caller reads it through
		/// IsSendMsg after the dialog ends.
		/// </summary>
		private bool _isCanSendMsg;
		
		public bool IsSendMsg
		{
			get{ return _isCanSendMsg; }
		}
		#endregion
        #region Windows Form 设计器生成的代码
		/// <summary>
		/// Builds the soft-key menu: Reply, plus an Options popup holding Previous, Next, Clear and
		/// Return. Previous starts disabled because the first page shown is the newest one.
		/// </summary>
		private void InitializeComponent()
		{
            this.mmViewHistory = new System.Windows.Forms.MainMenu();
            this.miSendMsg = new System.Windows.Forms.MenuItem();
            this.miOption = new System.Windows.Forms.MenuItem();
            this.miPrevious = new System.Windows.Forms.MenuItem();
            this.miNext = new System.Windows.Forms.MenuItem();
            this.miClearInfos = new System.Windows.Forms.MenuItem();
            this.miReturn = new System.Windows.Forms.MenuItem();
            //
            // mmViewHistory
            //
            this.mmViewHistory.MenuItems.Add(this.miSendMsg);
            this.mmViewHistory.MenuItems.Add(this.miOption);
            //
            // miSendMsg
            //
            this.miSendMsg.Text = StringTable.HistoryText.Message_History_Reply_Text;
            this.miSendMsg.Click += new System.EventHandler(this.miSendMsg_Click);
            //
            // miOption
            //
            this.miOption.MenuItems.Add(this.miPrevious);
            this.miOption.MenuItems.Add(this.miNext);
            this.miOption.MenuItems.Add(this.miClearInfos);
            this.miOption.MenuItems.Add(this.miReturn);
            this.miOption.Text = "选项";
            this.miOption.Popup += new System.EventHandler(this.miOption_Popup);
            //
            // miPrevious
            //
            this.miPrevious.Text = "上一页";
            this.miPrevious.Click += new System.EventHandler(this.miPrevious_Click);
            this.miPrevious.Enabled = false;
            //
            // miNext
            //
            this.miNext.Text = "下一页";
            this.miNext.Click += new System.EventHandler(this.miNext_Click);
            //
            // miClearInfos
            //
            this.miClearInfos.Text = "清空";
            this.miClearInfos.Click += new System.EventHandler(this.miClearInfos_Click);
            //
            // miReturn
            //
            this.miReturn.Text = "返回";
            this.miReturn.Click += new System.EventHandler(this.miReturn_Click);
            //
            // frmViewHistoryInfo
            //
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Menu = this.mmViewHistory;
            this.Text = "frmViewHistoryInfo";
            this.Load += new System.EventHandler(this.frmViewHistoryInfo_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmViewHistoryInfo_Closing);
		}
		#endregion

        #region 菜单事件

        /// <summary>
        /// Runs each time Options opens, so the enable states match the last page read. After
        /// Clear, paging and clearing are all disabled; otherwise Next follows _IsMoreInfo, and
        /// Previous keeps whatever the view methods set.
        /// </summary>
        private void miOption_Popup(object sender, EventArgs e)
        {
            //修改菜单使用权
            if (_IsClearAllHistoryInfo)
            {
                miPrevious.Enabled = false;
                miNext.Enabled = false;
                miClearInfos.Enabled = false;                
            }
            else
            {
                if (_IsMoreInfo)
                    miNext.Enabled = true;
                else
                    miNext.Enabled = false;
            }
        }

		protected override void OnResize(EventArgs e)
		{					
            base.OnResize (e);

            // The null check covers resizes that arrive before Load creates the panel.
            if(_outputPanel != null)
            {
                _outputPanel.Location = new Point(0,0);
                _outputPanel.Size = this.Size;
			}							
		}

        /// <summary>
        /// The order matters: the panel must exist before anything draws into it.
        /// _currentMessageList is still null here, so SyncAllMessageList adds nothing, and the
        /// first page shown is the newest ten records read from the file by
        /// AddHistoryMsgToOutputPanel.
        /// </summary>
        private void frmViewHistoryInfo_Load(object sender, EventArgs e)
        {
			_allMessageList = new ArrayList();
			
			CreateOutputPanel();

			GetHistoryMessageList();
			SyncAllMessageList();			
			AddHistoryMsgToOutputPanel(false);

            this._outputPanel.tbInput.Focus();
        }

        #region 添加OnActivated事件，收到激活消息的时候需焦点设置到OutputPanel控件的_tbInput上

        protected override void OnActivated(System.EventArgs e)
        {
            base.OnActivated (e);

            if (this._outputPanel != null)
                this._outputPanel.tbInput.Focus();
        }
        #endregion

        /// <summary>
        /// Next continues the backward read from where the last pass stopped, showing older
        /// messages, and enables Previous so the reader can go back.
        /// </summary>
        private void miNext_Click(object sender, EventArgs e)
        {
            //获取下一页
            miPrevious.Enabled = true;			
            if (_type == SaveMessageType.SYSTEM)
            {
                ViewSystemMessageNext(_nMsgMaxLine);
                miPrevious.Enabled = true;
            }
            else
            {
                ViewFeitionMessageNext(_nMsgMaxLine);
                miPrevious.Enabled = true;
            }																
        }

        /// <summary>
        /// Previous reads forward from the offset where the last backward pass began and re-enables
        /// Next; the forward read then decides whether Previous stays enabled.
        /// </summary>
        private void miPrevious_Click(object sender, EventArgs e)
        {
            //获取上一页
            miNext.Enabled = true;
            if (_type == SaveMessageType.SYSTEM)
            {
                ViewSystemMessagePrev(_nMsgMaxLine);
                miNext.Enabled = true;
            }
            else
            {
                ViewFeitionMessagePrev(_nMsgMaxLine);
                miNext.Enabled = true;
            }																	
        }

        private void miClearInfos_Click(object sender, EventArgs e)
        {
            //清空
            if (DialogResult.OK != MessageBox.Show("是否确认清空消息历史（不可恢复）？", StringTable.StringTable.MessageBox.InfoCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                return;

            //删除：1.对应的文件（界面MessageHistory）；2.内存缓冲池中的数据
            if (_type == SaveMessageType.SYSTEM)
            {
                try
                {
                    // The stream is closed before File.Delete because the form's own open handle
                    // would keep the file from being deleted; nulling it also makes Dispose skip
                    // it. An IOException is swallowed, so a failed delete still clears the screen
                    // and closes the form.
                    if (_fsSysMsg != null)
                    {
                        _fsSysMsg.Close();
                        _fsSysMsg = null;
                    }

                    File.Delete(_strFile);
                }
                catch (IOException){}
            }
            else
            {
                // HistoryManager drops its entry for this sid and type first; the file name is
                // then taken from the stream before closing it, so the exact opened file is
                // deleted.
                HistoryManager.GetHistoryManagerInstance().DeleteHistoryTargetSid(_sid, _type);
                if (_fsFeitionMsg != null)
                {
                   string strFileName = _fsFeitionMsg.Name;
                   _fsFeitionMsg.Close();
                   _fsFeitionMsg = null;

                   File.Delete(strFileName);
                }
            }
            
            //清空界面
            _outputPanel.DeleteMessageItems();
            if (_allMessageList != null)
                _allMessageList.Clear();
            if (_currentMessageList != null)
                _currentMessageList.Clear();
            this._outputPanel.Invalidate();

            // The caller reads this through IsClearAllHistoryInfo. Close raises Closing, and
            // because no menu flag is set there, Return sets DialogResult.OK and clears the send
            // flag.
            _IsClearAllHistoryInfo = true;
            this.Close();
        }

		private void miReturn_Click(object sender, EventArgs e)
		{
			//返回
            _IsMenuItemClicked = true;
			// The flag is set first so the Closing handler does not call Return a second time.
			Return();
		}
		#endregion

		#region "回复"菜单事件

		private void miSendMsg_Click(object sender, EventArgs e)
		{
            // This must come before DialogResult: setting DialogResult ends a modal ShowDialog and
            // raises Closing, and without the flag the Closing handler would call Return and reset
            // _isCanSendMsg to false, losing the reply request.
            _IsMenuItemClicked = true;
			//可发送

			_isCanSendMsg = true;
			this.DialogResult = DialogResult.OK;
		}
		#endregion

		#region Form的事件处理
		private void frmViewHistoryInfo_Closing(object sender, CancelEventArgs e)
		{
			// Catches closes not started by Reply or Return, such as the Close in Clear, so the
			// dialog still ends with OK and without a send request.
			if (!_IsMenuItemClicked)
                Return();
		}
        #endregion

        #region 操作类型

        private void Return()
        {
            //关闭窗口
            _isCanSendMsg = false;
            // OK is returned even when no reply is wanted; the caller tells the cases apart
            // through IsSendMsg.
            this.DialogResult = DialogResult.OK;
        }
		#endregion
		/// <summary>
		/// 获取上几页数据
		/// </summary>
		private void GetPrevioutMessageList()
		{
			// Moves the list window back one page, for example start 10 with count 10 becomes 0,
			// which disables Previous; the panel itself is repainted from the file, not from the
			// sliced list.
			start -= count;
			SyncCurrentMessageList();		
			AddHistoryMsgToOutputPanel(true);
			if (start == 0)
				miPrevious.Enabled = false;
            _IsMoreInfo = true;
		}
		/// <summary>
		/// 获取后一页数据
		/// </summary>
		private void GetNexHistoryMessageList()
		{
			// Advances the window by one page. If the cache already holds more than start items,
			// the page is sliced from it: 25 cached with start 20 gives items 20 to 24. Otherwise
			// the helpers fetch and append before the repaint.
			start += count;
			if(_allMessageList != null)
			{
				if(_allMessageList.Count == 0)
				{
					GetHistoryMessageList();
					SyncAllMessageList();
				}
				else
				{
					if(_allMessageList.Count > start)
					{
						SyncCurrentMessageList();
					}
					else
					{
						GetHistoryMessageList();
						SyncAllMessageList();
					}
				} 
			}
			else
			{
				GetHistoryMessageList();
				SyncAllMessageList();
			}
			AddHistoryMsgToOutputPanel(true);
		}
		/// <summary>
		/// 同步当前页集合到所有页集合中
		/// </summary>
		private void SyncAllMessageList()
		{
			// Appends the current page to the accumulated list; it adds nothing while the current
			// page is null, as on first load.
			if(_currentMessageList != null)
			{
				for(int i = 0; i < _currentMessageList.Count; i++)
				{
					_allMessageList.Add(_currentMessageList[i]);
				}
			}
		}
		/// <summary>
		/// 同步当前页
		/// </summary>
		private void SyncCurrentMessageList()
		{
			// Rebuilds the page from start up to start+count-1; on running past the end of the
			// cache it clears _IsMoreInfo and stops. With start 10, count 10 and 15 cached, items
			// 10 to 14 are taken and the loop stops at 15.
			_currentMessageList = new ArrayList();
			for(int i = start; i < (start + count); i++)
			{
				if(_allMessageList.Count > i)
				{
					_currentMessageList.Add(_allMessageList[i]);
				}
                else
                {
                    _IsMoreInfo = false;
                    break;
                }
			}
		}
		/// <summary>
		/// 获取对话聊天记录
		/// </summary>
		private void GetHistoryMessageList()
		{
		}
		/// <summary>
		/// 另外一个页的数据添加到OutputPanel
		/// </summary>
		/// <param name="isClearOutputPanelInfo"></param>
		private void AddHistoryMsgToOutputPanel(bool isClearOutputPanelInfo)
		{
			// The flag only matters when the read finds nothing, because the view methods clear
			// the panel themselves whenever they find at least one message; either way the next
			// backward page comes from the file.
			if(isClearOutputPanelInfo)
				_outputPanel.DeleteMessageItems();
            if (_type == SaveMessageType.SYSTEM)
                ViewSystemMessageNext(_nMsgMaxLine);
            else
                ViewFeitionMessageNext(_nMsgMaxLine);
		}

        private string GetMessage(MessageItemBase mib)
        {
            return mib._MessageContent;            
        }
		
		private void CreateOutputPanel()
		{
			// The panel is sized to the whole form and put in history mode; OnResize keeps it
			// sized after this.
			_outputPanel = new OutputPanel();

			this._outputPanel.Location = new System.Drawing.Point(0, 0);
            this.Controls.Add(this._outputPanel);
            this._outputPanel.Size = this.Size;

            this._outputPanel.ShowHistory = true;
        }
        
        /// <summary>
        /// 重新激活菜单
        /// </summary>
        protected void ReActivateMenuItem()
        {
            // Walks the saved map, enabling each MenuItem whose state is "1" and disabling it for
            // any other value; keys that are not MenuItems are ignored.
            if (_menuitemColl != null && _menuitemColl.Count != 0)
            {
                IDictionaryEnumerator ienum = _menuitemColl.GetEnumerator();
                while (ienum.MoveNext())
                {
                    MenuItem mItem = ienum.Key as MenuItem;
                    if (mItem != null)
                    {
                        string state = ienum.Value as string;
                        if (state == "1")
                            mItem.Enabled = true;
                        else
                            mItem.Enabled = false;
                    }
                }
            }
        }

        public void SetReConnectSuccessControls()
        {
            // Clears the reconnect flag, restores the saved title and reapplies the saved menu
            // states.
            _isReConnecting = false;
            this.Text = _default_Title_Text;
            ReActivateMenuItem();
        }

        public void SetReConnecttingControls()
        {
            // Only the flag and the title change here; the menu states are left as they are.
            _isReConnecting = true;
            this.Text = StringTable.StringTable.ReConnecting_Form_Title;    	
        }
        #region 查看飞信聊天历史

        /// <summary>
        /// 查看后nMsgCount条对话消息
        /// </summary>
        /// <param name="nMsgCount"></param>
        private void ViewFeitionMessageNext(int nMsgCount)
        {
            // With no open stream (missing or deleted file) there is nothing to read and the panel
            // is left alone.
            if (_fsFeitionMsg == null)
                return;

            // Remembers where this backward pass starts so Previous can later read forward from
            // here.
            _lFeitionMsgPrevFileOffset = _lFeitionMsgFileOffset;
            int nMsgCountNow = 0;   //实际获得消息条数

            int ncountEx = StringTable.HistoryText.Message_Head_Split.Length;

            // bInfo reads one byte at a time; alInfo builds the current record with the newest
            // byte at the end; alTemp collects parsed items, newest first.
            byte[] bInfo = new byte[1];
            ArrayList alInfo = new ArrayList();
            ArrayList alTemp = new ArrayList();

            try
            {
                while (nMsgCountNow < nMsgCount)
                {
                    //重设置位置信息
                    _fsFeitionMsg.Seek(_lFeitionMsgFileOffset--, SeekOrigin.Begin);
                    if (_fsFeitionMsg.Read(bInfo, 0, 1) <= 0)
                        break;

                    // Each byte is put in front of the buffer and the whole buffer is decoded
                    // again. A record is complete when the text starts with the header marker and
                    // CRLF: walking back through "marker CRLF body CRLF", the buffer only matches
                    // once the walk reaches the marker's first byte.
                    alInfo.Insert(0, bInfo[0]);
                    byte[] bInfoAr = (byte[])alInfo.ToArray(typeof(byte));
                    string strInfo = Encoding.UTF8.GetString(bInfoAr, 0, bInfoAr.Length);
                    if (strInfo.IndexOf(StringTable.HistoryText.Message_Head_Split + "\r\n") == 0)
                    {
                        //获取消息
                        int count = StringTable.HistoryText.Message_Head_Split.Length + 2;
                        string strItem = strInfo.Substring(count, strInfo.Length - count);
                        MessageItemBase nmessageItem = new MessageItemBase();

                        char[] charArray = new char[] { '\r', '\n' };                        
                        int nIndex = strItem.IndexOfAny(charArray);
                        // The body holds a date line, a time line, the type, the sender, the
                        // receiver and the content, each ending in a line break. Every step cuts
                        // up to the first CR or LF and skips two characters, which assumes CRLF
                        // endings; date and time are joined with a space for DateTime.Parse.
                        string strYear = strItem.Substring(0, nIndex);                        
                        nIndex = strItem.IndexOfAny(charArray);
                        strItem = strItem.Substring(nIndex + 2, strItem.Length - nIndex - 2);
                        string strDayTime = strItem.Substring(0, strItem.IndexOfAny(charArray));
                        nmessageItem._Time = DateTime.Parse(strYear + " " + strDayTime);
                        nIndex = strItem.IndexOfAny(charArray);
                        strItem = strItem.Substring(nIndex + 2, strItem.Length - nIndex - 2);
                        nmessageItem._MessageType = HistoryManager.GetMessageTypeByInt(strItem.Substring(0, strItem.IndexOfAny(charArray)));
                        nIndex = strItem.IndexOfAny(charArray);
                        strItem = strItem.Substring(nIndex + 2, strItem.Length - nIndex - 2);
                        nmessageItem._FromNickName = strItem.Substring(0, strItem.IndexOfAny(charArray));
                        nIndex = strItem.IndexOfAny(charArray);
                        strItem = strItem.Substring(nIndex + 2, strItem.Length - nIndex - 2);
                        nmessageItem._ToNickName = strItem.Substring(0, strItem.IndexOfAny(charArray));
                        nIndex = strItem.IndexOfAny(charArray);
                        strItem = strItem.Substring(nIndex + 2, strItem.Length - nIndex - 2);
                        // If the content has no line break after it, IndexOfAny returns -1,
                        // Substring throws, and the catch ends the pass with the messages found so
                        // far.
                        nmessageItem._MessageContent = strItem.Substring(0, strItem.IndexOfAny(charArray));

                        alTemp.Add(nmessageItem);
                        // Clearing the buffer lets the bytes just before this header start the
                        // next, older record.
                        alInfo.Clear();
                        nMsgCountNow++;
                    }
                }
            }
            catch (Exception){}
            finally
            {
                // This runs after the catch as well; more records may remain whenever the cursor
                // has not gone below zero.
                if (_lFeitionMsgFileOffset >= 0)
                    _IsMoreInfo = true;
                else
                    _IsMoreInfo = false;
            }

            // The panel is cleared only when something was found, so an empty pass leaves the
            // previous page on screen.
            if (nMsgCountNow > 0)
            {
                try
                {
                    _outputPanel.DeleteMessageItems();
                    this._outputPanel.Invalidate();

                    // Items are stored newest first and added in reverse, so the oldest shows at
                    // the top; with three items, i = 2, 1, 0 take rows 0, 1, 2, and the newest
                    // ends up selected.
                    for (int i = nMsgCountNow - 1; i >= 0; i--)
                    {
                        MessageItemBase messageItem = alTemp[i] as MessageItemBase;
                        _outputPanel.AddMessage(messageItem._FromNickName, GetMessage(messageItem), messageItem._Time.ToString("G"), messageItem._MessageType);
                        _outputPanel.SelectedIndex = nMsgCountNow - 1 - i;
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// 查看前nMsgCount对话消息
        /// </summary>
        /// <param name="nMsgCount"></param>
        private void ViewFeitionMessagePrev(int nMsgCount)
        {
            if (_fsFeitionMsg == null)
                return;

            // Sets the backward cursor back to where the last backward pass began, so the next
            // Next re-reads the older page from there.
            _lFeitionMsgFileOffset = _lFeitionMsgPrevFileOffset;
            int nMsgCountNow = 0;   //实际获得消息条数

            ArrayList alTemp = new ArrayList();

            int ncountEx = StringTable.HistoryText.Message_Head_Split.Length;

            string strTime = "";
            byte[] bInfo = new byte[1];
            MessageItemBase messageItem;
            string strInfo;
            ArrayList al = new ArrayList();
            byte[] b;

            // Tells which line of a record the next non-blank line is, from 0 for the header to 6
            // for the content.
            int nParseIndex = 0;
            char[] charArray = new char[] { '\r', '\n' };

            try
            {
                messageItem = new MessageItemBase();
                while (nMsgCountNow < nMsgCount)
                {
                    //重设置位置信息
                    _fsFeitionMsg.Seek(_lFeitionMsgPrevFileOffset++, SeekOrigin.Begin);
                    if (_fsFeitionMsg.Read(bInfo, 0, 1) <= 0)
                        break;

                    al.Add(bInfo[0]);
                    b = (byte[])al.ToArray(typeof(byte));
                    strInfo = Encoding.UTF8.GetString(b, 0, b.Length);
                    // A line is complete once CRLF follows at least one character; because the
                    // buffer is cleared after each line, the CRLF sits at its end. A bare CRLF,
                    // meaning a blank line, is dropped by the branch below.
                    if (strInfo.IndexOf("\r\n") > 0)
                    {
                        if (nParseIndex == 0)
                        {
                            #region Message Head
                            // In state 0, lines without the header marker plus CRLF are thrown
                            // away and the state stays 0 until a header turns up.
                            if (strInfo.IndexOf(StringTable.HistoryText.Message_Head_Split + "\r\n") < 0)
                            {
                                al.Clear();
                                continue;
                            }
                            #endregion
                        }
                        else if (nParseIndex == 1)
                        {
                            #region Time
                            // Date line with its trailing CRLF removed.
                            strTime = strInfo.Substring(0,strInfo.Length-2);
                            #endregion
                        }
                        else if (nParseIndex == 2)
                        {
                            #region Time Day
                            strTime = strTime + " " + strInfo.Substring(0, strInfo.Length - 2);
                            // A line DateTime.Parse cannot read throws, and the catch ends the
                            // pass with the messages found so far.
                            messageItem._Time = DateTime.Parse(strTime);
                            #endregion
                        }
                        else if (nParseIndex == 3)
                        {
                            #region Message Type
                            messageItem._MessageType = HistoryManager.GetMessageTypeByInt(strInfo.Substring(0, strInfo.IndexOfAny(charArray)));
                            #endregion
                        }
                        else if (nParseIndex == 4)
                        {
                            #region From Nick Name
                            messageItem._FromNickName = strInfo.Substring(0, strInfo.IndexOfAny(charArray));
                            #endregion
                        }
                        else if (nParseIndex == 5)
                        {
                            #region To Nick Name
                            messageItem._ToNickName = strInfo.Substring(0, strInfo.IndexOfAny(charArray));
                            #endregion
                        }                       
                        else if (nParseIndex == 6)
                        {
                            #region Content 
                            messageItem._MessageContent = strInfo.Substring(0, strInfo.IndexOfAny(charArray));
                            // messageItem is reused for every record, so a separate copy is
                            // stored.
                            MessageItemBase messageItemEx = new MessageItemBase();

                            messageItemEx._FromNickName = messageItem._FromNickName;
                            messageItemEx._IsReadedMessage = messageItem._IsReadedMessage;
                            messageItemEx._MessageContent = messageItem._MessageContent;
                            messageItemEx._MessageType = messageItem._MessageType;
                            messageItemEx._Time = messageItem._Time;
                            messageItemEx._ToNickName = messageItem._ToNickName;
                            messageItemEx._Uri = messageItem._Uri;

                            alTemp.Add(messageItemEx);
                            nMsgCountNow++;
                            #endregion
                        }
                        else if (nParseIndex == 8)
                        {
                            // After the content the state moves to 7 and then 8; no branch handles
                            // state 7, and state 8 drops its line and resets, so two non-blank
                            // lines after the content are used up before the header search starts
                            // again.
                            nParseIndex = 0; al.Clear(); continue;
                        }
                        nParseIndex++;
                        al.Clear();
                    }
                    else if (strInfo.IndexOf("\r\n") == 0)
                    {
                        al.Clear();
                        continue;
                    }
                }
            }
            catch (Exception){}
            finally
            {
                // Previous stays enabled only while the forward cursor is more than 12 bytes short
                // of the last byte index: for a 500-byte file, that means while the cursor is
                // below 487.
                if (_lFeitionMsgPrevFileOffset < _fsFeitionMsg.Length - 1 - 12)
                    miPrevious.Enabled = true;
                else
                    miPrevious.Enabled = false;

                // The backward cursor was set from the saved start offset, so this is true unless
                // that offset was negative.
                if (_lFeitionMsgFileOffset >= 0)
                    _IsMoreInfo = true;
                else
                    _IsMoreInfo = false;
            }

            if (nMsgCountNow > 0)
            {
                try
                {
                    _outputPanel.DeleteMessageItems();
                    this._outputPanel.Invalidate();
                    //将一页中的所有消息传递到MessageHistoryPanel中
                    for (int i = 0; i < nMsgCountNow; i++)
                    {
                        // Records are read in file order, oldest first, so they are added as they
                        // are and the selection ends on the last one.
                        MessageItemBase mb = alTemp[i] as MessageItemBase;                        
                        _outputPanel.AddMessage(mb._FromNickName, GetMessage(mb), mb._Time.ToString("G"), mb._MessageType);
                        _outputPanel.SelectedIndex = i;
                    }
                }
                catch (Exception){}
            }
        }

        #endregion

        #region 查看系统消息
        /// <summary>
        /// Uses the same backward walk as the conversation view, but a system record has only a
        /// header, a time line and a content line. Results go into two parallel arrays indexed by
        /// message number, and the loop condition keeps that index below nMsgCount.
        /// </summary>
        private void ViewSystemMessageNext(int nMsgCount)
        {
            if (_fsSysMsg == null)
                return;

            _lSysMsgPrevFileOffset = _lSysMsgFileOffset;

            int nMsgCountNow = 0;   //实际获得消息条数
            int ncountEx = StringTable.HistoryText.Message_Head_Split.Length;
            byte[] bInfo = new byte[1];
            ArrayList alInfo = new ArrayList();
            string[] strOccurTime = new string[nMsgCount];
            string[] strOccurContent = new string[nMsgCount];

            try
            {
                while (nMsgCountNow < nMsgCount)
                {
                    //重设置位置信息
                    _fsSysMsg.Seek(_lSysMsgFileOffset--, SeekOrigin.Begin);
                    if (_fsSysMsg.Read(bInfo, 0, 1) <= 0)                        
                        break;

                    alInfo.Insert(0, bInfo[0]);
                    byte[] bInfoAr = (byte[])alInfo.ToArray(typeof(byte));
                    string strInfo = Encoding.UTF8.GetString(bInfoAr, 0, bInfoAr.Length);
                    if (strInfo.IndexOf(StringTable.HistoryText.Message_Head_Split + "\r\n") == 0)
                    {
                        //获取消息
                        int count = StringTable.HistoryText.Message_Head_Split.Length + 2;
                        string strItem = Encoding.UTF8.GetString(bInfoAr, count, bInfoAr.Length - count);
                        char[] charArray = new char[] { '\r', '\n' };
                        int nIndex = strItem.IndexOfAny(charArray);
                        // The time is the text up to the first line break; the content follows
                        // after skipping two characters for CRLF.
                        strOccurTime[nMsgCountNow] = strItem.Substring(0, nIndex);
                        strItem = strItem.Substring(nIndex + 2, strItem.Length - nIndex - 2);
                        strOccurContent[nMsgCountNow] = strItem.Substring(0, strItem.IndexOfAny(charArray));
                                                
                        alInfo.Clear();
                        nMsgCountNow++;
                    }
                }
            }
            catch (Exception){}
            finally
            {
                if (_lSysMsgFileOffset >= 0)
                    _IsMoreInfo = true;
                else
                    _IsMoreInfo = false;
            }

            if (nMsgCountNow > 0)
            {
                try
                {
                    _outputPanel.DeleteMessageItems();
                    this._outputPanel.Invalidate();

                    //消息是倒序获取的，需要倒序添加消息
                    for (int i = nMsgCountNow - 1; i >= 0; i--)
                    {
                        // Every entry gets the same fixed sender label and MessageType.SYSTEM.
                        _outputPanel.AddMessage("系统消息", strOccurContent[i], strOccurTime[i], MessageType.SYSTEM);
                        _outputPanel.SelectedIndex = nMsgCountNow - 1 - i;
                    }
                }
                catch (Exception) { }
            }
        }

        private void ViewSystemMessagePrev(int nMsgCount)
        {
            if (_fsSysMsg == null)
                return;

            // Sets the backward cursor back to where the last backward pass began, as in the
            // conversation version.
            _lSysMsgFileOffset = _lSysMsgPrevFileOffset;
            int nMsgCountNow = 0;   //实际获得消息条数

            int ncountEx = StringTable.HistoryText.Message_Head_Split.Length;

            string[] strOccurTime = new string[nMsgCount];
            string[] strOccurContent = new string[nMsgCount];


            ArrayList alInfo = new ArrayList();
            byte[] bInfo = new byte[1];
            int nParseIndex = 0;
            try
            {
                while (nMsgCountNow < nMsgCount)
                {
                    //重设置位置信息
                    _fsSysMsg.Seek(_lSysMsgPrevFileOffset++, SeekOrigin.Begin);
                    if (_fsSysMsg.Read(bInfo, 0, 1) <= 0)
                        break;

                    alInfo.Add(bInfo[0]);
                    byte[] bInfoAr = (byte[])alInfo.ToArray(typeof(byte));
                    string strInfo = Encoding.UTF8.GetString(bInfoAr, 0, bInfoAr.Length);

                    if (strInfo.IndexOf("\r\n") > 0)
                    {
                        // In state 0 any line containing the header marker moves to state 1; state
                        // 1 stores the time, state 2 stores the content, counts the message and
                        // goes back to 0. Other lines seen in state 0 are ignored.
                        if (nParseIndex == 0)
                        {
                            #region 解析消息头
                            if (strInfo.IndexOf(StringTable.HistoryText.Message_Head_Split) >= 0)
                                nParseIndex = 1;
                            #endregion
                        }
                        else if (nParseIndex == 1)
                        {
                            #region 系统给出时间信息
                            strOccurTime[nMsgCountNow] = strInfo.Substring(0, strInfo.Length - 2);
                            nParseIndex = 2;
                            #endregion
                        }
                        else if (nParseIndex == 2)
                        {
                            #region 系统消息
                            strOccurContent[nMsgCountNow] = strInfo.Substring(0, strInfo.Length - 2);
                            nMsgCountNow++;
                            nParseIndex = 0;
                            #endregion
                        }
                        alInfo.Clear();
                    }
                }
            }
            catch (Exception){}
            finally
            {
                // Previous stays enabled while the forward cursor is still before the last byte
                // index.
                if (_lSysMsgPrevFileOffset < _fsSysMsg.Length - 1)
                    miPrevious.Enabled = true;
                else
                    miPrevious.Enabled = false;

                // True unless the restored backward cursor is negative.
                if (_lSysMsgFileOffset >= 0)
                    _IsMoreInfo = true;
                else
                    _IsMoreInfo = false;
            }

            if (nMsgCountNow > 0)
            {
                try
                {
                    _outputPanel.DeleteMessageItems();
                    this._outputPanel.Invalidate();

                    // Stored in file order, oldest first, so they are added as they are and the
                    // selection ends on the newest.
                    for (int i = 0; i < nMsgCountNow; i++)
                    {
                        _outputPanel.AddMessage("系统消息", strOccurContent[i], strOccurTime[i], MessageType.SYSTEM);
                        _outputPanel.SelectedIndex = i;
                    }
                }
                catch (Exception){}
            }
        }
        #endregion
    }
}
