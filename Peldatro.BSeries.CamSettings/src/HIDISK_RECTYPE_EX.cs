/*
 * Record types as single-bit flags, so several can be combined with bitwise OR.
 */
namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// 文件结构: HIDISK_RECTYPE_EX
    /// 描述: SUDIR 2.0 扩展枚举定义 
    /// </summary>
    public enum HIDISK_RECTYPE_EX
    {
        HIDISK_RECTYPE_NONE    = 0x00000000,
        HIDISK_RECTYPE_SENSOR  = 0x00000001,
        HIDISK_RECTYPE_MOTION  = 0x00000002,
        HIDISK_RECTYPE_VILOST  = 0x00000004,
        HIDISK_RECTYPE_RFALM   = 0x00000008,
        HIDISK_RECTYPE_NETALM  = 0x00000010,
        HIDISK_RECTYPE_TIMER   = 0x00000020,
        HIDISK_RECTYPE_MANUAL  = 0x00000040,
        HIDISK_RECTYPE_PREREC  = 0x40000000,
        /// <summary>
        /// 0x80000000 exceeds int.MaxValue, so unchecked wraps it to int.MinValue (-2147483648)
        /// while keeping the same bit pattern.
        /// </summary>
        HIDISK_RECTYPE_PHOTO   = unchecked((int)0x80000000)
    }
}
