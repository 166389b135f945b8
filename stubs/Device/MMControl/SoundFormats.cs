// Stand-in for the phone: the wave formats of the MMControl sound recorder library (Windows Mobile).
namespace MMControl
{
    /// <summary>
    /// Format of a recording.
    /// </summary>
    public enum SoundFormats
    {
        /// <summary>PCM, 8 kHz, 16 bits, mono.</summary>
        Mono16bit8kHz = 0x2000
    }
}
