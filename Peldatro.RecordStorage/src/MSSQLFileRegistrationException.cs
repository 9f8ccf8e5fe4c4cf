/*
 * Public, serializable exception for a file that could not be registered in a database. The
 * message gives the database name, then the file name, and keeps the cause.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    public class MSSQLFileRegistrationException : BaseApplicationException
    {
        public MSSQLFileRegistrationException(string dbName, string fileName, Exception inner)
            : base(String.Format(ErrorMessages.SQLRegistrationFIleException, dbName, fileName), inner)
        { }

        /// <summary>
        /// The runtime calls this during deserialization, and it forwards to the base.
        /// </summary>
        protected MSSQLFileRegistrationException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
