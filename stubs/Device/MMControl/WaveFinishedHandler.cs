// Stand-in for the phone: the event of the MMControl sound recorder library (Recorder.DoneRecording).
namespace MMControl
{
    /// <summary>
    /// Handles the end of a recording.
    /// </summary>
    public delegate void WaveFinishedHandler(object sender);
}
