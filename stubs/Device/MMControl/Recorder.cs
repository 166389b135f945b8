// Stand-in for the phone: the MMControl sound recorder (the phone's microphone). The desktop records nothing:
// the stand-in writes a valid PCM WAV of silence for the time the recording runs.
using System;
using System.IO;
using System.Threading;

using Imps.Client.Mobile.Api;

namespace MMControl
{
    /// <summary>
    /// Records from the microphone into a stream.
    /// </summary>
    public class Recorder
    {
        #region Fields

        private const int HeaderSize = 44;

        private readonly object _sync = new object();
        private Stream _stream;
        private SynchronizationContext _context;
        private Timer _timer;
        private DateTime _start;
        private int _seconds;
        private int _sampleRate;
        private int _bitsPerSample;
        private int _channels;
        private long _samplesWritten;
        private bool _recording;

        #endregion

        /// <summary>
        /// Raised when the recording is over, on the thread that started it.
        /// </summary>
        public event WaveFinishedHandler DoneRecording;

        /// <summary>
        /// True between RecordFor and the end of the recording.
        /// </summary>
        public bool Recording
        {
            get { return _recording; }
        }

        /// <summary>
        /// Starts recording into stream; the recording stops by itself after seconds.
        /// </summary>
        public void RecordFor(Stream stream, int seconds, SoundFormats format)
        {
            lock (_sync)
            {
                if (_recording)
                    throw new InvalidOperationException("Already recording");
                _stream = stream;
                _seconds = seconds;
                _sampleRate = 8000;
                _bitsPerSample = 16;
                _channels = 1;
                _samplesWritten = 0;
                _start = DateTime.Now;
                _context = SynchronizationContext.Current;
                _stream.Write(new byte[HeaderSize], 0, HeaderSize);
                _recording = true;
                _timer = new Timer(new TimerCallback(OnTick), null, 100, 100);
            }
            PhoneStore.Record("recorder", "start", format.ToString());
        }

        /// <summary>
        /// Ends the recording: completes the WAV header, closes the stream and raises DoneRecording.
        /// </summary>
        public void Stop()
        {
            lock (_sync)
            {
                if (!_recording)
                    return;
                _recording = false;
                _timer.Dispose();
                _timer = null;
                WriteSamples(DateTime.Now);
                WriteHeader();
                _stream.Close();
                _stream = null;
            }
            PhoneStore.Record("recorder", "stop", (_samplesWritten / _sampleRate).ToString() + "s");
            if (_context != null)
                _context.Post(new SendOrPostCallback(RaiseDone), null);
            else
                RaiseDone(null);
        }

        private void OnTick(object state)
        {
            bool over;
            lock (_sync)
            {
                if (!_recording)
                    return;
                DateTime now = DateTime.Now;
                over = (now - _start).TotalSeconds >= _seconds;
                WriteSamples(now);
            }
            if (over)
                Stop();
        }

        /// <summary>
        /// Adds the (silent) samples of the time elapsed up to now, at most the requested length.
        /// </summary>
        private void WriteSamples(DateTime now)
        {
            double elapsed = Math.Min((now - _start).TotalSeconds, _seconds);
            long target = (long)(elapsed * _sampleRate);
            if (target <= _samplesWritten)
                return;
            int frame = _bitsPerSample / 8 * _channels;
            byte[] silence = new byte[(target - _samplesWritten) * frame];
            _stream.Write(silence, 0, silence.Length);
            _samplesWritten = target;
        }

        private void WriteHeader()
        {
            int blockAlign = _bitsPerSample / 8 * _channels;
            int dataSize = (int)(_samplesWritten * blockAlign);
            _stream.Seek(0, SeekOrigin.Begin);
            BinaryWriter w = new BinaryWriter(_stream);
            w.Write(new char[] { 'R', 'I', 'F', 'F' });
            w.Write(36 + dataSize);
            w.Write(new char[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
            w.Write(16);
            w.Write((short)1);
            w.Write((short)_channels);
            w.Write(_sampleRate);
            w.Write(_sampleRate * blockAlign);
            w.Write((short)blockAlign);
            w.Write((short)_bitsPerSample);
            w.Write(new char[] { 'd', 'a', 't', 'a' });
            w.Write(dataSize);
            w.Flush();
        }

        private void RaiseDone(object state)
        {
            if (DoneRecording != null)
                DoneRecording(this);
        }
    }
}
