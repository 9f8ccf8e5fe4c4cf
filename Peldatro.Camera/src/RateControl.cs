namespace Peldatro.Camera
{
    /// <summary>
    /// Variable/constant bitrate
    /// </summary>
    public enum RateControl
    {
        /// <summary>
        /// Variable bitrate
        /// </summary>
        [NameAttribute("VBR")]
        Vbr = 0,
        /// <summary>
        /// Constant bitrate
        /// </summary>
        [NameAttribute("CBR")]
        Cbr = 1
    }
}
