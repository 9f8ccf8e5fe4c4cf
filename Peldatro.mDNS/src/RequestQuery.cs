/*
 * Question record, created empty before parsing or built from a type, status and name prefix when
 * a request is being made.
 */
using System;


namespace Peldatro.mDNS
{
    internal class RequestQuery : BaseRecord
    {
        public RequestQuery()
        {

        }

        public RequestQuery(mDnsType type, QueryStatus queryStatus, String domainNamePrefix)
        {
            this.type = type;
            Status = queryStatus;
            BuildDomainName(domainNamePrefix);
        }
    }
}
