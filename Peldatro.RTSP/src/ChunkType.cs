/*
 * Numbers SDES item types, CNAME as 1 through PRIV as 8.
 */
namespace Peldatro.RTSP
{
    enum ChunkType
    {
        SDES_CNAME = 0x1,
        SDES_NAME,
        SDES_EMAIL,
        SDES_PHONE,
        SDES_LOC,
        SDES_TOOL,
        SDES_NOTE,
        SDES_PRIV
    }
}
