/*
 * Internal, serializable exception that carries the fixed AutoCleanersDisposeException message;
 * the second constructor also keeps the error that caused it.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
namespace Peldatro.RecordStorage
{
    [Serializable()]
    class AutoCleanersDisposeException : BaseApplicationException
    {
        public AutoCleanersDisposeException()
             : base(ErrorMessages.AutoCleanersDisposeException)
        { }

        public AutoCleanersDisposeException(System.Exception inner)
             : base(ErrorMessages.AutoCleanersDisposeException, inner)
        { }

        /// <summary>
        /// The runtime uses this constructor to rebuild an instance from serialized data, which
        /// goes straight to the base class.
        /// </summary>
        protected AutoCleanersDisposeException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
