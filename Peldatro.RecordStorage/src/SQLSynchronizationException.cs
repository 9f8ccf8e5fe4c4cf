/*
 * Internal, serializable exception with the fixed SQLSynchronizationException message; the second
 * constructor also keeps the underlying error as inner.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    class SQLSynchronizationException : BaseApplicationException
    {
        public SQLSynchronizationException()
             : base(ErrorMessages.SQLSynchronizationException)
        { }

        public SQLSynchronizationException(System.Exception inner)
             : base(ErrorMessages.SQLSynchronizationException, inner)
        { }

        /// <summary>
        /// Deserialization constructor that the runtime calls; the base class does all the work.
        /// </summary>
        protected SQLSynchronizationException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
