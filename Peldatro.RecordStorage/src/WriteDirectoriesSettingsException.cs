/*
 * Internal, serializable exception with the fixed WriteDirSettingsException message, thrown with
 * or without the error that stopped the directories settings from being written.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.RecordStorage
{
    [Serializable()]
    class WriteDirectoriesSettingsException : BaseApplicationException
    {
        public WriteDirectoriesSettingsException()
             : base(ErrorMessages.WriteDirSettingsException)
        { }

        public WriteDirectoriesSettingsException(System.Exception inner)
             : base(ErrorMessages.WriteDirSettingsException, inner)
        { }

        /// <summary>
        /// The runtime calls this to rebuild a serialized instance; it forwards to the base
        /// unchanged.
        /// </summary>
        protected WriteDirectoriesSettingsException(
          SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
