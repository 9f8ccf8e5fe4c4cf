/*
 * Internal, serializable exception for a folder that could not be changed in a database. Its
 * message comes from the UnableToChangeFolder template.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    class MSSQLUpdateFolderException : BaseApplicationException
    {
        /// <summary>
        /// Hands the template to the base as it is, with no arguments filled in.
        /// </summary>
        public MSSQLUpdateFolderException() : base(ErrorMessages.UnableToChangeFolder)
        {}

        /// <summary>
        /// Formats the template with the database name first and the file name second, and keeps
        /// the cause as inner.
        /// </summary>
        public MSSQLUpdateFolderException(string dbName, string fileName, Exception inner)
             : base(string.Format(ErrorMessages.UnableToChangeFolder, dbName, fileName), inner)
        { }

        protected MSSQLUpdateFolderException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
