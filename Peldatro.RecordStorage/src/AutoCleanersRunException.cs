/*
 * Internal, serializable exception with the fixed AutoCleanersRunException message; pass the
 * original exception to the second constructor to keep it as the inner one.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
namespace Peldatro.RecordStorage
{
    [Serializable()]
    class AutoCleanersRunException : BaseApplicationException
    {
        public AutoCleanersRunException()
             : base(ErrorMessages.AutoCleanersRunException)
        { }

        public AutoCleanersRunException(System.Exception inner)
             : base(ErrorMessages.AutoCleanersRunException, inner)
        { }

        /// <summary>
        /// The runtime calls this constructor during deserialization, and it only forwards to the
        /// base.
        /// </summary>
        protected AutoCleanersRunException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
