/*
 * Internal, serializable exception with the fixed ReadRegFilesSettingsException message; the
 * second constructor also keeps the failure that caused it as the inner exception.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    class ReadRegistrationFilesSettingsException : BaseApplicationException
    {
        public ReadRegistrationFilesSettingsException()
             : base(ErrorMessages.ReadRegFilesSettingsException)
        { }

        public ReadRegistrationFilesSettingsException(System.Exception inner)
             : base(ErrorMessages.ReadRegFilesSettingsException, inner)
        { }

        /// <summary>
        /// Deserialization constructor that the runtime calls; it passes the serialized data
        /// unchanged to the base.
        /// </summary>
        protected ReadRegistrationFilesSettingsException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
