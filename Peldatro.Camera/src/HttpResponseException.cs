/*
 * Formats the HttpResponseException resource with a request string and the camera's ip, and sets
 * the publish variant to Global.
 */
using VideoSource;
using System;
using System.Runtime.Serialization;

using Peldatro.DifferentPublishExceptions;

namespace Peldatro.Camera
{
    [Serializable]
    public class HttpResponseException : DifferentPublishException
    {
        /// <summary>
        /// The request is passed first and the ip second, so the resource's placeholder order must
        /// match. A null connParams or ip leaves the ip empty.
        /// </summary>
        public HttpResponseException(ConString connParams, string request)
            : base(String.Format(ErrorMessages.HttpResponseException, request, (connParams != null && connParams.ip != null) ? connParams.ip : ""))
        { publishVariant = PublishVariants.Global; }

        public HttpResponseException(ConString connParams, string request, Exception inner)
            : base(String.Format(ErrorMessages.HttpResponseException, request, (connParams != null && connParams.ip != null) ? connParams.ip : ""), inner)
        { publishVariant = PublishVariants.Global; }

        /// <summary>
        /// Deserialization constructor that forwards to DifferentPublishException.
        /// </summary>
        protected HttpResponseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
