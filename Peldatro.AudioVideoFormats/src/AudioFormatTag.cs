namespace Peldatro.AudioVideoFormats
{
    /// <summary>
    /// WAVEFORMATEX format tags (mmreg.h), as stored in AVI and WAV headers.
    /// </summary>
    public enum AudioFormatTag : ushort
    {
        WAVE_FORMAT_UNKNOWN = 0x0000,
        WAVE_FORMAT_PCM = 0x0001,
        WAVE_FORMAT_ADPCM = 0x0002,
        WAVE_FORMAT_ALAW = 0x0006,
        WAVE_FORMAT_MULAW = 0x0007,
        WAVE_FORMAT_G726_ADPCM = 0x0045,
        WAVE_FORMAT_MPEG3 = 0x0055,
        WAVE_FORMAT_RAW_AAC1 = 0x00FF,
        WAVE_FORMAT_AAC = 0xA106,
    }
}
