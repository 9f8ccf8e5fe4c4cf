namespace Peldatro.AudioVideoFormats
{
    /// <summary>
    /// Analog TV standard. PAL and NTSC are used as list indexes (PAL first), so they keep 0 and 1.
    /// </summary>
    public enum TVSystem
    {
        PAL = 0,
        NTSC = 1,
        SECAM = 2,
        COUNTRY = 3,
        NONE = 4,
    }
}
