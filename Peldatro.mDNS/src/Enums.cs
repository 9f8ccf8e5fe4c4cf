/*
 * Numeric codes read from and written to packets. mDnsType values are DNS record type numbers and
 * mDnsClass values are DNS class numbers. QueryStatus separates unicast (QU) from multicast (QM)
 * questions.
 */
using System;

namespace Peldatro.mDNS
{
    [Serializable]
    public enum mDnsType : short
    {   
            A       = 1,
            WellknownService = 11,
            PTR         = 12, //For mDNS Responder [Apple]
            HostInfo     = 13,
            TXT        = 16,
            IPV6       = 28,
            SRV            = 33,
            ANY     = 255
    }

    public enum mDnsClass : short
    {
        iNet = 1,
        allResources = 255
    }

    [Serializable]
    public enum QueryStatus
    {
        QU = 0,
        QM = 1,
        Unknown = 2
    }
}
