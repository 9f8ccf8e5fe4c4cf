/*
 * Internal, serializable exception that carries the fixed FSSynchronizationException message, with
 * the causing error kept as inner when one is given.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    class FSSynchronizationException : BaseApplicationException
    {
        public FSSynchronizationException()
             : base(ErrorMessages.FSSynchronizationException)
        { }

        public FSSynchronizationException(System.Exception inner)
             : base(ErrorMessages.FSSynchronizationException, inner)
        { }

        /// <summary>
        /// Rebuilds an instance from serialized data by passing everything to the base class.
        /// </summary>
        protected FSSynchronizationException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
