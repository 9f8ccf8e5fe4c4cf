/*
 * Exception whose message is the ErrorMessages.AsyncCallProcessingException text filled with a
 * connection's ip and the name of an asynchronous method. Both public constructors mark it for
 * DisplayError publishing. The protected constructor passes serialized data to the base class.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Peldatro.DifferentPublishExceptions;
using VideoSource;

namespace Peldatro.Camera
{
    [Serializable]
    public class AsyncCallProcessingException : DifferentPublishException
    {
        /// <summary>
        /// The format text receives two arguments: the ip as the first placeholder and
        /// asyncMethodName as the second. connParams must not be null, because its ip is read
        /// before the base constructor runs.
        /// </summary>
        public AsyncCallProcessingException(ConString connParams, string asyncMethodName)
            : base(String.Format(ErrorMessages.AsyncCallProcessingException,
                connParams.ip, asyncMethodName))
        {
            this.publishVariant = PublishVariants.DisplayError;
        }

        public AsyncCallProcessingException(ConString connParams, string asyncMethodName, 
            Exception inner) : base(String.Format(
                ErrorMessages.AsyncCallProcessingException, connParams.ip, 
                asyncMethodName), inner)
        {
            this.publishVariant = PublishVariants.DisplayError;
        }

        protected AsyncCallProcessingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
