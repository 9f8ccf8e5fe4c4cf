/*
 * Internal, serializable exception that carries the fixed AutoCleanersAssignException message,
 * with or without the underlying cause attached.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;
namespace Peldatro.RecordStorage
{
    [Serializable()]
    class AutoCleanersAssignException : BaseApplicationException
    {
        public AutoCleanersAssignException()
             : base(ErrorMessages.AutoCleanersAssignException)
        {}

        public AutoCleanersAssignException(System.Exception inner)
             : base(ErrorMessages.AutoCleanersAssignException, inner)
        { }

        /// <summary>
        /// The runtime calls this constructor when it reads back a serialized instance, and hands
        /// the stored data to the base class.
        /// </summary>
        protected AutoCleanersAssignException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        {}
    }
}
