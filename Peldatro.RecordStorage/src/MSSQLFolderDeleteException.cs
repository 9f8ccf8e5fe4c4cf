/*
 * Public, serializable exception for a folder delete that failed in a database. Its message comes
 * from the SQLDeleteFolderException template.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    public class MSSQLFolderDeleteException : BaseApplicationException
    {
        /// <summary>
        /// Fills the template with the database name first and the fileName argument second, and
        /// keeps the cause.
        /// </summary>
        public MSSQLFolderDeleteException(string dbName, string fileName, Exception inner)
            : base(String.Format(ErrorMessages.SQLDeleteFolderException, dbName, fileName), inner)
        { }

        /// <summary>
        /// Passes only the database name to String.Format.
        /// </summary>
        public MSSQLFolderDeleteException(string dbName, Exception inner)
            : base(String.Format(ErrorMessages.SQLDeleteFolderException, dbName), inner)
        { }

        protected MSSQLFolderDeleteException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
