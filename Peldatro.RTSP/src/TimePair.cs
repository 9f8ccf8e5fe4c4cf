/*
 * Holds one NTP time in seconds together with one RTP timestamp.
 */
namespace Peldatro.RTSP
{
    class TimePair
    {
        public double NtpSecond { get; set; }
        public uint RTPTimestamp { get; set; }

        public TimePair(double ntpSecond, uint rtpTimestamp)
        {
            this.NtpSecond = ntpSecond;
            this.RTPTimestamp = rtpTimestamp;
        }
    }
}
