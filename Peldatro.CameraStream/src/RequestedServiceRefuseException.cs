/*
 * Signals that a requested service refused the request, formatting the service IP address and port
 * into the resource message and keeping the inner exception as its cause. A null address formats
 * as an empty string.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Net;
using System.Runtime.Serialization;

namespace Peldatro.CameraStream
{
    [Serializable]
    public class RequestedServiceRefuseException : BaseApplicationException
    {
        public RequestedServiceRefuseException(IPAddress serviceIpAddress,
                                               int servicePort,
                                               Exception inner)
            : base(string.Format(ErrorMessages.RequestedServiceRefuseException,
                                 serviceIpAddress,
                                 servicePort),
                   inner)
        {
        }

        protected RequestedServiceRefuseException(SerializationInfo info,
                                          StreamingContext context)
            : base(info, context)
        {
        }
    }
}
