/*
 * Retry count and RTCP send interval shared across the library.
 */
using Peldatro.Camera;

namespace Peldatro.BSeries
{
    public static class BSeriesConstants
    {
        public const int MethodCallTry = 3;

        public const int RtcpSendInterval = 5000;
    }
}
