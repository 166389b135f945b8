/*
 * Modal popup that records a mono 16-bit 8 kHz voice clip to a .wav file and shows progress
 * against a 15-second limit. OnLoadEnd starts recording and a 200 ms timer. Both the left menu
 * ("发送") and the timeout only stop the recorder; its DoneRecording callback then closes the form
 * with the result stored at that moment, OK for send and Retry for timeout. The right menu stops
 * the recorder and closes the form at once with Cancel. The public m_filename, if left empty,
 * receives a timestamped name under the default voice clip folder.
 */
using System;

using Imps.Client.Mobile.Controls;
using System.Windows.Forms;
using Imps.Client.Mobile.Sp.Refactoring;
using MMControl;
using System.IO;
using Imps.Client.Mobile.Utility;
using Microsoft.VisualBasic;
using Imps.Client.Mobile.Utility.StringTable;
using Imps.Client.Mobile.Sp.Refactoring.MenuRefactor;

namespace Imps.Client.Mobile.Sp
{
    public class FormPopupRecording : FormPopupProgressBarIncBase
    {
        /// <summary>
        /// Recording limit in milliseconds; it is also the progress bar maximum, so the bar is
        /// measured in milliseconds.
        /// </summary>
        public const int VoiceClip_MaxTime = 15000;

        private const SoundFormats VoiceClip_Format = SoundFormats.Mono16bit8kHz;

        private Recorder recorder;
        private Timer m_timer;
        /// <summary>
        /// Environment.TickCount taken when recording starts; the timer measures elapsed time from
        /// it.
        /// </summary>
        private int m_startTick;
        public string m_filename;
        /// <summary>
        /// Result passed to CloseForm when recording finishes; it stays None unless a menu action
        /// or the timeout sets it first.
        /// </summary>
        private System.Windows.Forms.DialogResult _dResult = DialogResult.None;

        /// <summary>
        /// 录音框
        /// </summary>
        public FormPopupRecording()
        {
            base.CreateDefaultMenu("发送", "取消");
            this.menuItemLeft.Click += new EventHandler(this.menuItemLeft_Click);
            this.menuItemRight.Click += new EventHandler(this.menuItemRight_Click);

            ProgressBarInc.Minimum = 0;
            ProgressBarInc.Maximum = VoiceClip_MaxTime;
            LabelString1 = "录音中...";

            this.m_timer = new Timer();
            this.m_timer.Enabled = false;
            this.m_timer.Interval = 200;
            this.m_timer.Tick += new EventHandler(this.m_timer_Tick);

            m_filename = string.Empty;
        }

        #region ----------------菜单处理----------------

        private void menuItemLeft_Click(object sender, EventArgs e)
        {
          
            // Send acts only while recording; the form closes later, when the recorder reports
            // completion.
            if (recorder != null && recorder.Recording)
            {
                _dResult = DialogResult.OK;
                m_timer.Enabled = false;
                recorder.Stop();
            }
        }

        private void menuItemRight_Click(object sender, EventArgs e)
        {
            // No recorder exists before OnLoadEnd, so cancel does nothing until then.
            if (recorder == null)
            {
                return;
            }

            recorder.Stop();
            _dResult = DialogResult.Cancel;
                m_timer.Enabled = false;
            base.CloseForm(DialogResult.Cancel);

        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                m_timer.Enabled = false;
                m_timer.Dispose();
            }
        }

        #region ----------------录音处理----------------

        protected override void OnLoadEnd()
        {
            m_startTick = Environment.TickCount;
            m_timer.Enabled = true;

            recorder = new Recorder();
            recorder.DoneRecording += new WaveFinishedHandler(this.OnRecordFinished);
            if (m_filename == null || m_filename == string.Empty)
            {
                // Default name is the voice clip folder plus "Fetion_", a yyyyMMddhhmmss timestamp
                // and ".wav"; FileMode.Create overwrites any existing file of that name.
                m_filename = ToolsUtility.DefaultVoiceClipPath  
                    + "Fetion_" + System.DateTime.Now.ToString("yyyyMMddhhmmss") + ".wav";
            }
            FileStream strm = new System.IO.FileStream(m_filename, FileMode.Create, FileAccess.Write);

            recorder.RecordFor(strm, 100, VoiceClip_Format);
             
        }


        /// <summary>
        /// 录音完毕回调函数
        /// </summary>
        /// <param name="sender"></param>
        private void OnRecordFinished(object sender)
        {
            // Stops the progress updates, then closes with whichever result the triggering action
            // stored.
            m_timer.Enabled = false;

            this.CloseForm(_dResult);
             
        }

        private void OnTimeOut()
        {
            _dResult = DialogResult.Retry;
            recorder.Stop();
        }

        private void RecorderOver()
        {
            ChatCommonMethod.TransferVoiceClip(m_filename);
        }

        #endregion

        #region ----------------定时器处理----------------

        /// <summary>
        /// On each tick the elapsed milliseconds drive the progress bar; at 15000 or more the timer
        /// stops and the recording is ended with Retry.
        /// </summary>
        private void m_timer_Tick(object sender, EventArgs e)
        {
            int tmpInterval = System.Environment.TickCount - m_startTick;
            if (  tmpInterval  >= VoiceClip_MaxTime)
            {
                m_timer.Enabled = false;
                this.OnTimeOut();
                return;
            }
            if (tmpInterval > ProgressBarInc.Maximum)
            {
                tmpInterval = ProgressBarInc.Maximum;
            }


            ProgressBarInc.Value = tmpInterval;
            // Remaining seconds is (15000 − elapsed + 201) / 1000 with integer division; for
            // example, elapsed 4000 gives 11201 / 1000 = 11, and elapsed 14900 gives 301 / 1000 =
            // 0.
            Label2.Text = string.Format("您可以录音{0}秒,还可以录制{1}秒", 15, (VoiceClip_MaxTime - tmpInterval + 200 + 1) / 1000);
        }
        #endregion

    }
}
