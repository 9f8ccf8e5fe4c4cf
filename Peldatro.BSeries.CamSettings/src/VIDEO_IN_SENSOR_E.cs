/*
 * Sensor adjustments as single-bit flags from bit 0 to bit 24, one bit per member, which can be
 * combined with bitwise OR.
 */
namespace Peldatro.BSeries.CamSettings
{
    /// <summary> 
    /// Имя структуры: VIDEO_IN_SENSOR_E 
    /// Описание: Параметры настройки сенсоров
    /// </summary>
    public enum VIDEO_IN_SENSOR_E
    {
        /// <summary>
        /// For example, VCT_BRIGHTNESS | VCT_CONTRAST gives 0x5, and (mask &amp; VCT_CONTRAST) != 0
        /// tests whether contrast is set.
        /// </summary>
        VCT_BRIGHTNESS          = 0X00000001,
        VCT_HUE                 = 0X00000002,
        VCT_CONTRAST            = 0X00000004,
        VCT_SATURATION          = 0X00000008,
        VCT_SHARPNESS           = 0X00000010,
        VCT_RED                 = 0X00000020,
        VCT_GREEN               = 0X00000040,
        VCT_BLUE                = 0X00000080,
        VCT_GAMMA               = 0X00000100,
        VCT_AUTOAWB             = 0X00000200,
        VCT_AWBRED              = 0X00000400,
        VCT_AWBGREEN            = 0X00000800,
        VCT_AWBBLUE             = 0X00001000,
        VCT_AUTOAGC             = 0X00002000,
        VCT_AGCLEVEL            = 0X00004000,
        VCT_AUTOBLC             = 0X00008000,
        VCT_BLCLEVEL            = 0X00010000,
        VCT_AUTOEXPOSURE        = 0X00020000,
        VCT_EXPOSURETIME        = 0X00040000,
        VCT_SHUTTERFIRST        = 0X00080000,
        VCT_AUTOSHUTTER         = 0X00100000,
        VCT_SHUTTERSPEED        = 0X00200000,
        VCT_SLOWSHUTTER         = 0X00400000,
        VCT_SLOWSHUTTERLEVEL    = 0X00800000,
        /// <summary>
        /// The highest bit used is 1 &lt;&lt; 24, so all 25 values fit in an int and leave the sign
        /// bit free.
        /// </summary>
        VCT_AUTOAWBMODE         = 0X01000000
    }
}
