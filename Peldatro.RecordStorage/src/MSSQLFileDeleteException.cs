/*
 * Public, serializable exception for a file that could not be deleted in a database;
 * SQLDeleteFIleException gets the database name first and the file name second.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    public class MSSQLFileDeleteException : BaseApplicationException
    {
        public MSSQLFileDeleteException(string dbName, string fileName, Exception inner)
            : base(String.Format(ErrorMessages.SQLDeleteFIleException, dbName, fileName), inner)
        { }

        /// <summary>
        /// For cases with no file name: String.Empty fills the file name slot, so the message holds
        /// only the database name.
        /// </summary>
        public MSSQLFileDeleteException(string dbName, Exception inner)
            : base(String.Format(ErrorMessages.SQLDeleteFIleException, dbName, String.Empty), inner)
        { }

        protected MSSQLFileDeleteException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
