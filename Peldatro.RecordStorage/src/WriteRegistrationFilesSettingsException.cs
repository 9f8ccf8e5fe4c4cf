/*
 * Internal, serializable exception with the fixed WriteRegFilesSettingsException message; the
 * second constructor also keeps the failure that caused it as the inner exception.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    class WriteRegistrationFilesSettingsException : BaseApplicationException
    {
        public WriteRegistrationFilesSettingsException()
             : base(ErrorMessages.WriteRegFilesSettingsException)
        { }

        public WriteRegistrationFilesSettingsException(System.Exception inner)
             : base(ErrorMessages.WriteRegFilesSettingsException, inner)
        { }

        /// <summary>
        /// Deserialization constructor that the runtime calls; it passes the serialized data
        /// straight to the base.
        /// </summary>
        protected WriteRegistrationFilesSettingsException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
