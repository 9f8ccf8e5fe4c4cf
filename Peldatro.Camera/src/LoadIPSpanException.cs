/*
 * Exception for a failed IP span load; both public constructors use the fixed
 * ErrorMessages.LoadIPSpanException text, and one also keeps the inner cause.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.Camera
{
    [Serializable]
    public class LoadIPSpanException: BaseApplicationException
    {
        public LoadIPSpanException(): base(ErrorMessages.LoadIPSpanException)
        {
        }

        public LoadIPSpanException(Exception inner): base(ErrorMessages.LoadIPSpanException, inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data, which the Serializable attribute requires.
        /// </summary>
        protected LoadIPSpanException(SerializationInfo info, StreamingContext context): base(info, context)
        {
        }

    }
}
