/*
 * Exception whose message is the ErrorMessages.AutorunTourStartException text formatted with the
 * connection's ip. It derives from BaseApplicationException and sets no publish variant. The
 * protected constructor passes serialized data to the base class.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.DifferentPublishExceptions;
using VideoSource;

namespace Peldatro.Camera
{
    [Serializable]
    public class AutorunTourStartException : BaseApplicationException
    {
        /// <summary>
        /// cStr must not be null, because its ip is read before the base constructor runs.
        /// </summary>
        public AutorunTourStartException(ConString cStr)
            : base(String.Format(ErrorMessages.AutorunTourStartException, cStr.ip))
        {
        }

        public AutorunTourStartException(ConString cStr, Exception inner)
            : base(String.Format(ErrorMessages.AutorunTourStartException, cStr.ip), inner)
        {
        }

        protected AutorunTourStartException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
