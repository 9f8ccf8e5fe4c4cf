/*
 * Fixed mDNS settings: the standard port and IPv4 multicast group, plus a send buffer size and a
 * receive timeout.
 */
using System;

namespace Peldatro.mDNS
{
    public  class Constants
    {
        public static int mDnsPort = 5353;
        public static String multiCastAddress = "224.0.0.251";
        public static int sendBufferSize = 32768;
        public static uint receiveTimeOut = 10000;
    }


}
