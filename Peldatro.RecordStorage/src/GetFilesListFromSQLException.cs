/*
 * Internal, serializable exception with the fixed GetFilesListFromSQLException message; the second
 * constructor also keeps the cause as the inner exception.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    class GetFilesListFromSQLException : BaseApplicationException
    {
        public GetFilesListFromSQLException() : base(ErrorMessages.GetFilesListFromSQLException)
        { }

        public GetFilesListFromSQLException(System.Exception inner)
             : base(ErrorMessages.GetFilesListFromSQLException, inner)
        { }

        /// <summary>
        /// Deserialization constructor that the runtime calls; it adds nothing to the base.
        /// </summary>
        protected GetFilesListFromSQLException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
